/*
 * MAUI page whose code-behind only loads its XAML-defined layout.
 */
using Microsoft.Maui.Controls;

namespace Obvolix.Views;

public partial class DownloadCoursPreviewPage : ContentPage
{
    public DownloadCoursPreviewPage()
    {
        // Creates the controls declared in the page's XAML markup.
        InitializeComponent();
    }
}
