using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the loading indicator for the PDF viewer.
    /// </summary>
    internal class BusyIndicator : ActivityIndicator, IThemeElement
    {
        /// <summary>
        /// The backing bindable property that defines loading indicator color
        /// </summary>
        private static readonly BindableProperty LoadingIndicatorColorProperty = BindableProperty.Create(nameof(LoadingIndicatorColor), typeof(Color), typeof(BusyIndicator), Color.FromArgb("#6750A4"), BindingMode.TwoWay);

        /// <summary>
        /// This color is used only as a fallback when Color is unset. The theme can replace it
        /// through OnControlThemeChanged.
        /// </summary>
        internal Color LoadingIndicatorColor
        {
            get { return (Color)GetValue(LoadingIndicatorColorProperty); }
            set { SetValue(LoadingIndicatorColorProperty, value); }
        }

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="BusyIndicator"/> class.
        /// </summary>
        internal BusyIndicator()
        {
            // Theme resources are registered at construction so that theme changes reach this
            // indicator.
            this.ApplyDynamicStyles();
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Invoke to show or hide the busy indicator
        /// </summary>
        /// <param name="value"></param>
        internal void CanShowBusy(bool value)
        {
            DispatcherUtils.Dispatch(this, () =>
            {
                // An explicitly set Color wins. Once Color has been filled in, later changes to
                // LoadingIndicatorColor no longer reach the spinner.
                if (this.Color == null)
                {
                    this.Color = LoadingIndicatorColor;
                }

                // Visibility and animation are switched together, so a hidden indicator never
                // keeps running.
                this.IsVisible = this.IsRunning = value;
            });
        }

        /// <summary>
        /// Apply theme dynamically
        /// </summary>
        void ApplyDynamicStyles()
        {
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme"); 
        }

        /// <summary>
        /// Called when theme get changed.
        /// </summary>
        /// <param name="oldTheme"></param>
        /// <param name="newTheme"></param>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Binds the fallback color to the theme resource key instead of copying a value, so
            // later resource changes still apply.
            SetDynamicResource(LoadingIndicatorColorProperty, "SfPdfViewerLoadingIndicatorColor");
        }

        /// <summary>
        /// Called when common theme gets changed.
        /// </summary>
        /// <param name="oldTheme"></param>
        /// <param name="newTheme"></param>
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {

        }
        #endregion Methods
    }
}
