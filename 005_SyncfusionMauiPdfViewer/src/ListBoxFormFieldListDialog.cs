/*
 * Shows a picker for a PDF list box form field: a half-transparent black overlay covers the
 * viewer, and a rounded, bordered card holds a scrollable list of the field's items plus Cancel
 * and OK buttons. The constructor copies the field's Items into FormListItem view models, marking
 * those found in SelectedItems. It renders each item as a check box row when the field is
 * multi-select and as a radio button row otherwise. Taps and two-way bindings change the view
 * models, and FormListItem_PropertyChanged keeps a single-select list to one checked item. OK
 * writes the checked titles back to the field's SelectedItems, and both buttons end in Close,
 * which only raises CloseRequested, so the owner must remove the dialog. Colors, radii and sizes
 * come from bindable properties tied to theme resources, and ApplyDialogStyles or
 * ApplyLiquidGlassStyle copies them onto the buttons and border.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Derives from Grid, so the overlay and the dialog card share the single default cell and
    /// stack in the order they are added; it implements IThemeElement through OnControlThemeChanged
    /// and OnCommonThemeChanged below.
    /// </summary>
    internal class ListBoxFormFieldListDialog : Grid, IThemeElement
    {
        #region Internal Events

        /// <summary>
        /// Event raised when the dialog requests to be closed.
        /// </summary>
        internal event EventHandler<EventArgs>? CloseRequested;

        #endregion

        #region Bindable Properties

        /// <summary>
        /// Gets or sets the background color for the dialog container.
        /// </summary>
        internal Color ListBoxDialogContainerBackgroundColor
        {
            // Like every property in this region, this only reads and writes the bindable store.
            // None of these properties was created with a change callback, so a new value reaches
            // the buttons or border only when ApplyDialogStyles runs again, or, for list colors,
            // when a row view is built or its IsChecked changes.
            get { return (Color)GetValue(ListBoxDialogContainerBackgroundColorProperty); }
            set { SetValue(ListBoxDialogContainerBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the corner radius for the dialog container.
        /// </summary>
        internal double ListBoxDialogContainerCornerRadius
        {
            // Read as a double and turned into a uniform CornerRadius for the RoundRectangle, so
            // all four corners share the value; the default is 24.
            get { return (double)GetValue(ListBoxDialogContainerCornerRadiusProperty); }
            set { SetValue(ListBoxDialogContainerCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the normal text color for the list box dialog.
        /// </summary>
        internal Color ListBoxDialogListNormalTextColor
        {
            // Applied to a row's label when its control is unchecked, both when the row template
            // builds the view and in RadioButton_PropertyChanged.
            get { return (Color)GetValue(ListBoxDialogListNormalTextColorProperty); }
            set { SetValue(ListBoxDialogListNormalTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected text color for the list box dialog.
        /// </summary>
        internal Color ListBoxDialogListSelectedTextColor
        {
            // Applied to a row's label when that row's control is already checked at the moment
            // the template builds the view.
            get { return (Color)GetValue(ListBoxDialogListSelectedTextColorProperty); }
            set { SetValue(ListBoxDialogListSelectedTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the normal checkbox color for the list box dialog.
        /// </summary>
        internal Color ListBoxDialogListNormalCheckBoxColor
        {
            // Color given to an unchecked check box, both when the row is built and after
            // IsChecked changes back to false.
            get { return (Color)GetValue(ListBoxDialogListNormalCheckBoxColorProperty); }
            set { SetValue(ListBoxDialogListNormalCheckBoxColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected checkbox color for the list box dialog.
        /// </summary>
        internal Color ListBoxDialogListSelectedCheckBoxColor
        {
            // Read only through GetCheckBoxSelectedColor, which every checked-state coloring in
            // this class calls.
            get { return (Color)GetValue(ListBoxDialogListSelectedCheckBoxColorProperty); }
            set { SetValue(ListBoxDialogListSelectedCheckBoxColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button normal text color.
        /// </summary>
        internal Color OkButtonTextColor
        {
            // The OK button's state-specific properties (text, border, border thickness and
            // background for the normal, hover, pressed and disabled states) are copied one-to-one
            // onto the matching MaterialTextButton members in ApplyDialogStyles.
            get { return (Color)GetValue(OkButtonTextColorProperty); }
            set { SetValue(OkButtonTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button hover text color.
        /// </summary>
        internal Color OkButtonHoverTextColor
        {
            get { return (Color)GetValue(OkButtonHoverTextColorProperty); }
            set { SetValue(OkButtonHoverTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button pressed text color.
        /// </summary>
        internal Color OkButtonPressedTextColor
        {
            get { return (Color)GetValue(OkButtonPressedTextColorProperty); }
            set { SetValue(OkButtonPressedTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button disabled text color.
        /// </summary>
        internal Color OkButtonDisabledTextColor
        {
            get { return (Color)GetValue(OkButtonDisabledTextColorProperty); }
            set { SetValue(OkButtonDisabledTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button normal border color.
        /// </summary>
        internal Color OkButtonBorderColor
        {
            get { return (Color)GetValue(OkButtonBorderColorProperty); }
            set { SetValue(OkButtonBorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button hover border color.
        /// </summary>
        internal Color OkButtonHoverBorderColor
        {
            get { return (Color)GetValue(OkButtonHoverBorderColorProperty); }
            set { SetValue(OkButtonHoverBorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button pressed border color.
        /// </summary>
        internal Color OkButtonPressedBorderColor
        {
            get { return (Color)GetValue(OkButtonPressedBorderColorProperty); }
            set { SetValue(OkButtonPressedBorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button disabled border color.
        /// </summary>
        internal Color OkButtonDisabledBorderColor
        {
            get { return (Color)GetValue(OkButtonDisabledBorderColorProperty); }
            set { SetValue(OkButtonDisabledBorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button normal border thickness.
        /// </summary>
        internal double OkButtonBorderThickness
        {
            // Every OK border thickness defaults to 0, so by default the OK button's border has
            // zero width in all states.
            get { return (double)GetValue(OkButtonBorderThicknessProperty); }
            set { SetValue(OkButtonBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button hover border thickness.
        /// </summary>
        internal double OkButtonHoverBorderThickness
        {
            get { return (double)GetValue(OkButtonHoverBorderThicknessProperty); }
            set { SetValue(OkButtonHoverBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button pressed border thickness.
        /// </summary>
        internal double OkButtonPressedBorderThickness
        {
            get { return (double)GetValue(OkButtonPressedBorderThicknessProperty); }
            set { SetValue(OkButtonPressedBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button disabled border thickness.
        /// </summary>
        internal double OkButtonDisabledBorderThickness
        {
            get { return (double)GetValue(OkButtonDisabledBorderThicknessProperty); }
            set { SetValue(OkButtonDisabledBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button background color.
        /// </summary>
        internal Color OkButtonBackgroundColor
        {
            get { return (Color)GetValue(OkButtonBackgroundColorProperty); }
            set { SetValue(OkButtonBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button hover background color.
        /// </summary>
        internal Color OkButtonHoverBackgroundColor
        {
            get { return (Color)GetValue(OkButtonHoverBackgroundColorProperty); }
            set { SetValue(OkButtonHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button pressed background color.
        /// </summary>
        internal Color OkButtonPressedBackgroundColor
        {
            get { return (Color)GetValue(OkButtonPressedBackgroundColorProperty); }
            set { SetValue(OkButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button disabled background color.
        /// </summary>
        internal Color OkButtonDisabledBackgroundColor
        {
            get { return (Color)GetValue(OkButtonDisabledBackgroundColorProperty); }
            set { SetValue(OkButtonDisabledBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button font size.
        /// </summary>
        internal double OkButtonFontSize
        {
            // Only NormalFontSize is set from this value; the button is first created with
            // FontSize 14 in CreateTextButton.
            get { return (double)GetValue(OkButtonFontSizeProperty); }
            set { SetValue(OkButtonFontSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OK button corner radius.
        /// </summary>
        internal double OkButtonCornerRadius
        {
            // Also reused by ApplyLiquidGlassStyle for the OK button, while that method gives the
            // Cancel button a fixed radius of 20.
            get { return (double)GetValue(OkButtonCornerRadiusProperty); }
            set { SetValue(OkButtonCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button normal text color.
        /// </summary>
        internal Color CancelButtonTextColor
        {
            // The Cancel button properties mirror the OK set and are copied onto the Cancel
            // MaterialTextButton in ApplyDialogStyles.
            get { return (Color)GetValue(CancelButtonTextColorProperty); }
            set { SetValue(CancelButtonTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button hover text color.
        /// </summary>
        internal Color CancelButtonHoverTextColor
        {
            get { return (Color)GetValue(CancelButtonHoverTextColorProperty); }
            set { SetValue(CancelButtonHoverTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button pressed text color.
        /// </summary>
        internal Color CancelButtonPressedTextColor
        {
            get { return (Color)GetValue(CancelButtonPressedTextColorProperty); }
            set { SetValue(CancelButtonPressedTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button disabled text color.
        /// </summary>
        internal Color CancelButtonDisabledTextColor
        {
            get { return (Color)GetValue(CancelButtonDisabledTextColorProperty); }
            set { SetValue(CancelButtonDisabledTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button normal border color.
        /// </summary>
        internal Color CancelButtonBorderColor
        {
            get { return (Color)GetValue(CancelButtonBorderColorProperty); }
            set { SetValue(CancelButtonBorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button hover border color.
        /// </summary>
        internal Color CancelButtonHoverBorderColor
        {
            get { return (Color)GetValue(CancelButtonHoverBorderColorProperty); }
            set { SetValue(CancelButtonHoverBorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button pressed border color.
        /// </summary>
        internal Color CancelButtonPressedBorderColor
        {
            get { return (Color)GetValue(CancelButtonPressedBorderColorProperty); }
            set { SetValue(CancelButtonPressedBorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button disabled border color.
        /// </summary>
        internal Color CancelButtonDisabledBorderColor
        {
            get { return (Color)GetValue(CancelButtonDisabledBorderColorProperty); }
            set { SetValue(CancelButtonDisabledBorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button normal border thickness.
        /// </summary>
        internal double CancelButtonBorderThickness
        {
            get { return (double)GetValue(CancelButtonBorderThicknessProperty); }
            set { SetValue(CancelButtonBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button hover border thickness.
        /// </summary>
        internal double CancelButtonHoverBorderThickness
        {
            get { return (double)GetValue(CancelButtonHoverBorderThicknessProperty); }
            set { SetValue(CancelButtonHoverBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button pressed border thickness.
        /// </summary>
        internal double CancelButtonPressedBorderThickness
        {
            get { return (double)GetValue(CancelButtonPressedBorderThicknessProperty); }
            set { SetValue(CancelButtonPressedBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button disabled border thickness.
        /// </summary>
        internal double CancelButtonDisabledBorderThickness
        {
            get { return (double)GetValue(CancelButtonDisabledBorderThicknessProperty); }
            set { SetValue(CancelButtonDisabledBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button background color.
        /// </summary>
        internal Color CancelButtonBackgroundColor
        {
            get { return (Color)GetValue(CancelButtonBackgroundColorProperty); }
            set { SetValue(CancelButtonBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button hover background color.
        /// </summary>
        internal Color CancelButtonHoverBackgroundColor
        {
            get { return (Color)GetValue(CancelButtonHoverBackgroundColorProperty); }
            set { SetValue(CancelButtonHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button pressed background color.
        /// </summary>
        internal Color CancelButtonPressedBackgroundColor
        {
            get { return (Color)GetValue(CancelButtonPressedBackgroundColorProperty); }
            set { SetValue(CancelButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button disabled background color.
        /// </summary>
        internal Color CancelButtonDisabledBackgroundColor
        {
            get { return (Color)GetValue(CancelButtonDisabledBackgroundColorProperty); }
            set { SetValue(CancelButtonDisabledBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button font size.
        /// </summary>
        internal double CancelButtonFontSize
        {
            get { return (double)GetValue(CancelButtonFontSizeProperty); }
            set { SetValue(CancelButtonFontSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Cancel button corner radius.
        /// </summary>
        internal double CancelButtonCornerRadius
        {
            // Not read by ApplyLiquidGlassStyle, which sets the Cancel button's radius to 20
            // directly.
            get { return (double)GetValue(CancelButtonCornerRadiusProperty); }
            set { SetValue(CancelButtonCornerRadiusProperty, value); }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Each default below is the value in effect until OnControlThemeChanged links the property
        /// to a theme resource key with SetDynamicResource. All these fields are private, so other
        /// code reaches them only through the internal wrapper properties.
        /// </summary>
        private static readonly BindableProperty ListBoxDialogContainerBackgroundColorProperty =
            BindableProperty.Create(nameof(ListBoxDialogContainerBackgroundColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromArgb("#F3EDF7"), BindingMode.OneWay);

        /// <summary>
        /// The default radius of 24 is read once in the constructor's RoundRectangle and again in
        /// ApplyDialogStyles.
        /// </summary>
        private static readonly BindableProperty ListBoxDialogContainerCornerRadiusProperty =
            BindableProperty.Create(nameof(ListBoxDialogContainerCornerRadius), typeof(double), typeof(ListBoxFormFieldListDialog), 24d, BindingMode.OneWay);

        private static readonly BindableProperty ListBoxDialogListNormalTextColorProperty =
            BindableProperty.Create(nameof(ListBoxDialogListNormalTextColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Black, BindingMode.OneWay);

        private static readonly BindableProperty ListBoxDialogListSelectedTextColorProperty =
            BindableProperty.Create(nameof(ListBoxDialogListSelectedTextColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Black, BindingMode.OneWay);

        private static readonly BindableProperty ListBoxDialogListNormalCheckBoxColorProperty =
            BindableProperty.Create(nameof(ListBoxDialogListNormalCheckBoxColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Black, BindingMode.OneWay);

        private static readonly BindableProperty ListBoxDialogListSelectedCheckBoxColorProperty =
            BindableProperty.Create(nameof(ListBoxDialogListSelectedCheckBoxColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Black, BindingMode.OneWay);

        /// <summary>
        /// OK and Cancel share the same default text, hover and pressed colors, so without a theme
        /// the two buttons look alike.
        /// </summary>
        private static readonly BindableProperty OkButtonTextColorProperty =
            BindableProperty.Create(nameof(OkButtonTextColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgb(103, 80, 164), BindingMode.OneWay);

        private static readonly BindableProperty OkButtonHoverTextColorProperty =
            BindableProperty.Create(nameof(OkButtonHoverTextColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgb(103, 80, 164), BindingMode.OneWay);

        private static readonly BindableProperty OkButtonPressedTextColorProperty =
            BindableProperty.Create(nameof(OkButtonPressedTextColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgb(103, 80, 164), BindingMode.OneWay);

        /// <summary>
        /// Color.FromRgba with int arguments takes each channel, alpha included, on a 0 to 255
        /// scale.
        /// </summary>
        private static readonly BindableProperty OkButtonDisabledTextColorProperty =
            BindableProperty.Create(nameof(OkButtonDisabledTextColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgba(28, 27, 31, 97), BindingMode.OneWay);

        private static readonly BindableProperty OkButtonBorderColorProperty =
            BindableProperty.Create(nameof(OkButtonBorderColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        private static readonly BindableProperty OkButtonHoverBorderColorProperty =
            BindableProperty.Create(nameof(OkButtonHoverBorderColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        private static readonly BindableProperty OkButtonPressedBorderColorProperty =
            BindableProperty.Create(nameof(OkButtonPressedBorderColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        private static readonly BindableProperty OkButtonDisabledBorderColorProperty =
            BindableProperty.Create(nameof(OkButtonDisabledBorderColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        private static readonly BindableProperty OkButtonBorderThicknessProperty =
            BindableProperty.Create(nameof(OkButtonBorderThickness), typeof(double), typeof(ListBoxFormFieldListDialog), 0d, BindingMode.OneWay);

        private static readonly BindableProperty OkButtonHoverBorderThicknessProperty =
            BindableProperty.Create(nameof(OkButtonHoverBorderThickness), typeof(double), typeof(ListBoxFormFieldListDialog), 0d, BindingMode.OneWay);

        private static readonly BindableProperty OkButtonPressedBorderThicknessProperty =
            BindableProperty.Create(nameof(OkButtonPressedBorderThickness), typeof(double), typeof(ListBoxFormFieldListDialog), 0d, BindingMode.OneWay);

        private static readonly BindableProperty OkButtonDisabledBorderThicknessProperty =
            BindableProperty.Create(nameof(OkButtonDisabledBorderThickness), typeof(double), typeof(ListBoxFormFieldListDialog), 0d, BindingMode.OneWay);

        private static readonly BindableProperty OkButtonBackgroundColorProperty =
            BindableProperty.Create(nameof(OkButtonBackgroundColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        /// <summary>
        /// Hover and pressed backgrounds reuse the text color's channels with small alpha values,
        /// 20 and 31 out of 255, giving a faint fill only while the button is hovered or pressed
        /// over its transparent resting background.
        /// </summary>
        private static readonly BindableProperty OkButtonHoverBackgroundColorProperty =
            BindableProperty.Create(nameof(OkButtonHoverBackgroundColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgba(103,80,164,20), BindingMode.OneWay);

        private static readonly BindableProperty OkButtonPressedBackgroundColorProperty =
            BindableProperty.Create(nameof(OkButtonPressedBackgroundColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgba(103,80,164,31), BindingMode.OneWay);

        private static readonly BindableProperty OkButtonDisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(OkButtonDisabledBackgroundColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        /// <summary>
        /// 14 matches the FontSize that CreateTextButton sets when building the button.
        /// </summary>
        private static readonly BindableProperty OkButtonFontSizeProperty =
            BindableProperty.Create(nameof(OkButtonFontSize), typeof(double), typeof(ListBoxFormFieldListDialog), 14d, BindingMode.OneWay);

        private static readonly BindableProperty OkButtonCornerRadiusProperty =
            BindableProperty.Create(nameof(OkButtonCornerRadius), typeof(double), typeof(ListBoxFormFieldListDialog), 20d, BindingMode.OneWay);

        /// <summary>
        /// The Cancel defaults repeat the OK defaults value for value.
        /// </summary>
        private static readonly BindableProperty CancelButtonTextColorProperty =
            BindableProperty.Create(nameof(CancelButtonTextColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgb(103, 80, 164), BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonHoverTextColorProperty =
            BindableProperty.Create(nameof(CancelButtonHoverTextColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgb(103, 80, 164), BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonPressedTextColorProperty =
            BindableProperty.Create(nameof(CancelButtonPressedTextColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgb(103, 80, 164), BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonDisabledTextColorProperty =
            BindableProperty.Create(nameof(CancelButtonDisabledTextColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgba(28, 27, 31,97), BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonBorderColorProperty =
            BindableProperty.Create(nameof(CancelButtonBorderColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonHoverBorderColorProperty =
            BindableProperty.Create("CancelButtonHoverBorder", typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonPressedBorderColorProperty =
            BindableProperty.Create(nameof(CancelButtonPressedBorderColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonDisabledBorderColorProperty =
            BindableProperty.Create(nameof(CancelButtonDisabledBorderColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonBorderThicknessProperty =
            BindableProperty.Create(nameof(CancelButtonBorderThickness), typeof(double), typeof(ListBoxFormFieldListDialog), 0d, BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonHoverBorderThicknessProperty =
            BindableProperty.Create(nameof(CancelButtonHoverBorderThickness), typeof(double), typeof(ListBoxFormFieldListDialog), 0d, BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonPressedBorderThicknessProperty =
            BindableProperty.Create(nameof(CancelButtonPressedBorderThickness), typeof(double), typeof(ListBoxFormFieldListDialog), 0d, BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonDisabledBorderThicknessProperty =
            BindableProperty.Create(nameof(CancelButtonDisabledBorderThickness), typeof(double), typeof(ListBoxFormFieldListDialog), 0d, BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonBackgroundColorProperty =
            BindableProperty.Create(nameof(CancelButtonBackgroundColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonHoverBackgroundColorProperty =
            BindableProperty.Create(nameof(CancelButtonHoverBackgroundColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgba(103, 80, 164, 20), BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonPressedBackgroundColorProperty =
            BindableProperty.Create(nameof(CancelButtonPressedBackgroundColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Color.FromRgba(103, 80, 164, 31), BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonDisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(CancelButtonDisabledBackgroundColor), typeof(Color), typeof(ListBoxFormFieldListDialog), Colors.Transparent, BindingMode.OneWay);

        private static readonly BindableProperty CancelButtonFontSizeProperty =
            BindableProperty.Create(nameof(CancelButtonFontSize), typeof(double), typeof(ListBoxFormFieldListDialog), 14d, BindingMode.OneWay);

        /// <summary>
        /// The Cancel corner radius default of 20 equals the fixed radius that
        /// ApplyLiquidGlassStyle uses.
        /// </summary>
        private static readonly BindableProperty CancelButtonCornerRadiusProperty =
            BindableProperty.Create(nameof(CancelButtonCornerRadius), typeof(double), typeof(ListBoxFormFieldListDialog), 20d, BindingMode.OneWay);

        #endregion

        #region Fields
        /// <summary>
        /// Built in CreateOptions from ExecuteOkCommand and CanExecuteOkCommand and bound to the OK
        /// button; being internal, it lets other code run the OK path without a tap.
        /// </summary>
        internal Command OKCommand;
        /// <summary>
        /// Set from the constructor argument; the handlers check it for null before reading
        /// IsMultiSelect, and ExecuteOkCommand just closes when it is null.
        /// </summary>
        private ListBoxFormField? listBoxField;
        private SfListView listView;
        /// <summary>
        /// One FormListItem per entry of the field's Items, in the same order; it is the list's
        /// ItemsSource and the source that OK reads checked states from.
        /// </summary>
        private List<FormListItem> listSource;
        private Border dialogBorder;
        /// <summary>
        /// Inner grid with a star row for the list and a 40-high row for the buttons; the border
        /// wraps it.
        /// </summary>
        private CustomGrid dialog;
        private MaterialButton okButton;
        private MaterialButton cancelButton;
        private HorizontalStackLayout buttonStack;
        /// <summary>
        /// Height request for each row's HorizontalStackLayout, smaller than the list's ItemSize of
        /// 40 that the height math uses.
        /// </summary>
        private const int listItemHeight = 20;
        /// <summary>
        /// Dialog padding on every side; it is subtracted twice in the maximum-height math and
        /// added twice to the dialog height.
        /// </summary>
        private const int paddingValue = 24;
        /// <summary>
        /// Prefix for the buttons' AutomationId values, giving ListBoxDialogCancelButton and
        /// ListBoxDialogOkButton.
        /// </summary>
        private string name = "ListBoxDialog";
        /// <summary>
        /// Space left for the list once the toolbars, the button row and both paddings are taken
        /// from the viewer height.
        /// </summary>
        private double maximumDialogHeight;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the whole view tree in a fixed order: theme resources, overlay, list and item
        /// template, buttons, height limits, dialog grid, and finally the border, which is styled
        /// and then added last so it sits above the overlay.
        /// </summary>
        internal ListBoxFormFieldListDialog(ListBoxFormField listBoxField, double viewerHeight, double topToolbarHeight, double bottomToolbarHeight)
        {
            // Runs first, so theme resources are initialized before any styled property is read
            // further down.
            ApplyDynamicStyles();
            this.listBoxField = listBoxField;

            // Background overlay
            Grid overlay = new Grid();
            // Added as the first child, so it lies under the dialog border; with no row or column
            // set it fills the whole grid, and 0.5 opacity dims the viewer behind it.
            overlay.BackgroundColor = Colors.Black;
            overlay.Opacity = 0.5;
            Children.Add(overlay);

            // Main dialog items
            listView = new SfListView();
            // A transparent selection background leaves the check box or radio button as the only
            // visible sign of selection.
            listView.SelectionBackground = Colors.Transparent;
            // Taps are handled in ListView_ItemTapped rather than through the list's own
            // selection, so tapping anywhere on a row updates that row's FormListItem.
            listView.ItemTapped += ListView_ItemTapped;
            listSource = new List<FormListItem>();
            // Each item becomes one FormListItem, marked checked when SelectedItems contains it.
            // Example: Items A, B, C with SelectedItems {B} give rows A unchecked, B checked, C
            // unchecked. Duplicate values in Items produce separate rows with the same checked
            // state.
            for (int i = 0; i < listBoxField.Items.Count(); i++)
            {
                var item = listBoxField.Items[i];
                var isChecked = false;
                // When SelectedItems is null, every row starts unchecked.
                if (listBoxField.SelectedItems != null)
                {
                    isChecked = listBoxField.SelectedItems.Contains(item);
                }
                var viewmodel = new FormListItem(item, isChecked);
                // The handler is attached after the item is built, so the initial checked state
                // taken from SelectedItems does not run FormListItem_PropertyChanged and does not
                // set listView.CurrentItem.
                viewmodel.PropertyChanged += FormListItem_PropertyChanged;
                listSource.Add(viewmodel);
            }
            listView.ItemsSource = listSource;
            // ItemSize 40 is also the per-item height used below to size the list area.
            listView.ItemSize = 40;
            // The template builds one row: a check box or a radio button, followed by a label
            // bound to Title.
            listView.ItemTemplate = new DataTemplate(() =>
            {
                HorizontalStackLayout horizontalStack = new HorizontalStackLayout();
                horizontalStack.HeightRequest = listItemHeight;
                Label label = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // IsMultiSelect is read each time a row is built, so the control type follows the
                // field's mode at that moment.
                if (listBoxField.IsMultiSelect)
                {
                    CheckBox checkBox = new CheckBox
                    {
                        BackgroundColor = Colors.Transparent
                    };
                    // The two-way binding keeps the check box and FormListItem.IsChecked in step,
                    // so ticking the box directly or toggling the model from ListView_ItemTapped
                    // shows up on both sides.
                    checkBox.SetBinding(CheckBox.IsCheckedProperty, BindingHelper.CreateBinding<FormListItem, bool>("IsChecked", viewModel => viewModel.IsChecked, (viewModel, value) => viewModel.IsChecked = value, BindingMode.TwoWay));
                    // These handlers are attached to each created check box: one sets
                    // accessibility text when an item is bound, the other recolors the box when
                    // IsChecked changes.
                    checkBox.BindingContextChanged += CheckBox_BindingContextChanged;
                    checkBox.PropertyChanged += CheckBox_PropertyChanged;
                    // The colors here reflect IsChecked as it stands when the view is built; later
                    // changes go through CheckBox_PropertyChanged, which recolors only the box and
                    // leaves the label's color as set here.
                    if (checkBox.IsChecked)
                    {
                        checkBox.Color = GetCheckBoxSelectedColor();
                        label.TextColor = ListBoxDialogListSelectedTextColor;
                    }
                    else
                    {
                        checkBox.Color = ListBoxDialogListNormalCheckBoxColor;

                        label.TextColor = ListBoxDialogListNormalTextColor;
                    }
                    horizontalStack.Add(checkBox);
                }
                else
                {
                    RadioButton radioButton = new RadioButton
                    {
                        BackgroundColor = Colors.Transparent,
                        VerticalOptions = LayoutOptions.Center,
                    };
                    // No GroupName is set, and each radio button sits in its own row layout, so
                    // keeping a single choice relies on FormListItem_PropertyChanged clearing the
                    // other items.
                    radioButton.BindingContextChanged += RadioButton_BindingContextChanged;
                    radioButton.SetBinding(RadioButton.IsCheckedProperty, BindingHelper.CreateBinding<FormListItem, bool>("IsChecked", viewModel => viewModel.IsChecked, (viewModel, value) => viewModel.IsChecked = value, BindingMode.TwoWay));
                    radioButton.PropertyChanged += RadioButton_PropertyChanged;
                    // Only the label's color depends on the initial state; the radio button keeps
                    // its own colors.
                    if (radioButton.IsChecked)
                    {
                        label.TextColor = ListBoxDialogListSelectedTextColor;
                    }
                    else
                    {
                        label.TextColor = ListBoxDialogListNormalTextColor;
                    }
                    horizontalStack.Add(radioButton);
                }
                // Title is bound one-way from the model and is also the value written back to the
                // field on OK.
                label.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<FormListItem, string>("Title", viewModel => viewModel.Title));
                horizontalStack.Add(label);
                return horizontalStack;
            });

            // 40 matches the height of the dialog's second row and is used in both the
            // maximum-height and the total-height math.
            buttonStack = new HorizontalStackLayout { HeightRequest = 40, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.End };

            // CreateOptions returns Cancel then OK, so with End alignment Cancel sits to the left
            // of OK at the trailing edge.
            foreach (var item in CreateOptions())
            {
                item.HorizontalOptions = LayoutOptions.End;

                buttonStack.Children.Add(item);
            }
            // Row 1 is the fixed 40-high button row of the dialog grid defined below; the row can
            // be assigned before the child is added.
            SetRow((IView)buttonStack, 1);

            Grid content = new Grid();
            // The natural list height is the item count times ItemSize, and the list area takes
            // that or the maximum, whichever is smaller. Example: viewer 800, toolbars 56 and 56,
            // button row 40 and padding 24 × 2 give 800 − 56 − 56 − 40 − 48 = 600. Five items need
            // 200, so the list is 200 high; twenty items need 800, are capped at 600, and the list
            // scrolls.
            var totalDialogHeight = listBoxField.Items.Count() * listView.ItemSize;
            maximumDialogHeight = viewerHeight - topToolbarHeight - bottomToolbarHeight - buttonStack.HeightRequest - (paddingValue * 2);
            // A maximum at or below zero, from a very short viewer, is passed on to HeightRequest
            // unchanged.
            if (maximumDialogHeight > totalDialogHeight)
            {
                content.HeightRequest = totalDialogHeight;
            }
            else
            {
                content.HeightRequest = maximumDialogHeight;
            }

            // Row 0 is the star-sized row, so the list content takes the height left after the
            // 40-high button row.
            SetRow((IView)content, 0);
            dialog = new CustomGrid();
            // The 24 padding on each side is counted in the dialog height below; the width is
            // fixed at 300 whatever the item text, and labels do not wrap.
            dialog.Padding = new Thickness(paddingValue);
            dialog.HorizontalOptions = LayoutOptions.Center;
            dialog.VerticalOptions = LayoutOptions.Center;
            dialog.WidthRequest = 300;

            // Row 0 takes the star share for the list content, and row 1 is fixed at 40 for the
            // buttons.
            dialog.AddRowDefinition(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            dialog.AddRowDefinition(new RowDefinition { Height = 40 });
            dialog.Children.Add(buttonStack);

            content.Children.Add(listView);
            // Both children are placed by their earlier SetRow calls, not by the order they are
            // added.
            dialog.Children.Add(content);

            // Dialog height is the list height plus the button row plus both paddings: 200 + 40 +
            // 48 = 288 in the five-item example, and 600 + 40 + 48 = 688 in the capped case.
            dialog.HeightRequest = content.HeightRequest + buttonStack.HeightRequest + (paddingValue * 2);

            // Corner radius and background come from the current property values;
            // ApplyDialogStyles, right after, sets the same two again along with the button
            // styles.
            dialogBorder = new Border
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = dialog,
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(ListBoxDialogContainerCornerRadius) },
                BackgroundColor = ListBoxDialogContainerBackgroundColor
            };
            // Must run after CreateOptions has assigned okButton and cancelButton, or its type
            // checks fail and the buttons keep their plain CreateTextButton look.
            ApplyDialogStyles();

            // Added after the overlay, so it is drawn on top of it.
            Children.Add(dialogBorder);
        }

        #endregion

        #region Internal Methods

        #region Accessibility

        /// <summary>
        /// Sets the liquid glass effect for the dialog.
        /// </summary>
        internal void ApplyLiquidGlassStyle()
        {
            // Replaces the theme-driven button values with LiquidGlassConstants for every state,
            // so Cancel and OK look the same. A button is skipped unless it is a
            // MaterialTextButton, which is the type CreateTextButton creates.
            if (cancelButton is MaterialTextButton materialCancelButton)
            {
                materialCancelButton.NormalTextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor;
                materialCancelButton.HoverTextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor;
                materialCancelButton.PressedTextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor;
                materialCancelButton.DisabledTextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor;
                materialCancelButton.NormalBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonBackgroundColor;
                materialCancelButton.HoverBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonHoverColor;
                materialCancelButton.PressedBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonBackgroundColor;
                materialCancelButton.DisabledBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonBackgroundColor;
                materialCancelButton.NormalBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                materialCancelButton.HoverBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                materialCancelButton.PressedBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                materialCancelButton.DisabledBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                materialCancelButton.NormalBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                materialCancelButton.HoverBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                materialCancelButton.PressedBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                materialCancelButton.DisabledBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                materialCancelButton.NormalFontSize = LiquidGlassConstants.ButtonFontSize;
                // Cancel gets a fixed radius here, while OK below keeps OkButtonCornerRadius.
                materialCancelButton.NormalCornerRadius = 20;
                // Both buttons get the same fixed width of 120.5.
                materialCancelButton.WidthRequest = 120.5;
            }
            if (okButton is MaterialTextButton materialOkButton)
            {
                materialOkButton.NormalTextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor;
                materialOkButton.HoverTextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor;
                materialOkButton.PressedTextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor;
                materialOkButton.DisabledTextColor = LiquidGlassConstants.PrimaryFlatButtonTextColor;
                materialOkButton.NormalBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonBackgroundColor;
                materialOkButton.HoverBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonHoverColor;
                materialOkButton.PressedBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonBackgroundColor;
                materialOkButton.DisabledBackgroundColor = LiquidGlassConstants.PrimaryFlatButtonBackgroundColor;
                materialOkButton.NormalBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                materialOkButton.HoverBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                materialOkButton.PressedBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                materialOkButton.DisabledBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                materialOkButton.NormalBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                materialOkButton.HoverBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                materialOkButton.PressedBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                materialOkButton.DisabledBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                materialOkButton.NormalFontSize = LiquidGlassConstants.ButtonFontSize;
                materialOkButton.WidthRequest = 120.5;
                materialOkButton.NormalCornerRadius = OkButtonCornerRadius;
            }
            // A transparent background and a 34 radius replace the themed container values;
            // ApplyDialogStyles sets them back.
            if (dialogBorder != null)
            {
                dialogBorder.BackgroundColor = Colors.Transparent;
                dialogBorder.StrokeShape = new RoundRectangle { CornerRadius = 34 };
            }
            if (buttonStack != null)
            {
                // Spacing is wider than the 8 that ApplyDialogStyles sets; whichever of the two
                // methods runs last decides the layout.
                buttonStack.Spacing = 16;
                buttonStack.HorizontalOptions = LayoutOptions.End;
            }
        }

        /// <summary>
        /// Sets the dialog styles like backgroundColor,cornerRadius, font styles etc.
        /// </summary>
        internal void ApplyDialogStyles()
        {
            // Copies each bindable property onto its matching button member. Because the
            // properties have no change callbacks, calling this is how theme updates reach the
            // buttons and border after construction.
            if (cancelButton is MaterialTextButton materialCancelButton)
            {
                materialCancelButton.NormalTextColor = CancelButtonTextColor;
                materialCancelButton.HoverTextColor = CancelButtonHoverTextColor;
                materialCancelButton.PressedTextColor = CancelButtonPressedTextColor;
                materialCancelButton.DisabledTextColor = CancelButtonDisabledTextColor;
                materialCancelButton.NormalBackgroundColor = CancelButtonBackgroundColor;
                materialCancelButton.HoverBackgroundColor = CancelButtonHoverBackgroundColor;
                materialCancelButton.PressedBackgroundColor = CancelButtonPressedBackgroundColor;
                materialCancelButton.DisabledBackgroundColor = CancelButtonDisabledBackgroundColor;
                materialCancelButton.NormalBorderColor = CancelButtonBorderColor;
                materialCancelButton.HoverBorderColor = CancelButtonHoverBorderColor;
                materialCancelButton.PressedBorderColor = CancelButtonPressedBorderColor;
                materialCancelButton.DisabledBorderColor = CancelButtonDisabledBorderColor;
                materialCancelButton.NormalBorderThickness = CancelButtonBorderThickness;
                materialCancelButton.HoverBorderThickness = CancelButtonHoverBorderThickness;
                materialCancelButton.PressedBorderThickness = CancelButtonPressedBorderThickness;
                materialCancelButton.DisabledBorderThickness = CancelButtonDisabledBorderThickness;
                materialCancelButton.NormalFontSize = CancelButtonFontSize;
                materialCancelButton.NormalCornerRadius = CancelButtonCornerRadius;
            }
            if (okButton is MaterialTextButton materialOkButton)
            {
                materialOkButton.NormalTextColor = OkButtonTextColor;
                materialOkButton.HoverTextColor = OkButtonHoverTextColor;
                materialOkButton.PressedTextColor = OkButtonPressedTextColor;
                materialOkButton.DisabledTextColor = OkButtonDisabledTextColor;
                materialOkButton.NormalBackgroundColor = OkButtonBackgroundColor;
                materialOkButton.HoverBackgroundColor = OkButtonHoverBackgroundColor;
                materialOkButton.PressedBackgroundColor = OkButtonPressedBackgroundColor;
                materialOkButton.DisabledBackgroundColor = OkButtonDisabledBackgroundColor;
                materialOkButton.NormalBorderColor = OkButtonBorderColor;
                materialOkButton.HoverBorderColor = OkButtonHoverBorderColor;
                materialOkButton.PressedBorderColor = OkButtonPressedBorderColor;
                materialOkButton.DisabledBorderColor = OkButtonDisabledBorderColor;
                materialOkButton.NormalBorderThickness = OkButtonBorderThickness;
                materialOkButton.HoverBorderThickness = OkButtonHoverBorderThickness;
                materialOkButton.PressedBorderThickness = OkButtonPressedBorderThickness;
                materialOkButton.DisabledBorderThickness = OkButtonDisabledBorderThickness;
                materialOkButton.NormalFontSize = OkButtonFontSize;
                materialOkButton.NormalCornerRadius = OkButtonCornerRadius;
            }
            if (dialogBorder != null)
            {
                // Restores the themed background and a new RoundRectangle with the themed radius,
                // undoing ApplyLiquidGlassStyle's container look.
                dialogBorder.BackgroundColor = ListBoxDialogContainerBackgroundColor;
                dialogBorder.StrokeShape = new RoundRectangle { CornerRadius = ListBoxDialogContainerCornerRadius };
            }
            if (buttonStack != null)
            {
                // Spacing of 8 between Cancel and OK in the themed layout.
                buttonStack.Spacing = 8;
                buttonStack.HorizontalOptions = LayoutOptions.End;
            }
        }

        #endregion

        #endregion

        #region Private Methods
        #region Styling
        /// <summary>
        /// The single accessor for the checked color, shared by check box coloring and radio button
        /// label coloring.
        /// </summary>
        private Color GetCheckBoxSelectedColor()
        {
            return ListBoxDialogListSelectedCheckBoxColor;
        }

        /// <summary>
        /// Runs for every property change on a check box and acts only on IsChecked. It recolors
        /// the box with the selected or normal check box color when the box's parent row holds a
        /// Label, which the template always adds; the label's own color is left as the template set
        /// it.
        /// </summary>
        private void CheckBox_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                if (sender is CheckBox checkBox)
                {
                    // Parent is the row's HorizontalStackLayout from the item template; a check
                    // box outside such a row is left unchanged.
                    if (checkBox.Parent is HorizontalStackLayout stackLayout)
                    {
                        foreach (var view in stackLayout.Children)
                        {
                            if (view is Label label)
                            {
                                if (checkBox.IsChecked)
                                {
                                    checkBox.Color = GetCheckBoxSelectedColor();
                                }
                                else
                                {
                                    checkBox.Color = ListBoxDialogListNormalCheckBoxColor;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same pattern for radio buttons, except that the row's label is recolored: it takes
        /// GetCheckBoxSelectedColor when checked and ListBoxDialogListNormalTextColor when cleared.
        /// The radio button's own color is not changed.
        /// </summary>
        private void RadioButton_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                if (sender is RadioButton radioButton)
                {
                    if (radioButton.Parent is HorizontalStackLayout stackLayout)
                    {
                        foreach (var view in stackLayout.Children)
                        {
                            if (view is Label label)
                            {
                                if (radioButton.IsChecked)
                                {
                                    label.TextColor = GetCheckBoxSelectedColor();
                                }
                                else
                                {
                                    label.TextColor = ListBoxDialogListNormalTextColor;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the row's binding context changes, such as when the list assigns it a
        /// FormListItem, so the radio button's accessibility text follows that item's Title; any
        /// other context, null included, is ignored.
        /// </summary>
        private void RadioButton_BindingContextChanged(object? sender, EventArgs e)
        {
            if (sender is RadioButton radioButton)
            {
                if (radioButton.BindingContext is FormListItem viewmodel)
                {
                    SfPdfViewerExtensions.SetAccessibility(radioButton, viewmodel.Title, "");
                }
            }
        }

        /// <summary>
        /// The check box counterpart of RadioButton_BindingContextChanged, passing the item's Title
        /// and an empty string to SetAccessibility.
        /// </summary>
        private void CheckBox_BindingContextChanged(object? sender, EventArgs e)
        {
            if (sender is CheckBox checkBox)
            {
                if (checkBox.BindingContext is FormListItem viewmodel)
                {
                    SfPdfViewerExtensions.SetAccessibility(checkBox, viewmodel.Title, "");
                }
            }
        }

        #endregion

        /// <summary>
        /// Enforces one checked item for single-select fields. It runs on any property change of a
        /// FormListItem but acts only when the sender is now checked: it clears IsChecked on every
        /// other item and records the checked one as listView.CurrentItem, which ExecuteOkCommand
        /// reads. Multi-select fields skip all of this, so any number of items can stay checked.
        /// </summary>
        private void FormListItem_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var checkedItem = sender as FormListItem;
            if (checkedItem != null && checkedItem.IsChecked)
            {
                if (listBoxField != null && !listBoxField.IsMultiSelect)
                {
                    // Example: with A checked, checking C clears A and B and makes C the current
                    // item. If clearing an item raises this handler again, that item is unchecked,
                    // so the handler stops at its first check.
                    foreach (var item in listSource)
                    {
                        if (item != checkedItem)
                        {
                            item.IsChecked = false;
                        }
                        else
                        {
                            listView.CurrentItem = item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In multi-select mode a tap toggles IsChecked; in single-select mode it only sets
        /// IsChecked to true, so tapping the checked row keeps it checked and the choice can only
        /// move to another row. e.DataItem is cast directly to FormListItem, the only item type in
        /// listSource.
        /// </summary>
        private void ListView_ItemTapped(object? sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
        {
            FormListItem item = (FormListItem)e.DataItem;
            if (listBoxField != null && listBoxField.IsMultiSelect)
            {
                item.IsChecked = !item.IsChecked;
            }
            else
            {
                item.IsChecked = true;
            }
        }

        /// <summary>
        /// Assigns the cancelButton and okButton fields as a side effect and returns the buttons in
        /// display order, Cancel first. Labels come from SfPdfViewerResources.GetLocalizedString;
        /// Cancel closes through its Released event and OK through OKCommand.
        /// </summary>
        private List<MaterialButton> CreateOptions()
        {
            cancelButton = CreateTextButton(SfPdfViewerResources.GetLocalizedString("Cancel"));
            cancelButton.Released += CancelButton_Clicked;
            cancelButton.AutomationId = name + "CancelButton";
            okButton = CreateTextButton(SfPdfViewerResources.GetLocalizedString("Ok"));
            // CanExecuteOkCommand returns true in every case, so the command never disables the OK
            // button.
            OKCommand = new Command(ExecuteOkCommand, CanExecuteOkCommand);
            okButton.Command = OKCommand;
            okButton.AutomationId = name + "OkButton";
            List<MaterialButton> buttons = new List<MaterialButton>
            {
                cancelButton,
                okButton
            };
            return buttons;
        }

        /// <summary>
        /// Writes the dialog's result to the field and closes. In multi-select mode SelectedItems
        /// becomes a new collection of the checked items' titles in list order, empty when none is
        /// checked. In single-select mode the title of listView.CurrentItem becomes the only
        /// selected item. Every path ends in Close.
        /// </summary>
        private void ExecuteOkCommand()
        {
            if (listBoxField == null)
            {
                Close();
                return;
            }
            if (listBoxField.IsMultiSelect)
            {
                // This local collection shares its name with the listSource field, hence the
                // this.listSource in the loop.
                ObservableCollection<string> listSource = new ObservableCollection<string>();
                foreach (FormListItem formListItem in this.listSource)
                {
                    if (formListItem.IsChecked)
                    {
                        listSource.Add(formListItem.Title);
                    }
                }
                // A new collection is assigned rather than the existing one being edited, so the
                // field receives a replaced SelectedItems.
                listBoxField.SelectedItems = listSource;
            }
            else
            {
                // Within this class CurrentItem is assigned only in FormListItem_PropertyChanged;
                // when it is null or not a FormListItem, SelectedItems stays as it was.
                var item = listView.CurrentItem as FormListItem;
                if (item != null)
                {
                    var selectedItems = new ObservableCollection<string>();
                    selectedItems.Add(item.Title);
                    listBoxField.SelectedItems = selectedItems;
                }
            }
            Close();
        }

        private bool CanExecuteOkCommand()
        {
            return true;
        }

        /// <summary>
        /// Cancel resets the released button's visual state before closing and writes nothing to
        /// the field, so checked changes made in the dialog are dropped.
        /// </summary>
        private void CancelButton_Clicked(object? sender, EventArgs e)
        {
            ResetButtonStyleOnClose(sender);
            Close();
        }

        /// <summary>
        /// Resets button style when the button is clicked and the dialog is removed from its parent.
        /// </summary>
        protected void ResetButtonStyleOnClose(object? button)
        {
            // Only a MaterialButton sender is reset; other senders and null are ignored. Only the
            // Cancel path calls this, while the OK path closes through its command without it.
            if (button != null)
            {
                var materialButton = button as MaterialButton;
                materialButton?.ResetStyleOnDisappearing();
            }
        }

        /// <summary>
        /// Only raises CloseRequested; removing or hiding the dialog is left to the subscriber, and
        /// with no subscriber nothing happens.
        /// </summary>
        private void Close()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Creates a flat button.
        /// </summary>
        internal MaterialButton CreateTextButton(string text)
        {
            // Creates a MaterialTextButton typed as MaterialButton, which lets the styling
            // methods' MaterialTextButton checks match; FontSize 14 here comes before any
            // NormalFontSize that is set later.
            MaterialButton flatButton = new MaterialTextButton
            {
                Text = text,
                FontSize = 14,
                FontFamily = "MauiMaterialAssets"
            };
            return flatButton;
        }

        /// <summary>
        /// Set effects before showing this dialog
        /// </summary>
        internal void SetLiquidGlassEffect(bool isEffectEnable)
        {
            // Parameter is intentionally unused
        }

        private void ApplyDynamicStyles()
        {
            // Calls InitializeThemeResources from the theme library with the SfPdfViewerTheme key;
            // the constructor calls this before it reads any styled property.
            this.InitializeThemeResources("SfPdfViewerTheme");
        }

        #endregion

        #region Interface Implementation

        /// <summary>
        /// Called when the control theme changes.
        /// Updates all value bindable properties when SfPdfViewerTheme is applied.
        /// </summary>
        /// <param name="oldTheme">Previous theme</param>
        /// <param name="newTheme">New theme</param>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Links every styling bindable property to a named theme resource, so each value
            // follows the resource dictionary instead of its default. Button and border visuals
            // change only when ApplyDialogStyles runs again, since these properties have no change
            // callbacks. The old and new theme names are not read.
            SetDynamicResource(ListBoxDialogContainerBackgroundColorProperty, "SfPdfViewerNormalDialogBackgroundColor");
            SetDynamicResource(ListBoxDialogContainerCornerRadiusProperty, "SfPdfViewerNormalDialogCornerRadius");
            SetDynamicResource(ListBoxDialogListNormalTextColorProperty, "SfPdfViewerNormalDialogListTextColor");
            SetDynamicResource(ListBoxDialogListSelectedTextColorProperty, "SfPdfViewerSelectedDialogListTextColor");
            SetDynamicResource(ListBoxDialogListNormalCheckBoxColorProperty, "SfPdfViewerNormalDialogNormalListCheckBoxColor");
            SetDynamicResource(ListBoxDialogListSelectedCheckBoxColorProperty, "SfPdfViewerNormalDialogSelectedListCheckBoxColor");
            SetDynamicResource(OkButtonTextColorProperty, "SfPdfViewerNormalDialogOkButtonTextColor");
            SetDynamicResource(OkButtonHoverTextColorProperty, "SfPdfViewerHoverDialogOkButtonTextColor");
            SetDynamicResource(OkButtonPressedTextColorProperty, "SfPdfViewerPressedDialogOkButtonTextColor");
            SetDynamicResource(OkButtonDisabledTextColorProperty, "SfPdfViewerDisabledDialogOkButtonTextColor");
            SetDynamicResource(OkButtonBackgroundColorProperty, "SfPdfViewerNormalDialogOkButtonBackgroundColor");
            SetDynamicResource(OkButtonHoverBackgroundColorProperty, "SfPdfViewerHoverDialogOkButtonBackgroundColor");
            SetDynamicResource(OkButtonPressedBackgroundColorProperty, "SfPdfViewerPressedDialogOkButtonBackgroundColor");
            SetDynamicResource(OkButtonDisabledBackgroundColorProperty, "SfPdfViewerDisabledDialogOkButtonBackgroundColor");
            SetDynamicResource(OkButtonBorderColorProperty, "SfPdfViewerNormalDialogOkButtonBorderColor");
            SetDynamicResource(OkButtonHoverBorderColorProperty, "SfPdfViewerHoverDialogOkButtonBorderColor");
            SetDynamicResource(OkButtonPressedBorderColorProperty, "SfPdfViewerPressedDialogOkButtonBorderColor");
            SetDynamicResource(OkButtonDisabledBorderColorProperty, "SfPdfViewerDisabledDialogOkButtonBorderColor");
            SetDynamicResource(OkButtonBorderThicknessProperty, "SfPdfViewerNormalDialogOkButtonBorderThickness");
            SetDynamicResource(OkButtonHoverBorderThicknessProperty, "SfPdfViewerHoverDialogOkButtonBorderThickness");
            SetDynamicResource(OkButtonPressedBorderThicknessProperty, "SfPdfViewerPressedDialogOkButtonBorderThickness");
            SetDynamicResource(OkButtonDisabledBorderThicknessProperty, "SfPdfViewerDisabledDialogOkButtonBorderThickness");
            SetDynamicResource(OkButtonFontSizeProperty, "SfPdfViewerNormalDialogOkButtonFontSize");
            SetDynamicResource(OkButtonCornerRadiusProperty, "SfPdfViewerNormalDialogOkButtonCornerRadius");
            SetDynamicResource(CancelButtonTextColorProperty, "SfPdfViewerNormalDialogCancelButtonTextColor");
            SetDynamicResource(CancelButtonHoverTextColorProperty, "SfPdfViewerHoverDialogCancelButtonTextColor");
            SetDynamicResource(CancelButtonPressedTextColorProperty, "SfPdfViewerPressedDialogCancelButtonTextColor");
            SetDynamicResource(CancelButtonDisabledTextColorProperty, "SfPdfViewerDisabledDialogCancelButtonTextColor");
            SetDynamicResource(CancelButtonBackgroundColorProperty, "SfPdfViewerNormalDialogCancelButtonBackgroundColor");
            SetDynamicResource(CancelButtonHoverBackgroundColorProperty, "SfPdfViewerHoverDialogCancelButtonBackgroundColor");
            SetDynamicResource(CancelButtonPressedBackgroundColorProperty, "SfPdfViewerPressedDialogCancelButtonBackgroundColor");
            SetDynamicResource(CancelButtonDisabledBackgroundColorProperty, "SfPdfViewerDisabledDialogCancelButtonBackgroundColor");
            SetDynamicResource(CancelButtonBorderColorProperty, "SfPdfViewerNormalDialogCancelButtonBorderColor");
            SetDynamicResource(CancelButtonHoverBorderColorProperty, "SfPdfViewerHoverDialogCancelButtonBorderColor");
            SetDynamicResource(CancelButtonPressedBorderColorProperty, "SfPdfViewerPressedDialogCancelButtonBorderColor");
            SetDynamicResource(CancelButtonDisabledBorderColorProperty, "SfPdfViewerDisabledDialogCancelButtonBorderColor");
            SetDynamicResource(CancelButtonBorderThicknessProperty, "SfPdfViewerNormalDialogCancelButtonBorderThickness");
            SetDynamicResource(CancelButtonHoverBorderThicknessProperty, "SfPdfViewerHoverDialogCancelButtonBorderThickness");
            SetDynamicResource(CancelButtonPressedBorderThicknessProperty, "SfPdfViewerPressedDialogCancelButtonBorderThickness");
            SetDynamicResource(CancelButtonDisabledBorderThicknessProperty, "SfPdfViewerDisabledDialogCancelButtonBorderThickness");
            SetDynamicResource(CancelButtonFontSizeProperty, "SfPdfViewerNormalDialogCancelButtonFontSize");
            SetDynamicResource(CancelButtonCornerRadiusProperty, "SfPdfViewerNormalDialogCancelButtonCornerRadius");
        }

        /// <summary>
        /// Called when the common theme changes.
        /// Not used in this implementation.
        /// </summary>
        /// <param name="oldTheme">Previous theme</param>
        /// <param name="newTheme">New theme</param>
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        { }
        #endregion
    }
}
