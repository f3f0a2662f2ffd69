using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A view that dims what lies under it, behind a panel or a dialog; its content (a dialog's) is shown on it.
    /// </summary>
    internal class SemiTransparentBackgroundView : ContentView
    {
        internal SemiTransparentBackgroundView()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.32);
            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Fill;
        }
    }
}
