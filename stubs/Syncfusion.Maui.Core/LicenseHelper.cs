// Stands in for Syncfusion.Maui.Core's licence check (LicenseHelper, LicensingPlatform): a control asks the licensing
// stand-in whether the registered key is valid for the platform; it never is, and the refusal is shown on the control.
using Syncfusion.Licensing;

namespace Syncfusion.Maui.Core
{
    /// <summary>
    /// Platforms a licence is checked for.
    /// </summary>
    public enum LicensingPlatform
    {
        Windows,
    }

    /// <summary>
    /// Checks a control's licence when the control is made.
    /// </summary>
    public static class LicenseHelper
    {
        /// <summary>
        /// Asks whether the registered key is valid for the platform; when it is not, a notice saying so is laid over
        /// the top of the control (it takes no input).
        /// </summary>
        public static void ValidateLicense(SfView control, LicensingPlatform platforms)
        {
            if (!SyncfusionLicenseProvider.ValidateLicense(platforms.ToString(), out var message))
            {
                control.Children.Add(new Label
                {
                    Text = message,
                    AutomationId = "LicenseNotice",
                    BackgroundColor = Color.FromRgba(255, 243, 205, 255),
                    TextColor = Color.FromRgba(102, 77, 3, 255),
                    Padding = new Thickness(8, 4),
                    VerticalOptions = LayoutOptions.Start,
                    InputTransparent = true,
                });
            }
        }
    }
}
