/*
 * Holds the look of the mobile certificate information dialog as bindable properties and ties each
 * one to a named theme resource. Every property has a default from its BindableProperty.Create
 * call, so colors, sizes and spacing have usable values before any theme resource is bound. The
 * constructor hands the instance to the theme library under the "SfPdfViewerTheme" key.
 * OnControlThemeChanged then links each property to a resource key with SetDynamicResource, so
 * later changes to those resources flow into the properties. Close-button settings come in normal,
 * hover and pressed sets, and only the two field text colors carry a change callback, which calls
 * ApplyFieldThemeStyles.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Theme-aware (normal/pressed/hover) settings and visuals for the certificate information dialog.
    /// </summary>
    internal class CertificateInformationDialogMobileThemeSettings : CertificateInformationDialogMobile, IThemeElement
    {
        #region bindable Properties

        /// <summary>
        /// Identifies the HeaderBackgroundColor property.
        /// </summary>
        /// <remarks>
        /// The backing <see cref="Microsoft.Maui.Controls.BindableProperty"/> for the HeaderBackgroundColor property.
        /// </remarks>
        #region HeaderBackgroundColorProperty

        private static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create("HeaderBackgroundColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Color.FromArgb("#F7F2FB"), BindingMode.OneWay);

        #endregion

        /// <summary>
        /// Gets or sets the HeaderBackgroundColor.
        /// </summary>
        /// <value>The HeaderBackgroundColor.</value>
		internal Color HeaderBackgroundColor
        {
            // Reads go through the bindable property store rather than a backing field. The result
            // is whatever is current: a value set in code, a theme resource bound in
            // OnControlThemeChanged, or the Create default. The cast is needed because GetValue
            // returns object.
            get { return (Color)GetValue(HeaderBackgroundColorProperty); }
            // Writes go through SetValue so bindings and change notification see them. Writing a
            // value equal to the current one raises no change notification.
            set { SetValue(HeaderBackgroundColorProperty, value); }
        }

        #endregion

        #region TitleTextColor

        /// <summary>
        /// Same default hex value as FieldTitleTextColor, so the dialog title and the field titles
        /// share one color until a theme sets them apart.
        /// </summary>
        private static readonly BindableProperty TitleTextColorProperty = BindableProperty.Create("TitleTextColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Color.FromArgb("#1C1B1F"), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the TitleTextColor.
        /// </summary>
        /// <value>The TitleTextColor.</value>
		internal Color TitleTextColor
        {
            // Every other getter in this class follows this pattern: a cast over GetValue on its
            // own private static BindableProperty.
            get { return (Color)GetValue(TitleTextColorProperty); }
            set { SetValue(TitleTextColorProperty, value); }
        }

        #endregion

        #region TitleFontSize

        /// <summary>
        /// Font sizes are plain doubles. With no theme the title is 16, field titles and values are
        /// 14, and the close-button glyph is 24.
        /// </summary>
        private static readonly BindableProperty TitleFontSizeProperty = BindableProperty.Create("TitleFontSize", typeof(double), typeof(CertificateInformationDialogMobileThemeSettings), 16.0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the TitleFontSize.
        /// </summary>
        /// <value>The TitleFontSize.</value>
		internal double TitleFontSize
        {
            get { return (double)GetValue(TitleFontSizeProperty); }
            set { SetValue(TitleFontSizeProperty, value); }
        }

        #endregion

        #region BodyBackgroundColor

        /// <summary>
        /// Header and body backgrounds share the default #F7F2FB, so the two areas have the same
        /// background until a theme assigns different values to their keys.
        /// </summary>
        private static readonly BindableProperty BodyBackgroundColorProperty = BindableProperty.Create("BodyBackgroundColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Color.FromArgb("#F7F2FB"), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the BodyBackgroundColor.
        /// </summary>
        /// <value>The BodyBackgroundColor.</value>
		internal Color BodyBackgroundColor
        {
            get { return (Color)GetValue(BodyBackgroundColorProperty); }
            set { SetValue(BodyBackgroundColorProperty, value); }
        }

        #endregion

        #region HeaderSeparatorColor

        /// <summary>
        /// Separator default #CAC4D0 differs from both background defaults, so it is the one
        /// default color here that differs between header and body.
        /// </summary>
        private static readonly BindableProperty HeaderSeparatorColorProperty = BindableProperty.Create("HeaderSeparatorColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Color.FromArgb("#CAC4D0"), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the HeaderSeparatorColor.
        /// </summary>
        /// <value>The HeaderSeparatorColor.</value>
		internal Color HeaderSeparatorColor
        {
            get { return (Color)GetValue(HeaderSeparatorColorProperty); }
            set { SetValue(HeaderSeparatorColorProperty, value); }
        }

        #endregion

        #region CloseButtonIconForegroundColor

        /// <summary>
        /// All three close-button foreground defaults are #49454F. With no theme, the icon color
        /// stays the same across normal, hover and pressed. Only the Hover and Pressed resource
        /// keys can make them differ.
        /// </summary>
        private static readonly BindableProperty CloseButtonIconForegroundColorProperty = BindableProperty.Create("CloseButtonIconForegroundColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Color.FromArgb("#49454F"), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonIconForegroundColor.
        /// </summary>
        /// <value>The CloseButtonIconForegroundColor.</value>
		internal Color CloseButtonIconForegroundColor
        {
            get { return (Color)GetValue(CloseButtonIconForegroundColorProperty); }
            set { SetValue(CloseButtonIconForegroundColorProperty, value); }
        }

        #endregion

        #region CloseButtonHoverIconForegroundColor

        /// <summary>
        /// Hover variant of the icon color; it is bound to its own Hover key in
        /// OnControlThemeChanged, separate from the normal one.
        /// </summary>
        private static readonly BindableProperty CloseButtonHoverIconForegroundColorProperty = BindableProperty.Create("CloseButtonHoverIconForegroundColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Color.FromArgb("#49454F"), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonHoverIconForegroundColor.
        /// </summary>
        /// <value>The CloseButtonHoverIconForegroundColor.</value>
		internal Color CloseButtonHoverIconForegroundColor
        {
            get { return (Color)GetValue(CloseButtonHoverIconForegroundColorProperty); }
            set { SetValue(CloseButtonHoverIconForegroundColorProperty, value); }
        }

        #endregion

        #region CloseButtonPressedIconForegroundColor

        /// <summary>
        /// Pressed variant of the icon color, bound to its own Pressed key.
        /// </summary>
        private static readonly BindableProperty CloseButtonPressedIconForegroundColorProperty = BindableProperty.Create("CloseButtonPressedIconForegroundColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Color.FromArgb("#49454F"), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonPressedIconForegroundColor.
        /// </summary>
        /// <value>The CloseButtonPressedIconForegroundColor.</value>
		internal Color CloseButtonPressedIconForegroundColor
        {
            get { return (Color)GetValue(CloseButtonPressedIconForegroundColorProperty); }
            set { SetValue(CloseButtonPressedIconForegroundColorProperty, value); }
        }

        #endregion

        #region CloseButtonIconBorderColor

        /// <summary>
        /// Border colors default to transparent and border thicknesses to 0.0 in all three states.
        /// With no theme, the close button has no visible icon border in any state. A theme needs
        /// both a visible color and a nonzero thickness for a state to show one.
        /// </summary>
        private static readonly BindableProperty CloseButtonIconBorderColorProperty = BindableProperty.Create("CloseButtonIconBorderColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Colors.Transparent, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonIconBorderColor.
        /// </summary>
        /// <value>The CloseButtonIconBorderColor.</value>
		internal Color CloseButtonIconBorderColor
        {
            get { return (Color)GetValue(CloseButtonIconBorderColorProperty); }
            set { SetValue(CloseButtonIconBorderColorProperty, value); }
        }

        #endregion

        #region CloseButtonHoverIconBorderColor

        private static readonly BindableProperty CloseButtonHoverIconBorderColorProperty = BindableProperty.Create("CloseButtonHoverIconBorder", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Colors.Transparent, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonHoverIconBorderColor.
        /// </summary>
        /// <value>The CloseButtonHoverIconBorderColor.</value>
		internal Color CloseButtonHoverIconBorderColor
        {
            get { return (Color)GetValue(CloseButtonHoverIconBorderColorProperty); }
            set { SetValue(CloseButtonHoverIconBorderColorProperty, value); }
        }

        #endregion

        #region CloseButtonPressedIconBorderColor

        private static readonly BindableProperty CloseButtonPressedIconBorderColorProperty = BindableProperty.Create("CloseButtonPressedIconBorderColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Colors.Transparent, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonPressedIconBorderColor.
        /// </summary>
        /// <value>The CloseButtonPressedIconBorderColor.</value>
		internal Color CloseButtonPressedIconBorderColor
        {
            get { return (Color)GetValue(CloseButtonPressedIconBorderColorProperty); }
            set { SetValue(CloseButtonPressedIconBorderColorProperty, value); }
        }

        #endregion

        #region CloseButtonIconBorderThickness

        /// <summary>
        /// Thickness here is a single double per state rather than a Thickness, so each state's
        /// border width is one number.
        /// </summary>
        private static readonly BindableProperty CloseButtonIconBorderThicknessProperty = BindableProperty.Create("CloseButtonIconBorderThickness", typeof(double), typeof(CertificateInformationDialogMobileThemeSettings), 0.0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonIconBorderThickness.
        /// </summary>
        /// <value>The CloseButtonIconBorderThickness.</value>
		internal double CloseButtonIconBorderThickness
        {
            get { return (double)GetValue(CloseButtonIconBorderThicknessProperty); }
            set { SetValue(CloseButtonIconBorderThicknessProperty, value); }
        }

        #endregion

        #region CloseButtonHoverIconBorderThickness

        private static readonly BindableProperty CloseButtonHoverIconBorderThicknessProperty = BindableProperty.Create("CloseButtonHoverIconBorderThickness", typeof(double), typeof(CertificateInformationDialogMobileThemeSettings), 0.0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonHoverIconBorderThickness.
        /// </summary>
        /// <value>The CloseButtonHoverIconBorderThickness.</value>
		internal double CloseButtonHoverIconBorderThickness
        {
            get { return (double)GetValue(CloseButtonHoverIconBorderThicknessProperty); }
            set { SetValue(CloseButtonHoverIconBorderThicknessProperty, value); }
        }

        #endregion

        #region CloseButtonPressedIconBorderThickness

        private static readonly BindableProperty CloseButtonPressedIconBorderThicknessProperty = BindableProperty.Create("CloseButtonPressedIconBorderThickness", typeof(double), typeof(CertificateInformationDialogMobileThemeSettings), 0.0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonPressedIconBorderThickness.
        /// </summary>
        /// <value>The CloseButtonPressedIconBorderThickness.</value>
		internal double CloseButtonPressedIconBorderThickness
        {
            get { return (double)GetValue(CloseButtonPressedIconBorderThicknessProperty); }
            set { SetValue(CloseButtonPressedIconBorderThicknessProperty, value); }
        }

        #endregion

        #region CloseButtonBackgroundColor

        /// <summary>
        /// Normal close-button background defaults to transparent, so with no theme only the hover
        /// and pressed states paint a background.
        /// </summary>
        private static readonly BindableProperty CloseButtonBackgroundColorProperty = BindableProperty.Create("CloseButtonBackgroundColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Colors.Transparent, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonBackgroundColor.
        /// </summary>
        /// <value>The CloseButtonBackgroundColor.</value>
		internal Color CloseButtonBackgroundColor
        {
            get { return (Color)GetValue(CloseButtonBackgroundColorProperty); }
            set { SetValue(CloseButtonBackgroundColorProperty, value); }
        }

        #endregion

        #region CloseButtonHoverBackgroundColor

        /// <summary>
        /// Hover background reuses the RGB of the icon color #49454F (0x49 = 73, 0x45 = 69, 0x4F =
        /// 79) at low opacity. The integer overload reads alpha on a 0–255 scale, so 20 gives about
        /// 20 / 255 ≈ 0.08, a faint tint.
        /// </summary>
        private static readonly BindableProperty CloseButtonHoverBackgroundColorProperty = BindableProperty.Create("CloseButtonHoverBackgroundColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Color.FromRgba(73, 69, 79, 20), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonHoverBackgroundColor.
        /// </summary>
        /// <value>The CloseButtonHoverBackgroundColor.</value>
		internal Color CloseButtonHoverBackgroundColor
        {
            get { return (Color)GetValue(CloseButtonHoverBackgroundColorProperty); }
            set { SetValue(CloseButtonHoverBackgroundColorProperty, value); }
        }

        #endregion

        #region CloseButtonPressedBackgroundColor

        /// <summary>
        /// Alpha 31 gives about 31 / 255 ≈ 0.12, against about 0.08 for hover. The pressed tint is
        /// about half again as strong as the hover tint, which keeps the two states apart.
        /// </summary>
        private static readonly BindableProperty CloseButtonPressedBackgroundColorProperty = BindableProperty.Create("CloseButtonPressedBackgroundColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Color.FromRgba(73, 69, 79, 31), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonPressedBackgroundColor.
        /// </summary>
        /// <value>The CloseButtonPressedBackgroundColor.</value>
		internal Color CloseButtonPressedBackgroundColor
        {
            get { return (Color)GetValue(CloseButtonPressedBackgroundColorProperty); }
            set { SetValue(CloseButtonPressedBackgroundColorProperty, value); }
        }

        #endregion

        #region CloseButtonFontSize

        /// <summary>
        /// Close-button size is a font size, 24 by default, so the glyph is larger than the 16 used
        /// for the title text.
        /// </summary>
        private static readonly BindableProperty CloseButtonFontSizeProperty = BindableProperty.Create("CloseButtonFontSize", typeof(double), typeof(CertificateInformationDialogMobileThemeSettings), 24.0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the CloseButtonFontSize.
        /// </summary>
        /// <value>The CloseButtonFontSize.</value>
		internal double CloseButtonFontSize
        {
            get { return (double)GetValue(CloseButtonFontSizeProperty); }
            set { SetValue(CloseButtonFontSizeProperty, value); }
        }

        #endregion

        #region FieldTitleTextColor

        /// <summary>
        /// Registers OnFieldThemePropertyChanged, so a change to this color reapplies field styles.
        /// That holds whether the change is set in code or delivered by the resource bound in
        /// OnControlThemeChanged. The callback runs only when the stored value actually changes.
        /// </summary>
        private static readonly BindableProperty FieldTitleTextColorProperty = BindableProperty.Create("FieldTitleTextColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Color.FromArgb("#1C1B1F"), BindingMode.OneWay, propertyChanged: OnFieldThemePropertyChanged);

        /// <summary>
        /// Gets or sets the FieldTitleTextColor.
        /// </summary>
        /// <value>The FieldTitleTextColor.</value>
		internal Color FieldTitleTextColor
        {
            get { return (Color)GetValue(FieldTitleTextColorProperty); }
            set { SetValue(FieldTitleTextColorProperty, value); }
        }

        #endregion

        #region FieldTitleFontSize

        /// <summary>
        /// Unlike the two field colors, field font sizes and spacings register no change callback.
        /// A change to them does not call ApplyFieldThemeStyles from this class.
        /// </summary>
        private static readonly BindableProperty FieldTitleFontSizeProperty = BindableProperty.Create("FieldTitleFontSize", typeof(double), typeof(CertificateInformationDialogMobileThemeSettings), 14.0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the FieldTitleFontSize.
        /// </summary>
        /// <value>The FieldTitleFontSize.</value>
		internal double FieldTitleFontSize
        {
            get { return (double)GetValue(FieldTitleFontSizeProperty); }
            set { SetValue(FieldTitleFontSizeProperty, value); }
        }

        #endregion

        #region FieldValueTextColor

        /// <summary>
        /// Value text defaults to #49454F, lighter than the #1C1B1F used for field titles. This is
        /// the second of the two properties wired to OnFieldThemePropertyChanged.
        /// </summary>
        private static readonly BindableProperty FieldValueTextColorProperty = BindableProperty.Create("FieldValueTextColor", typeof(Color), typeof(CertificateInformationDialogMobileThemeSettings), Color.FromArgb("#49454F"), BindingMode.OneWay, propertyChanged: OnFieldThemePropertyChanged);

        /// <summary>
        /// Gets or sets the FieldValueTextColor.
        /// </summary>
        /// <value>The FieldValueTextColor.</value>
		internal Color FieldValueTextColor
        {
            get { return (Color)GetValue(FieldValueTextColorProperty); }
            set { SetValue(FieldValueTextColorProperty, value); }
        }

        #endregion

        #region FieldValueFontSize

        private static readonly BindableProperty FieldValueFontSizeProperty = BindableProperty.Create("FieldValueFontSize", typeof(double), typeof(CertificateInformationDialogMobileThemeSettings), 14.0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the FieldValueFontSize.
        /// </summary>
        /// <value>The FieldValueFontSize.</value>
		internal double FieldValueFontSize
        {
            get { return (double)GetValue(FieldValueFontSizeProperty); }
            set { SetValue(FieldValueFontSizeProperty, value); }
        }

        #endregion

        #region FieldRowSpacing

        /// <summary>
        /// Field rows default to 14 of spacing and field columns, declared next, to 16. Neither one
        /// triggers the field-style callback when it changes.
        /// </summary>
        private static readonly BindableProperty FieldRowSpacingProperty = BindableProperty.Create("FieldRowSpacing", typeof(double), typeof(CertificateInformationDialogMobileThemeSettings), 14.0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the FieldRowSpacing.
        /// </summary>
        /// <value>The FieldRowSpacing.</value>
		internal double FieldRowSpacing
        {
            get { return (double)GetValue(FieldRowSpacingProperty); }
            set { SetValue(FieldRowSpacingProperty, value); }
        }

        #endregion

        #region FieldColumnSpacing

        private static readonly BindableProperty FieldColumnSpacingProperty = BindableProperty.Create("FieldColumnSpacing", typeof(double), typeof(CertificateInformationDialogMobileThemeSettings), 16.0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the FieldColumnSpacing.
        /// </summary>
        /// <value>The FieldColumnSpacing.</value>
		internal double FieldColumnSpacing
        {
            get { return (double)GetValue(FieldColumnSpacingProperty); }
            set { SetValue(FieldColumnSpacingProperty, value); }
        }

        #endregion

        #region ContentPadding

        /// <summary>
        /// Thickness takes left, top, right, bottom, so the default pads every side of the content
        /// by 16. It is the only Thickness-typed setting in this class.
        /// </summary>
        private static readonly BindableProperty ContentPaddingProperty = BindableProperty.Create("ContentPadding", typeof(Thickness), typeof(CertificateInformationDialogMobileThemeSettings), new Thickness(16, 16, 16, 16), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the ContentPadding.
        /// </summary>
        /// <value>The ContentPadding.</value>
		internal Thickness ContentPadding
        {
            get { return (Thickness)GetValue(ContentPaddingProperty); }
            set { SetValue(ContentPaddingProperty, value); }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateInformationDialogMobileThemeSettings"/> class.
        /// </summary>
		public CertificateInformationDialogMobileThemeSettings()
        {
            // Passes this instance and the "SfPdfViewerTheme" key to the theme library. The
            // IThemeElement methods below are this class's side of that exchange. Any property not
            // yet bound by OnControlThemeChanged reads its Create default.
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        /// <summary>
        /// Called when common theme changed.
        /// </summary>
        /// <param name="oldTheme">Old theme</param>
        /// <param name="newTheme">New theme</param>
		public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        /// <summary>
        /// Called when control theme changed.
        /// </summary>
        /// <param name="oldTheme">Old theme</param>
        /// <param name="newTheme">New theme</param>
		public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Each call links one property to a resource key by name, so later edits to that
            // resource update the property without rerunning this method. If a key cannot be
            // found, the property keeps its current value: the Create default, unless it was set
            // in code.
            this.SetDynamicResource(HeaderBackgroundColorProperty, "SfPdfViewerNormalDialogHeaderBackgroundColor");

            this.SetDynamicResource(BodyBackgroundColorProperty, "SfPdfViewerNormalDialogBodyBackgroundColor");

            this.SetDynamicResource(HeaderSeparatorColorProperty, "SfPdfViewerNormalDialogHeaderSeparatorColor");

            this.SetDynamicResource(TitleTextColorProperty, "SfPdfViewerNormalDialogTitleTextColor");

            // Title font size is bound like the colors, so a theme can resize the title without
            // any code here changing.
            this.SetDynamicResource(TitleFontSizeProperty, "SfPdfViewerNormalDialogTitleFontSize");

            this.SetDynamicResource(CloseButtonBackgroundColorProperty, "SfPdfViewerNormalDialogCloseButtonBackgroundColor");

            // Hover and Pressed keys feed the matching state properties, and Normal keys feed the
            // base property. Each call only links a property to a key, so the sequence of calls
            // creates no dependency between properties.
            this.SetDynamicResource(CloseButtonHoverBackgroundColorProperty, "SfPdfViewerHoverDialogCloseButtonBackgroundColor");

            this.SetDynamicResource(CloseButtonPressedBackgroundColorProperty, "SfPdfViewerPressedDialogCloseButtonBackgroundColor");

            this.SetDynamicResource(CloseButtonIconBorderColorProperty, "SfPdfViewerNormalDialogCloseButtonIconBorderColor");

            this.SetDynamicResource(CloseButtonHoverIconBorderColorProperty, "SfPdfViewerHoverDialogCloseButtonIconBorderColor");

            this.SetDynamicResource(CloseButtonPressedIconBorderColorProperty, "SfPdfViewerPressedDialogCloseButtonIconBorderColor");

            // Each state's border thickness is bound to its own key, so a theme can give hover or
            // pressed a border while normal keeps 0.0.
            this.SetDynamicResource(CloseButtonIconBorderThicknessProperty, "SfPdfViewerNormalDialogCloseButtonIconBorderThickness");

            this.SetDynamicResource(CloseButtonHoverIconBorderThicknessProperty, "SfPdfViewerHoverDialogCloseButtonIconBorderThickness");

            this.SetDynamicResource(CloseButtonPressedIconBorderThicknessProperty, "SfPdfViewerPressedDialogCloseButtonIconBorderThickness");

            // Glyph size of the close button is themed through a Normal key only; there are no
            // hover or pressed font-size properties.
            this.SetDynamicResource(CloseButtonFontSizeProperty, "SfPdfViewerNormalDialogCloseButtonFontSize");

            this.SetDynamicResource(CloseButtonIconForegroundColorProperty, "SfPdfViewerNormalDialogCloseButtonIconForegroundColor");

            this.SetDynamicResource(CloseButtonHoverIconForegroundColorProperty, "SfPdfViewerHoverDialogCloseButtonIconForegroundColor");

            this.SetDynamicResource(CloseButtonPressedIconForegroundColorProperty, "SfPdfViewerPressedDialogCloseButtonIconForegroundColor");

            // Binding either field text color raises OnFieldThemePropertyChanged when the resolved
            // value differs from the current one. Field styles are then reapplied as part of this
            // method, with no separate call.
            this.SetDynamicResource(FieldTitleTextColorProperty, "SfPdfViewerNormalFieldTitleTextColor");

            this.SetDynamicResource(FieldValueTextColorProperty, "SfPdfViewerNormalFieldValueTextColor");

            this.SetDynamicResource(FieldTitleTextColorProperty, "SfPdfViewerNormalFieldTitleTextColor");

            // Field title and value font sizes are bound here but, having no callback, do not call
            // ApplyFieldThemeStyles when they change.
            this.SetDynamicResource(FieldTitleFontSizeProperty, "SfPdfViewerNormalFieldTitleFontSize");

            this.SetDynamicResource(FieldValueTextColorProperty, "SfPdfViewerNormalFieldValueTextColor");

            this.SetDynamicResource(FieldValueFontSizeProperty, "SfPdfViewerNormalFieldValueFontSize");
            // Spacing resources are bound by their own keys; a theme that omits them leaves the
            // defaults of 14 and 16 in place.
            this.SetDynamicResource(FieldRowSpacingProperty, "SfPdfViewerNormalFieldRowSpacing");
            this.SetDynamicResource(FieldColumnSpacingProperty, "SfPdfViewerNormalFieldColumnSpacing");

            // Padding uses a "CertificateInfo" key rather than the Dialog or Field key families,
            // so a theme must define this exact key for the padding to change.
            this.SetDynamicResource(ContentPaddingProperty, "SfPdfViewerNormalCertificateInfoContentPadding");
        }

        /// <summary>
        /// Change callback shared by the two field text colors. It runs after the new value is
        /// stored, so ApplyFieldThemeStyles sees the updated color.
        /// </summary>
        private static void OnFieldThemePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callback is static and receives a plain BindableObject. The type test recovers
            // the instance, and for any other type the callback does nothing.
            if (bindable is CertificateInformationDialogMobileThemeSettings settings)
            {
                // One method handles both colors, so a change to either one reapplies field
                // styling as a whole on the instance whose property changed.
                settings.ApplyFieldThemeStyles();
            }
        }
    }
}
