/*
 * Holds the server address, read once from App.BaseUrl when this class is initialized.
 */
namespace Obvolix.Services;

public static class Constants
{
    public static string BaseUrl = App.BaseUrl;
}
