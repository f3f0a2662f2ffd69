using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a container view combining a selection indicator 
    /// and a delete button for list items in the StampListView.
    /// </summary>
    internal class StampListItemView : Grid, IThemeElement
    {
        #region Fields

        private Button deleteButton;

        #endregion

        #region Bindable Properties

        /// <summary>
        /// Identifies the StampListViewDeleteButtonTextColor bindable property.
        /// </summary>
        /// 
        private static readonly BindableProperty StampListViewDeleteButtonTextColorProperty =
            BindableProperty.Create("StampListViewDeleteButtonTextColor", typeof(Color), typeof(StampListView), Color.FromArgb("#49454F"), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Identifies the StampListViewItemHoverColor bindable property.
        /// </summary>
        /// 
        private static readonly BindableProperty StampListViewItemHoverColorProperty =
            BindableProperty.Create("StampListViewItemHoverColor", typeof(Color), typeof(StampListView), Color.FromArgb("#49454F"), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Identifies the StampListViewItemPressedColor bindable property.
        /// </summary>
        /// 
        private static readonly BindableProperty StampListViewItemPressedColorProperty =
            BindableProperty.Create("StampListViewItemPressedColor", typeof(Color), typeof(StampListView), Color.FromArgb("#1C1B1E"), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Identifies the StampListViewBackgroundColor bindable property.
        /// </summary>
        /// 
        private static readonly BindableProperty StampListViewBackgroundColorProperty =
            BindableProperty.Create("StampListViewBackgroundColor", typeof(Color), typeof(StampListView), Color.FromArgb("#EEE8F4"), defaultBindingMode: BindingMode.TwoWay);

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the delete button is clicked.
        /// </summary>
        internal event EventHandler? DeleteClicked;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="StampListItemView"/> class.
        /// </summary>
        internal StampListItemView(View selectionBorder)
        {
            // Apply dynamic styles
            ApplyDynamicStyles();

            // The border is added before the button, so both share the Grid's single cell and the
            // button is drawn on top of the border.
            Children.Add(selectionBorder);

            // The button is placed at the right end, 20 wide with a 10 margin on the right. On a
            // 300-wide row it spans x = 270 to 290. Auto scaling is off, so the icon glyph stays
            // at size 16 whatever the system text size. TextColor is read from
            // StampListViewDeleteButtonTextColor once, here, and no binding links the two
            // afterwards.
            deleteButton = new Button
            {
                BackgroundColor = Colors.Transparent,
                CornerRadius = 0,
                BorderWidth = 0,
                FontFamily = "MauiMaterialAssets",
                FontSize = 16,
                FontAutoScalingEnabled = false,
                TextColor = StampListViewDeleteButtonTextColor,
                Text = "\xE70F", // Delete icon
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0),
                Padding = 0,
                WidthRequest = 20,
                IsVisible = false // Initially hidden
            };
            // The handler only forwards the click. Subscribers to DeleteClicked do the actual
            // removal.
            deleteButton.Clicked += DeleteButton_Clicked;
            Children.Add(deleteButton);

            // Add pointer gesture recognizer for hover effect
            var pointerGesture = new PointerGestureRecognizer();
            pointerGesture.PointerEntered += (s, e) =>
            {
                // While hidden, the button takes no space and gets no clicks, so delete can only
                // be reached while the pointer is over the row.
                deleteButton.IsVisible = true;
            };
            pointerGesture.PointerExited += (s, e) =>
            {
                deleteButton.IsVisible = false;
            };
            // The recognizer is attached to the whole row, so hovering anywhere on it shows the
            // button.
            GestureRecognizers.Add(pointerGesture);
        }

        private void DeleteButton_Clicked(object? sender, EventArgs e)
        {
            // The sender is this row rather than the inner button, so a handler can tell which row
            // asked to be removed.
            DeleteClicked?.Invoke(this, e);
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the Delete Button Text Color.
        /// </summary>
        internal Color StampListViewDeleteButtonTextColor
        {
            get { return (Color)GetValue(StampListViewDeleteButtonTextColorProperty); }
            set { SetValue(StampListViewDeleteButtonTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Item Hover Color.
        /// </summary>
        internal Color StampListViewItemHoverColor
        {
            get { return (Color)GetValue(StampListViewItemHoverColorProperty); }
            set { SetValue(StampListViewItemHoverColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Item Pressed Color.
        /// </summary>
        internal Color StampListViewItemPressedColor
        {
            get { return (Color)GetValue(StampListViewItemPressedColorProperty); }
            set { SetValue(StampListViewItemPressedColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Background Color.
        /// </summary>
        internal Color StampListViewBackgroundColor
        {
            get { return (Color)GetValue(StampListViewBackgroundColorProperty); }
            set { SetValue(StampListViewBackgroundColorProperty, value); }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Applies dynamic styles to the StampListItemView based on the current theme.
        /// </summary>
        void ApplyDynamicStyles()
        {
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        /// <summary>
        /// Called when the control's theme changes.
        /// </summary>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Each property follows its resource key from now on. If a key is missing, the
            // property keeps its current value, which starts as the default given to
            // BindableProperty.Create.
            SetDynamicResource(StampListViewDeleteButtonTextColorProperty, "SfPdfViewerStampListDeleteButtonColor");
            SetDynamicResource(StampListViewItemHoverColorProperty, "SfPdfViewerStampListItemMouseHoverColor");
            SetDynamicResource(StampListViewItemPressedColorProperty, "SfPdfViewerStampListItemPressedColor");
            SetDynamicResource(StampListViewBackgroundColorProperty, "SfPdfViewerStampListViewBackgroundColor");
        }

        /// <summary>
        /// Called when the common theme changes.
        /// </summary>
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        #endregion
    }
}
