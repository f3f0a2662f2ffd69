namespace Obvolix.Services;

/// <summary>
/// Address of the app's web site (privacy policy): the server's address.
/// </summary>
public static class ApiUpdateService
{
    public static string ApiUrl => Constants.BaseUrl;
}
