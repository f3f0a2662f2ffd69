/*
 * Builds a rounded, shadowed border that acts as the container panel for the zoom mode choices,
 * with its background color held in a bindable property that the theme can drive. The constructor
 * first initializes the viewer's theme resources and then copies that property into Background. It
 * also sets the 4-unit corners, the transparent stroke, the soft black shadow and the vertical
 * padding. When the control theme changes, the property is rebound to a named theme resource.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.PdfViewer
{
    internal class ZoomModeView : CustomBorder, IThemeElement
    {
        #region Static Readonly

        /// <summary>
        /// Bindable so it can be bound to a dynamic theme resource; the light default applies until
        /// a theme supplies a value.
        /// </summary>
        private static readonly BindableProperty ZoomModeViewBackgroundColorProperty =
                                BindableProperty.Create(nameof(ZoomModeViewBackgroundColor), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#F7F2FB"));

        #endregion

        internal ZoomModeView()
        {
            // Runs before Background is assigned, so any value the theme initialization puts on
            // the property is the one copied; Background holds a copy and does not follow later
            // changes to the property.
            ApplyDynamicStyles();
            this.Background = ZoomModeViewBackgroundColor;
            RoundRectangle roundRectangle = new RoundRectangle();
            roundRectangle.CornerRadius = 4;
            this.Stroke = Brush.Transparent;
            this.StrokeShape = roundRectangle;
            Shadow shadow = new Shadow();
            shadow.Brush = (Brush)Colors.Black;
            shadow.Offset = new Point(2, 2);
            shadow.Radius = 12;
            shadow.Opacity = 0.3f;
            this.Shadow = shadow;
            // Only top and bottom get padding (8 each); items inside run edge to edge
            // horizontally.
            Padding = new Thickness(0, 8, 0, 8);
        }
        #region Internal Properties

        internal Color ZoomModeViewBackgroundColor
        {
            get { return (Color)GetValue(ZoomModeViewBackgroundColorProperty); }
            set { SetValue(ZoomModeViewBackgroundColorProperty, value); }
        }

        #endregion

        #region Theme

        private void ApplyDynamicStyles()
        {
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Updates only the bindable property from the resource dictionary; Background is not
            // reassigned here, so it keeps whatever color was copied earlier.
            this.SetDynamicResource(ZoomModeViewBackgroundColorProperty, "SfPdfViewerPageLayoutViewBackgroundColor");
        }

        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        void OnLiquidGlassEffectChanged(object? sender, bool enabled)
        {
            if (enabled)
            {
                Background = Colors.Transparent;
                Padding = LiquidGlassConstants.DropDownLiquidGlassPadding;
            }
            else
            {
                Background = ZoomModeViewBackgroundColor;
                Padding = LiquidGlassConstants.DropDownNormalPadding;
            }
        }
        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
        }

        #endregion
    }
}
