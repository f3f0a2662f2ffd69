/*
 * Opens the privacy policy page under the update service's API base URL, using a fixed site when
 * that URL is blank. If opening fails, it shows the address in an alert.
 */
using Microsoft.Maui.ApplicationModel;

namespace Obvolix.Views.Settings;

public partial class AboutAppPage : ContentPage
{
    public AboutAppPage()
    {
        InitializeComponent();
    }

    private async void OnOpenPrivacyPolicyClicked(object sender, EventArgs e)
    {
        try
        {
            // The trailing slash is trimmed so the appended path does not produce a double slash.
            string baseUrl = !string.IsNullOrWhiteSpace(Services.ApiUpdateService.ApiUrl)
                ? Services.ApiUpdateService.ApiUrl.TrimEnd('/')
                : "https://teacherguide.example";

            string targetUrl = $"{baseUrl}/privacy-policy/";
            await Launcher.Default.OpenAsync(new Uri(targetUrl));
        }
        catch
        {
            // An invalid URI or a failed launch ends up here instead of raising an error.
            await DisplayAlert("سياسة الخصوصية", "يمكنك الاطلاع على سياسة الخصوصية عبر الرابط:\nhttps://teacherguide.example/privacy-policy/", "حسناً");
        }
    }
}
