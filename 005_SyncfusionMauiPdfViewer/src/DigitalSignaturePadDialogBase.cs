/*
 * Builds a modal dialog for choosing how a digital signature looks: a drawn stroke, the typed
 * signer name, a picked image, or text details only. The dialog also lets the user pick which of
 * name, date, location, reason and labels appear beside it. Derived classes set the width, layout
 * and tab styling, and must call InitializeDialog to build the view tree. After that, every
 * checkbox, entry, tab and draw or browse action updates the shared state fields and then calls
 * UpdatePreview, which redraws the preview and enables or disables Sign. Sign packs the state into
 * a new SigningOptions and raises SignatureCreated; Cancel and Close call ResetDialogState and
 * raise CloseRequested. Theme colors are bindable properties whose change callbacks repaint the
 * existing controls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Accessibility;
using Microsoft.Maui.Devices;
using Syncfusion.Maui.PdfViewer;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.SignaturePad;
using Syncfusion.Maui.TabView;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.PdfViewer;

/// <summary>
/// Dialog for creating a digital signature (text, draw, or browse image).
/// </summary>
internal abstract class DigitalSignaturePadDialogBase : Grid, IThemeElement
{
    /// <summary>
    /// Color of the main dialog surface. Like every color property below, it keeps its default
    /// until OnControlThemeChanged binds it to a theme resource key, and any change runs
    /// OnThemePropertyChanged, which repaints the already built controls through ApplyThemeStyles.
    /// </summary>
    private static readonly BindableProperty DialogBackgroundColorProperty =
        BindableProperty.Create(
            nameof(DialogBackgroundColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#EEE8F4"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Header color. It is read when CreateHeader builds the header and is passed to the phone draw
    /// view in ApplyThemeStyles, but ApplyThemeStyles does not repaint the header grid itself.
    /// </summary>
    private static readonly BindableProperty HeaderBackgroundColorProperty =
        BindableProperty.Create(
            nameof(HeaderBackgroundColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#EEE8F4"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Title text color, read when the header label is created and forwarded to the phone draw view
    /// on each theme pass.
    /// </summary>
    private static readonly BindableProperty DialogTitleTextColorProperty =
        BindableProperty.Create(
            nameof(DialogTitleTextColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#1C1B1F"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Text color for the metadata entries, their placeholders and the checkbox captions; it is
    /// read only when those controls are created.
    /// </summary>
    private static readonly BindableProperty DialogBodyTextColorProperty =
        BindableProperty.Create(
            nameof(DialogBodyTextColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#1C1B1F"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Text color shared by the three preview labels (typed name, metadata and none-mode text);
    /// ApplyThemeStyles reapplies it to all three.
    /// </summary>
    private static readonly BindableProperty MetadataTextColorProperty =
        BindableProperty.Create(
            nameof(MetadataTextColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#1C1B1F"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Outline color for the preview card and for the drawing pad frame in the desktop overlay.
    /// </summary>
    private static readonly BindableProperty PreviewBorderColorProperty =
        BindableProperty.Create(
            nameof(PreviewBorderColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#CAC4D0"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Fill color shared by the preview card, both preview surfaces, the signature pad and its
    /// frame, so that drawn strokes and previews sit on the same background.
    /// </summary>
    private static readonly BindableProperty PreviewBackgroundColorProperty =
        BindableProperty.Create(
            nameof(PreviewBackgroundColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Colors.White,
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Accent color for checkbox marks, flat button text and the filled Sign and Apply buttons.
    /// </summary>
    private static readonly BindableProperty PrimaryColorProperty =
        BindableProperty.Create(
            nameof(PrimaryColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#6750A4"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Text color on the filled primary buttons (Sign and the overlay Apply button).
    /// </summary>
    private static readonly BindableProperty PrimaryTextColorProperty =
        BindableProperty.Create(
            nameof(PrimaryTextColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Colors.White,
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Secondary text color. It is bound to a theme key in OnControlThemeChanged but not read
    /// anywhere in this class.
    /// </summary>
    private static readonly BindableProperty SecondaryTextColorProperty =
        BindableProperty.Create(
            nameof(SecondaryTextColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#49454F"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Fill for the outlined metadata input containers; ApplyThemeStyles also paints it onto the
    /// three entries directly.
    /// </summary>
    private static readonly BindableProperty EntryBackgroundColorProperty =
        BindableProperty.Create(
            nameof(EntryBackgroundColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#F3EDF7"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Outline color captured into the Normal and Focused visual states of each metadata input
    /// layout when it is created.
    /// </summary>
    private static readonly BindableProperty EntryBorderColorProperty =
        BindableProperty.Create(
            nameof(EntryBorderColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#79747E"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Color of the one-pixel line drawn under the tab strip.
    /// </summary>
    private static readonly BindableProperty TabDividerColorProperty =
        BindableProperty.Create(
            nameof(TabDividerColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#CAC4D0"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Dim layer color behind the main dialog. The alpha of this default is lower than the alpha
    /// used by the draw overlay below.
    /// </summary>
    private static readonly BindableProperty OverlayBackgroundColorProperty =
        BindableProperty.Create(
            nameof(OverlayBackgroundColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromRgba(72, 70, 73, 80),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Backdrop color for the desktop drawing overlay, which sits above the main dialog when the
    /// overlay is shown.
    /// </summary>
    private static readonly BindableProperty DrawOverlayBackgroundColorProperty =
        BindableProperty.Create(
            nameof(DrawOverlayBackgroundColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromRgba(72, 70, 73, 150),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Surface color of the fixed-size drawing popup inside the draw overlay.
    /// </summary>
    private static readonly BindableProperty DrawDialogBackgroundColorProperty =
        BindableProperty.Create(
            nameof(DrawDialogBackgroundColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#FFFFFF"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Hover fill for the filled primary buttons; the pressed color below follows the same path
    /// through CreatePrimaryButton and ApplyPrimaryButtonTheme.
    /// </summary>
    private static readonly BindableProperty PrimaryHoverBackgroundColorProperty =
        BindableProperty.Create(
            nameof(PrimaryHoverBackgroundColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#735EAB"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Pressed fill for the filled primary buttons.
    /// </summary>
    private static readonly BindableProperty PrimaryPressedBackgroundColorProperty =
        BindableProperty.Create(
            nameof(PrimaryPressedBackgroundColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#7965AF"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Hover fill for flat text buttons, set in CreateFlatButton and again in ApplyFlatButtonTheme.
    /// </summary>
    private static readonly BindableProperty SecondaryHoverBackgroundColorProperty =
        BindableProperty.Create(
            nameof(SecondaryHoverBackgroundColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromRgba(103, 80, 164, 20),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Pressed fill for flat text buttons.
    /// </summary>
    private static readonly BindableProperty SecondaryPressedBackgroundColorProperty =
        BindableProperty.Create(
            nameof(SecondaryPressedBackgroundColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromRgba(103, 80, 164, 31),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Glyph color of the header and overlay close icons in their normal state; the hover and
    /// pressed variants below are set alongside it and all three are also forwarded to the phone
    /// draw view.
    /// </summary>
    private static readonly BindableProperty CloseButtonNormalTextColorProperty =
        BindableProperty.Create(
            nameof(CloseButtonNormalTextColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#49454F"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Close icon color while hovered.
    /// </summary>
    private static readonly BindableProperty CloseButtonHoverTextColorProperty =
        BindableProperty.Create(
            nameof(CloseButtonHoverTextColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#49454F"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Close icon color while pressed.
    /// </summary>
    private static readonly BindableProperty CloseButtonPressedTextColorProperty =
        BindableProperty.Create(
            nameof(CloseButtonPressedTextColor),
            typeof(Color),
            typeof(DigitalSignaturePadDialogBase),
            Color.FromArgb("#49454F"),
            BindingMode.OneWay,
            null,
            OnThemePropertyChanged);

    /// <summary>
    /// Public flag for right-to-left layout. Changing it runs OnFlowDirectionPropertyChanged, which
    /// pushes the direction onto the dialog and every tracked control through ApplyFlowDirection.
    /// </summary>
    public static readonly BindableProperty IsRightToLeftProperty =
        BindableProperty.Create(
            nameof(IsRightToLeft),
            typeof(bool),
            typeof(DigitalSignaturePadDialogBase),
            false,
            BindingMode.OneWay,
            null,
            OnFlowDirectionPropertyChanged);

    /// <summary>
    /// These values must match the order in which CreateContent adds the tabs: Draw first (0), Type
    /// second (1), Upload third (2) and None last (3). UpdatePreview, HasCurrentTabPreviewContent
    /// and OnSignClicked all compare SelectedIndex against these constants, so reordering the tabs
    /// requires renumbering them.
    /// </summary>
    protected const int TextTabIndex = 1;
    protected const int DrawTabIndex = 0;
    protected const int ImageTabIndex = 2;
    protected const int NoneTabIndex = 3;

    /// <summary>
    /// Bounds for the typed-name font search in UpdateTextPreviewFontSize: from 8 up to 40 in 0.5
    /// steps, which is at most (40 − 8) / 0.5 + 1 = 65 measure calls per pass.
    /// </summary>
    private const double PreviewTextMaximumFontSize = 40d;
    private const double PreviewTextMinimumFontSize = 8d;
    private const double PreviewTextFontStep = 0.5d;
    /// <summary>
    /// Upper bound shared by the metadata and none-mode searches, which both start at 7 and step by
    /// 0.5: at most (24 − 7) / 0.5 + 1 = 35 candidate sizes.
    /// </summary>
    private const double PreviewMetadataMaximumFontSize = 24d;
    /// <summary>
    /// Subtracted from the typed-name label's width and height before measuring. The metadata label
    /// is measured at its full size instead.
    /// </summary>
    private const int PreviewMetadataPadding = 8;
    private const double PreviewMetadataMinimumFontSize = 7d;
    private const double PreviewMetadataFontStep = 0.5d;

    /// <summary>
    /// Width applied to the dialog border and its wrapper in InitializeDialog, but only when
    /// UseFullScreenLayout is false.
    /// </summary>
    protected abstract double DialogWidth { get; }

    /// <summary>
    /// Called inside CreateContent on the new tab view before the selection handler and the four
    /// tab items are added, so overrides can style the strip without triggering a preview update.
    /// </summary>
    protected abstract void ConfigureTabView(SfTabView tabView);

    /// <summary>
    /// When true, the dialog border and its wrapper fill the host instead of being centered, and
    /// DialogWidth is ignored.
    /// </summary>
    protected virtual bool UseFullScreenLayout => false;

    /// <summary>
    /// Corner radius of the main dialog border, read once in InitializeDialog.
    /// </summary>
    protected virtual double DialogCornerRadius => 28;

    /// <summary>
    /// CLR wrapper over the bindable color. Assigning it, directly or through a dynamic resource,
    /// triggers the same repaint as the other color wrappers below.
    /// </summary>
    internal Color DialogBackgroundColor
    {
        get { return (Color)GetValue(DialogBackgroundColorProperty); }
        set { SetValue(DialogBackgroundColorProperty, value); }
    }

    internal Color HeaderBackgroundColor
    {
        get { return (Color)GetValue(HeaderBackgroundColorProperty); }
        set { SetValue(HeaderBackgroundColorProperty, value); }
    }

    internal Color DialogTitleTextColor
    {
        get { return (Color)GetValue(DialogTitleTextColorProperty); }
        set { SetValue(DialogTitleTextColorProperty, value); }
    }

    internal Color DialogBodyTextColor
    {
        get { return (Color)GetValue(DialogBodyTextColorProperty); }
        set { SetValue(DialogBodyTextColorProperty, value); }
    }

    internal Color MetadataTextColor
    {
        get { return (Color)GetValue(MetadataTextColorProperty); }
        set { SetValue(MetadataTextColorProperty, value); }
    }

    internal Color PreviewBorderColor
    {
        get { return (Color)GetValue(PreviewBorderColorProperty); }
        set { SetValue(PreviewBorderColorProperty, value); }
    }

    internal Color PreviewBackgroundColor
    {
        get { return (Color)GetValue(PreviewBackgroundColorProperty); }
        set { SetValue(PreviewBackgroundColorProperty, value); }
    }

    internal Color PrimaryColor
    {
        get { return (Color)GetValue(PrimaryColorProperty); }
        set { SetValue(PrimaryColorProperty, value); }
    }

    internal Color PrimaryTextColor
    {
        get { return (Color)GetValue(PrimaryTextColorProperty); }
        set { SetValue(PrimaryTextColorProperty, value); }
    }

    internal Color SecondaryTextColor
    {
        get { return (Color)GetValue(SecondaryTextColorProperty); }
        set { SetValue(SecondaryTextColorProperty, value); }
    }

    internal Color EntryBackgroundColor
    {
        get { return (Color)GetValue(EntryBackgroundColorProperty); }
        set { SetValue(EntryBackgroundColorProperty, value); }
    }

    internal Color EntryBorderColor
    {
        get { return (Color)GetValue(EntryBorderColorProperty); }
        set { SetValue(EntryBorderColorProperty, value); }
    }

    internal Color TabDividerColor
    {
        get { return (Color)GetValue(TabDividerColorProperty); }
        set { SetValue(TabDividerColorProperty, value); }
    }

    internal Color OverlayBackgroundColor
    {
        get { return (Color)GetValue(OverlayBackgroundColorProperty); }
        set { SetValue(OverlayBackgroundColorProperty, value); }
    }

    internal Color DrawOverlayBackgroundColor
    {
        get { return (Color)GetValue(DrawOverlayBackgroundColorProperty); }
        set { SetValue(DrawOverlayBackgroundColorProperty, value); }
    }

    internal Color DrawDialogBackgroundColor
    {
        get { return (Color)GetValue(DrawDialogBackgroundColorProperty); }
        set { SetValue(DrawDialogBackgroundColorProperty, value); }
    }

    internal Color PrimaryHoverBackgroundColor
    {
        get { return (Color)GetValue(PrimaryHoverBackgroundColorProperty); }
        set { SetValue(PrimaryHoverBackgroundColorProperty, value); }
    }

    internal Color PrimaryPressedBackgroundColor
    {
        get { return (Color)GetValue(PrimaryPressedBackgroundColorProperty); }
        set { SetValue(PrimaryPressedBackgroundColorProperty, value); }
    }

    internal Color SecondaryHoverBackgroundColor
    {
        get { return (Color)GetValue(SecondaryHoverBackgroundColorProperty); }
        set { SetValue(SecondaryHoverBackgroundColorProperty, value); }
    }

    internal Color SecondaryPressedBackgroundColor
    {
        get { return (Color)GetValue(SecondaryPressedBackgroundColorProperty); }
        set { SetValue(SecondaryPressedBackgroundColorProperty, value); }
    }

    internal Color CloseButtonNormalTextColor
    {
        get { return (Color)GetValue(CloseButtonNormalTextColorProperty); }
        set { SetValue(CloseButtonNormalTextColorProperty, value); }
    }

    internal Color CloseButtonHoverTextColor
    {
        get { return (Color)GetValue(CloseButtonHoverTextColorProperty); }
        set { SetValue(CloseButtonHoverTextColorProperty, value); }
    }

    internal Color CloseButtonPressedTextColor
    {
        get { return (Color)GetValue(CloseButtonPressedTextColorProperty); }
        set { SetValue(CloseButtonPressedTextColorProperty, value); }
    }

    /// <summary>
    /// Wrapper over IsRightToLeftProperty; setting it re-lays out direction through
    /// ApplyFlowDirection.
    /// </summary>
    internal bool IsRightToLeft
    {
        get { return (bool)GetValue(IsRightToLeftProperty); }
        set { SetValue(IsRightToLeftProperty, value); }
    }

    /// <summary>
    /// Common name read from the PKCS#12 certificate in SetSigningOptions. ResolveSignerName falls
    /// back to it when no signer name is given, so it must be set before that call.
    /// </summary>
    protected string m_certificateCommonName = string.Empty;

    /// <summary>
    /// Current signer name. It feeds the Type tab preview, the first metadata line and SignerName
    /// on Sign, and it follows the name entry through OnCommonNameChanged.
    /// </summary>
    protected string m_commonName = string.Empty;

    /// <summary>
    /// Reason text from the options or the reason entry. It is used only while m_showReason is true
    /// and the text is not blank.
    /// </summary>
    protected string m_reason = string.Empty;

    /// <summary>
    /// Location text, handled under the same visibility rule as the reason.
    /// </summary>
    protected string m_location = string.Empty;

    /// <summary>
    /// The five show flags mirror the five checkboxes and drive GetAppearanceText. The defaults
    /// (name and date on, reason and location off, labels on) are also restored by
    /// SetSigningOptions when the options carry no appearance.
    /// </summary>
    protected bool m_showName = true;

    protected bool m_showDate = true;

    protected bool m_showReason = false;

    protected bool m_showLocation = false;

    protected bool m_showLabel = true;

    /// <summary>
    /// Checkbox that switches between prefixed lines such as "Date: …" and bare values in the
    /// appearance text.
    /// </summary>
    protected SfCheckBox? m_labelCheckBox;

    /// <summary>
    /// Every input layout made by CreateMetadataInputLayout, registered once each.
    /// </summary>
    readonly System.Collections.Generic.List<SfTextInputLayout> m_metadataInputLayouts = new();

    /// <summary>
    /// Outer containers of the three metadata entries, kept so that UpdateEntryState can enable or
    /// disable them together with their entries.
    /// </summary>
    SfTextInputLayout? m_nameInputLayout;
    SfTextInputLayout? m_locationInputLayout;
    SfTextInputLayout? m_reasonInputLayout;

    /// <summary>
    /// Form field being signed, supplied by SetSignatureField. OnSignClicked raises nothing while
    /// it is null.
    /// </summary>
    protected SignatureFormField? m_signatureField;

    /// <summary>
    /// Signing timestamp, formatted once in the constructor with the current culture's short date
    /// and short time patterns. It stays fixed for the dialog's lifetime, including across
    /// ResetDialogState.
    /// </summary>
    readonly string m_signingDateTime;

    /// <summary>
    /// Options last passed to SetSigningOptions, or a fresh instance. Sign copies digest, standard,
    /// contact and certificate values from it into the new options.
    /// </summary>
    SigningOptions m_signingOptions;

    /// <summary>
    /// Mode selector whose SelectedIndex is compared with the tab index constants.
    /// </summary>
    protected SfTabView? m_tabView;

    protected Border? m_previewBorder;

    MaterialIconButton? m_closeButton;
    MaterialTextButton? m_signButton;
    MaterialTextButton? m_cancelButton;
    protected Entry? m_commonNameEntry;
    protected Entry? m_reasonEntry;
    protected Entry? m_locationEntry;
    protected SfCheckBox? m_nameCheckBox;
    protected SfCheckBox? m_dateCheckBox;
    protected SfCheckBox? m_reasonCheckBox;
    protected SfCheckBox? m_locationCheckBox;
    Grid? m_splitPreview;
    Grid? m_nonePreview;
    Grid? m_previewLeft;
    Grid? m_previewRight;
    /// <summary>
    /// Labels and images that share the left preview cell; UpdatePreview shows at most one of them
    /// for the selected tab.
    /// </summary>
    Label? m_textPreviewLabel;
    Image? m_drawPreviewImage;
    Image? m_imagePreviewImage;
    Label? m_metadataPreviewLabel;
    Label? m_nonePreviewLabel;
    protected Grid? m_actionGrid;
    MaterialTextButton? m_drawButton;
    MaterialTextButton? m_browseButton;
    MaterialTextButton? m_clearImageButton;
    /// <summary>
    /// Image produced from the last applied drawing, shown in the Draw tab preview.
    /// </summary>
    ImageSource? m_drawSignatureSource;
    /// <summary>
    /// Preview source for the picked image. It reads from m_imageBytes on each load.
    /// </summary>
    ImageSource? m_imageSource;
    System.IO.MemoryStream? m_imageStream;
    /// <summary>
    /// Raw bytes of the picked image. Their presence is what enables Sign on the Upload tab, and
    /// Sign sends a copy of them.
    /// </summary>
    byte[]? m_imageBytes;
    /// <summary>
    /// Desktop drawing popup layer. It is added last among the built views, with ZIndex 100, so
    /// that it covers the dialog while visible.
    /// </summary>
    Grid? m_drawOverlay;
    Grid? m_dimOverlay;
    SfSignaturePad? m_signaturePad;
    BoxView? m_tabDivider;
    Border? m_drawPadBorder;
    Border? m_drawPopup;
    MaterialIconButton? m_drawCloseButton;
    MaterialTextButton? m_drawClearButton;
    MaterialTextButton? m_drawCancelButton;
    /// <summary>
    /// Full-screen drawing view, created only on phones. While it is null, ShowDrawView opens the
    /// desktop overlay instead.
    /// </summary>
    protected DrawSignaturePadView? m_drawView;
    MaterialTextButton? m_drawApplyButton;
    Color? m_drawApplyActiveTextColor;
    /// <summary>
    /// Contours of the last applied drawing, each stored as its own list of floats. A non-empty
    /// list is what enables Sign on the Draw tab.
    /// </summary>
    System.Collections.Generic.List<System.Collections.Generic.List<float>>? m_signaturePoints;

    /// <summary>
    /// Raised when the dialog should close.
    /// </summary>
    public event EventHandler? CloseRequested;

    /// <summary>
    /// Raised when a signature is created.
    /// </summary>
    public event EventHandler<DigitalSignatureCreatedEventArgs>? SignatureCreated;

    /// <summary>
    /// Lets derived dialogs raise CloseRequested without reaching the event field.
    /// </summary>
    protected void RequestClose() => CloseRequested?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Lets derived dialogs raise SignatureCreated with arguments they build themselves.
    /// </summary>
    protected void RequestSignatureCreated(DigitalSignatureCreatedEventArgs args) => SignatureCreated?.Invoke(this, args);

    /// <summary>
    /// Sets up state only; no visual tree is built here. Derived constructors must call
    /// InitializeDialog afterwards.
    /// </summary>
    protected DigitalSignaturePadDialogBase()
    {
        m_signingOptions = new SigningOptions();
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // Joins the culture's short date and short time patterns with a space, so the stamp
        // renders in the same style as other dates shown to the user.
        var dateTimeFormat = culture.DateTimeFormat.ShortDatePattern + " " + culture.DateTimeFormat.ShortTimePattern;
        m_signingDateTime = DateTime.Now.ToString(dateTimeFormat, culture);
        // The certificate name is still empty at this point, so only a non-blank SignerName from
        // default options can produce a name here.
        m_commonName = ResolveSignerName(m_signingOptions.SignerName);
        m_reason = m_signingOptions.Reason ?? string.Empty;
        m_location = m_signingOptions.LocationInfo ?? string.Empty;
        m_showReason = false;
        m_showLocation = false;
        // Registers the dialog with the theme system. Property callbacks raised from here reach
        // ApplyThemeStyles while every control field is still null, which is why that method
        // checks each field.
        ApplyDynamicStyles();
    }

    /// <summary>
    /// Signature provider from SetSigningOptions, passed unchanged into
    /// DigitalSignatureCreatedEventArgs.
    /// </summary>
    protected ISignatureProvider? m_signingProvider;

    /// <summary>
    /// Builds the whole tree in a fixed order: dim layer, dialog card, drawing overlay, then phone
    /// draw view. Later children render above earlier ones. The styling passes run at the end
    /// because each of them skips fields that are still null.
    /// </summary>
    protected void InitializeDialog()
    {
        Padding = new Thickness(0);
        Margin = new Thickness(0);

        // Added first so that it sits behind the card and covers the host area with the overlay
        // color.
        m_dimOverlay = new Grid { BackgroundColor = OverlayBackgroundColor };
        Children.Add(m_dimOverlay);

        // The dialog card. Fill layout and no width request when full screen; otherwise it is
        // centered with DialogWidth.
        var dialog = new Border
        {
            BackgroundColor = DialogBackgroundColor,
            StrokeThickness = 0,
            StrokeShape = new RoundRectangle { CornerRadius = DialogCornerRadius },
            HorizontalOptions = UseFullScreenLayout ? LayoutOptions.Fill : LayoutOptions.Center,
            VerticalOptions = UseFullScreenLayout ? LayoutOptions.Fill : LayoutOptions.Center
        };

        if (!UseFullScreenLayout)
        {
            dialog.WidthRequest = DialogWidth;
        }

        var dialogGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        // Three rows: a fixed 64-unit header, content that takes the remaining space, and buttons
        // sized to their content.
        dialogGrid.AddRowDefinition(new RowDefinition { Height = 64 });
        dialogGrid.AddRowDefinition(new RowDefinition { Height = GridLength.Star });
        dialogGrid.AddRowDefinition(new RowDefinition { Height = GridLength.Auto });

        dialogGrid.Add(CreateHeader(), 0, 0);
        dialogGrid.Add(CreateContent(), 0, 1);
        dialogGrid.Add(CreateBottomButtons(), 0, 2);

        dialog.Content = dialogGrid;

        // Wrapper grid that repeats the card's centering and width so the card does not stretch
        // inside the root grid.
        var layout = new Grid
        {
            HorizontalOptions = UseFullScreenLayout ? LayoutOptions.Fill : LayoutOptions.Center,
            VerticalOptions = UseFullScreenLayout ? LayoutOptions.Fill : LayoutOptions.Center
        };
        if (!UseFullScreenLayout)
        {
            layout.WidthRequest = DialogWidth;
        }
        layout.Children.Add(dialog);

        Children.Add(layout);

        // Added after the card so both drawing surfaces stack above it. CreateDrawView adds
        // nothing unless the device is a phone.
        CreateDrawOverlay();
        CreateDrawView();

        ApplyThemeStyles();
        ApplyAccessibilityProperties();
        ApplyFlowDirection();
        // The first preview pass: it sets initial visibility and the Sign enabled state from the
        // current tab and show flags.
        UpdatePreview();
    }

    /// <summary>
    /// Header row with the title in a star column and a 48-unit column for the close icon. Derived
    /// dialogs may override it, and InitializeDialog places the result in row 0.
    /// </summary>
    protected virtual Grid CreateHeader()
    {
        var header = new Grid
        {
            Padding = new Thickness(24, 16, 16, 8),
            BackgroundColor = HeaderBackgroundColor
        };
        header.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Star });
        header.AddColumnDefinition(new ColumnDefinition { Width = 48 });

        var title = new Label
        {
            Text = SfPdfViewerResources.GetLocalizedString("AddSignature") ?? "Add Signature",
            FontSize = 24,
            FontAutoScalingEnabled = false,
            TextColor = DialogTitleTextColor,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.NoWrap
        };

        // The close glyph comes from the named icon font. Its click goes to OnCloseClicked, which
        // resets state before raising CloseRequested.
        m_closeButton = new MaterialIconButton
        {
            Text = "\uE70B",
            FontAutoScalingEnabled = false,
            FontFamily = "MauiMaterialAssets",
            NormalFontSize = 24,
            NormalTextColor = CloseButtonNormalTextColor,
            HoverTextColor = CloseButtonHoverTextColor,
            PressedTextColor = CloseButtonPressedTextColor,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            CornerRadius = 20,
            AutomationId = "DigitalSignatureCloseButton"
        };
        m_closeButton.Clicked += OnCloseClicked;

        header.Add(title, 0, 0);
        header.Add(m_closeButton, 1, 0);

        return header;
    }

    /// <summary>
    /// Four stacked rows: the tab strip, a fixed 180-unit preview card, the draw/browse action row,
    /// and the metadata controls.
    /// </summary>
    protected virtual Grid CreateContent()
    {
        var content = new Grid
        {
            Padding = new Thickness(24, 0, 24, 0),
            RowSpacing = 8
        };
        content.AddRowDefinition(new RowDefinition { Height = GridLength.Auto });
        content.AddRowDefinition(new RowDefinition { Height = 180 });
        content.AddRowDefinition(new RowDefinition { Height = GridLength.Auto });
        content.AddRowDefinition(new RowDefinition { Height = GridLength.Auto });

        // Swiping is turned off, so the mode changes only through taps on the tab headers.
        m_tabView = new SfTabView { EnableSwiping = false };
        ConfigureTabView(m_tabView);
        m_tabView.SelectionChanged += OnTabSelectionChanged;

        // The order of these four additions defines the tab index constants at the top of the
        // class.
        m_tabView.Items.Add(CreateTab("Draw", "DigitalSignatureDrawTab"));
        m_tabView.Items.Add(CreateTab("Type", "DigitalSignatureTextTab"));
        m_tabView.Items.Add(CreateTab("Upload", "DigitalSignatureImageTab"));
        m_tabView.Items.Add(CreateTab("None", "DigitalSignatureNoneTab"));

        m_previewBorder = CreatePreview();

        var actionGrid = CreateActionRow();
        m_actionGrid = actionGrid;

        // The negative horizontal margin cancels the content grid's 24-unit padding, so the tab
        // strip and divider span the full card width.
        var tabsGrid = new Grid { RowSpacing = 0, Margin = new Thickness(-24, 0, -24, 0), HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };
        tabsGrid.AddRowDefinition(new RowDefinition { Height = 48 });
        tabsGrid.AddRowDefinition(new RowDefinition { Height = 1 });

        tabsGrid.Add(m_tabView, 0, 0);
        m_tabDivider = new BoxView
        {
            Color = TabDividerColor,
            HeightRequest = 1,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            AutomationId = "DigitalSignatureTabDivider"
        };
        tabsGrid.Add(m_tabDivider, 0, 1);

        content.Add(tabsGrid, 0, 0);
        content.Add(m_previewBorder, 0, 1);
        content.Add(actionGrid, 0, 2);
        content.Add(CreateMetadataRow(), 0, 3);

        return content;
    }

    /// <summary>
    /// Tab items carry an empty grid as content because the preview and controls live outside the
    /// tab view; the tabs only act as a mode selector.
    /// </summary>
    protected SfTabItem CreateTab(string header, string automationId)
    {
        var item = new SfTabItem
        {
            Header = header,
            FontSize = 14
        };
        item.AutomationId = automationId;
        item.Content = new Grid();
        return item;
    }

    /// <summary>
    /// Builds two preview surfaces stacked in one grid: a split view (signature left, metadata
    /// right) and a text-only none view. UpdatePreview makes exactly one of them visible.
    /// </summary>
    protected Border CreatePreview()
    {
        m_splitPreview = new Grid
        {
            Padding = new Thickness(8),
            BackgroundColor = PreviewBackgroundColor
        };
        // Font fitting is queued on the dispatcher so that it measures after the current layout
        // pass has assigned the new sizes.
        m_splitPreview.SizeChanged += (_, _) => Dispatcher.Dispatch(UpdatePreviewFontSizes);
        m_splitPreview.AddColumnDefinition(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        m_splitPreview.AddColumnDefinition(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        m_previewLeft = new Grid
        {
            Padding = new Thickness(8),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };

        // Hidden until UpdatePreview shows it on the Type tab with a non-blank name.
        // UpdateTextPreviewFontSize then adjusts its size.
        m_textPreviewLabel = new Label
        {
            FontSize = 18,
            FontAutoScalingEnabled = false,
            FontAttributes = FontAttributes.Bold,
            TextColor = MetadataTextColor,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.WordWrap,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            IsVisible = false
        };
        m_textPreviewLabel.SizeChanged += OnPreviewTextSizeChanged;

        m_drawPreviewImage = new Image
        {
            Aspect = Aspect.AspectFit,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            IsVisible = false
        };

        // Hidden picked-image preview. AspectFit keeps the image's proportions inside the left
        // half.
        m_imagePreviewImage = new Image
        {
            Aspect = Aspect.AspectFit,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            IsVisible = false
        };

        // All three children occupy the same cell. Visibility, not position, decides which one
        // appears.
        m_previewLeft.Children.Add(m_textPreviewLabel);
        m_previewLeft.Children.Add(m_drawPreviewImage);
        m_previewLeft.Children.Add(m_imagePreviewImage);

        m_previewRight = new Grid
        {
            Padding = new Thickness(8),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };

        // Multi-line appearance text. OnPreviewMetadataSizeChanged refits its font whenever the
        // label is resized.
        m_metadataPreviewLabel = new Label
        {
            FontSize = 14,
            FontAutoScalingEnabled = false,
            FontAttributes = FontAttributes.Bold,
            TextColor = MetadataTextColor,
            LineBreakMode = LineBreakMode.WordWrap,
            HorizontalTextAlignment = TextAlignment.Start,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        m_metadataPreviewLabel.SizeChanged += OnPreviewMetadataSizeChanged;

        m_previewRight.Children.Add(m_metadataPreviewLabel);

        m_splitPreview.Add(m_previewLeft, 0, 0);
        m_splitPreview.Add(m_previewRight, 1, 0);

        // The none-mode surface starts hidden, so the split view is what first appears.
        m_nonePreview = new Grid
        {
            Padding = new Thickness(16),
            BackgroundColor = PreviewBackgroundColor
        };
        m_nonePreview.SizeChanged += (_, _) => Dispatcher.Dispatch(UpdateNonePreviewFontSize);
        m_nonePreviewLabel = new Label
        {
            FontSize = 15,
            FontAutoScalingEnabled = false,
            FontAttributes = FontAttributes.Bold,
            TextColor = MetadataTextColor,
            LineBreakMode = LineBreakMode.WordWrap,
            HorizontalTextAlignment = TextAlignment.Start,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        m_nonePreviewLabel.SizeChanged += OnPreviewNoneLabelSizeChanged;
        m_nonePreview.Children.Add(m_nonePreviewLabel);
        m_nonePreview.IsVisible = false;

        var stack = new Grid { BackgroundColor = PreviewBackgroundColor };
        stack.Children.Add(m_splitPreview);
        stack.Children.Add(m_nonePreview);

        // Rounded, outlined card that hosts both surfaces and is placed in the fixed 180-unit
        // content row.
        var border = new Border
        {
            BackgroundColor = PreviewBackgroundColor,
            Stroke = PreviewBorderColor,
            StrokeThickness = 1,
            StrokeShape = new RoundRectangle { CornerRadius = 8 },
            Content = stack
        };

        return border;
    }

    /// <summary>
    /// True when at least one appearance line would be produced. This decides Sign on the None tab.
    /// </summary>
    private bool HasMetadataPreviewContent()
    {
        return !string.IsNullOrWhiteSpace(GetAppearanceText());
    }

    /// <summary>
    /// Collapses the metadata half when there is nothing to show. For example, with all show flags
    /// off the right column becomes 0 wide and is hidden, so the drawn or picked image gets the
    /// whole card width.
    /// </summary>
    private void UpdatePreviewLayout(bool hasMetadata)
    {
        if (m_splitPreview == null || m_previewLeft == null || m_previewRight == null)
        {
            return;
        }

        if (hasMetadata)
        {
            m_splitPreview.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            m_splitPreview.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            m_previewRight.IsVisible = true;
        }
        else
        {
            m_splitPreview.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            m_splitPreview.ColumnDefinitions[1].Width = new GridLength(0);
            m_previewRight.IsVisible = false;
        }
    }

    /// <summary>
    /// Three columns: a star spacer that pushes the buttons to the end, then two auto columns for
    /// the mode action buttons.
    /// </summary>
    protected Grid CreateActionRow()
    {
        var grid = new Grid { HeightRequest = 40, ColumnSpacing = 8, AutomationId = "DigitalSignatureActionGrid" };
        grid.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Star });
        grid.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Auto });
        grid.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Auto });

        m_drawButton = CreateFlatButton(SfPdfViewerResources.GetLocalizedString("ClickHereToDrawSignature") ?? "Click here to Draw Signature", "DigitalSignatureDrawButton");
        m_drawButton.HorizontalOptions = LayoutOptions.End;
        m_drawButton.Clicked += OnDrawClicked;

        m_browseButton = CreateFlatButton(SfPdfViewerResources.GetLocalizedString("ClickHereToBrowse") ?? "Click here to Browse", "DigitalSignatureBrowseButton");
        m_browseButton.Clicked += OnBrowseClicked;

        m_clearImageButton = CreateFlatButton(SfPdfViewerResources.GetLocalizedString("Clear") ?? "Clear", "DigitalSignatureClearImageButton");
        m_clearImageButton.Clicked += OnClearImageClicked;

        m_drawButton.Padding = new Thickness(24, 0, 24, 0);
        m_browseButton.Padding = new Thickness(24, 0, 24, 0);
        m_clearImageButton.Padding = new Thickness(20, 0, 20, 0);

        // The draw and clear buttons share column 1. UpdateActionButtons shows draw only on the
        // Draw tab and clear only on the Upload tab, so they never overlap on screen.
        grid.Add(m_drawButton, 1, 0);
        grid.Add(m_clearImageButton, 1, 0);
        grid.Add(m_browseButton, 2, 0);

        return grid;
    }

    /// <summary>
    /// Four rows: the heading, name entry plus Date, location entry plus Label, and reason entry.
    /// Each checkbox starts from the matching show flag.
    /// </summary>
    protected virtual Grid CreateMetadataRow()
    {
        var outer = new Grid { RowSpacing = 8, Margin = new Thickness(0, 4, 0, 8) };
        outer.AddRowDefinition(new RowDefinition { Height = GridLength.Auto });
        outer.AddRowDefinition(new RowDefinition { Height = GridLength.Auto });
        outer.AddRowDefinition(new RowDefinition { Height = GridLength.Auto });
        outer.AddRowDefinition(new RowDefinition { Height = GridLength.Auto });

        // All five checkboxes are created before the rows that place them, because the rows for
        // Date and Label wrap existing checkboxes in caption items.
        m_nameCheckBox = CreateCheckBox(m_showName, OnNameChanged);
        m_dateCheckBox = CreateCheckBox(m_showDate, OnDateChanged);
        m_locationCheckBox = CreateCheckBox(m_showLocation, OnLocationChanged);
        m_reasonCheckBox = CreateCheckBox(m_showReason, OnReasonChanged);
        m_labelCheckBox = CreateCheckBox(m_showLabel, OnLabelChanged);

        // Row 0: Include Text header label
        var includeTextLabel = new Label
        {
            Text = SfPdfViewerResources.GetLocalizedString("IncludeText") ?? "Include Text",
            FontSize = 14,
            FontAutoScalingEnabled = false,
            TextColor = DialogBodyTextColor,
            Margin = new Thickness(0, 4, 0, 0)
        };
        outer.Add(includeTextLabel, 0, 0);

        // Row 1: Name / Common Name
        var row1 = new Grid { ColumnSpacing = 8 };
        row1.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Auto });
        row1.AddColumnDefinition(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row1.AddColumnDefinition(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        m_nameInputLayout = CreateMetadataInputLayout(
            SfPdfViewerResources.GetLocalizedString("Name") ?? "Name",
            "DigitalSignatureNameEntry",
            out var nameEntry);
        m_commonNameEntry = nameEntry;
        // Text is assigned before TextChanged is hooked, so filling in the starting value does not
        // run OnCommonNameChanged or UpdatePreview.
        m_commonNameEntry.Text = m_commonName;
        // Only IsEnabled is set here. The dimmed look and the container state come later from
        // SyncMetadataEntryStates.
        m_commonNameEntry.IsEnabled = m_showName;
        m_commonNameEntry.TextChanged += OnCommonNameChanged;

        row1.Add(m_nameCheckBox, 0);
        row1.Add(m_nameInputLayout, 1);
        // Date has no entry field because its value is the fixed m_signingDateTime; only its
        // visibility can be toggled.
        row1.Add(CreateCheckBoxItem(m_dateCheckBox!, SfPdfViewerResources.GetLocalizedString("Date") ?? "Date"), 2);
        outer.Add(row1, 0, 1);

        // Row 2: Location / Label
        var row2 = new Grid { ColumnSpacing = 8 };
        row2.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Auto });
        row2.AddColumnDefinition(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row2.AddColumnDefinition(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        m_locationInputLayout = CreateMetadataInputLayout(
            SfPdfViewerResources.GetLocalizedString("Location") ?? "Location",
            "DigitalSignatureLocationEntry",
            out var locationEntry);
        m_locationEntry = locationEntry;
        // Same ordering as the name entry: value first, handler after.
        m_locationEntry.Text = m_location;
        m_locationEntry.IsEnabled = m_showLocation;
        m_locationEntry.TextChanged += OnLocationTextChanged;

        row2.Add(m_locationCheckBox, 0);
        row2.Add(m_locationInputLayout, 1);
        row2.Add(CreateCheckBoxItem(m_labelCheckBox, SfPdfViewerResources.GetLocalizedString("Label") ?? "Label"), 2);
        outer.Add(row2, 0, 2);

        // Row 3: Reason
        var row3 = new Grid { ColumnSpacing = 8 };
        row3.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Auto });
        row3.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Star });

        // The reason row has only two columns, so its entry spans the width that the other rows
        // split between an entry and a caption item.
        m_reasonInputLayout = CreateMetadataInputLayout(
            SfPdfViewerResources.GetLocalizedString("Reason") ?? "Reason",
            "DigitalSignatureReasonEntry",
            out var reasonEntry);
        m_reasonEntry = reasonEntry;
        m_reasonEntry.Text = m_reason;
        m_reasonEntry.IsEnabled = m_showReason;
        m_reasonEntry.TextChanged += OnReasonTextChanged;

        row3.Add(m_reasonCheckBox, 0);
        row3.Add(m_reasonInputLayout, 1);

        outer.Add(row3, 0, 3);

        return outer;
    }

    /// <summary>
    /// Wraps a new entry in an outlined container and returns both, the entry through the out
    /// parameter. The container is registered in m_metadataInputLayouts.
    /// </summary>
    protected SfTextInputLayout CreateMetadataInputLayout(string placeholder, string automationId, out CustomizedEntry entry)
    {
        entry = new CustomizedEntry
        {
            Background = Colors.Transparent,
            TextColor = DialogBodyTextColor,
            Placeholder = placeholder,
            PlaceholderColor = DialogBodyTextColor,
            FontSize = 16,
            FontAutoScalingEnabled = false,
            VerticalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(0, -4, 0, -4),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            AutomationId = automationId
        };

        var inputLayout = new SfTextInputLayout
        {
            ContainerBackground = EntryBackgroundColor,
            ContainerType = ContainerType.Outlined,
            HeightRequest = 40,
            ShowHint = false,
            InputViewPadding = new Thickness(8, 0, 8, 0),
            ReserveSpaceForAssistiveLabels = false,
            Margin = new Thickness(0),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            Content = entry
        };

        var stateGroup = new VisualStateGroup
        {
            Name = "CommonStates"
        };

        // Normal and Focused both use the same stroke color, so focusing an entry does not change
        // its outline.
        var normalState = new VisualState
        {
            Name = "Normal",
            Setters =
            {
                new Setter { Property = Border.StrokeProperty, Value = EntryBorderColor }
            }
        };

        var focusedState = new VisualState
        {
            Name = "Focused",
            Setters =
            {
                new Setter { Property = Border.StrokeProperty, Value = EntryBorderColor }
            }
        };

        stateGroup.States.Add(normalState);
        stateGroup.States.Add(focusedState);
        VisualStateManager.SetVisualStateGroups(inputLayout, new VisualStateGroupList { stateGroup });

        // The container was just created, so the check only guards against a repeat registration
        // of the same instance.
        if (!m_metadataInputLayouts.Contains(inputLayout))
        {
            m_metadataInputLayouts.Add(inputLayout);
        }

        return inputLayout;
    }

    /// <summary>
    /// A star spacer followed by two 74-unit columns for Cancel and Sign. Sign's enabled state is
    /// then driven by UpdateSignButtonState.
    /// </summary>
    protected virtual Grid CreateBottomButtons()
    {
        var grid = new Grid
        {
            Padding = new Thickness(24, 8, 24, 24),
            ColumnSpacing = 10,
            AutomationId = "DigitalSignatureBottomButtonsGrid"
        };
        grid.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Star });
        grid.AddColumnDefinition(new ColumnDefinition { Width = 74 });
        grid.AddColumnDefinition(new ColumnDefinition { Width = 74 });
        m_cancelButton = CreateFlatButton(SfPdfViewerResources.GetLocalizedString("Cancel") ?? "Cancel", "DigitalSignatureCancelButton");
        m_cancelButton.Clicked += OnCancelClicked;

        m_signButton = CreatePrimaryButton(SfPdfViewerResources.GetLocalizedString("Sign") ?? "Sign", "DigitalSignatureSignButton");
        m_signButton.Clicked += OnSignClicked;

        grid.Add(m_cancelButton, 1, 0);
        grid.Add(m_signButton, 2, 0);
        return grid;
    }

    /// <summary>
    /// Flat button with accent text in every state and light accent fills on hover and press.
    /// ApplyFlatButtonTheme applies the same color mapping during theme changes.
    /// </summary>
    private MaterialTextButton CreateFlatButton(string text, string automationId)
    {
        return new MaterialTextButton
        {
            Text = text,
            NormalFontSize = 14,
            FontAutoScalingEnabled = false,
            HeightRequest = 40,
            Padding = new Thickness(0, 0, 0, 3),
            AutomationId = automationId,
            NormalTextColor = PrimaryColor,
            TextColor = PrimaryColor,
            HoverTextColor = PrimaryColor,
            PressedTextColor = PrimaryColor,
            HoverBackgroundColor = SecondaryHoverBackgroundColor,
            PressedBackgroundColor = SecondaryPressedBackgroundColor
        };
    }

    /// <summary>
    /// Filled accent button. Its color mapping matches ApplyPrimaryButtonTheme so theme changes
    /// restyle it consistently.
    /// </summary>
    private MaterialTextButton CreatePrimaryButton(string text, string automationId)
    {
        return new MaterialTextButton
        {
            Text = text,
            NormalFontSize = 14,
            FontAutoScalingEnabled = false,
            HeightRequest = 40,
            Padding = new Thickness(0, 0, 0, 3),
            AutomationId = automationId,
            NormalBackgroundColor = PrimaryColor,
            BackgroundColor = PrimaryColor,
            NormalTextColor = PrimaryTextColor,
            TextColor = PrimaryTextColor,
            HoverTextColor = PrimaryTextColor,
            PressedTextColor = PrimaryTextColor,
            HoverBackgroundColor = PrimaryHoverBackgroundColor,
            PressedBackgroundColor = PrimaryPressedBackgroundColor
        };
    }

    /// <summary>
    /// Attaches the handler after setting IsChecked, so the starting value does not raise the
    /// show-flag handlers.
    /// </summary>
    protected SfCheckBox CreateCheckBox(bool value, EventHandler<StateChangedEventArgs> handler)
    {
        var checkBox = new SfCheckBox
        {
            IsChecked = value,
            Margin = -8
        };
        checkBox.CheckedColor = PrimaryColor;
        checkBox.StateChanged += handler;
        return checkBox;
    }

    /// <summary>
    /// Makes the caption tappable: a tap flips IsChecked, which goes through the checkbox's own
    /// state change and so reaches its handler.
    /// </summary>
    protected HorizontalStackLayout CreateCheckBoxItem(SfCheckBox checkBox, string text)
    {
        var layout = new HorizontalStackLayout { Spacing = 4, VerticalOptions = LayoutOptions.Center };
        var label = new Label
        {
            Text = text,
            FontSize = 16,
            FontAutoScalingEnabled = false,
            TextColor = DialogBodyTextColor,
            VerticalTextAlignment = TextAlignment.Center
        };
        var tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += (_, _) => checkBox.IsChecked = !checkBox.IsChecked;
        label.GestureRecognizers.Add(tapGesture);
        layout.Add(checkBox);
        layout.Add(label);
        return layout;
    }

    /// <summary>
    /// Applies the name, location and reason flags to their entries and containers. Date and Label
    /// have no entry to update.
    /// </summary>
    protected void SyncMetadataEntryStates()
    {
        UpdateEntryState(m_commonNameEntry, m_nameInputLayout, m_showName);
        UpdateEntryState(m_locationEntry, m_locationInputLayout, m_showLocation);
        UpdateEntryState(m_reasonEntry, m_reasonInputLayout, m_showReason);
    }

    /// <summary>
    /// Disabled entries are also drawn at half opacity. Either argument may be null and is then
    /// skipped.
    /// </summary>
    static void UpdateEntryState(Entry? entry, SfTextInputLayout? inputLayout, bool isEnabled)
    {
        if (entry != null)
        {
            entry.IsEnabled = isEnabled;
            entry.Opacity = isEnabled ? 1.0 : 0.5;
        }

        if (inputLayout != null)
        {
            inputLayout.IsEnabled = isEnabled;
        }
    }

    /// <summary>
    /// Sets screen-reader descriptions and hints on each control that exists. The checkboxes get
    /// descriptions only, with no hints.
    /// </summary>
    protected virtual void ApplyAccessibilityProperties()
    {
        if (m_tabView != null)
        {
            SemanticProperties.SetDescription(m_tabView, SfPdfViewerResources.GetLocalizedString("SignatureModeTabsDescription") ?? "Signature mode tabs");
            SemanticProperties.SetHint(m_tabView, SfPdfViewerResources.GetLocalizedString("SignatureModeTabsHint") ?? "Swipe left or right to change the signature mode");
        }

        if (m_closeButton != null)
        {
            SemanticProperties.SetDescription(m_closeButton, SfPdfViewerResources.GetLocalizedString("CloseDialog") ?? "Close");
            SemanticProperties.SetHint(m_closeButton, SfPdfViewerResources.GetLocalizedString("CloseDialogHint") ?? "Closes the signature dialog without saving");
        }

        if (m_cancelButton != null)
        {
            SemanticProperties.SetDescription(m_cancelButton, SfPdfViewerResources.GetLocalizedString("Cancel") ?? "Cancel");
            SemanticProperties.SetHint(m_cancelButton, SfPdfViewerResources.GetLocalizedString("CancelDialogHint") ?? "Closes the signature dialog without saving");
        }

        if (m_signButton != null)
        {
            SemanticProperties.SetDescription(m_signButton, SfPdfViewerResources.GetLocalizedString("Sign") ?? "Sign");
            SemanticProperties.SetHint(m_signButton, SfPdfViewerResources.GetLocalizedString("SignHint") ?? "Applies the digital signature to the document");
        }

        if (m_drawButton != null)
        {
            SemanticProperties.SetDescription(m_drawButton, SfPdfViewerResources.GetLocalizedString("ClickHereToDrawSignature") ?? "Click here to draw signature");
            SemanticProperties.SetHint(m_drawButton, SfPdfViewerResources.GetLocalizedString("ClickHereToDrawSignatureHint") ?? "Opens the signature drawing pad");
        }

        if (m_browseButton != null)
        {
            SemanticProperties.SetDescription(m_browseButton, SfPdfViewerResources.GetLocalizedString("ClickHereToBrowse") ?? "Click here to browse");
            SemanticProperties.SetHint(m_browseButton, SfPdfViewerResources.GetLocalizedString("ClickHereToBrowseHint") ?? "Opens a file picker to select a signature image");
        }

        if (m_clearImageButton != null)
        {
            SemanticProperties.SetDescription(m_clearImageButton, SfPdfViewerResources.GetLocalizedString("Clear") ?? "Clear");
            SemanticProperties.SetHint(m_clearImageButton, SfPdfViewerResources.GetLocalizedString("ClearImageHint") ?? "Removes the selected signature image");
        }

        if (m_commonNameEntry != null)
        {
            SemanticProperties.SetDescription(m_commonNameEntry, SfPdfViewerResources.GetLocalizedString("Name") ?? "Name");
            SemanticProperties.SetHint(m_commonNameEntry, SfPdfViewerResources.GetLocalizedString("NameHint") ?? "Enter the signer name");
        }

        if (m_locationEntry != null)
        {
            SemanticProperties.SetDescription(m_locationEntry, SfPdfViewerResources.GetLocalizedString("Location") ?? "Location");
            SemanticProperties.SetHint(m_locationEntry, SfPdfViewerResources.GetLocalizedString("LocationHint") ?? "Enter the signing location");
        }

        if (m_reasonEntry != null)
        {
            SemanticProperties.SetDescription(m_reasonEntry, SfPdfViewerResources.GetLocalizedString("Reason") ?? "Reason");
            SemanticProperties.SetHint(m_reasonEntry, SfPdfViewerResources.GetLocalizedString("ReasonHint") ?? "Enter the reason for signing");
        }

        if (m_nameCheckBox != null)
        {
            SemanticProperties.SetDescription(m_nameCheckBox, SfPdfViewerResources.GetLocalizedString("Name") ?? "Name");
        }

        if (m_dateCheckBox != null)
        {
            SemanticProperties.SetDescription(m_dateCheckBox, SfPdfViewerResources.GetLocalizedString("Date") ?? "Date");
        }

        if (m_locationCheckBox != null)
        {
            SemanticProperties.SetDescription(m_locationCheckBox, SfPdfViewerResources.GetLocalizedString("Location") ?? "Location");
        }

        if (m_reasonCheckBox != null)
        {
            SemanticProperties.SetDescription(m_reasonCheckBox, SfPdfViewerResources.GetLocalizedString("Reason") ?? "Reason");
        }

        if (m_labelCheckBox != null)
        {
            SemanticProperties.SetDescription(m_labelCheckBox, SfPdfViewerResources.GetLocalizedString("Label") ?? "Label");
        }
    }

    /// <summary>
    /// Blank messages are ignored, and any exception from the screen reader is swallowed so an
    /// announcement failure cannot interrupt the tab change that requested it.
    /// </summary>
    protected void AnnounceForAccessibility(string message)
    {
        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        try
        {
            if (SemanticScreenReader.Default != null)
            {
                SemanticScreenReader.Default.Announce(message);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Applies the direction to the dialog itself, to its direct children, and then to each tracked
    /// control by name, so nested controls also get the value set directly.
    /// </summary>
    internal virtual void ApplyFlowDirection()
    {
        var flowDirection = IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

        FlowDirection = flowDirection;

        foreach (var child in Children)
        {
            if (child is VisualElement visualElement)
            {
                visualElement.FlowDirection = flowDirection;
            }
        }

        ApplyFlowDirectionTo(m_tabView, flowDirection);
        ApplyFlowDirectionTo(m_previewBorder, flowDirection);
        ApplyFlowDirectionTo(m_splitPreview, flowDirection);
        ApplyFlowDirectionTo(m_nonePreview, flowDirection);
        ApplyFlowDirectionTo(m_previewLeft, flowDirection);
        ApplyFlowDirectionTo(m_previewRight, flowDirection);
        ApplyFlowDirectionTo(m_textPreviewLabel, flowDirection);
        ApplyFlowDirectionTo(m_drawPreviewImage, flowDirection);
        ApplyFlowDirectionTo(m_imagePreviewImage, flowDirection);
        ApplyFlowDirectionTo(m_metadataPreviewLabel, flowDirection);
        ApplyFlowDirectionTo(m_nonePreviewLabel, flowDirection);
        ApplyFlowDirectionTo(m_actionGrid, flowDirection);
        ApplyFlowDirectionTo(m_drawButton, flowDirection);
        ApplyFlowDirectionTo(m_browseButton, flowDirection);
        ApplyFlowDirectionTo(m_clearImageButton, flowDirection);
        ApplyFlowDirectionTo(m_closeButton, flowDirection);
        ApplyFlowDirectionTo(m_signButton, flowDirection);
        ApplyFlowDirectionTo(m_cancelButton, flowDirection);
        ApplyFlowDirectionTo(m_commonNameEntry, flowDirection);
        ApplyFlowDirectionTo(m_reasonEntry, flowDirection);
        ApplyFlowDirectionTo(m_locationEntry, flowDirection);
        ApplyFlowDirectionTo(m_nameCheckBox, flowDirection);
        ApplyFlowDirectionTo(m_dateCheckBox, flowDirection);
        ApplyFlowDirectionTo(m_reasonCheckBox, flowDirection);
        ApplyFlowDirectionTo(m_locationCheckBox, flowDirection);
        ApplyFlowDirectionTo(m_labelCheckBox, flowDirection);
        ApplyFlowDirectionTo(m_drawOverlay, flowDirection);
        ApplyFlowDirectionTo(m_drawView, flowDirection);
    }

    /// <summary>
    /// Null-tolerant setter, so ApplyFlowDirection can run before InitializeDialog or after
    /// DisposeItem.
    /// </summary>
    private static void ApplyFlowDirectionTo(VisualElement? element, FlowDirection flowDirection)
    {
        if (element != null)
        {
            element.FlowDirection = flowDirection;
        }
    }

    /// <summary>
    /// Builds the hidden desktop drawing popup: a header with a close icon, a bordered signature
    /// pad, and Clear, Cancel and Apply buttons. The popup is 500 by 320 and centered on a dimmed
    /// layer.
    /// </summary>
    private void CreateDrawOverlay()
    {
        m_drawOverlay = new Grid
        {
            IsVisible = false,
            BackgroundColor = DrawOverlayBackgroundColor,
            ZIndex = 100,
            AutomationId = "DigitalSignatureDrawOverlay"
        };

        m_drawPopup = new Border
        {
            WidthRequest = 500,
            HeightRequest = 320,
            BackgroundColor = DrawDialogBackgroundColor,
            StrokeThickness = 0,
            StrokeShape = new RoundRectangle { CornerRadius = 12 },
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        var popupGrid = new Grid
        {
            Padding = new Thickness(20, 8, 20, 16),
            RowSpacing = 8
        };
        popupGrid.AddRowDefinition(new RowDefinition { Height = 32 });
        popupGrid.AddRowDefinition(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        popupGrid.AddRowDefinition(new RowDefinition { Height = 40 });

        var headerGrid = new Grid();
        headerGrid.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Star });
        headerGrid.AddColumnDefinition(new ColumnDefinition { Width = 32 });

        m_drawCloseButton = new MaterialIconButton
        {
            Text = "\uE70B",
            FontAutoScalingEnabled = false,
            FontFamily = "MauiMaterialAssets",
            NormalFontSize = 18,
            NormalTextColor = CloseButtonNormalTextColor,
            HoverTextColor = CloseButtonHoverTextColor,
            PressedTextColor = CloseButtonPressedTextColor,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            CornerRadius = 14,
            WidthRequest = 28,
            HeightRequest = 28,
            AutomationId = "DigitalSignatureDrawCloseButton"
        };
        m_drawCloseButton.Clicked += (_, _) => HideDrawOverlay();
        headerGrid.Add(m_drawCloseButton, 1, 0);
        popupGrid.Add(headerGrid, 0, 0);

        // Equal minimum and maximum stroke thickness give strokes a uniform width, taken from the
        // shared ink stroke constant.
        m_signaturePad = new SfSignaturePad
        {
            BackgroundColor = PreviewBackgroundColor,
            MaximumStrokeThickness = AnnotationConstants.SignatureInkStrokeSize,
            MinimumStrokeThickness = AnnotationConstants.SignatureInkStrokeSize
        };

        m_drawPadBorder = new Border
        {
            Stroke = PreviewBorderColor,
            StrokeThickness = 1,
            StrokeShape = new RoundRectangle { CornerRadius = 8 },
            BackgroundColor = PreviewBackgroundColor,
            Content = m_signaturePad
        };
        popupGrid.Add(m_drawPadBorder, 0, 1);

        var buttonsGrid = new Grid
        {
            ColumnSpacing = 8,
            AutomationId = "DigitalSignatureDrawButtonsGrid"
        };
        buttonsGrid.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Star });
        buttonsGrid.AddColumnDefinition(new ColumnDefinition { Width = 90 });
        buttonsGrid.AddColumnDefinition(new ColumnDefinition { Width = 90 });

        m_drawClearButton = CreateFlatButton(SfPdfViewerResources.GetLocalizedString("Clear") ?? "Clear", "DigitalSignatureDrawClearButton");
        m_drawClearButton.HorizontalOptions = LayoutOptions.Start;
        m_drawClearButton.WidthRequest = 80;
        // Clearing empties the pad, so the Apply state is recomputed at once and Apply becomes
        // disabled.
        m_drawClearButton.Clicked += (_, _) => { m_signaturePad?.Clear(); UpdateDrawApplyButtonState(); };
        m_drawCancelButton = CreateFlatButton(SfPdfViewerResources.GetLocalizedString("Cancel") ?? "Cancel", "DigitalSignatureDrawCancelButton");
        m_drawCancelButton.WidthRequest = 80;
        // Cancel and the close icon only hide the layer. A signature applied earlier stays in
        // m_signaturePoints and m_drawSignatureSource.
        m_drawCancelButton.Clicked += (_, _) => HideDrawOverlay();

        m_drawApplyButton = CreatePrimaryButton(SfPdfViewerResources.GetLocalizedString("Apply") ?? "Apply", "DigitalSignatureDrawApplyButton");
        m_drawApplyButton.WidthRequest = 80;
        m_drawApplyButton.Clicked += OnApplyDrawClicked;
        // The Apply text color is captured after the primary style is applied.
        m_drawApplyActiveTextColor = m_drawApplyButton.NormalTextColor;
        // The pad is empty at this point, so Apply starts disabled.
        UpdateDrawApplyButtonState();

        buttonsGrid.Add(m_drawClearButton, 0, 0);
        buttonsGrid.Add(m_drawCancelButton, 1, 0);
        buttonsGrid.Add(m_drawApplyButton, 2, 0);
        popupGrid.Add(buttonsGrid, 0, 2);

        m_drawPopup.Content = popupGrid;
        m_drawOverlay.Children.Add(m_drawPopup);
        Children.Add(m_drawOverlay);

        // Re-evaluates Apply after each finished stroke, so Apply becomes enabled once the first
        // stroke is drawn.
        m_signaturePad.DrawCompleted += (_, _) => UpdateDrawApplyButtonState();
    }

    /// <summary>
    /// Clears the pad every time the overlay opens, so the user draws from scratch. Apply is
    /// recomputed before the layer appears.
    /// </summary>
    private void ShowDrawOverlay()
    {
        if (m_drawOverlay == null || m_signaturePad == null)
        {
            return;
        }

        m_signaturePad.Clear();
        UpdateDrawApplyButtonState();
        m_drawOverlay.IsVisible = true;
    }

    /// <summary>
    /// Only hides the layer; no pad or stored drawing state is changed.
    /// </summary>
    private void HideDrawOverlay()
    {
        if (m_drawOverlay != null)
        {
            m_drawOverlay.IsVisible = false;
        }
    }

    /// <summary>
    /// Apply is enabled only when the pad reports at least one contour. A null or empty result
    /// disables it.
    /// </summary>
    private void UpdateDrawApplyButtonState()
    {
        if (m_drawApplyButton == null || m_signaturePad == null)
        {
            return;
        }

        var points = m_signaturePad.GetSignaturePoints();
        var canApply = points != null && points.Count > 0;
        m_drawApplyButton.IsEnabled = canApply;
    }

    /// <summary>
    /// Repeats the enabled and empty checks, then stores a copy of the contours together with the
    /// pad's rendered image. If the pad returns no image, the previous m_drawSignatureSource is
    /// kept. It closes the overlay and refreshes the preview.
    /// </summary>
    private void OnApplyDrawClicked(object? sender, EventArgs e)
    {
        if (m_signaturePad == null)
        {
            return;
        }

        if (m_drawApplyButton != null && !m_drawApplyButton.IsEnabled)
        {
            return;
        }

        var points = m_signaturePad.GetSignaturePoints();
        if (points == null || points.Count == 0)
        {
            return;
        }

        // Copies the contours so the stored drawing does not depend on the list the pad returned.
        m_signaturePoints = CloneSignaturePoints(points);
        var source = m_signaturePad.ToImageSource();
        if (source != null)
        {
            m_drawSignatureSource = source;
        }

        HideDrawOverlay();
        UpdatePreview();
    }

    /// <summary>
    /// Deep copies one level. For two contours of 10 and 6 floats, the result is a new outer list
    /// of capacity 2 holding new inner lists with the same 10 and 6 values.
    /// </summary>
    static System.Collections.Generic.List<System.Collections.Generic.List<float>> CloneSignaturePoints(System.Collections.Generic.List<System.Collections.Generic.List<float>> points)
    {
        var clone = new System.Collections.Generic.List<System.Collections.Generic.List<float>>(points.Count);
        foreach (var contour in points)
        {
            clone.Add(new System.Collections.Generic.List<float>(contour));
        }
        return clone;
    }

    /// <summary>
    /// Adds the full-screen draw view only on phone idioms. On other devices m_drawView stays null
    /// and drawing uses the overlay.
    /// </summary>
    private void CreateDrawView()
    {
        if (DeviceInfo.Current.Idiom != DeviceIdiom.Phone)
        {
            return;
        }

        m_drawView = new DrawSignaturePadView
        {
            IsVisible = false,
            ZIndex = 100,
            AutomationId = "DigitalSignatureDrawView"
        };

        // Closing hides the view without touching stored state. Apply goes to OnDrawViewApplied.
        m_drawView.CloseRequested += (_, _) => HideDrawView();
        m_drawView.ApplyRequested += OnDrawViewApplied;
        m_drawView.ClearRequested += (_, _) => { };
        Children.Add(m_drawView);
    }

    /// <summary>
    /// Opens the phone draw view when it exists, and otherwise falls back to the desktop overlay.
    /// </summary>
    protected void ShowDrawView()
    {
        if (m_drawView == null)
        {
            ShowDrawOverlay();
            return;
        }

        m_drawView.IsVisible = true;
    }

    protected void HideDrawView()
    {
        if (m_drawView != null)
        {
            m_drawView.IsVisible = false;
        }
    }

    /// <summary>
    /// Takes the points and the image from the phone view independently. Each one replaces the
    /// stored value only when present and, for points, non-empty, so an empty capture keeps the
    /// earlier drawing.
    /// </summary>
    private void OnDrawViewApplied(object? sender, EventArgs e)
    {
        if (m_drawView == null)
        {
            return;
        }

        if (m_drawView.CapturedPoints != null && m_drawView.CapturedPoints.Count > 0)
        {
            m_signaturePoints = CloneSignaturePoints(m_drawView.CapturedPoints);
        }

        if (m_drawView.CapturedImageSource != null)
        {
            m_drawSignatureSource = m_drawView.CapturedImageSource;
        }

        HideDrawView();
        UpdatePreview();
    }

    /// <summary>
    /// Picks photos and uses only the first result. A null result, a cancelled picker or any thrown
    /// exception leaves the current image unchanged.
    /// </summary>
    private async void OnBrowseClicked(object? sender, EventArgs e)
    {
        try
        {
            var results = await MediaPicker.Default.PickPhotosAsync(new MediaPickerOptions { Title = "Select a photo" });
            var file = results?.FirstOrDefault();
            if (file != null)
            {
                await SetImageAsync(file);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Copies the whole file into memory and keeps the bytes. The image source factory opens a new
    /// read-only stream over those bytes on each load, so the preview can reload without rereading
    /// the file.
    /// </summary>
    private async Task SetImageAsync(FileResult file)
    {
        using var stream = await file.OpenReadAsync();
        using var memoryStream = new System.IO.MemoryStream();
        await stream.CopyToAsync(memoryStream);
        m_imageBytes = memoryStream.ToArray();
        m_imageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(m_imageBytes, writable: false));
        UpdatePreview();
    }

    /// <summary>
    /// Drops the picked image. HasImageContent becomes false, which hides Clear and disables Sign
    /// on the Upload tab after UpdatePreview.
    /// </summary>
    private void OnClearImageClicked(object? sender, EventArgs e)
    {
        m_imageSource = null;
        m_imageBytes = null;
        m_imageStream?.Dispose();
        m_imageStream = null;
        UpdatePreview();
    }

    /// <summary>
    /// Refits the typed-name font after this label's size changes.
    /// </summary>
    private void OnPreviewTextSizeChanged(object? sender, EventArgs e)
    {
        UpdateTextPreviewFontSize();
    }

    /// <summary>
    /// Refits the metadata font after this label's size changes.
    /// </summary>
    private void OnPreviewMetadataSizeChanged(object? sender, EventArgs e)
    {
        UpdateMetadataPreviewFontSize();
    }

    /// <summary>
    /// Refits the none-mode font after this label's size changes.
    /// </summary>
    private void OnPreviewNoneLabelSizeChanged(object? sender, EventArgs e)
    {
        UpdateNonePreviewFontSize();
    }

    /// <summary>
    /// Grows the font from 8 in 0.5 steps and keeps the last size whose wrapped height still fits,
    /// stopping at the first that overflows. For a label 108 by 58, the box is 100 by 50. The
    /// search skips hidden, empty or unlaid-out labels, and a label whose width or height is 9 or
    /// less gives a box of 1 and returns.
    /// </summary>
    private void UpdateTextPreviewFontSize()
    {
        if (m_textPreviewLabel == null || !m_textPreviewLabel.IsVisible || string.IsNullOrWhiteSpace(m_textPreviewLabel.Text))
        {
            return;
        }

        var availableWidth = Math.Max(1, m_textPreviewLabel.Width - PreviewMetadataPadding);
        var availableHeight = Math.Max(1, m_textPreviewLabel.Height - PreviewMetadataPadding);
        if (availableWidth <= 1 || availableHeight <= 1)
        {
            return;
        }

        var bestFontSize = PreviewTextMinimumFontSize;
        for (var fontSize = PreviewTextMinimumFontSize; fontSize <= PreviewTextMaximumFontSize; fontSize += PreviewTextFontStep)
        {
            m_textPreviewLabel.FontSize = fontSize;
            // Measures with unlimited height at the fixed width, so the result is the wrapped
            // height for this font size.
            var measured = m_textPreviewLabel.Measure(availableWidth, double.PositiveInfinity);
            if (measured.Height <= availableHeight)
            {
                bestFontSize = fontSize;
                continue;
            }

            break;
        }

        // Restores the best fit. The loop leaves the first oversized value set on the label when
        // it breaks.
        m_textPreviewLabel.FontSize = bestFontSize;
    }

    /// <summary>
    /// Same upward search from 7 to 24 as the typed-name fit, but against the label's full width
    /// and height with no padding removed.
    /// </summary>
    private void UpdateMetadataPreviewFontSize()
    {
        if (m_metadataPreviewLabel == null || !m_metadataPreviewLabel.IsVisible || string.IsNullOrWhiteSpace(m_metadataPreviewLabel.Text))
        {
            return;
        }

        var availableWidth = m_metadataPreviewLabel.Width;
        var availableHeight = m_metadataPreviewLabel.Height;
        if (availableWidth <= 1 || availableHeight <= 1)
        {
            return;
        }

        var bestFontSize = PreviewMetadataMinimumFontSize;
        for (var fontSize = PreviewMetadataMinimumFontSize; fontSize <= PreviewMetadataMaximumFontSize; fontSize += PreviewMetadataFontStep)
        {
            m_metadataPreviewLabel.FontSize = fontSize;
            var measured = m_metadataPreviewLabel.Measure(availableWidth, double.PositiveInfinity);
            if (measured.Height <= availableHeight)
            {
                bestFontSize = fontSize;
                continue;
            }

            break;
        }

        m_metadataPreviewLabel.FontSize = bestFontSize;
    }

    /// <summary>
    /// Same search as the metadata label, after removing 16 from each dimension. A 216 by 96 label
    /// is measured against a 200 by 80 box.
    /// </summary>
    private void UpdateNonePreviewFontSize()
    {
        if (m_nonePreviewLabel == null || !m_nonePreviewLabel.IsVisible || string.IsNullOrWhiteSpace(m_nonePreviewLabel.Text))
        {
            return;
        }

        var availableWidth = Math.Max(1, m_nonePreviewLabel.Width - 16);
        var availableHeight = Math.Max(1, m_nonePreviewLabel.Height - 16);
        if (availableWidth <= 1 || availableHeight <= 1)
        {
            return;
        }

        var bestFontSize = PreviewMetadataMinimumFontSize;
        for (var fontSize = PreviewMetadataMinimumFontSize; fontSize <= PreviewMetadataMaximumFontSize; fontSize += PreviewMetadataFontStep)
        {
            m_nonePreviewLabel.FontSize = fontSize;
            var measured = m_nonePreviewLabel.Measure(availableWidth, double.PositiveInfinity);
            if (measured.Height <= availableHeight)
            {
                bestFontSize = fontSize;
                continue;
            }

            break;
        }

        m_nonePreviewLabel.FontSize = bestFontSize;
    }

    /// <summary>
    /// Runs all three fits. Each one returns early for a hidden or empty label, so only the visible
    /// surfaces are measured.
    /// </summary>
    private void UpdatePreviewFontSizes()
    {
        UpdateTextPreviewFontSize();
        UpdateMetadataPreviewFontSize();
        UpdateNonePreviewFontSize();
    }

    /// <summary>
    /// The central refresh. It picks the surface for the selected tab, fills it from the state
    /// fields, fits the fonts, and recomputes Sign. Every state change in this class ends here. The
    /// first check returns until InitializeDialog has built all the preview controls.
    /// </summary>
    private void UpdatePreview()
    {
        if (m_tabView == null ||
            m_splitPreview == null || m_nonePreview == null ||
            m_textPreviewLabel == null || m_drawPreviewImage == null || m_imagePreviewImage == null ||
            m_metadataPreviewLabel == null || m_nonePreviewLabel == null)
        {
            return;
        }

        var selected = m_tabView.SelectedIndex;
        var isNoneTab = selected == NoneTabIndex;
        m_splitPreview.IsVisible = !isNoneTab;
        m_nonePreview.IsVisible = isNoneTab;
        // Action buttons are updated before the none-mode early return, so the draw and browse
        // buttons also hide on the None tab.
        UpdateActionButtons((int)selected);

        if (isNoneTab)
        {
            m_nonePreviewLabel.Text = GetAppearanceText();
            m_nonePreviewLabel.IsVisible = !string.IsNullOrWhiteSpace(m_nonePreviewLabel.Text);
            // Font fitting is dispatched because the label's text and visibility have just changed
            // and its size is not yet final.
            Dispatcher.Dispatch(UpdateNonePreviewFontSize);
            UpdateSignButtonState();
            return;
        }

        // Hides all three left-side views first, so only the branch for the selected tab can make
        // one of them visible again.
        m_textPreviewLabel.IsVisible = false;
        m_drawPreviewImage.IsVisible = false;
        m_imagePreviewImage.IsVisible = false;

        if (selected == TextTabIndex)
        {
            m_textPreviewLabel.Text = m_commonName;
            m_textPreviewLabel.IsVisible = !string.IsNullOrWhiteSpace(m_commonName);
        }

        // The Draw tab shows the last applied drawing image. With no drawing applied, the left
        // side stays blank.
        if (selected == DrawTabIndex && m_drawSignatureSource != null)
        {
            m_drawPreviewImage.Source = m_drawSignatureSource;
            m_drawPreviewImage.IsVisible = true;
        }

        if (selected == ImageTabIndex && m_imageSource != null)
        {
            m_imagePreviewImage.Source = m_imageSource;
            m_imagePreviewImage.IsVisible = true;
        }

        var appearanceText = GetAppearanceText();
        m_metadataPreviewLabel.Text = appearanceText;
        m_metadataPreviewLabel.IsVisible = !string.IsNullOrWhiteSpace(appearanceText);
        // A blank appearance text collapses the right column through UpdatePreviewLayout.
        UpdatePreviewLayout(!string.IsNullOrWhiteSpace(appearanceText));
        UpdatePreviewFontSizes();
        UpdateSignButtonState();
    }

    /// <summary>
    /// Draw is shown only on the Draw tab and Browse only on Upload. Clear shows on Upload only
    /// once image bytes exist.
    /// </summary>
    private void UpdateActionButtons(int tabIndex)
    {
        if (m_drawButton == null || m_browseButton == null || m_clearImageButton == null)
        {
            return;
        }

        var showDraw = tabIndex == DrawTabIndex;
        var showImage = tabIndex == ImageTabIndex;

        m_drawButton.IsVisible = showDraw;
        m_browseButton.IsVisible = showImage;
        m_clearImageButton.IsVisible = showImage && HasImageContent();
    }

    /// <summary>
    /// Builds one line per enabled item in the order name, date, location, reason, joined with the
    /// platform newline. With labels on, name "Signer", date shown and reason "Approval", the lines
    /// are "Digitally signed by Signer", "Date: …" and "Reason: Approval". With labels off, the
    /// bare values are used. Blank name, location or reason are skipped even when enabled. The date
    /// has no blank check.
    /// </summary>
    private string GetAppearanceText()
    {
        var lines = new System.Collections.Generic.List<string>();

        if (m_showName && !string.IsNullOrWhiteSpace(m_commonName))
        {
            lines.Add(m_showLabel ? "Digitally signed by " + m_commonName : m_commonName);
        }

        if (m_showDate)
        {
            lines.Add(m_showLabel ? "Date: " + m_signingDateTime : m_signingDateTime);
        }

        if (m_showLocation && !string.IsNullOrWhiteSpace(m_location))
        {
            lines.Add(m_showLabel ? "Location: " + m_location : m_location);
        }

        if (m_showReason && !string.IsNullOrWhiteSpace(m_reason))
        {
            lines.Add(m_showLabel ? "Reason: " + m_reason : m_reason);
        }

        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// On the Type tab, Sign needs a non-blank name.
    /// </summary>
    private bool HasTextPreviewContent()
    {
        return !string.IsNullOrWhiteSpace(m_commonName);
    }

    /// <summary>
    /// On the Draw tab, Sign needs applied contours; a rendered image alone is not enough.
    /// </summary>
    private bool HasDrawPreviewContent()
    {
        return m_signaturePoints != null && m_signaturePoints.Count > 0;
    }

    /// <summary>
    /// On the Upload tab, Sign needs non-empty image bytes.
    /// </summary>
    private bool HasImageContent()
    {
        return m_imageBytes != null && m_imageBytes.Length > 0;
    }

    private bool HasCurrentTabPreviewContent()
    {
        // Without a tab view, the check falls back to the Type tab rule. Any index outside 0 to 3
        // reports no content.
        var selected = m_tabView == null ? TextTabIndex : (int)m_tabView.SelectedIndex;
        return selected switch
        {
            TextTabIndex => HasTextPreviewContent(),
            DrawTabIndex => HasDrawPreviewContent(),
            ImageTabIndex => HasImageContent(),
            NoneTabIndex => HasMetadataPreviewContent(),
            _ => false
        };
    }

    /// <summary>
    /// Sets Sign from the content rule for the selected tab, then notifies derived classes with the
    /// same value.
    /// </summary>
    private void UpdateSignButtonState()
    {
        var enabled = HasCurrentTabPreviewContent();
        if (m_signButton != null)
        {
            m_signButton.IsEnabled = enabled;
        }

        OnSignEnabledStateChanged(enabled);
    }

    /// <summary>
    /// Hook for derived dialogs to mirror the Sign enabled state on their own controls; it does
    /// nothing here.
    /// </summary>
    protected virtual void OnSignEnabledStateChanged(bool enabled)
    {
    }

    /// <summary>
    /// A null checked state counts as false. Labels only change the preview text, so no entry
    /// states need syncing.
    /// </summary>
    protected void OnLabelChanged(object? sender, StateChangedEventArgs e)
    {
        m_showLabel = e.IsChecked.GetValueOrDefault();
        UpdatePreview();
    }

    /// <summary>
    /// Name visibility also enables or dims the name entry before the preview refresh.
    /// </summary>
    protected void OnNameChanged(object? sender, StateChangedEventArgs e)
    {
        m_showName = e.IsChecked.GetValueOrDefault();
        SyncMetadataEntryStates();
        UpdatePreview();
    }

    /// <summary>
    /// Date has no entry, so only the preview refreshes.
    /// </summary>
    protected void OnDateChanged(object? sender, StateChangedEventArgs e)
    {
        m_showDate = e.IsChecked.GetValueOrDefault();
        UpdatePreview();
    }

    /// <summary>
    /// Reason visibility enables or dims the reason entry and its container.
    /// </summary>
    protected void OnReasonChanged(object? sender, StateChangedEventArgs e)
    {
        m_showReason = e.IsChecked.GetValueOrDefault();
        SyncMetadataEntryStates();
        UpdatePreview();
    }

    /// <summary>
    /// Location visibility enables or dims the location entry and its container.
    /// </summary>
    protected void OnLocationChanged(object? sender, StateChangedEventArgs e)
    {
        m_showLocation = e.IsChecked.GetValueOrDefault();
        SyncMetadataEntryStates();
        UpdatePreview();
    }

    /// <summary>
    /// A null new text is stored as empty, so the blank checks elsewhere never see null. The
    /// refresh updates the Type preview, the first metadata line and Sign on the Type tab.
    /// </summary>
    protected void OnCommonNameChanged(object? sender, TextChangedEventArgs e)
    {
        m_commonName = e.NewTextValue ?? string.Empty;
        UpdatePreview();
    }

    /// <summary>
    /// Keeps location in step with the entry. It appears in the preview only while the location box
    /// is checked.
    /// </summary>
    protected void OnLocationTextChanged(object? sender, TextChangedEventArgs e)
    {
        m_location = e.NewTextValue ?? string.Empty;
        UpdatePreview();
    }

    /// <summary>
    /// Keeps reason in step with the entry. It appears in the preview only while the reason box is
    /// checked.
    /// </summary>
    protected void OnReasonTextChanged(object? sender, TextChangedEventArgs e)
    {
        m_reason = e.NewTextValue ?? string.Empty;
        UpdatePreview();
    }

    /// <summary>
    /// Refreshes first, then announces the newly selected header when it is not blank. A localized
    /// announcement string takes precedence over the composed English one.
    /// </summary>
    protected void OnTabSelectionChanged(object? sender, TabSelectionChangedEventArgs e)
    {
        UpdatePreview();

        string? selectedHeader = null;
        if (m_tabView != null)
        {
            var selected = (int)m_tabView.SelectedIndex;
            // The bounds check keeps a negative or out-of-range selection from indexing the item
            // list.
            if (selected >= 0 && selected < m_tabView.Items.Count)
            {
                selectedHeader = m_tabView.Items[selected].Header?.ToString();
            }
        }

        if (!string.IsNullOrWhiteSpace(selectedHeader))
        {
            AnnounceForAccessibility(SfPdfViewerResources.GetLocalizedString("SignatureTabChanged") ?? ("Signature mode " + selectedHeader + " selected"));
        }
    }

    /// <summary>
    /// Clears both drawing surfaces, the stored drawing and the picked image, and returns to the
    /// Draw tab. Names, metadata flags and the signing time are kept.
    /// </summary>
    internal void ResetDialogState()
    {
        m_signaturePad?.Clear();
        m_drawView?.Reset();
        m_signaturePoints = null;
        m_drawSignatureSource = null;
        m_imageSource = null;
        m_imageBytes = null;
        m_imageStream?.Dispose();
        m_imageStream = null;

        if (m_drawPreviewImage != null)
        {
            m_drawPreviewImage.Source = null;
            m_drawPreviewImage.IsVisible = false;
        }

        if (m_imagePreviewImage != null)
        {
            m_imagePreviewImage.Source = null;
            m_imagePreviewImage.IsVisible = false;
        }

        if (m_tabView != null)
        {
            // Setting the index may raise SelectionChanged; the explicit UpdatePreview afterwards
            // refreshes even when the Draw tab was already selected.
            m_tabView.SelectedIndex = DrawTabIndex;
        }

        UpdatePreview();
    }

    /// <summary>
    /// In this class the draw action opens the desktop overlay. ShowDrawView is the protected
    /// helper that also covers the phone view.
    /// </summary>
    protected virtual void OnDrawClicked(object? sender, EventArgs e)
    {
        ShowDrawOverlay();
    }

    /// <summary>
    /// Discards the drawing and image before closing, so reopening the dialog starts on an empty
    /// Draw tab.
    /// </summary>
    private void OnCancelClicked(object? sender, EventArgs e)
    {
        ResetDialogState();
        CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Behaves the same as Cancel: reset, then raise CloseRequested.
    /// </summary>
    private void OnCloseClicked(object? sender, EventArgs e)
    {
        ResetDialogState();
        CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Stores the target field. OnSignClicked raises nothing until this has been called.
    /// </summary>
    internal void SetSignatureField(SignatureFormField signatureField)
    {
        m_signatureField = signatureField;
    }

    /// <summary>
    /// Adopts new options and provider. It reads the certificate name first because
    /// ResolveSignerName falls back to it. It then copies the visibility flags from the appearance
    /// or restores the defaults, pushes the values into any existing controls, and refreshes. It
    /// can run before InitializeDialog; the null checks then skip the controls.
    /// </summary>
    internal void SetSigningOptions(SigningOptions? options, ISignatureProvider? provider)
    {
        m_signingOptions = options ?? new SigningOptions();
        m_signingProvider = provider;
        // Reads the certificate name from the options' stream. Any failure yields an empty name,
        // and the stream position is restored.
        m_certificateCommonName = TryGetCertificateCommonName(m_signingOptions.CertificateStream, m_signingOptions.CertificatePassword);
        m_commonName = ResolveSignerName(m_signingOptions.SignerName);
        m_reason = m_signingOptions.Reason ?? string.Empty;
        m_location = m_signingOptions.LocationInfo ?? string.Empty;

        var appearance = m_signingOptions.Appearance;
        if (appearance != null)
        {
            m_showName = appearance.ShowSignerName;
            m_showDate = appearance.ShowDate;
            m_showReason = appearance.ShowReason;
            m_showLocation = appearance.ShowLocation;
            m_showLabel = appearance.ShowLabels;
        }
        else
        {
            m_showName = true;
            m_showDate = true;
            m_showReason = false;
            m_showLocation = false;
            m_showLabel = true;
        }

        // Assigning entry text may raise TextChanged; the handler stores the same value and
        // refreshes, which is harmless.
        if (m_commonNameEntry != null)
        {
            m_commonNameEntry.Text = m_commonName;
        }

        if (m_reasonEntry != null)
        {
            m_reasonEntry.Text = m_reason;
        }

        if (m_locationEntry != null)
        {
            m_locationEntry.Text = m_location;
        }

        if (m_nameCheckBox != null)
        {
            m_nameCheckBox.IsChecked = m_showName;
        }

        if (m_dateCheckBox != null)
        {
            m_dateCheckBox.IsChecked = m_showDate;
        }

        if (m_reasonCheckBox != null)
        {
            m_reasonCheckBox.IsChecked = m_showReason;
            // Reason and location boxes are enabled on every call, whatever the new flags are.
            m_reasonCheckBox.IsEnabled = true;
        }

        if (m_locationCheckBox != null)
        {
            m_locationCheckBox.IsChecked = m_showLocation;
            m_locationCheckBox.IsEnabled = true;
        }

        if (m_labelCheckBox != null)
        {
            m_labelCheckBox.IsChecked = m_showLabel;
        }

        // Applies the new flags to entry enabled state and opacity, which the checkbox assignments
        // above do not do by themselves.
        SyncMetadataEntryStates();
        UpdatePreview();
    }

    /// <summary>
    /// Disables Sign while it builds the options, then restores it in the finally block from the
    /// current content rule. The finally runs on every exit, including the early return when no
    /// field is set. Blank or hidden text is sent as null, and the image and points are copies, so
    /// later edits in the dialog do not change the raised options.
    /// </summary>
    protected async void OnSignClicked(object? sender, EventArgs e)
    {
        if (!HasCurrentTabPreviewContent())
        {
            return;
        }

        if (m_signButton != null)
        {
            m_signButton.IsEnabled = false;
        }

        try
        {
            var selected = m_tabView == null ? TextTabIndex : (int)m_tabView.SelectedIndex;
            // Maps the selected tab to an appearance mode. An unknown index falls back to Text.
            SignatureAppearanceMode appearanceMode = selected switch
            {
                TextTabIndex => SignatureAppearanceMode.Text,
                DrawTabIndex => SignatureAppearanceMode.Draw,
                ImageTabIndex => SignatureAppearanceMode.Image,
                NoneTabIndex => SignatureAppearanceMode.None,
                _ => SignatureAppearanceMode.Text
            };

            byte[]? imageBytes = null;
            if (appearanceMode == SignatureAppearanceMode.Image && m_imageBytes != null && m_imageBytes.Length > 0)
            {
                // Copies the bytes so that clearing or replacing the image afterwards cannot
                // change the array handed to the event.
                imageBytes = m_imageBytes.ToArray();
            }

            System.Collections.Generic.List<System.Collections.Generic.List<float>>? points = null;
            if (appearanceMode == SignatureAppearanceMode.Draw)
            {
                // On the Draw tab the contours are always sent as a list, empty if none are
                // stored; other modes send null.
                points = CloneSignaturePoints(m_signaturePoints ?? new System.Collections.Generic.List<System.Collections.Generic.List<float>>());
            }

            var appearance = new SignatureAppearanceSettings
            {
                Mode = appearanceMode,
                ShowSignerName = m_showName,
                ShowDate = m_showDate,
                ShowReason = m_showReason,
                ShowLocation = m_showLocation,
                ShowLabels = m_showLabel,
                SignaturePoints = points,
                ImageBytes = imageBytes
            };

            if (m_signatureField == null)
            {
                return;
            }

            var options = new SigningOptions
            {
                SignatureField = m_signatureField,
                SignerName = string.IsNullOrWhiteSpace(m_commonName) ? null : m_commonName.Trim(),
                Reason = m_showReason && !string.IsNullOrWhiteSpace(m_reason) ? m_reason.Trim() : null,
                LocationInfo = m_showLocation && !string.IsNullOrWhiteSpace(m_location) ? m_location.Trim() : null,
                DigestAlgorithm = m_signingOptions.DigestAlgorithm,
                CryptographicStandard = m_signingOptions.CryptographicStandard,
                ContactInfo = m_signingOptions.ContactInfo,
                Appearance = appearance,
                CertificateStream = m_signingOptions.CertificateStream,
                CertificatePassword = m_signingOptions.CertificatePassword
            };

            SignatureCreated?.Invoke(this, new DigitalSignatureCreatedEventArgs(m_signatureField, options, m_signingProvider));
        }
        finally
        {
            if (m_signButton != null)
            {
                m_signButton.IsEnabled = HasCurrentTabPreviewContent();
            }
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// Prefers a non-blank explicit name, trimmed. Otherwise it returns the certificate name, which
    /// is empty before SetSigningOptions succeeds.
    /// </summary>
    string ResolveSignerName(string? signerName)
    {
        if (!string.IsNullOrWhiteSpace(signerName))
        {
            return signerName.Trim();
        }

        return m_certificateCommonName;
    }

    /// <summary>
    /// Tries the subject's simple name first and then its DNS name, trimming either. A null
    /// certificate, two empty lookups or an exception all give an empty string.
    /// </summary>
    static string GetCertificateCommonName(System.Security.Cryptography.X509Certificates.X509Certificate2? certificate)
    {
        if (certificate == null)
        {
            return string.Empty;
        }

        try
        {
            var commonName = certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, forIssuer: false);
            if (!string.IsNullOrWhiteSpace(commonName))
            {
                return commonName.Trim();
            }

            commonName = certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.DnsName, forIssuer: false);
            return commonName?.Trim() ?? string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Reads the whole stream from the start, loads it as PKCS#12 with the given password, and
    /// returns its common name. Empty content or any load failure returns empty. The certificate is
    /// disposed, and a seekable stream is returned to the position it had on entry, so later
    /// readers start where they expect.
    /// </summary>
    static string TryGetCertificateCommonName(System.IO.Stream? certificateStream, string? password)
    {
        if (certificateStream == null)
        {
            return string.Empty;
        }

        System.Security.Cryptography.X509Certificates.X509Certificate2? certificate = null;
        long? originalPosition = null;

        try
        {
            if (certificateStream.CanSeek)
            {
                originalPosition = certificateStream.Position;
                // Rewinds so the copy gets the whole certificate even if the caller left the
                // stream partly read.
                certificateStream.Position = 0;
            }

            byte[] certificateBytes;
            using (var memoryStream = new System.IO.MemoryStream())
            {
                certificateStream.CopyTo(memoryStream);
                certificateBytes = memoryStream.ToArray();
            }

            // An empty stream gives an empty name without attempting to load anything.
            if (certificateBytes == null || certificateBytes.Length == 0)
            {
                return string.Empty;
            }

            certificate = System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadPkcs12(
                certificateBytes,
                password,
                System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.DefaultKeySet);
            return GetCertificateCommonName(certificate);
        }
        catch
        {
            return string.Empty;
        }
        finally
        {
            certificate?.Dispose();
            if (originalPosition.HasValue && certificateStream.CanSeek)
            {
                // A failure while restoring the position is ignored, so it cannot replace the
                // result already chosen.
                try
                {
                    certificateStream.Position = originalPosition.Value;
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Hooks the dialog into the viewer's theme resources. Theme callbacks such as
    /// OnControlThemeChanged then bind the color properties.
    /// </summary>
    private void ApplyDynamicStyles()
    {
        ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
    }

    /// <summary>
    /// Pushes the current color property values onto each control that exists. Missing controls are
    /// skipped, so it is safe both from constructor-time property callbacks and after partial
    /// disposal. It finishes with the overlay buttons, the platform hook, and the phone draw view's
    /// colors.
    /// </summary>
    private void ApplyThemeStyles()
    {
        if (m_dimOverlay != null)
        {
            m_dimOverlay.BackgroundColor = OverlayBackgroundColor;
        }

        if (m_previewBorder != null)
        {
            m_previewBorder.BackgroundColor = PreviewBackgroundColor;
            m_previewBorder.Stroke = PreviewBorderColor;
        }

        if (m_splitPreview != null)
        {
            m_splitPreview.BackgroundColor = PreviewBackgroundColor;
        }

        if (m_nonePreview != null)
        {
            m_nonePreview.BackgroundColor = PreviewBackgroundColor;
        }

        if (m_textPreviewLabel != null)
        {
            m_textPreviewLabel.TextColor = MetadataTextColor;
        }

        if (m_metadataPreviewLabel != null)
        {
            m_metadataPreviewLabel.TextColor = MetadataTextColor;
        }

        if (m_nonePreviewLabel != null)
        {
            m_nonePreviewLabel.TextColor = MetadataTextColor;
        }

        // The entries get the container fill directly, in addition to the input layout's container
        // background set at creation.
        if (m_commonNameEntry != null)
        {
            m_commonNameEntry.BackgroundColor = EntryBackgroundColor;
        }

        if (m_locationEntry != null)
        {
            m_locationEntry.BackgroundColor = EntryBackgroundColor;
        }

        if (m_reasonEntry != null)
        {
            m_reasonEntry.BackgroundColor = EntryBackgroundColor;
        }

        if (m_nameCheckBox != null)
        {
            m_nameCheckBox.CheckedColor = PrimaryColor;
        }

        if (m_dateCheckBox != null)
        {
            m_dateCheckBox.CheckedColor = PrimaryColor;
        }

        if (m_reasonCheckBox != null)
        {
            m_reasonCheckBox.CheckedColor = PrimaryColor;
        }

        if (m_locationCheckBox != null)
        {
            m_locationCheckBox.CheckedColor = PrimaryColor;
        }

        if (m_labelCheckBox != null)
        {
            m_labelCheckBox.CheckedColor = PrimaryColor;
        }

        if (m_signButton != null)
        {
            m_signButton.NormalBackgroundColor = PrimaryColor;
            m_signButton.BackgroundColor = PrimaryColor;
            m_signButton.NormalTextColor = PrimaryTextColor;
            m_signButton.TextColor = PrimaryTextColor;
            m_signButton.HoverTextColor = PrimaryTextColor;
            m_signButton.PressedTextColor = PrimaryTextColor;
            m_signButton.HoverBackgroundColor = PrimaryHoverBackgroundColor;
            m_signButton.PressedBackgroundColor = PrimaryPressedBackgroundColor;
        }

        if (m_cancelButton != null)
        {
            m_cancelButton.NormalTextColor = PrimaryColor;
            m_cancelButton.TextColor = PrimaryColor;
            m_cancelButton.HoverTextColor = PrimaryColor;
            m_cancelButton.PressedTextColor = PrimaryColor;
            m_cancelButton.HoverBackgroundColor = SecondaryHoverBackgroundColor;
            m_cancelButton.PressedBackgroundColor = SecondaryPressedBackgroundColor;
        }

        // The mode action buttons only have their text colors refreshed here; their hover and
        // pressed fills keep the values set at creation.
        if (m_drawButton != null)
        {
            m_drawButton.NormalTextColor = PrimaryColor;
            m_drawButton.TextColor = PrimaryColor;
        }

        if (m_browseButton != null)
        {
            m_browseButton.NormalTextColor = PrimaryColor;
            m_browseButton.TextColor = PrimaryColor;
        }

        if (m_clearImageButton != null)
        {
            m_clearImageButton.NormalTextColor = PrimaryColor;
            m_clearImageButton.TextColor = PrimaryColor;
        }

        if (m_closeButton != null)
        {
            m_closeButton.NormalTextColor = CloseButtonNormalTextColor;
            m_closeButton.HoverTextColor = CloseButtonHoverTextColor;
            m_closeButton.PressedTextColor = CloseButtonPressedTextColor;
        }

        if (m_tabDivider != null)
        {
            m_tabDivider.Color = TabDividerColor;
        }

        if (m_drawOverlay != null)
        {
            m_drawOverlay.BackgroundColor = DrawOverlayBackgroundColor;
        }

        if (m_signaturePad != null)
        {
            m_signaturePad.BackgroundColor = PreviewBackgroundColor;
        }

        if (m_drawPadBorder != null)
        {
            m_drawPadBorder.BackgroundColor = PreviewBackgroundColor;
            m_drawPadBorder.Stroke = PreviewBorderColor;
        }

        if (m_drawPopup != null)
        {
            m_drawPopup.BackgroundColor = DrawDialogBackgroundColor;
        }

        if (m_drawCloseButton != null)
        {
            m_drawCloseButton.NormalTextColor = CloseButtonNormalTextColor;
            m_drawCloseButton.HoverTextColor = CloseButtonHoverTextColor;
            m_drawCloseButton.PressedTextColor = CloseButtonPressedTextColor;
        }

        ApplyFlatButtonTheme(m_drawClearButton);
        ApplyFlatButtonTheme(m_drawCancelButton);
        ApplyPrimaryButtonTheme(m_drawApplyButton);
        // Called after the shared styling, so derived overrides can replace any color set above.
        ApplyPlatformThemeStyles();

        m_drawView?.ApplyThemeColors(
            HeaderBackgroundColor,
            DialogTitleTextColor,
            PreviewBackgroundColor,
            PrimaryColor,
            CloseButtonNormalTextColor,
            CloseButtonHoverTextColor,
            CloseButtonPressedTextColor);
    }

    /// <summary>
    /// Restyles a flat button with the same mapping as CreateFlatButton, and ignores null.
    /// </summary>
    private void ApplyFlatButtonTheme(MaterialTextButton? button)
    {
        if (button == null)
        {
            return;
        }

        button.NormalTextColor = PrimaryColor;
        button.TextColor = PrimaryColor;
        button.HoverTextColor = PrimaryColor;
        button.PressedTextColor = PrimaryColor;
        button.HoverBackgroundColor = SecondaryHoverBackgroundColor;
        button.PressedBackgroundColor = SecondaryPressedBackgroundColor;
    }

    /// <summary>
    /// Restyles a filled button with the same mapping as CreatePrimaryButton, and ignores null.
    /// </summary>
    private void ApplyPrimaryButtonTheme(MaterialTextButton? button)
    {
        if (button == null)
        {
            return;
        }

        button.NormalBackgroundColor = PrimaryColor;
        button.BackgroundColor = PrimaryColor;
        button.NormalTextColor = PrimaryTextColor;
        button.TextColor = PrimaryTextColor;
        button.HoverTextColor = PrimaryTextColor;
        button.PressedTextColor = PrimaryTextColor;
        button.HoverBackgroundColor = PrimaryHoverBackgroundColor;
        button.PressedBackgroundColor = PrimaryPressedBackgroundColor;
    }

    /// <summary>
    /// Platform-specific styling hook that runs at the end of each theme pass; it does nothing
    /// here.
    /// </summary>
    protected virtual void ApplyPlatformThemeStyles()
    {
    }

    /// <summary>
    /// Static callback for IsRightToLeftProperty that forwards to the owning dialog's
    /// ApplyFlowDirection.
    /// </summary>
    private static void OnFlowDirectionPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        if (bindable is DigitalSignaturePadDialogBase dialog)
        {
            dialog.ApplyFlowDirection();
        }
    }

    /// <summary>
    /// Static callback shared by every color property. It repaints the whole dialog, not only the
    /// control that uses the changed color.
    /// </summary>
    private static void OnThemePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        if (bindable is DigitalSignaturePadDialogBase dialog)
        {
            dialog.ApplyThemeStyles();
        }
    }

    /// <summary>
    /// Binds every color property to its theme resource key, so a later change in the theme
    /// dictionary flows through OnThemePropertyChanged. It then repaints once explicitly.
    /// </summary>
    public virtual void OnControlThemeChanged(string oldTheme, string newTheme)
    {
        SetDynamicResource(DialogBackgroundColorProperty, "SfPdfViewerDigitalSignatureDialogBackgroundColor");
        SetDynamicResource(HeaderBackgroundColorProperty, "SfPdfViewerDigitalSignatureDialogHeaderBackgroundColor");
        SetDynamicResource(DialogTitleTextColorProperty, "SfPdfViewerDigitalSignatureDialogTitleTextColor");
        SetDynamicResource(DialogBodyTextColorProperty, "SfPdfViewerDigitalSignatureDialogBodyTextColor");
        SetDynamicResource(MetadataTextColorProperty, "SfPdfViewerDigitalSignatureDialogPreviewTextColor");
        SetDynamicResource(PreviewBorderColorProperty, "SfPdfViewerDigitalSignatureDialogPreviewBorderColor");
        SetDynamicResource(PreviewBackgroundColorProperty, "SfPdfViewerDigitalSignatureDialogPreviewBackgroundColor");
        SetDynamicResource(PrimaryColorProperty, "SfPdfViewerDigitalSignatureDialogPrimaryColor");
        SetDynamicResource(PrimaryTextColorProperty, "SfPdfViewerDigitalSignatureDialogPrimaryTextColor");
        SetDynamicResource(SecondaryTextColorProperty, "SfPdfViewerDigitalSignatureDialogSecondaryTextColor");
        SetDynamicResource(EntryBackgroundColorProperty, "SfPdfViewerDigitalSignatureDialogEntryBackgroundColor");
        SetDynamicResource(EntryBorderColorProperty, "SfPdfViewerDigitalSignatureDialogEntryBorderColor");
        SetDynamicResource(TabDividerColorProperty, "SfPdfViewerDigitalSignatureDialogTabDividerColor");
        SetDynamicResource(OverlayBackgroundColorProperty, "SfPdfViewerDigitalSignatureDialogOverlayBackgroundColor");
        SetDynamicResource(DrawOverlayBackgroundColorProperty, "SfPdfViewerDigitalSignatureDialogDrawOverlayBackgroundColor");
        SetDynamicResource(DrawDialogBackgroundColorProperty, "SfPdfViewerDigitalSignatureDialogDrawDialogBackgroundColor");
        SetDynamicResource(PrimaryHoverBackgroundColorProperty, "SfPdfViewerDigitalSignatureDialogPrimaryHoverBackgroundColor");
        SetDynamicResource(PrimaryPressedBackgroundColorProperty, "SfPdfViewerDigitalSignatureDialogPrimaryPressedBackgroundColor");
        SetDynamicResource(SecondaryHoverBackgroundColorProperty, "SfPdfViewerDigitalSignatureDialogSecondaryHoverBackgroundColor");
        SetDynamicResource(SecondaryPressedBackgroundColorProperty, "SfPdfViewerDigitalSignatureDialogSecondaryPressedBackgroundColor");
        SetDynamicResource(CloseButtonNormalTextColorProperty, "SfPdfViewerNormalDialogCloseButtonIconForegroundColor");
        SetDynamicResource(CloseButtonHoverTextColorProperty, "SfPdfViewerHoverDialogCloseButtonIconForegroundColor");
        SetDynamicResource(CloseButtonPressedTextColorProperty, "SfPdfViewerPressedDialogCloseButtonIconForegroundColor");

        ApplyThemeStyles();
    }

    /// <summary>
    /// Required by the theme interface; it does nothing here.
    /// </summary>
    public virtual void OnCommonThemeChanged(string oldTheme, string newTheme)
    {
    }

    /// <summary>
    /// Tears down the dialog: it unhooks the handlers attached during construction, empties the
    /// containers it owns, detaches native handlers, removes the overlay and draw view from their
    /// parents, and clears all state and events. The instance is not meant for further use:
    /// m_signingOptions is left null while being declared non-nullable.
    /// </summary>
    internal void DisposeItem()
    {
        // Detach tab selection handler before clearing items
        if (m_tabView != null)
        {
            m_tabView.SelectionChanged -= OnTabSelectionChanged;
            m_tabView.Items?.Clear();
            m_tabView.Handler = null;
            m_tabView = null;
        }

        if (m_closeButton != null)
        {
            m_closeButton.Clicked -= OnCloseClicked;
            m_closeButton = null;
        }

        if (m_drawButton != null)
        {
            m_drawButton.Clicked -= OnDrawClicked;
            m_drawButton = null;
        }

        if (m_browseButton != null)
        {
            m_browseButton.Clicked -= OnBrowseClicked;
            m_browseButton = null;
        }

        if (m_clearImageButton != null)
        {
            m_clearImageButton.Clicked -= OnClearImageClicked;
            m_clearImageButton = null;
        }

        if (m_cancelButton != null)
        {
            m_cancelButton.Clicked -= OnCancelClicked;
            m_cancelButton = null;
        }

        if (m_signButton != null)
        {
            m_signButton.Clicked -= OnSignClicked;
            m_signButton = null;
        }

        if (m_actionGrid != null)
        {
            // Removes children from the end so that the remaining indexes stay valid during
            // removal.
            for (int i = m_actionGrid.Children.Count - 1; i >= 0; i--)
            {
                m_actionGrid.Children.RemoveAt(i);
            }
            m_actionGrid = null;
        }

        if (m_commonNameEntry != null)
        {
            m_commonNameEntry.TextChanged -= OnCommonNameChanged;
            m_commonNameEntry = null;
        }

        if (m_locationEntry != null)
        {
            m_locationEntry.TextChanged -= OnLocationTextChanged;
            m_locationEntry = null;
        }

        if (m_reasonEntry != null)
        {
            m_reasonEntry.TextChanged -= OnReasonTextChanged;
            m_reasonEntry = null;
        }

        if (m_nameCheckBox != null)
        {
            m_nameCheckBox.StateChanged -= OnNameChanged;
            m_nameCheckBox = null;
        }

        if (m_dateCheckBox != null)
        {
            m_dateCheckBox.StateChanged -= OnDateChanged;
            m_dateCheckBox = null;
        }

        if (m_locationCheckBox != null)
        {
            m_locationCheckBox.StateChanged -= OnLocationChanged;
            m_locationCheckBox = null;
        }

        if (m_reasonCheckBox != null)
        {
            m_reasonCheckBox.StateChanged -= OnReasonChanged;
            m_reasonCheckBox = null;
        }

        if (m_labelCheckBox != null)
        {
            m_labelCheckBox.StateChanged -= OnLabelChanged;
            m_labelCheckBox = null;
        }

        if (m_splitPreview != null)
        {
            m_splitPreview.SizeChanged -= (_, _) => Dispatcher.Dispatch(UpdatePreviewFontSizes);
            m_splitPreview = null;
        }

        if (m_nonePreview != null)
        {
            m_nonePreview.SizeChanged -= (_, _) => Dispatcher.Dispatch(UpdateNonePreviewFontSize);
            m_nonePreview = null;
        }

        if (m_textPreviewLabel != null)
        {
            m_textPreviewLabel.SizeChanged -= OnPreviewTextSizeChanged;
            m_textPreviewLabel = null;
        }

        if (m_metadataPreviewLabel != null)
        {
            m_metadataPreviewLabel.SizeChanged -= OnPreviewMetadataSizeChanged;
            m_metadataPreviewLabel = null;
        }

        if (m_nonePreviewLabel != null)
        {
            m_nonePreviewLabel.SizeChanged -= OnPreviewNoneLabelSizeChanged;
            m_nonePreviewLabel = null;
        }

        m_previewLeft = null;
        m_previewRight = null;
        m_drawPreviewImage = null;
        m_imagePreviewImage = null;

        if (m_previewBorder != null)
        {
            // Clears the stacked preview grid inside the card before detaching the card's content.
            if (m_previewBorder.Content is Grid previewGrid && previewGrid.Children != null)
            {
                previewGrid.Children.Clear();
            }

            m_previewBorder.Content = null;
            m_previewBorder = null;
        }

        if (m_drawOverlay != null)
        {
            // Detaches native handlers from the overlay's buttons before its children are removed.
            DetachOverlayHandlers(m_drawOverlay);
            if (m_drawOverlay.Children != null)
            {
                for (int i = m_drawOverlay.Children.Count - 1; i >= 0; i--)
                {
                    m_drawOverlay.Children.RemoveAt(i);
                }
            }

            // Removes the overlay from whatever layout hosts it, which is this dialog in
            // InitializeDialog.
            var overlayParent = m_drawOverlay.Parent as Layout;
            if (overlayParent != null)
            {
                overlayParent.Children.Remove(m_drawOverlay);
            }

            m_drawOverlay = null;
        }

        m_dimOverlay = null;
        m_tabDivider = null;
        m_drawPadBorder = null;
        m_drawPopup = null;
        m_drawCloseButton = null;
        m_drawClearButton = null;
        m_drawCancelButton = null;
        if (m_signaturePad != null)
        {
            m_signaturePad.Clear();
            // Clearing the handler releases the pad's native view before the reference is dropped.
            m_signaturePad.Handler = null;
            m_signaturePad = null;
        }
        m_drawApplyButton = null;
        m_drawApplyActiveTextColor = null;

        if (m_drawView != null)
        {
            m_drawView.ApplyRequested -= OnDrawViewApplied;
            m_drawView.CloseRequested -= (_, _) => HideDrawView();
            m_drawView.ClearRequested -= (_, _) => { };
            // Lets the phone view release its own resources before it is removed from its parent
            // layout.
            m_drawView.DisposeItem();

            var drawParent = m_drawView.Parent as Layout;
            if (drawParent != null)
            {
                drawParent.Children.Remove(m_drawView);
            }
            m_drawView = null;
        }

        m_drawSignatureSource = null;
        m_imageSource = null;
        m_imageStream?.Dispose();
        m_imageStream = null;
        m_signaturePoints = null;
        m_imageBytes = null;
        m_signatureField = null;
        m_signingOptions = null!;
        m_commonName = string.Empty;
        m_location = string.Empty;
        m_reason = string.Empty;
        m_certificateCommonName = string.Empty;
        m_nameInputLayout = null;
        m_locationInputLayout = null;
        m_reasonInputLayout = null;

        // Dropping the subscriber lists means no close or signature events can reach listeners
        // after disposal.
        CloseRequested = null;
        SignatureCreated = null;
        BindingContext = null;
    }

    /// <summary>
    /// Detaches event handlers from overlay visuals and child buttons to avoid stale native handlers.
    /// </summary>
    /// <param name="root">Layout root to traverse.</param>
    static void DetachOverlayHandlers(Layout root)
    {
        // Walks a layout tree: it sets Handler to null on each icon or text button it meets and
        // recurses into nested layouts. Buttons are not searched further.
        if (root == null)
        {
            return;
        }

        foreach (var child in root.Children)
        {
            if (child is MaterialIconButton iconButton)
            {
                iconButton.Handler = null;
                continue;
            }

            if (child is MaterialTextButton textButton)
            {
                textButton.Handler = null;
                continue;
            }

            if (child is Layout nested)
            {
                DetachOverlayHandlers(nested);
            }
        }
    }
}
