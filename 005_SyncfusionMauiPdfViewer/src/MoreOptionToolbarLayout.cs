/*
 * Builds the rounded, shadowed container behind the PDF viewer's more-options toolbar, whose
 * background color can follow the SfPdfViewerTheme resources. The constructor first sets up theme
 * resources, then copies the bindable color into BackgroundColor and applies a 4-unit corner
 * radius, a transparent stroke, a soft black drop shadow and 8 units of vertical padding.
 * OnControlThemeChanged ties the color property to a theme resource key, while the liquid-glass
 * and common-theme hooks do nothing.
 */
namespace Syncfusion.Maui.PdfViewer
{
#nullable disable
    using Syncfusion.Maui.Themes;
    using System.ComponentModel;

    class MoreOptionToolbarLayout : CustomBorder, IThemeElement
    {
        #region Bindable Property
        /// <summary>
        /// Using a BindableProperty as the backing store for the MoreOptionToolbarLayoutBackgroundColor property.
        /// </summary>
        static readonly BindableProperty MoreOptionToolbarLayoutBackgroundColorProperty = BindableProperty.Create(nameof(MoreOptionToolbarLayoutBackgroundColor), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#F7F2FB"), BindingMode.OneWay);
        #endregion

        #region Peroperty
        /// <summary>
        /// Typed wrapper over the bindable property; it holds the #F7F2FB default until a theme
        /// resource supplies another color.
        /// </summary>
        internal Color MoreOptionToolbarLayoutBackgroundColor
        {
            get { return (Color)GetValue(MoreOptionToolbarLayoutBackgroundColorProperty); }
            set { SetValue(MoreOptionToolbarLayoutBackgroundColorProperty, value); }
        }
        #endregion

        public MoreOptionToolbarLayout()
        {
            // Runs before the color is read, so if theme setup has already resolved the property,
            // that value is copied below instead of the default.
            ApplyDynamicStyles();
            BackgroundColor = MoreOptionToolbarLayoutBackgroundColor;
            Microsoft.Maui.Controls.Shapes.RoundRectangle roundRectangle = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 4 };
            this.Stroke = Microsoft.Maui.Controls.Brush.Transparent;
            this.StrokeShape = roundRectangle;
            this.Shadow = new Microsoft.Maui.Controls.Shadow
            {
                Brush = Colors.Black,
                Offset = new Point(2,2),
                Radius = 12,
                Opacity = 0.3f
            };
            Padding = new Thickness(0, 8, 0, 8);
        }

        void ApplyDynamicStyles()
        {
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Links the property to the theme key so it follows theme switches; BackgroundColor is
            // assigned from it only in the constructor.
            this.SetDynamicResource(MoreOptionToolbarLayoutBackgroundColorProperty, "SfPdfViewerMoreOptionToolbarLayoutBackgroundColor");
            this.SetDynamicResource(MoreOptionToolbarLayoutBackgroundColorProperty, "SfPdfViewerMoreOptionToolbarLayoutBackgroundColor");

        }

        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect) { }

        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
         
        }
    }
}
