using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.ListView;
using System.ComponentModel;
using Syncfusion.Maui.Core.Extensions;
using Syncfusion.Maui.Core.Internals;
#if MACCATALYST
using UIKit;
#endif

using Syncfusion.Maui.Themes;
using ItemTappedEventArgs = Syncfusion.Maui.ListView.ItemTappedEventArgs;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// An internal class representing the combo box form field list dialog.
    /// </summary>
    internal class ComboBoxFormFieldListDialog : Grid, IThemeElement
    {
        #region Fields

        private ComboBoxFormField comboBoxField;

        private SfListView listView;

        private Grid dialog;

        private List<FormListItem> listSource;

        private double maximumDialogHeight;

        private const double maximumListViewHeight = 500;

        private const int listItemHeight = 20;

        private const int paddingValue = 24;

        private CustomBorder dialogBorder;

        #endregion

        #region BindableProperties

        /// <summary>
        /// Identifies the <see cref="ComboBoxDialogContainerBackgroundColor"/> bindable property.
        /// </summary>
        private static readonly BindableProperty ComboBoxDialogContainerBackgroundColorProperty =
            BindableProperty.Create(nameof(ComboBoxDialogContainerBackgroundColor), typeof(Color), typeof(ComboBoxFormFieldListDialog), Color.FromArgb("#F3EDF7"), BindingMode.OneWay);
        
		/// <summary>
        /// Gets or sets a value indicating the background color to apply to the combo box dialog container.
        /// </summary>  
        internal Color ComboBoxDialogContainerBackgroundColor
        {
            get { return (Color)GetValue(ComboBoxDialogContainerBackgroundColorProperty); }
            set { SetValue(ComboBoxDialogContainerBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ComboBoxDialogContainerCornerRadius"/> bindable property.
        /// </summary>
        private static readonly BindableProperty ComboBoxDialogContainerCornerRadiusProperty =
            BindableProperty.Create(nameof(ComboBoxDialogContainerCornerRadius), typeof(double), typeof(ComboBoxFormFieldListDialog), 24d, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets a value indicating the corner radius of the combo box dialog container.
        /// </summary>  
        internal double ComboBoxDialogContainerCornerRadius
        {
            get { return (double)GetValue(ComboBoxDialogContainerCornerRadiusProperty); }
            set { SetValue(ComboBoxDialogContainerCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ComboBoxDialogListNormalBackgroundColor"/> bindable property.
        /// </summary>
        private static readonly BindableProperty ComboBoxDialogListBackgroundNormalColorProperty =
            BindableProperty.Create(nameof(ComboBoxDialogListNormalBackgroundColor), typeof(Color), typeof(ComboBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets a value indicating the background color to apply to the combo box dialog list normal item.
        /// </summary>  
        internal Color ComboBoxDialogListNormalBackgroundColor
        {
           get { return (Color)GetValue(ComboBoxDialogListBackgroundNormalColorProperty); }
           set { SetValue(ComboBoxDialogListBackgroundNormalColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ComboBoxDialogListSelectedBackgroundColor"/> bindable property.
        /// </summary>
        private static readonly BindableProperty ComboBoxDialogListBackgroundSelectedColorProperty =
            BindableProperty.Create("ComboBoxDialogListBackgroundSelectedColor", typeof(Color), typeof(ComboBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets a value indicating the background color to apply to the combo box dialog list item.
        /// </summary>  
        internal Color ComboBoxDialogListSelectedBackgroundColor
        {
            get { return (Color)GetValue(ComboBoxDialogListBackgroundSelectedColorProperty); }
            set { SetValue(ComboBoxDialogListBackgroundSelectedColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ComboBoxDialogListNormalTextColor"/> bindable property.
        /// </summary>
        private static readonly BindableProperty ComboBoxDialogListNormalTextColorProperty =
           BindableProperty.Create(nameof(ComboBoxDialogListNormalTextColor), typeof(Color), typeof(ComboBoxFormFieldListDialog), Colors.Black, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets a value indicating the foreground to apply to the combo box dialog list text.
        /// </summary>  
        internal Color ComboBoxDialogListNormalTextColor
        {
            get { return (Color)GetValue(ComboBoxDialogListNormalTextColorProperty); }
            set { SetValue(ComboBoxDialogListNormalTextColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ComboBoxDialogListSelectedTextColor"/> bindable property.
        /// </summary>
        private static readonly BindableProperty ComboBoxDialogListSelectedTextColorProperty =
            BindableProperty.Create(nameof(ComboBoxDialogListSelectedTextColor), typeof(Color), typeof(ComboBoxFormFieldListDialog), Colors.Black, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets a value indicating the foreground to apply to the combo box dialog list text.
        /// </summary>  
        internal Color ComboBoxDialogListSelectedTextColor
        {
            get { return (Color)GetValue(ComboBoxDialogListSelectedTextColorProperty); }
            set { SetValue(ComboBoxDialogListSelectedTextColorProperty, value); }
        }

        #endregion

        #region Events

        internal event EventHandler<EventArgs>? CloseRequested;

        #endregion

        #region Constructor

        internal ComboBoxFormFieldListDialog(ComboBoxFormField comboBoxField, double viewerHeight, double topToolbarHeight, double bottomToolbarHeight)
        {
            ApplyDynamicStyles();
            this.comboBoxField = comboBoxField;
            this.comboBoxField.PropertyChanged += ComboBoxField_PropertyChanged;

            var backgroundGrid = new Grid()
            {
                BackgroundColor = Colors.Black,
                Opacity = 0.5
            };
            var backgroundTap = new TapGestureRecognizer();
            backgroundTap.Tapped += BackgroundGrid_Tapped;
            backgroundGrid.GestureRecognizers.Add(backgroundTap);
            Children.Add(backgroundGrid);

            dialogBorder = new CustomBorder
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(ComboBoxDialogContainerCornerRadius) }
            };

            var dialogTap = new TapGestureRecognizer();
            dialogTap.Tapped += DialogBorder_Tapped;
            dialogBorder.GestureRecognizers.Add(dialogTap);

            dialog = new Grid
            {
                Padding = paddingValue,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 300
            };

            var listContainer = new Grid();

            listView = new SfListView();
            listView.SelectionBackground = Colors.Transparent;
            listView.ItemTapped += ListView_ItemTapped;
            this.listSource = [];
            for(int i = 0; i < comboBoxField.Items.Count(); i++)
            {
                var item = comboBoxField.Items[i];
                var isChecked = false;
                if (comboBoxField.SelectedItem != null)
                    isChecked = comboBoxField.SelectedItem.Equals(item);

                var formListItem = new FormListItem(item, isChecked);
                formListItem.PropertyChanged += FormListItem_PropertyChanged;
                this.listSource.Add(formListItem);
            }

            listView.ItemsSource = listSource;
            listView.ItemSize = 40;
            listView.ItemTemplate = new DataTemplate(() =>
            {
                var layout = new HorizontalStackLayout
                {
                    Spacing = 1,
                    HeightRequest = listItemHeight
                };

                var label = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = ComboBoxDialogListNormalTextColor,
                };

                var radioButton = new SfRadioButton
                {
                    BackgroundColor = Colors.Transparent,
                    VerticalOptions = LayoutOptions.Center,
                    UncheckedColor = ComboBoxDialogListNormalTextColor
                };

                label.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<FormListItem, string>("Title", viewModel => viewModel.Title));
                radioButton.SetBinding(SfRadioButton.IsCheckedProperty, BindingHelper.CreateBinding<FormListItem, bool>("IsChecked", viewModel => viewModel.IsChecked, (viewModel, value) => viewModel.IsChecked = value, BindingMode.TwoWay));
                radioButton.BindingContextChanged += RadioButton_BindingContextChanged;

                layout.Add(radioButton);
                layout.Add(label);

                return layout;
            });

            var listViewHeight = comboBoxField.Items.Count() * listView.ItemSize;

            maximumDialogHeight = viewerHeight - topToolbarHeight - bottomToolbarHeight - (2 * paddingValue);

            if (maximumDialogHeight > listViewHeight)
            {
                listContainer.HeightRequest = listViewHeight;
            }
            else
            {
                listContainer.HeightRequest = maximumDialogHeight;
            }

            Grid.SetRow(listContainer, 0);
            dialog.AddRowDefinition(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            listContainer.Children.Add(listView);
            dialog.Children.Add(listContainer);

            dialog.HeightRequest = listContainer.HeightRequest + (2 * paddingValue);

            ApplyDialogStyle();

            dialogBorder.Content = dialog;
            Children.Add(dialogBorder);
        }

        #endregion
        
        #region Methods

        private void ComboBoxField_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItem")
            {
                Close();
            }
        }

        private void BackgroundGrid_Tapped(object sender, TappedEventArgs e)
        {
            Close();
        }

        private void DialogBorder_Tapped(object sender, TappedEventArgs e)
        {
            // Prevent background tap when dialog content is tapped
        }

        internal void ApplyDialogStyle()
        {
            if (dialogBorder != null)
            {
                dialogBorder.BackgroundColor = ComboBoxDialogContainerBackgroundColor;
                dialogBorder.StrokeShape = new RoundRectangle { CornerRadius = ComboBoxDialogContainerCornerRadius };
            }
        }

        internal void ApplyLiquidGlassStyle()
        {
            if (dialogBorder != null)
            {
                dialogBorder.BackgroundColor = Colors.Transparent;
                dialogBorder.StrokeShape = new RoundRectangle { CornerRadius = LiquidGlassConstants.DialogCornerRadius };
            }
        }

        private void RadioButton_BindingContextChanged(object? sender, EventArgs e)
        {
            if (sender is SfRadioButton radioButton && radioButton.BindingContext is FormListItem formListItem) {
                radioButton.SetAccessibility(formListItem.Title);
            }
        }

        private void FormListItem_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is FormListItem item && item.IsChecked)
            {
                foreach (var listItem in listSource)
                {
                    if (listItem != item)
                    {
                        listItem.IsChecked = false;
                    }
                    else
                    {
                        listView.CurrentItem = listItem;
                    }
                }

                if (comboBoxField != null)
                {
                    comboBoxField.SelectedItem = item.Title;
                }
            }
        }

        private void ListView_ItemTapped(object? sender, ItemTappedEventArgs e)
        {
            if (e.DataItem is FormListItem formListItem)
            {
                formListItem.IsChecked = true;
                if (comboBoxField != null)
                {
                    comboBoxField.SelectedItem = formListItem.Title;
                }

                Close();
            }
        }
      
        private void Close()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void ApplyDynamicStyles()
        {
            this.InitializeThemeResources("SfPdfViewerTheme");
        }

        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            this.SetDynamicResource(ComboBoxDialogContainerBackgroundColorProperty, "SfPdfViewerNormalDialogBackgroundColor");
            this.SetDynamicResource(ComboBoxDialogContainerCornerRadiusProperty, "SfPdfViewerNormalDialogCornerRadius");
            this.SetDynamicResource(ComboBoxDialogListNormalTextColorProperty, "SfPdfViewerNormalDialogListTextColor");
            this.SetDynamicResource(ComboBoxDialogListSelectedTextColorProperty, "SfPdfViewerSelectedDialogListTextColor");
        }

        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
            // Common theme changes are not handled by this class so left empty
        }

        internal void SetLiquidGlassEffect(bool isEnableEffect)
        {
        }
        #endregion
    }

    internal class FormListItem : INotifyPropertyChanged
    {
        private bool isChecked;

        public string Title { get; set; }
        public FormListItem(string title, bool isChecked)
        {
            Title = title;
            this.isChecked = isChecked;
        }

        public bool IsChecked
        {
            get => isChecked;

            set
            {
                isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
