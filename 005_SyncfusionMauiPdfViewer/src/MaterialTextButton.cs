/*
 * Sets up a text button with a fixed RGB normal text color and wider horizontal than vertical
 * padding, leaving all other styling to the base button.
 */
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Core.Carousel;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the Button.
    /// </summary>
    internal class MaterialTextButton : MaterialButton
    {
        internal MaterialTextButton()
        {
           
            this.NormalTextColor = Color.FromRgb(103, 80, 164);
            // Thickness order is left, top, right, bottom.
            this.Padding = new Thickness(20,7,20,10);
        }
    }
}
