/*
 * Holds a user's profile as it maps to JSON. Every property is nullable and is read or written
 * under the snake_case key given in its JsonPropertyName attribute, for example full_name for
 * FullName. The subscription end date is kept as a plain string rather than parsed into a date.
 */
using System.Text.Json.Serialization;

namespace Obvolix.Models
{
    public class UserProfile : BaseModel<UserProfile>
    {
        
        [JsonPropertyName("username")]
        public string? Username { get; set; }
        
        
        [JsonPropertyName("full_name")]
        public string? FullName { get; set; }
        
        
        [JsonPropertyName("email")]
        public string? Email { get; set; }
        
        
        [JsonPropertyName("subscription_type")]
        public string? SubscriptionType { get; set; }
        
        
        [JsonPropertyName("subscription_end_date")]
        public string? SubscriptionEndDate { get; set; }

        [JsonPropertyName("matiere")]
        public string? Matiere { get; set; }
        
        [JsonPropertyName("etab")]
        public string? Etab { get; set; }
        
        [JsonPropertyName("phone_number")]
        public string? PhoneNumber { get; set; }
        
        [JsonPropertyName("profile_picture_url")]
        public string? ProfilePictureUrl { get; set; }
    }
}
