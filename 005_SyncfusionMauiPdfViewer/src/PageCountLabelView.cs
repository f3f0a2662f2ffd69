using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Themes;


namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a view that is used to show the current page number of the document when navigation is initiated.
    /// </summary>
    internal class PageCountLabelView : Border, IThemeElement
    {
        /// <summary>
        /// Holds the page dialog grid container.
        /// </summary>
        Grid pageDialogGrid;
        
        /// <summary>
        /// Holds the page number label.
        /// </summary>
        Label pageNumberLabel;

        /// <summary>
        /// Holds the page count label.
        /// </summary>
        Label pageCountLabel;

        /// <summary>
        /// These defaults apply until the theme resources set in OnControlThemeChanged resolve.
        /// </summary>
        private static readonly BindableProperty PageCountLabelBackgroundColorProperty = BindableProperty.Create(nameof(PageCountLabelBackgroundColor), typeof(Color), typeof(PageCountLabelView), Color.FromArgb("#393D47"), BindingMode.OneWay, null, null, null);
        private static readonly BindableProperty PageCountLabelTextColorProperty = BindableProperty.Create(nameof(PageCountLabelTextColor), typeof(Color), typeof(PageCountLabelView), Color.FromArgb("#F4EFF4"), BindingMode.OneWay, null, null, null);

        /// <summary>
        /// Initializes a new instance of the <see cref="PageCountLabelView"/> class.
        /// </summary>
        internal PageCountLabelView()
        {
            // This runs before InitializeComponent because the labels and divider copy
            // PageCountLabelTextColor once when created. They are not bound to it, so a later
            // change to the property does not reach them.
            ApplyDynamicStyles();

            this.InitializeComponent();
            Content = pageDialogGrid;

            HeightRequest = 64;
            WidthRequest = 70;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;
            // This is also a one-time copy. A theme change updates the property but not this
            // background.
            BackgroundColor = PageCountLabelBackgroundColor;

            StrokeShape = new RoundRectangle { CornerRadius = 4 };
        }

        /// <summary>
        /// The rows take 30 + 5 + 20 = 55, and with 3 of padding at top and bottom that makes 61,
        /// which fits inside the 64 height request.
        /// </summary>
        private void InitializeComponent()
        {
            pageDialogGrid = new Grid
            {
                Padding = 3,
                HeightRequest = 64,
                WidthRequest = 70,
                RowDefinitions = 
                {
                    new RowDefinition(30),
                    new RowDefinition(5),
                    new RowDefinition(20),
                }
            };
            pageNumberLabel = new Label
            {
                TextColor = PageCountLabelTextColor,
                FontSize = 20,
                FontAutoScalingEnabled = false,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            pageDialogGrid.Add(pageNumberLabel, 0, 0);

            pageDialogGrid.Add(new BoxView
            {
                BackgroundColor = PageCountLabelTextColor,
                HeightRequest = 1,
                WidthRequest = 38,
                HorizontalOptions = LayoutOptions.FillAndExpand
            }, 0, 1);

            pageCountLabel = new Label
            {
                FontSize = 16,
                FontAutoScalingEnabled = false,
                TextColor = PageCountLabelTextColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            pageDialogGrid.Add(pageCountLabel, 0, 2);
        }

        /// <summary>
        /// Sets the page number label text.
        /// </summary>
        /// <param name="pageNumber">The current page number.</param>
        public void SetPageNumberLabelText(int pageNumber)
        {
            if (pageNumberLabel != null)
            {
                pageNumberLabel.Text = Convert.ToString(pageNumber);
            }
        }

        /// <summary>
        /// Sets the page count label text.
        /// </summary>
        /// <param name="pageCount">The total page count.</param>
        public void SetPageCountLabelText(int pageCount)
        {
            if (pageCountLabel != null)
            {
                // For a page count of 12 this shows the localized "of" followed by a space and 12.
                pageCountLabel.Text = SfPdfViewerResources.GetLocalizedString("of") + " " + Convert.ToString(pageCount);
            }
        }

        #region Binding Properties

        /// <summary>
        /// Holds the background color of the page count label.
        /// </summary>
        internal Color PageCountLabelBackgroundColor
        {
            get
            {
                return (Color)GetValue(PageCountLabelBackgroundColorProperty);
            }

            set
            {
                SetValue(PageCountLabelBackgroundColorProperty, value);
            }
        }

        /// <summary>
        /// Holds the text color of the page count label.
        /// </summary>
        internal Color PageCountLabelTextColor
        {
            get
            {
                return (Color)GetValue(PageCountLabelTextColorProperty);
            }

            set
            {
                SetValue(PageCountLabelTextColorProperty, value);
            }
        }

        #endregion

        #region Theme
        private void ApplyDynamicStyles()
        {
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // These dynamic resources keep the two properties following the active theme.
            SetDynamicResource(PageCountLabelBackgroundColorProperty, "SfPdfViewerPageCountLabelBackgroundColor");
            SetDynamicResource(PageCountLabelTextColorProperty, "SfPdfViewerPageCountLabelTextColor");
        }
        public void OnCommonThemeChanged(string oldTheme, string newTheme) { }
        #endregion
    }
}
