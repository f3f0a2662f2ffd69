/*
 * Provides a rounded, shadowed popup container whose background follows the PDF viewer theme. When
 * its IsVisible changes and its content is an SfToolbar, it highlights the toolbar item for the
 * viewer's current page layout mode and clears the other. It reaches the viewer by walking three
 * Parent levels up from the toolbar. It can also switch between a transparent wide style and the
 * normal themed style.
 */
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Toolbar;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.PdfViewer
{
    internal class PageSettingsLayoutView : CustomBorder,Syncfusion.Maui.Themes.IThemeElement
    {
        internal PageSettingsLayoutView()
        {            
            // Theme resources are loaded before Background is read, so the copy below takes the
            // themed color rather than only the default.
            this.ApplyDynamicStyles();
            this.Background = PageSettingsLayoutViewBackgroundColor;
            var roundRectangle = new Microsoft.Maui.Controls.Shapes.RoundRectangle();
            roundRectangle.CornerRadius = 4;
            this.Stroke = Brush.Transparent;
            this.StrokeShape = roundRectangle;
            this.Shadow = new Microsoft.Maui.Controls.Shadow
            {
                Brush = Colors.Black,
                Offset = new Point(2, 2),
                Radius = 12,
                Opacity = 0.3f
            };
            this.Padding = new Microsoft.Maui.Thickness(0, 8, 0, 8);

            this.PropertyChanged += PageSettingsLayoutView_PropertyChanged;
        }

        /// <summary>
        /// This runs on both show and hide. It does nothing unless the content is an SfToolbar and
        /// the element three parents above the toolbar is an SfPdfViewer.
        /// </summary>
        private void PageSettingsLayoutView_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                if (this.Content is SfToolbar stackLayout)
                {
                    var pdfViewer = stackLayout.Parent?.Parent?.Parent as SfPdfViewer;
                    if (pdfViewer == null) return;

                    // Any mode other than Continuous is treated as page-by-page, so exactly one of
                    // the two names is active.
                    var activeItemName = pdfViewer.PageLayoutMode == PageLayoutMode.Continuous ? "ContinuousPage" : "PageByPage";
                    var inactiveItemName = pdfViewer.PageLayoutMode == PageLayoutMode.Continuous ? "PageByPage" : "ContinuousPage";

                    // active page layout selection color 
                    var activeView = stackLayout.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == activeItemName)?.View;
                    if (activeView != null)
                        activeView.BackgroundColor = pdfViewer.MobileToolbarIconIsPressedColor;
                    // inactive page layout selection color 
                    var inactiveView = stackLayout.Items?.OfType<SfToolbarItem>().FirstOrDefault(i => i.Name == inactiveItemName)?.View;
                    if (inactiveView != null)
                        inactiveView.BackgroundColor = Colors.Transparent;
                }
            }
        }

        internal Color PageSettingsLayoutViewBackgroundColor
        {
            get
            {
                return (Color)GetValue(PageSettingsLayoutViewBackgroundColorProperty);
            }
            set
            {
                SetValue(PageSettingsLayoutViewBackgroundColorProperty, value);
            }
        }

        /// <summary>
        /// The default is #F7F2FB until a theme resource is applied, and the binding mode is
        /// TwoWay.
        /// </summary>
        private static readonly BindableProperty PageSettingsLayoutViewBackgroundColorProperty =
            BindableProperty.Create(nameof(PageSettingsLayoutViewBackgroundColor), typeof(Color), typeof(StampViewDialog), Color.FromArgb("#F7F2FB"), BindingMode.TwoWay);

        void ApplyDynamicStyles()
        {
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        /// <summary>
        /// Binds the background color property to the theme resource key, so later changes to the
        /// theme dictionary update the property.
        /// </summary>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            this.SetDynamicResource(PageSettingsLayoutViewBackgroundColorProperty, "SfPdfViewerPageLayoutViewBackgroundColor");
        }

        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        /// <summary>
        /// When enabled, the background becomes transparent, the liquid-glass padding is used and
        /// the width is 208. When disabled, the themed background and normal padding return and the
        /// width is 184.
        /// </summary>
        private void OnLiquidGlassEffectChanged(object sender, bool enabled)
        {
            if (enabled)
            {
                this.Background = Colors.Transparent;
                this.Padding = LiquidGlassConstants.DropDownLiquidGlassPadding;
                this.WidthRequest = 208;
            }
            else
            {
                this.Background = PageSettingsLayoutViewBackgroundColor;
                this.Padding = LiquidGlassConstants.DropDownNormalPadding;
                this.WidthRequest = 184;
            }
        }

        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
        }
    }
}
