using System.Text.Json.Serialization;

namespace Obvolix.Models;

/// <summary>
/// Answer of /api/subscription/redeem/: message and subscription on success, error on failure.
/// </summary>
public class RedeemResultDto
{
    [JsonPropertyName("message")]
    public string Message { get; set; }
    [JsonPropertyName("error")]
    public string Error { get; set; }
    [JsonPropertyName("subscription_type")]
    public string SubscriptionType { get; set; }
    [JsonPropertyName("subscription_end_date")]
    public string SubscriptionEndDate { get; set; }
}
