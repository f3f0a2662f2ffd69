/*
 * Adds a set of bindable style values to CertificateInformationDialog by subclassing it. The
 * values cover the OK button in normal, hover, pressed and disabled states, the close button in
 * normal, hover and pressed states, the dialog's title, description and frame, and the certificate
 * field rows. Each value starts from a hard-coded default. The constructor registers the instance
 * with the Syncfusion theme system. OnControlThemeChanged then binds most properties to named
 * resource keys with SetDynamicResource, so those values follow the active resource dictionaries.
 * Changes to the two field text colors call back into ApplyFieldThemeStyles. The scroll-viewer
 * sizes, field font sizes and field spacings get no resource key here.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a class for Certificate Information Dialog theming.
    /// </summary>
    internal class CertificateInformationDialogThemeSettings : CertificateInformationDialog, IThemeElement
    {
        #region TintColor

        /// <summary>
        /// Default for the OK button's normal text color, used until a theme resource named in
        /// OnControlThemeChanged supplies one. The field is static readonly because a
        /// BindableProperty is a shared identifier. The value for each dialog instance lives in
        /// that instance's own property store.
        /// </summary>
        static readonly BindableProperty OkButtonTextColorProperty = BindableProperty.Create(nameof(OkButtonTextColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromRgb(103, 80, 164));
        /// <summary>
        /// The hover default repeats the normal text color. Without a theme resource, the OK text
        /// therefore keeps the same color when the pointer moves over it.
        /// </summary>
        static readonly BindableProperty OkButtonHoverTextColorProperty = BindableProperty.Create(nameof(OkButtonHoverTextColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromRgb(103, 80, 164));
        /// <summary>
        /// The pressed default is again the same RGB value. Only a resource bound in
        /// OnControlThemeChanged can make the normal, hover and pressed text colors differ.
        /// </summary>
        static readonly BindableProperty OkButtonPressedTextColorProperty = BindableProperty.Create(nameof(OkButtonPressedTextColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromRgb(103, 80, 164));
        /// <summary>
        /// FromRgba with integer components works on a 0–255 scale. An alpha of 97 therefore gives
        /// roughly 38% opacity (97 / 255 ≈ 0.38), which lets the background show through the
        /// disabled text.
        /// </summary>
        static readonly BindableProperty OkButtonDisabledTextColorProperty = BindableProperty.Create(nameof(OkButtonDisabledTextColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromRgba(28, 27, 31, 97));

        /// <summary>
        /// Identifies the <see cref="OkButtonTextColor"/> dependency property.
        /// </summary>
        internal Color OkButtonTextColor
        {
            // GetValue returns object, so this cast only succeeds while the stored value is a
            // Color. That holds because the property was registered with typeof(Color), and
            // SetValue rejects values it cannot convert to that type.
            get { return (Color)GetValue(OkButtonTextColorProperty); }
            // SetValue stores a local value in this instance's property store. Other instances
            // keep their own values or the shared default.
            set { SetValue(OkButtonTextColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonHoverTextColor"/> dependency property.
        /// </summary>
        internal Color OkButtonHoverTextColor
        {
            // The hover wrapper only holds a color. Nothing in this class tracks pointer state or
            // switches between the normal and hover values.
            get { return (Color)GetValue(OkButtonHoverTextColorProperty); }
            set { SetValue(OkButtonHoverTextColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonPressedTextColor"/> dependency property.
        /// </summary>
        internal Color OkButtonPressedTextColor
        {
            // Reads the pressed color the same way as the normal one. The getter performs the same
            // unboxing cast and relies on the same type guarantee.
            get { return (Color)GetValue(OkButtonPressedTextColorProperty); }
            set { SetValue(OkButtonPressedTextColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonDisabledTextColor"/> dependency property.
        /// </summary>
        internal Color OkButtonDisabledTextColor
        {
            // Returns the translucent disabled color unless a resource or local value has replaced
            // it.
            get { return (Color)GetValue(OkButtonDisabledTextColorProperty); }
            set { SetValue(OkButtonDisabledTextColorProperty, value); }
        }

        #endregion

        #region BorderColor

        /// <summary>
        /// All four OK-button border colors default to Transparent. Together with the 0.0
        /// thicknesses below, the OK button draws no visible border unless a theme resource
        /// supplies one.
        /// </summary>
        static readonly BindableProperty OkButtonBorderColorProperty = BindableProperty.Create(nameof(OkButtonBorderColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Colors.Transparent);
        static readonly BindableProperty OkButtonHoverBorderColorProperty = BindableProperty.Create(nameof(OkButtonHoverBorderColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Colors.Transparent);
        static readonly BindableProperty OkButtonPressedBorderColorProperty = BindableProperty.Create(nameof(OkButtonPressedBorderColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Colors.Transparent);
        static readonly BindableProperty OkButtonDisabledBorderColorProperty = BindableProperty.Create(nameof(OkButtonDisabledBorderColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Colors.Transparent);
        /// <summary>
        /// The default is written as 0.0 rather than 0. A default for a typeof(double) property
        /// must already be a double, and the getter's (double) cast would throw on a boxed int.
        /// </summary>
        static readonly BindableProperty OkButtonBorderThicknessProperty = BindableProperty.Create(nameof(OkButtonBorderThickness), typeof(double), typeof(CertificateInformationDialogThemeSettings), 0.0);
        /// <summary>
        /// The hover, pressed and disabled thicknesses share the same 0.0 default. Each still has
        /// its own resource key, so a theme can give every state a different width.
        /// </summary>
        static readonly BindableProperty OkButtonHoverBorderThicknessProperty = BindableProperty.Create(nameof(OkButtonHoverBorderThickness), typeof(double), typeof(CertificateInformationDialogThemeSettings), 0.0);
        static readonly BindableProperty OkButtonPressedBorderThicknessProperty = BindableProperty.Create(nameof(OkButtonPressedBorderThickness), typeof(double), typeof(CertificateInformationDialogThemeSettings), 0.0);
        static readonly BindableProperty OkButtonDisabledBorderThicknessProperty = BindableProperty.Create(nameof(OkButtonDisabledBorderThickness), typeof(double), typeof(CertificateInformationDialogThemeSettings), 0.0);

        /// <summary>
        /// Identifies the <see cref="OkButtonBorderColor"/> dependency property.
        /// </summary>
        internal Color OkButtonBorderColor
        {
            // Returns Transparent until a theme resource or a local SetValue supplies another
            // color.
            get { return (Color)GetValue(OkButtonBorderColorProperty); }
            set { SetValue(OkButtonBorderColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonHoverBorderColor"/> dependency property.
        /// </summary>
        internal Color OkButtonHoverBorderColor
        {
            // Reads the hover border color from this instance's store, falling back to the
            // Transparent default.
            get { return (Color)GetValue(OkButtonHoverBorderColorProperty); }
            set { SetValue(OkButtonHoverBorderColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonPressedBorderColor"/> dependency property.
        /// </summary>
        internal Color OkButtonPressedBorderColor
        {
            get { return (Color)GetValue(OkButtonPressedBorderColorProperty); }
            set { SetValue(OkButtonPressedBorderColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonDisabledBorderColor"/> dependency property.
        /// </summary>
        internal Color OkButtonDisabledBorderColor
        {
            // Reads the disabled border color. Like the others, it is bound in
            // OnControlThemeChanged to a key containing "Disabled".
            get { return (Color)GetValue(OkButtonDisabledBorderColorProperty); }
            set { SetValue(OkButtonDisabledBorderColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonBorderThickness"/> dependency property.
        /// </summary>
        internal double OkButtonBorderThickness
        {
            // Unboxes to double. Any resource bound to this property's key has to hold a double,
            // or this cast fails when the value is read.
            get { return (double)GetValue(OkButtonBorderThicknessProperty); }
            set { SetValue(OkButtonBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonHoverBorderThickness"/> dependency property.
        /// </summary>
        internal double OkButtonHoverBorderThickness
        {
            // Reads the hover thickness with the same double unboxing. It returns 0.0 when no
            // resource has resolved.
            get { return (double)GetValue(OkButtonHoverBorderThicknessProperty); }
            set { SetValue(OkButtonHoverBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonPressedBorderThickness"/> dependency property.
        /// </summary>
        internal double OkButtonPressedBorderThickness
        {
            get { return (double)GetValue(OkButtonPressedBorderThicknessProperty); }
            set { SetValue(OkButtonPressedBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonDisabledBorderThickness"/> dependency property.
        /// </summary>
        internal double OkButtonDisabledBorderThickness
        {
            // Reads the disabled thickness, which is the last of the four border widths for the OK
            // button's states.
            get { return (double)GetValue(OkButtonDisabledBorderThicknessProperty); }
            set { SetValue(OkButtonDisabledBorderThicknessProperty, value); }
        }

        #endregion

        #region BackgroundColor

        /// <summary>
        /// Both the normal and the disabled OK backgrounds default to Transparent, so the button
        /// shows only its text in those states unless a theme fills it.
        /// </summary>
        static readonly BindableProperty OkButtonBackgroundColorProperty = BindableProperty.Create(nameof(OkButtonBackgroundColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Colors.Transparent);
        /// <summary>
        /// The hover background uses the same RGB as the default text color with alpha 20. That is
        /// about 8% opacity (20 / 255 ≈ 0.078), giving a faint tint.
        /// </summary>
        static readonly BindableProperty OkButtonHoverBackgroundColorProperty = BindableProperty.Create(nameof(OkButtonHoverBackgroundColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromRgba(103, 80, 164, 20));
        /// <summary>
        /// The pressed background uses the same RGB with alpha 31, about 12% opacity (31 / 255 ≈
        /// 0.12). It is slightly stronger than the hover tint, so a press reads as a deeper
        /// highlight.
        /// </summary>
        static readonly BindableProperty OkButtonPressedBackgroundColorProperty = BindableProperty.Create(nameof(OkButtonPressedBackgroundColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromRgba(103, 80, 164, 31));
        /// <summary>
        /// The disabled background matches the normal one at Transparent. A disabled OK button is
        /// therefore told apart only by its translucent text color unless a theme overrides this.
        /// </summary>
        static readonly BindableProperty OkButtonDisabledBackgroundColorProperty = BindableProperty.Create(nameof(OkButtonDisabledBackgroundColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Colors.Transparent);

        /// <summary>
        /// Identifies the <see cref="OkButtonBackgroundColor"/> dependency property.
        /// </summary>
        internal Color OkButtonBackgroundColor
        {
            // Reads the normal background color, which is Transparent by default.
            get { return (Color)GetValue(OkButtonBackgroundColorProperty); }
            set { SetValue(OkButtonBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonHoverBackgroundColor"/> dependency property.
        /// </summary>
        internal Color OkButtonHoverBackgroundColor
        {
            // Returns the faint hover tint unless a theme resource replaces it.
            get { return (Color)GetValue(OkButtonHoverBackgroundColorProperty); }
            set { SetValue(OkButtonHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonPressedBackgroundColor"/> dependency property.
        /// </summary>
        internal Color OkButtonPressedBackgroundColor
        {
            // Returns the pressed tint or its theme replacement.
            get { return (Color)GetValue(OkButtonPressedBackgroundColorProperty); }
            set { SetValue(OkButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonDisabledBackgroundColor"/> dependency property.
        /// </summary>
        internal Color OkButtonDisabledBackgroundColor
        {
            // Reads the disabled background color. It is the last OK-button color and is bound to
            // its own "Disabled" key.
            get { return (Color)GetValue(OkButtonDisabledBackgroundColorProperty); }
            set { SetValue(OkButtonDisabledBackgroundColorProperty, value); }
        }

        #endregion

        #region Layout

        /// <summary>
        /// The OK font size defaults to 14.0 and the corner radius to 20.0. OnControlThemeChanged
        /// binds only a normal-state key for each, so neither has per-state variants.
        /// </summary>
        static readonly BindableProperty OkButtonFontSizeProperty = BindableProperty.Create(nameof(OkButtonFontSize), typeof(double), typeof(CertificateInformationDialogThemeSettings), 14.0);
        /// <summary>
        /// The corner radius is stored as a single double rather than a per-corner structure.
        /// </summary>
        static readonly BindableProperty OkButtonCornerRadiusProperty = BindableProperty.Create(nameof(OkButtonCornerRadius), typeof(double), typeof(CertificateInformationDialogThemeSettings), 20.0);

        /// <summary>
        /// Identifies the <see cref="OkButtonFontSize"/> dependency property.
        /// </summary>
        internal double OkButtonFontSize
        {
            // Unboxes the font size, so a resource bound to this key must hold a double.
            get { return (double)GetValue(OkButtonFontSizeProperty); }
            set { SetValue(OkButtonFontSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OkButtonCornerRadius"/> dependency property.
        /// </summary>
        internal double OkButtonCornerRadius
        {
            // Reads the corner radius with the same double unboxing cast.
            get { return (double)GetValue(OkButtonCornerRadiusProperty); }
            set { SetValue(OkButtonCornerRadiusProperty, value); }
        }
        #endregion
        
        #region CloseButton

        /// <summary>
        /// The close-button properties cover normal, hover and pressed states. Unlike the OK
        /// button, they have no disabled variant.
        /// </summary>
        static readonly BindableProperty CloseButtonIconBorderColorProperty = BindableProperty.Create(nameof(CloseButtonIconBorderColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Colors.Transparent);
        /// <summary>
        /// This property is registered under a string literal instead of nameof. The wrapper below
        /// reaches it through the static field, so its reads and writes still hit this property.
        /// </summary>
        static readonly BindableProperty CloseButtonHoverIconBorderColorProperty = BindableProperty.Create("CloseButtonHoverIconBorder", typeof(Color), typeof(CertificateInformationDialogThemeSettings), Colors.Transparent);
        static readonly BindableProperty CloseButtonPressedIconBorderColorProperty = BindableProperty.Create(nameof(CloseButtonPressedIconBorderColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Colors.Transparent);

        /// <summary>
        /// All three close-button icon border thicknesses default to 0.0 and their colors to
        /// Transparent. Without a theme, the close icon therefore has no outline.
        /// </summary>
        static readonly BindableProperty CloseButtonIconBorderThicknessProperty = BindableProperty.Create(nameof(CloseButtonIconBorderThickness), typeof(double), typeof(CertificateInformationDialogThemeSettings), 0.0);
        static readonly BindableProperty CloseButtonHoverIconBorderThicknessProperty = BindableProperty.Create(nameof(CloseButtonHoverIconBorderThickness), typeof(double), typeof(CertificateInformationDialogThemeSettings), 0.0);
        static readonly BindableProperty CloseButtonPressedIconBorderThicknessProperty = BindableProperty.Create(nameof(CloseButtonPressedIconBorderThickness), typeof(double), typeof(CertificateInformationDialogThemeSettings), 0.0);

        /// <summary>
        /// The normal close background is Transparent. Hover and pressed use one RGB value with
        /// alphas 20 and 31, the same pair of tint strengths the OK button uses.
        /// </summary>
        static readonly BindableProperty CloseButtonBackgroundColorProperty = BindableProperty.Create(nameof(CloseButtonBackgroundColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Colors.Transparent);
        /// <summary>
        /// Alpha 20 on the 0–255 scale gives about 8% opacity for the hover tint.
        /// </summary>
        static readonly BindableProperty CloseButtonHoverBackgroundColorProperty = BindableProperty.Create(nameof(CloseButtonHoverBackgroundColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromRgba(73, 69, 79, 20));
        /// <summary>
        /// Alpha 31 gives about 12% opacity for the pressed tint.
        /// </summary>
        static readonly BindableProperty CloseButtonPressedBackgroundColorProperty = BindableProperty.Create(nameof(CloseButtonPressedBackgroundColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromRgba(73, 69, 79, 31));

        /// <summary>
        /// The close-button font size defaults to 24.0, which is larger than the OK button's 14.0.
        /// </summary>
        static readonly BindableProperty CloseButtonFontSizeProperty = BindableProperty.Create(nameof(CloseButtonFontSize), typeof(double), typeof(CertificateInformationDialogThemeSettings), 24.0);

        /// <summary>
        /// FromArgb parses a six-digit hex string, which yields a fully opaque color. The same
        /// string is used for all three states, so the icon color only varies by state when a theme
        /// supplies different resources.
        /// </summary>
        static readonly BindableProperty CloseButtonIconForegroundColorProperty = BindableProperty.Create(nameof(CloseButtonIconForegroundColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromArgb("#49454F"));
        static readonly BindableProperty CloseButtonHoverIconForegroundColorProperty = BindableProperty.Create(nameof(CloseButtonHoverIconForegroundColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromArgb("#49454F"));
        static readonly BindableProperty CloseButtonPressedIconForegroundColorProperty = BindableProperty.Create(nameof(CloseButtonPressedIconForegroundColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromArgb("#49454F"));
        /// <summary>
        /// Identifies the <see cref="CloseButtonIconBorderColor"/> dependency property.
        /// </summary>
        internal Color CloseButtonIconBorderColor
        {
            // Reads the normal close icon border color, which is Transparent by default.
            get { return (Color)GetValue(CloseButtonIconBorderColorProperty); }
            set { SetValue(CloseButtonIconBorderColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonHoverIconBorderColor"/> dependency property.
        /// </summary>
        internal Color CloseButtonHoverIconBorderColor
        {
            // Goes through CloseButtonHoverIconBorderColorProperty, so it is unaffected by the
            // literal name that property was registered under.
            get { return (Color)GetValue(CloseButtonHoverIconBorderColorProperty); }
            set { SetValue(CloseButtonHoverIconBorderColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonPressedIconBorderColor"/> dependency property.
        /// </summary>
        internal Color CloseButtonPressedIconBorderColor
        {
            get { return (Color)GetValue(CloseButtonPressedIconBorderColorProperty); }
            set { SetValue(CloseButtonPressedIconBorderColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonIconBorderThickness"/> dependency property.
        /// </summary>
        internal double CloseButtonIconBorderThickness
        {
            // Unboxes the close icon border thickness. Resources bound to its key need to be
            // doubles.
            get { return (double)GetValue(CloseButtonIconBorderThicknessProperty); }
            set { SetValue(CloseButtonIconBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonHoverIconBorderThickness"/> dependency property.
        /// </summary>
        internal double CloseButtonHoverIconBorderThickness
        {
            get { return (double)GetValue(CloseButtonHoverIconBorderThicknessProperty); }
            set { SetValue(CloseButtonHoverIconBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonPressedIconBorderThickness"/> dependency property.
        /// </summary>
        internal double CloseButtonPressedIconBorderThickness
        {
            get { return (double)GetValue(CloseButtonPressedIconBorderThicknessProperty); }
            set { SetValue(CloseButtonPressedIconBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonBackgroundColor"/> dependency property.
        /// </summary>
        internal Color CloseButtonBackgroundColor
        {
            // Reads the close-button background, which is Transparent unless themed.
            get { return (Color)GetValue(CloseButtonBackgroundColorProperty); }
            set { SetValue(CloseButtonBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonHoverBackgroundColor"/> dependency property.
        /// </summary>
        internal Color CloseButtonHoverBackgroundColor
        {
            // Returns the hover tint or its theme replacement.
            get { return (Color)GetValue(CloseButtonHoverBackgroundColorProperty); }
            set { SetValue(CloseButtonHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonPressedBackgroundColor"/> dependency property.
        /// </summary>
        internal Color CloseButtonPressedBackgroundColor
        {
            get { return (Color)GetValue(CloseButtonPressedBackgroundColorProperty); }
            set { SetValue(CloseButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonFontSize"/> dependency property.
        /// </summary>
        internal double CloseButtonFontSize
        {
            // Unboxes the close-button font size. It is bound to a single normal-state key with no
            // hover or pressed variant.
            get { return (double)GetValue(CloseButtonFontSizeProperty); }
            set { SetValue(CloseButtonFontSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonIconForegroundColor"/> dependency property.
        /// </summary>
        internal Color CloseButtonIconForegroundColor
        {
            // Reads the normal icon foreground color, which is opaque by default.
            get { return (Color)GetValue(CloseButtonIconForegroundColorProperty); }
            set { SetValue(CloseButtonIconForegroundColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonHoverIconForegroundColor"/> dependency property.
        /// </summary>
        internal Color CloseButtonHoverIconForegroundColor
        {
            get { return (Color)GetValue(CloseButtonHoverIconForegroundColorProperty); }
            set { SetValue(CloseButtonHoverIconForegroundColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CloseButtonPressedIconForegroundColor"/> dependency property.
        /// </summary>
        internal Color CloseButtonPressedIconForegroundColor
        {
            // Reads the pressed icon foreground color, the last close-button property; it has the
            // same default as the normal state.
            get { return (Color)GetValue(CloseButtonPressedIconForegroundColorProperty); }
            set { SetValue(CloseButtonPressedIconForegroundColorProperty, value); }
        }

        /// <summary>
        /// Sets defaults for the dialog frame and text: title 18.0, description 14.0, corner radius
        /// 28.0 and border thickness 0.0 with a Transparent border. Each of these gets a
        /// normal-state resource key in OnControlThemeChanged.
        /// </summary>
        static readonly BindableProperty DialogTitleFontSizeProperty = BindableProperty.Create(nameof(DialogTitleFontSize), typeof(double), typeof(CertificateInformationDialogThemeSettings), 18.0);
        static readonly BindableProperty DialogTitleTextColorProperty = BindableProperty.Create(nameof(DialogTitleTextColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromArgb("#1C1B1F"));
        static readonly BindableProperty DialogDescriptionFontSizeProperty = BindableProperty.Create(nameof(DialogDescriptionFontSize), typeof(double), typeof(CertificateInformationDialogThemeSettings), 14.0);
        static readonly BindableProperty DialogDescriptionTextColorProperty = BindableProperty.Create(nameof(DialogDescriptionTextColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromArgb("#49454F"));
        static readonly BindableProperty DialogCornerRadiusProperty = BindableProperty.Create(nameof(DialogCornerRadius), typeof(double), typeof(CertificateInformationDialogThemeSettings), 28.0);
        /// <summary>
        /// The background default comes from a hex string like the other FromArgb defaults. It is
        /// the only opaque fill among the dialog-level colors.
        /// </summary>
        static readonly BindableProperty DialogBackgroundColorProperty = BindableProperty.Create(nameof(DialogBackgroundColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromArgb("#F3EDF7"));
        static readonly BindableProperty DialogBorderColorProperty = BindableProperty.Create(nameof(DialogBorderColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Colors.Transparent);
        static readonly BindableProperty DialogBorderThicknessProperty = BindableProperty.Create(nameof(DialogBorderThickness), typeof(double), typeof(CertificateInformationDialogThemeSettings), 0.0);
        /// <summary>
        /// The scroll viewer's maximum height of 390.0 and width of 480.0 receive no resource key
        /// in OnControlThemeChanged. They keep these defaults unless code sets them directly.
        /// </summary>
        static readonly BindableProperty DialogScrollViewerMaximumHeightRequestProperty = BindableProperty.Create(nameof(DialogScrollViewerMaximumHeightRequest), typeof(double), typeof(CertificateInformationDialogThemeSettings), 390.0);
        /// <summary>
        /// The width request is a plain double with no change callback, so setting it here does not
        /// notify the dialog through this class.
        /// </summary>
        static readonly BindableProperty DialogScrollViewerWidthRequestProperty = BindableProperty.Create(nameof(DialogScrollViewerWidthRequest), typeof(double), typeof(CertificateInformationDialogThemeSettings), 480.0);

        /// <summary>
        /// Identifies the <see cref="DialogTitleFontSize"/> dependency property.
        /// </summary>
        internal double DialogTitleFontSize
        {
            // Unboxes the title font size, so a resource bound to its key must hold a double.
            get { return (double)GetValue(DialogTitleFontSizeProperty); }
            set { SetValue(DialogTitleFontSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogTitleTextColor"/> dependency property.
        /// </summary>
        internal Color DialogTitleTextColor
        {
            // Reads the title color, which is bound to a normal-state key like every other
            // dialog-level property.
            get { return (Color)GetValue(DialogTitleTextColorProperty); }
            set { SetValue(DialogTitleTextColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogDescriptionFontSize"/> dependency property.
        /// </summary>
        internal double DialogDescriptionFontSize
        {
            get { return (double)GetValue(DialogDescriptionFontSizeProperty); }
            set { SetValue(DialogDescriptionFontSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogDescriptionTextColor"/> dependency property.
        /// </summary>
        internal Color DialogDescriptionTextColor
        {
            get { return (Color)GetValue(DialogDescriptionTextColorProperty); }
            set { SetValue(DialogDescriptionTextColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogCornerRadius"/> dependency property.
        /// </summary>
        internal double DialogCornerRadius
        {
            // Reads the dialog corner radius as a single double for all corners.
            get { return (double)GetValue(DialogCornerRadiusProperty); }
            set { SetValue(DialogCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogBackgroundColor"/> dependency property.
        /// </summary>
        internal Color DialogBackgroundColor
        {
            // Reads the dialog background, which is the one opaque fill among the dialog colors by
            // default.
            get { return (Color)GetValue(DialogBackgroundColorProperty); }
            set { SetValue(DialogBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogBorderColor"/> dependency property.
        /// </summary>
        internal Color DialogBorderColor
        {
            get { return (Color)GetValue(DialogBorderColorProperty); }
            set { SetValue(DialogBorderColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogBorderThickness"/> dependency property.
        /// </summary>
        internal double DialogBorderThickness
        {
            // Reads the dialog border thickness. It pairs with the Transparent border color, so
            // the dialog has no visible border unless themed.
            get { return (double)GetValue(DialogBorderThicknessProperty); }
            set { SetValue(DialogBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogScrollViewerMaximumHeightRequest"/> dependency property.
        /// </summary>
        internal double DialogScrollViewerMaximumHeightRequest
        {
            // Returns 390.0 unless code has called SetValue, since no dynamic resource is attached
            // to this property.
            get { return (double)GetValue(DialogScrollViewerMaximumHeightRequestProperty); }
            set { SetValue(DialogScrollViewerMaximumHeightRequestProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogScrollViewerWidthRequest"/> dependency property.
        /// </summary>
        internal double DialogScrollViewerWidthRequest
        {
            // Returns 480.0 unless code has called SetValue, for the same reason.
            get { return (double)GetValue(DialogScrollViewerWidthRequestProperty); }
            set { SetValue(DialogScrollViewerWidthRequestProperty, value); }
        }



        /// <summary>
        /// Only the two field text colors register OnFieldThemePropertyChanged. MAUI invokes it
        /// when the effective value actually changes, whether through SetValue or a resolved
        /// dynamic resource. It does not run for the initial default or when the new value equals
        /// the old one.
        /// </summary>
        static readonly BindableProperty FieldTitleTextColorProperty = BindableProperty.Create(nameof(FieldTitleTextColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromArgb("#1C1B1F"), propertyChanged: OnFieldThemePropertyChanged);
        /// <summary>
        /// The field title font size has no change callback. Changing it does not trigger
        /// ApplyFieldThemeStyles from this class.
        /// </summary>
        static readonly BindableProperty FieldTitleFontSizeProperty = BindableProperty.Create(nameof(FieldTitleFontSize), typeof(double), typeof(CertificateInformationDialogThemeSettings), 14.0);
        /// <summary>
        /// The field value text color shares the same callback as the title color. A theme switch
        /// that changes both colors runs ApplyFieldThemeStyles twice, once per property.
        /// </summary>
        static readonly BindableProperty FieldValueTextColorProperty = BindableProperty.Create(nameof(FieldValueTextColor), typeof(Color), typeof(CertificateInformationDialogThemeSettings), Color.FromArgb("#49454F"), propertyChanged: OnFieldThemePropertyChanged);
        static readonly BindableProperty FieldValueFontSizeProperty = BindableProperty.Create(nameof(FieldValueFontSize), typeof(double), typeof(CertificateInformationDialogThemeSettings), 14.0);
        /// <summary>
        /// Row spacing defaults to 12.0 and column spacing to 24.0. Neither has a callback or a
        /// resource key in OnControlThemeChanged.
        /// </summary>
        static readonly BindableProperty FieldRowSpacingProperty = BindableProperty.Create(nameof(FieldRowSpacing), typeof(double), typeof(CertificateInformationDialogThemeSettings), 12.0);
        static readonly BindableProperty FieldColumnSpacingProperty = BindableProperty.Create(nameof(FieldColumnSpacing), typeof(double), typeof(CertificateInformationDialogThemeSettings), 24.0);

        /// <summary>
        /// Identifies the <see cref="FieldTitleTextColor"/> dependency property.
        /// </summary>
        internal Color FieldTitleTextColor
        {
            // Assigning a different color here raises the property-changed callback, which
            // restyles the fields through ApplyFieldThemeStyles.
            get { return (Color)GetValue(FieldTitleTextColorProperty); }
            set { SetValue(FieldTitleTextColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="FieldTitleFontSize"/> dependency property.
        /// </summary>
        internal double FieldTitleFontSize
        {
            // Unboxes the field title font size. Assigning it stores the value but does not invoke
            // the field restyling callback.
            get { return (double)GetValue(FieldTitleFontSizeProperty); }
            set { SetValue(FieldTitleFontSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="FieldValueTextColor"/> dependency property.
        /// </summary>
        internal Color FieldValueTextColor
        {
            // Like FieldTitleTextColor, a real change here invokes the field restyling callback.
            get { return (Color)GetValue(FieldValueTextColorProperty); }
            set { SetValue(FieldValueTextColorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="FieldValueFontSize"/> dependency property.
        /// </summary>
        internal double FieldValueFontSize
        {
            // Reads the field value font size, which has no callback attached.
            get { return (double)GetValue(FieldValueFontSizeProperty); }
            set { SetValue(FieldValueFontSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="FieldRowSpacing"/> dependency property.
        /// </summary>
        internal double FieldRowSpacing
        {
            // Reads the row spacing, which keeps its 12.0 default unless set in code.
            get { return (double)GetValue(FieldRowSpacingProperty); }
            set { SetValue(FieldRowSpacingProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="FieldColumnSpacing"/> dependency property.
        /// </summary>
        internal double FieldColumnSpacing
        {
            // Reads the column spacing, which keeps its 24.0 default unless set in code.
            get { return (double)GetValue(FieldColumnSpacingProperty); }
            set { SetValue(FieldColumnSpacingProperty, value); }
        }

        #endregion

        /// <summary>
        /// Static because BindableProperty.Create takes a delegate that receives the owning object
        /// as bindable rather than running as an instance method.
        /// </summary>
        static void OnFieldThemePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The pattern match guards the cast. The property is declared on this type, so
            // bindable is normally a CertificateInformationDialogThemeSettings; any other object
            // falls through and nothing happens.
            if (bindable is CertificateInformationDialogThemeSettings settings)
            {
                // Hands control to ApplyFieldThemeStyles, which this class does not declare. For
                // example, a theme switch gives SfPdfViewerNormalFieldTitleTextColor a new color.
                // MAUI then updates FieldTitleTextColor, this callback fires, and the field
                // styling is reapplied.
                settings.ApplyFieldThemeStyles();
            }
        }

        /// <summary>
        /// The constructor runs when the dialog is created. Property defaults are already in place
        /// at that point, since they come from the static BindableProperty registrations.
        /// </summary>
        public CertificateInformationDialogThemeSettings()
        {
            // Registers this instance with the Syncfusion theme system under the
            // "SfPdfViewerTheme" key. The IThemeElement methods below are the callbacks that
            // system can invoke on it.
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        /// <inheritdoc />
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
           
        }

        /// <inheritdoc />
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
           // SetDynamicResource links a property to a resource key that is looked up through the
           // element's resource dictionaries and the application's. If the key is missing, the
           // property keeps its current value, which is the default declared above. A later change
           // to that dictionary entry flows into the property without another call here.
           SetDynamicResource(OkButtonTextColorProperty, "SfPdfViewerNormalDialogOkButtonTextColor");
            // The hover, pressed and disabled text colors each get their own key. A theme can
            // therefore separate states that share one default color.
            SetDynamicResource(OkButtonHoverTextColorProperty, "SfPdfViewerHoverDialogOkButtonTextColor");
            SetDynamicResource(OkButtonPressedTextColorProperty, "SfPdfViewerPressedDialogOkButtonTextColor");
            SetDynamicResource(OkButtonDisabledTextColorProperty, "SfPdfViewerDisabledDialogOkButtonTextColor");
            // The four OK background keys follow the same Normal/Hover/Pressed/Disabled naming
            // pattern as the text colors above.
            SetDynamicResource(OkButtonBackgroundColorProperty, "SfPdfViewerNormalDialogOkButtonBackgroundColor");
            SetDynamicResource(OkButtonHoverBackgroundColorProperty, "SfPdfViewerHoverDialogOkButtonBackgroundColor");
            SetDynamicResource(OkButtonPressedBackgroundColorProperty, "SfPdfViewerPressedDialogOkButtonBackgroundColor");
            SetDynamicResource(OkButtonDisabledBackgroundColorProperty, "SfPdfViewerDisabledDialogOkButtonBackgroundColor");
            // The OK border colors are bound here, and the matching thicknesses follow on the next
            // lines. A theme needs both a color and a non-zero thickness for a border to appear.
            SetDynamicResource(OkButtonBorderColorProperty, "SfPdfViewerNormalDialogOkButtonBorderColor");
            SetDynamicResource(OkButtonHoverBorderColorProperty, "SfPdfViewerHoverDialogOkButtonBorderColor");
            SetDynamicResource(OkButtonPressedBorderColorProperty, "SfPdfViewerPressedDialogOkButtonBorderColor");
            SetDynamicResource(OkButtonDisabledBorderColorProperty, "SfPdfViewerDisabledDialogOkButtonBorderColor");
            // The thickness keys must resolve to doubles to match the registered type and the
            // getters' unboxing casts.
            SetDynamicResource(OkButtonBorderThicknessProperty, "SfPdfViewerNormalDialogOkButtonBorderThickness");
            SetDynamicResource(OkButtonHoverBorderThicknessProperty, "SfPdfViewerHoverDialogOkButtonBorderThickness");
            SetDynamicResource(OkButtonPressedBorderThicknessProperty, "SfPdfViewerPressedDialogOkButtonBorderThickness");
            SetDynamicResource(OkButtonDisabledBorderThicknessProperty, "SfPdfViewerDisabledDialogOkButtonBorderThickness");
            // The font size and corner radius have only normal-state keys. That matches the single
            // properties declared for them.
            SetDynamicResource(OkButtonFontSizeProperty, "SfPdfViewerNormalDialogOkButtonFontSize");
            SetDynamicResource(OkButtonCornerRadiusProperty, "SfPdfViewerNormalDialogOkButtonCornerRadius");

            // CloseButton
            SetDynamicResource(CloseButtonBackgroundColorProperty, "SfPdfViewerNormalDialogCloseButtonBackgroundColor");
            // The close-button keys cover hover and pressed alongside normal, with no disabled
            // keys, mirroring the properties declared for it.
            SetDynamicResource(CloseButtonHoverBackgroundColorProperty, "SfPdfViewerHoverDialogCloseButtonBackgroundColor");
            SetDynamicResource(CloseButtonPressedBackgroundColorProperty, "SfPdfViewerPressedDialogCloseButtonBackgroundColor");
            // These are the close icon border colors; the thicknesses follow. The hover color is
            // bound through its field, so the literal name it was registered under does not affect
            // this lookup.
            SetDynamicResource(CloseButtonIconBorderColorProperty, "SfPdfViewerNormalDialogCloseButtonIconBorderColor");
            SetDynamicResource(CloseButtonHoverIconBorderColorProperty, "SfPdfViewerHoverDialogCloseButtonIconBorderColor");
            SetDynamicResource(CloseButtonPressedIconBorderColorProperty, "SfPdfViewerPressedDialogCloseButtonIconBorderColor");
            SetDynamicResource(CloseButtonIconBorderThicknessProperty, "SfPdfViewerNormalDialogCloseButtonIconBorderThickness");
            SetDynamicResource(CloseButtonHoverIconBorderThicknessProperty, "SfPdfViewerHoverDialogCloseButtonIconBorderThickness");
            SetDynamicResource(CloseButtonPressedIconBorderThicknessProperty, "SfPdfViewerPressedDialogCloseButtonIconBorderThickness");
            // The close-button font size is bound to one normal-state key, like the OK button's.
            SetDynamicResource(CloseButtonFontSizeProperty, "SfPdfViewerNormalDialogCloseButtonFontSize");
            // Each icon foreground state gets its own key, so a theme can vary the icon color even
            // though the defaults are identical.
            SetDynamicResource(CloseButtonIconForegroundColorProperty, "SfPdfViewerNormalDialogCloseButtonIconForegroundColor");
            SetDynamicResource(CloseButtonHoverIconForegroundColorProperty, "SfPdfViewerHoverDialogCloseButtonIconForegroundColor");
            SetDynamicResource(CloseButtonPressedIconForegroundColorProperty, "SfPdfViewerPressedDialogCloseButtonIconForegroundColor");

            // Binds the dialog-level title, description, corner, background and border values. No
            // keys are bound for DialogScrollViewerMaximumHeightRequest or
            // DialogScrollViewerWidthRequest.
            SetDynamicResource(DialogTitleFontSizeProperty, "SfPdfViewerNormalDialogTitleFontSize");
            SetDynamicResource(DialogTitleTextColorProperty, "SfPdfViewerNormalDialogTitleTextColor");
            SetDynamicResource(DialogDescriptionFontSizeProperty, "SfPdfViewerNormalDialogDescriptionFontSize");
            SetDynamicResource(DialogDescriptionTextColorProperty, "SfPdfViewerNormalDialogDescriptionTextColor");
            SetDynamicResource(DialogCornerRadiusProperty, "SfPdfViewerNormalDialogCornerRadius");
            SetDynamicResource(DialogBackgroundColorProperty, "SfPdfViewerNormalDialogBackgroundColor");
            SetDynamicResource(DialogBorderColorProperty, "SfPdfViewerNormalDialogBorderColor");
            // The border thickness key must resolve to a double; together with the border color it
            // controls whether the dialog frame shows a border.
            SetDynamicResource(DialogBorderThicknessProperty, "SfPdfViewerNormalDialogBorderThickness");

            // Binding the field title color here can change its value, which fires
            // OnFieldThemePropertyChanged and reapplies field styling. FieldTitleFontSize,
            // FieldValueFontSize and the two spacings are not bound.
            SetDynamicResource(FieldTitleTextColorProperty, "SfPdfViewerNormalFieldTitleTextColor");
            // The field value color is bound to its own key and also triggers the field restyling
            // callback whenever the resolved color differs from the current one.
            SetDynamicResource(FieldValueTextColorProperty, "SfPdfViewerNormalFieldValueTextColor");


        }
    }
}
