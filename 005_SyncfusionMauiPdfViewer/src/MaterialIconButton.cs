/*
 * Sets up a square 40 by 40 button with zero padding, drawing its text in the MauiMaterialAssets
 * font with a fixed dark grey normal text color.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Core.Carousel;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the material icon for the material design view.
    /// </summary>
    internal class MaterialIconButton : MaterialButton
    {
        internal MaterialIconButton()
        {
            this.NormalTextColor = Color.FromRgb(73, 69, 79);
            // Zero padding leaves the whole 40 by 40 area for the text.
            this.Padding = 0;
            this.HeightRequest = 40;
            this.WidthRequest = 40;
            this.FontFamily = "MauiMaterialAssets";
        }
    }
}
