/*
 * Shows the validation outcome of one PDF signature field in a modal dialog: a status heading, a
 * list of bullet lines, and a footer button that asks the host for certificate details. The
 * constructor builds the header layout, body views, footer button and styling in a fixed order,
 * and each later step relies on the views made by the earlier ones. SetValidationResult stores a
 * validation summary and a signature field, then Refresh clears the bullet list and rebuilds the
 * heading and bullets for the Valid, Invalid or other status. All colors come from private
 * bindable properties; OnControlThemeChanged links them to theme resource keys, copies them onto
 * the views and rebuilds the body. OnClose drops the stored result, and DisposeItem detaches the
 * button handler and releases the child views.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Themes;
using Syncfusion.Pdf.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using Syncfusion.Maui.Core.Dialogs;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A DialogBase subclass that also implements IThemeElement, so the theme system can call
    /// OnControlThemeChanged and OnCommonThemeChanged on it. The inherited Dialog, TitleLabel,
    /// CloseButton and BackgroundContent members are styled here, and each is null-checked before
    /// use.
    /// </summary>
    internal class SignatureValidationDialog : DialogBase, IThemeElement
    {
        #region Private fields
        /// <summary>
        /// Heading label whose text and color are replaced on every Refresh. It is created in
        /// BuildBody and set to null by DisposeItem, after which Refresh returns without doing
        /// anything.
        /// </summary>
        private Label? m_statusHeadingLabel;
        /// <summary>
        /// Holds one two-column Grid per bullet line. Refresh clears it before it adds new rows, so
        /// bullets never pile up across repeated calls.
        /// </summary>
        private VerticalStackLayout? m_bulletContainer;
        /// <summary>
        /// The only footer button. It gets theme colors from ApplyCertificateButtonStyles or fixed
        /// colors from ApplyLiquidGlassStyle, whichever ran last.
        /// </summary>
        private MaterialButton? m_certInfoButton;
        /// <summary>
        /// Summary last passed to SetValidationResult. It is null before the first call and after
        /// OnClose or DisposeItem. Refresh reads its SignatureStatus and RefreshInvalid reads its
        /// IsDocumentModified flag.
        /// </summary>
        private PdfSignatureValidationResult? m_validationSummary;
        /// <summary>
        /// Field that was validated. It supplies the certificate used for the signer name and the
        /// SignedDate used for the date bullet, and it is the argument passed with
        /// CertificateInformationRequested.
        /// </summary>
        private SignatureFormField? m_signatureField;
        /// <summary>
        /// One size shared by the heading, the bullet glyphs and the bullet text, so every line of
        /// the body renders at the same size.
        /// </summary>
        private const double ContentFontSize = 14;
       
        /// <summary>
        /// Builds automation ids by prefixing the dialog's Name and then removing spaces. For
        /// example, Name "Sig Dialog" with "StatusHeading" gives "SigDialogStatusHeading".
        /// </summary>
        private string CreateAutomationId(string viewName)
        {
            // Only the space character is removed, not tabs or other whitespace. A null Name
            // concatenates as empty text, which leaves just the view name with its spaces removed.
            return (this.Name + viewName).Replace(" ", "");
        }
        #endregion
 
        #region Internal Events
        /// <summary>
        /// Occurs when the Certificate Information button is clicked from the validation dialog.
        /// </summary>
        internal event EventHandler<SignatureFormField>? CertificateInformationRequested;
        #endregion
 
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureValidationDialog"/> class.
        /// </summary>
        internal SignatureValidationDialog()
        {
            // Theme resources are initialized first, before any child view is created, so this
            // step comes ahead of BuildBody and ApplyDialogStyles, which read the color
            // properties.
            this.ApplyDynamicStyles();
            // The English literal is used only when the lookup returns null. An empty localized
            // string would still be shown, because ?? does not test for emptiness.
            this.Title = SfPdfViewerResources.GetLocalizedString("SignatureValidationTitle") ?? "Signature Validation Status";
            // The header grid gets its columns before the body and footer are added. This method
            // runs once, from this constructor only.
            this.ConfigureDialogLayout();
            // BuildBody must come before CreateBodyView, because CreateBodyView puts the two views
            // created here into the body with null-forgiving operators.
            this.BuildBody();
            this.AddBody(this.CreateBodyView());
            // The footer list holds the certificate button alone, and an empty Thickness is passed
            // as its spacing argument.
            this.AddFooterOptions(this.CreateFooterButtons(), new Thickness());
            // Styling runs after CreateFooterButtons and BuildBody, so the certificate button and
            // the heading label already exist when their colors are applied.
            this.ApplyDialogStyles();
            // The dialog's own current FlowDirection is passed back in, so at construction this
            // reassigns the value it already has.
            this.ApplyFlowDirection(this.FlowDirection);
        }
        #endregion

        #region Internal properties
        /// <summary>
        /// Every property in this region is a typed wrapper over one of the private bindable
        /// properties below. Setting one does not restyle views that are already styled, because
        /// ApplyDialogStyles copies the values once. The change reaches the views only when
        /// ApplyDialogStyles or Refresh runs again.
        /// </summary>
        internal Color SignatureValidationDialogBackgroundColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogBackgroundColorProperty); }
            set { this.SetValue(SignatureValidationDialogBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Applied to BackgroundContent rather than to Dialog. That gives the area behind the
        /// dialog panel a color separate from the panel's own background.
        /// </summary>
        internal Color SignatureValidationDialogBorderColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogBorderColorProperty); }
            set { this.SetValue(SignatureValidationDialogBorderColorProperty, value); }
        }

        /// <summary>
        /// Initial color of the heading label in BuildBody, and the default color of every bullet
        /// glyph and text line that AddBullet creates.
        /// </summary>
        internal Color SignatureValidationDialogBodyTextColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogBodyTextColorProperty); }
            set { this.SetValue(SignatureValidationDialogBodyTextColorProperty, value); }
        }

        /// <summary>
        /// Replaces the heading color after each status case in Refresh and again in
        /// ApplyDialogStyles, so the body text color set in BuildBody does not persist on the
        /// heading.
        /// </summary>
        internal Color SignatureValidationDialogStatusHeadingTextColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogStatusHeadingTextColorProperty); }
            set { this.SetValue(SignatureValidationDialogStatusHeadingTextColorProperty, value); }
        }

        /// <summary>
        /// Copied onto TitleLabel in ApplyDialogStyles whenever that label exists.
        /// </summary>
        internal Color SignatureValidationDialogTitleTextColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogTitleTextColorProperty); }
            set { this.SetValue(SignatureValidationDialogTitleTextColorProperty, value); }
        }

        /// <summary>
        /// Used twice in ApplyDialogStyles: as the plain TextColor of CloseButton, and as
        /// NormalTextColor when CloseButton is a MaterialIconButton.
        /// </summary>
        internal Color SignatureValidationDialogCloseTextColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseTextColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseTextColorProperty, value); }
        }

        /// <summary>
        /// This property and the close-button colors down to the disabled border are copied only
        /// when CloseButton is a MaterialIconButton. Any other button type receives just the plain
        /// text color.
        /// </summary>
        internal Color SignatureValidationDialogCloseButtonHoverTextColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseButtonHoverTextColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseButtonHoverTextColorProperty, value); }
        }

        internal Color SignatureValidationDialogCloseButtonPressedTextColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseButtonPressedTextColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseButtonPressedTextColorProperty, value); }
        }

        internal Color SignatureValidationDialogCloseButtonDisabledTextColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseButtonDisabledTextColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseButtonDisabledTextColorProperty, value); }
        }

        internal Color SignatureValidationDialogCloseButtonNormalBackgroundColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseButtonNormalBackgroundColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseButtonNormalBackgroundColorProperty, value); }
        }

        internal Color SignatureValidationDialogCloseButtonHoverBackgroundColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseButtonHoverBackgroundColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseButtonHoverBackgroundColorProperty, value); }
        }

        internal Color SignatureValidationDialogCloseButtonPressedBackgroundColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseButtonPressedBackgroundColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseButtonPressedBackgroundColorProperty, value); }
        }

        internal Color SignatureValidationDialogCloseButtonDisabledBackgroundColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseButtonDisabledBackgroundColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseButtonDisabledBackgroundColorProperty, value); }
        }

        internal Color SignatureValidationDialogCloseButtonNormalBorderColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseButtonNormalBorderColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseButtonNormalBorderColorProperty, value); }
        }

        internal Color SignatureValidationDialogCloseButtonHoverBorderColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseButtonHoverBorderColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseButtonHoverBorderColorProperty, value); }
        }

        internal Color SignatureValidationDialogCloseButtonPressedBorderColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseButtonPressedBorderColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseButtonPressedBorderColorProperty, value); }
        }

        internal Color SignatureValidationDialogCloseButtonDisabledBorderColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCloseButtonDisabledBorderColorProperty); }
            set { this.SetValue(SignatureValidationDialogCloseButtonDisabledBorderColorProperty, value); }
        }

        /// <summary>
        /// This group of twelve colors is applied to the certificate button only when it is a
        /// MaterialTextButton. ApplyLiquidGlassStyle overwrites all of them with fixed constants.
        /// </summary>
        internal Color SignatureValidationDialogCertButtonTextColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonTextColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonTextColorProperty, value); }
        }

        internal Color SignatureValidationDialogCertButtonHoverTextColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonHoverTextColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonHoverTextColorProperty, value); }
        }

        internal Color SignatureValidationDialogCertButtonPressedTextColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonPressedTextColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonPressedTextColorProperty, value); }
        }

        internal Color SignatureValidationDialogCertButtonDisabledTextColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonDisabledTextColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonDisabledTextColorProperty, value); }
        }

        internal Color SignatureValidationDialogCertButtonNormalBackgroundColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonNormalBackgroundColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonNormalBackgroundColorProperty, value); }
        }

        internal Color SignatureValidationDialogCertButtonHoverBackgroundColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonHoverBackgroundColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonHoverBackgroundColorProperty, value); }
        }

        internal Color SignatureValidationDialogCertButtonPressedBackgroundColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonPressedBackgroundColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonPressedBackgroundColorProperty, value); }
        }

        internal Color SignatureValidationDialogCertButtonDisabledBackgroundColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonDisabledBackgroundColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonDisabledBackgroundColorProperty, value); }
        }

        internal Color SignatureValidationDialogCertButtonNormalBorderColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonNormalBorderColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonNormalBorderColorProperty, value); }
        }

        internal Color SignatureValidationDialogCertButtonHoverBorderColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonHoverBorderColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonHoverBorderColorProperty, value); }
        }

        internal Color SignatureValidationDialogCertButtonPressedBorderColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonPressedBorderColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonPressedBorderColorProperty, value); }
        }

        internal Color SignatureValidationDialogCertButtonDisabledBorderColor
        {
            get { return (Color)this.GetValue(SignatureValidationDialogCertButtonDisabledBorderColorProperty); }
            set { this.SetValue(SignatureValidationDialogCertButtonDisabledBorderColorProperty, value); }
        }
        #endregion

        #region Bindable properties
        /// <summary>
        /// Each bindable property has a hex default that applies until OnControlThemeChanged links
        /// it to a theme resource key. The fields are private, so only this class can link or set
        /// them directly.
        /// </summary>
        private static readonly BindableProperty SignatureValidationDialogBackgroundColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogBackgroundColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#F3EDF7"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogBorderColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogBorderColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#EEE8F4"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogBodyTextColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogBodyTextColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#1C1B1F"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogStatusHeadingTextColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogStatusHeadingTextColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#1C1B1F"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogTitleTextColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogTitleTextColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#1C1B1F"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCloseTextColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseTextColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCloseButtonHoverTextColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseButtonHoverTextColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCloseButtonPressedTextColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseButtonPressedTextColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#49454F"), BindingMode.TwoWay);
        /// <summary>
        /// Eight-digit defaults are parsed by Color.FromArgb with the alpha component first, so
        /// values like this one give a translucent color rather than an opaque one.
        /// </summary>
        private static readonly BindableProperty SignatureValidationDialogCloseButtonDisabledTextColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseButtonDisabledTextColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#611C1B1F"), BindingMode.TwoWay);
        /// <summary>
        /// A zero alpha component makes this default fully transparent. The same holds for every
        /// other "#00000000" default in this list.
        /// </summary>
        private static readonly BindableProperty SignatureValidationDialogCloseButtonNormalBackgroundColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseButtonNormalBackgroundColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCloseButtonHoverBackgroundColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseButtonHoverBackgroundColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCloseButtonPressedBackgroundColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseButtonPressedBackgroundColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#261C1B1E"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCloseButtonDisabledBackgroundColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseButtonDisabledBackgroundColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCloseButtonNormalBorderColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseButtonNormalBorderColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCloseButtonHoverBorderColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseButtonHoverBorderColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCloseButtonPressedBorderColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseButtonPressedBorderColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#001C1B1E"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCloseButtonDisabledBorderColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCloseButtonDisabledBorderColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonTextColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonTextColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#6750A4"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonHoverTextColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonHoverTextColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#6750A4"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonPressedTextColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonPressedTextColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#6750A4"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonDisabledTextColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonDisabledTextColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#611C1B1F"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonNormalBackgroundColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonNormalBackgroundColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonHoverBackgroundColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonHoverBackgroundColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonPressedBackgroundColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonPressedBackgroundColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#261C1B1E"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonDisabledBackgroundColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonDisabledBackgroundColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonNormalBorderColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonNormalBorderColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonHoverBorderColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonHoverBorderColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#1449454F"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonPressedBorderColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonPressedBorderColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#001C1B1E"), BindingMode.TwoWay);
        private static readonly BindableProperty SignatureValidationDialogCertButtonDisabledBorderColorProperty = BindableProperty.Create(nameof(SignatureValidationDialogCertButtonDisabledBorderColor), typeof(Color), typeof(SignatureValidationDialog), Color.FromArgb("#00000000"), BindingMode.TwoWay);
        #endregion
 
        #region Internal methods
        /// <summary>
        /// Sets the validation result to display in the dialog.
        /// </summary>
        /// <param name="summary">The validation summary from the PDF signature.</param>
        /// <param name="signatureField">The signature field that was validated.</param>
        internal void SetValidationResult(PdfSignatureValidationResult? summary, SignatureFormField? signatureField)
        {
            // Both values are stored before Refresh runs, because Refresh and its helpers read the
            // fields rather than taking parameters. If the summary or its status is null, the
            // bullet list ends up empty and the heading keeps its previous text.
            this.m_validationSummary = summary;
            this.m_signatureField = signatureField;
            // Redraws at once, so a dialog that is already open shows the new result without being
            // reopened.
            this.Refresh();
        }

        internal void UpdateFlowDirection(FlowDirection flowDirection)
        {
            // Sets FlowDirection on the dialog itself. The child views follow it through MAUI's
            // inherited flow direction, so the heading, bullets and buttons mirror together.
            this.ApplyFlowDirection(flowDirection);
        }
        #endregion
 
        #region Private methods
        private void ConfigureDialogLayout()
        {
            // The base class may not have created the Dialog container. In that case no padding or
            // header columns are set.
            if (this.Dialog == null)
            {
                return;
            }
 
            // Gives the dialog panel 24 units of padding on all four sides.
            this.Dialog.Padding = new Thickness(24);
 
            // The header is taken to be the first child of the Dialog and must be a Grid. Any
            // other layout is left unchanged.
            if (this.Dialog.Children.Count > 0 && this.Dialog.Children[0] is Grid headerGrid)
            {
                if (this.TitleLabel != null && this.CloseButton != null)
                {
                    // The star column gives the title all the width the close button leaves, and
                    // the auto column sizes to the close button. A long title therefore wraps
                    // instead of pushing the button out of view.
                    headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    Grid.SetColumn(this.TitleLabel, 0);
                    Grid.SetColumn(this.CloseButton, 1);
                    this.TitleLabel.HorizontalOptions = LayoutOptions.Fill;
                    // Word wrapping lets a long localized title take extra lines inside the star
                    // column.
                    this.TitleLabel.LineBreakMode = LineBreakMode.WordWrap;
                }
            }
        }
 
        /// <summary>
        /// Creates the heading and the bullet container but does not attach them. CreateBodyView
        /// places them into the body, and Refresh fills them later.
        /// </summary>
        private void BuildBody()
        {
            // The heading starts in the body text color. Refresh and ApplyDialogStyles later
            // switch it to the status heading color. Turning off font auto-scaling keeps it at 14
            // regardless of the system text size.
            this.m_statusHeadingLabel = new Label
            {
                FontSize = ContentFontSize,
                FontAutoScalingEnabled = false,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.Fill,
                TextColor = this.SignatureValidationDialogBodyTextColor,
                AutomationId = this.CreateAutomationId("StatusHeading")
            };
            // Registers accessibility for the label with no text yet. Refresh registers it again
            // with the heading text once a result is known.
            SfPdfViewerExtensions.SetAccessibility(this.m_statusHeadingLabel);
 
            // Rows are stacked 4 units apart. AddBullet appends to this container, so the order of
            // its calls is the order the bullets appear on screen.
            this.m_bulletContainer = new VerticalStackLayout
            {
                Spacing = 4,
                HorizontalOptions = LayoutOptions.Fill,
                AutomationId = this.CreateAutomationId("BulletContainer")
            };
        }
 
        /// <summary>
        /// Stacks the heading above the bullet list with 12 units between them. It also requests a
        /// width of 440, which gives the word-wrapping labels a width to wrap within.
        /// </summary>
        private View CreateBodyView()
        {
            return new VerticalStackLayout
            {
                Spacing = 12,
                Padding = new Thickness(6),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                       this.m_statusHeadingLabel!,
                       this.m_bulletContainer!
                },
                WidthRequest = 440
            };
        }
 
        /// <summary>
        /// Builds the single footer button from a localized label, falling back to an English
        /// literal on null. CreateTextButton comes from the base dialog.
        /// </summary>
        private List<MaterialButton> CreateFooterButtons()
        {
            string certButtonText = SfPdfViewerResources.GetLocalizedString("CertificateInformationButton") ?? "Certificate Information...";
 
            this.m_certInfoButton = this.CreateTextButton(certButtonText);
            this.m_certInfoButton.FontAutoScalingEnabled = false;
            this.m_certInfoButton.HorizontalOptions = LayoutOptions.Start;
            this.m_certInfoButton.AutomationId = this.CreateAutomationId("CertificateInformationButton");
            // The button's accessible name is the same text that is shown on it.
            SfPdfViewerExtensions.SetAccessibility(this.m_certInfoButton, certButtonText);
 
            // Must come after m_certInfoButton is assigned, because ApplyCertificateButtonStyles
            // returns at once while the field is null.
            this.ApplyCertificateButtonStyles();
            // The request is raised on Released. DisposeItem removes this exact handler.
            this.m_certInfoButton.Released += this.OnCertInfoButtonReleased;
 
            // Returned as a one-item list for AddFooterOptions in the constructor.
            return new List<MaterialButton> { this.m_certInfoButton };
        }
 
        /// <summary>
        /// Resets the button's visual state through the base ResetButtonStyleOnClose, then raises
        /// CertificateInformationRequested. The dialog is the sender and the stored field is the
        /// argument, so listeners receive whichever field SetValidationResult last stored.
        /// </summary>
        private void OnCertInfoButtonReleased(object? sender, EventArgs e)
        {
            this.ResetButtonStyleOnClose(sender);
            CertificateInformationRequested?.Invoke(this, this.m_signatureField!);
        }
 
        private void OnCertInfoButtonClicked(object? sender, EventArgs e)
        {
            this.ResetButtonStyleOnClose(sender);
            CertificateInformationRequested?.Invoke(this, this.m_signatureField!);
        }
 
        private void Refresh()
        {
            // Returns before touching anything once DisposeItem has set the views to null, so a
            // late SetValidationResult or theme change does nothing.
            if (this.m_statusHeadingLabel == null || this.m_bulletContainer == null)
            {
                return;
            }
 
            // Clearing happens before the status check, so a null summary or status still leaves
            // the list empty rather than showing old bullets.
            this.m_bulletContainer.Children.Clear();
 
            // The property pattern binds the status only when both the summary and its status are
            // non-null. Either null ends the refresh here, and the heading text is left as it was.
            if (!(this.m_validationSummary?.SignatureStatus is { } validationStatus))
            {
                return;
            }
            // Only Valid and Invalid are matched explicitly. Any other status value, including
            // ones added to the enum later, is shown with the unknown layout.
            switch (validationStatus)
            {
                case SignatureStatus.Valid:
                    this.RefreshValid();
                    break;
                case SignatureStatus.Invalid:
                    this.RefreshInvalid();
                    break;
                default:
                    this.RefreshUnknown();
                    break;
            }

            // Registers accessibility again with the heading text that was just set, so the
            // accessible text matches the visible status.
            SfPdfViewerExtensions.SetAccessibility(this.m_statusHeadingLabel, this.m_statusHeadingLabel.Text);
        }
 
        /// <summary>
        /// Valid layout: the heading includes the signer when a name is found, followed by three
        /// bullets for signing date, unmodified document and trusted identity.
        /// </summary>
        private void RefreshValid()
        {
            // This is empty when there is no field, no certificate, or no name on the certificate,
            // and that selects the plain heading below.
            string signerSuffix = this.GetSignerSuffix();
            string heading;
            if (string.IsNullOrEmpty(signerSuffix))
            {
                heading = SfPdfViewerResources.GetLocalizedString("SignatureValidHeading") ?? "Signature is VALID";
            }
            else
            {
                string template = SfPdfViewerResources.GetLocalizedString("SignatureValidHeadingWithSigner")
                    ?? "Signature is VALID, signed by {0}";
                // The template's {0} receives the signer name. For example, "Signer A" gives
                // "Signature is VALID, signed by Signer A". A localized template without {0} drops
                // the name, and one with unbalanced braces makes string.Format throw
                // FormatException.
                heading = string.Format(template, signerSuffix);
            }
 
            this.m_statusHeadingLabel!.Text = heading;
            // The color is set after the text on every path, so it is always the status heading
            // color even if the label began in the body color.
            this.m_statusHeadingLabel.TextColor = this.SignatureValidationDialogStatusHeadingTextColor;
 
            // Formatted once here and used only in the "Signed on" bullet.
            string signingDate = this.FormatSigningDate();
            // A localized "SignedOn" string needs a {0} placeholder for the date, under the same
            // string.Format rules as the heading.
            this.AddBullet(string.Format(SfPdfViewerResources.GetLocalizedString("SignedOn") ?? "Signed on: {0}", signingDate), automationSuffix: "SignedOn");
            // In this layout the unmodified-document bullet is fixed text and does not read
            // IsDocumentModified.
            this.AddBullet(SfPdfViewerResources.GetLocalizedString("DocumentNotModifiedSince") ?? "The document has not been modified since this signature was applied.", automationSuffix: "DocumentNotModified");
            this.AddBullet(SfPdfViewerResources.GetLocalizedString("SignerIdentityValid") ?? "The signer's identity is valid and trusted.", automationSuffix: "SignerIdentityValid");
        }
 
        /// <summary>
        /// Invalid layout: a heading with no signer name and two bullets, the signing date and a
        /// document-status line chosen from IsDocumentModified.
        /// </summary>
        private void RefreshInvalid()
        {
            this.m_statusHeadingLabel!.Text = SfPdfViewerResources.GetLocalizedString("SignatureInvalidHeading") ?? "Signature is INVALID.";
            this.m_statusHeadingLabel.TextColor = this.SignatureValidationDialogStatusHeadingTextColor;
 
            string signingDate = this.FormatSigningDate();
            // A missing summary counts as not modified through ?? false. Refresh only gets here
            // with a non-null summary, though.
            bool isDocumentModified = this.m_validationSummary?.IsDocumentModified ?? false;
            this.AddBullet(string.Format(SfPdfViewerResources.GetLocalizedString("SignedOn") ?? "Signed on: {0}", signingDate), automationSuffix: "SignedOn");
            // Example: IsDocumentModified true selects the "altered or corrupted" text, and false
            // selects the same unmodified text used in the valid layout.
            string documentStatusText = isDocumentModified
                ? (SfPdfViewerResources.GetLocalizedString("DocumentModifiedSince") ?? "The document has been altered or corrupted since the Signature was applied.")
                : (SfPdfViewerResources.GetLocalizedString("DocumentNotModifiedSince") ?? "The document has not been modified since this signature was applied.");
            // Both texts share the "DocumentStatus" automation suffix, so tests find this row
            // under one id whichever text it shows.
            this.AddBullet(documentStatusText, automationSuffix: "DocumentStatus");
        }
 
        /// <summary>
        /// Unknown layout, used for every status that is neither Valid nor Invalid. It has the same
        /// date and unmodified bullets as the valid layout, plus a third bullet that explains the
        /// signer is not trusted.
        /// </summary>
        private void RefreshUnknown()
        {
            this.m_statusHeadingLabel!.Text = SfPdfViewerResources.GetLocalizedString("SignatureUnknownHeading")
                ?? "Signature validity is UNKNOWN";
            this.m_statusHeadingLabel.TextColor = this.SignatureValidationDialogStatusHeadingTextColor;
 
            string signingDate = this.FormatSigningDate();
            this.AddBullet(string.Format(SfPdfViewerResources.GetLocalizedString("SignedOn") ?? "Signed on: {0}", signingDate), automationSuffix: "SignedOn");
            this.AddBullet(SfPdfViewerResources.GetLocalizedString("DocumentNotModifiedSince") ?? "The document has not been modified since this signature was applied.", automationSuffix: "DocumentNotModified");
            this.AddBullet(SfPdfViewerResources.GetLocalizedString("SignerIdentityUnknownTrust") ?? "The signer's identity is unknown because it has not been included in your list of trusted certificates and none of its parent certificates are trusted certificates.", automationSuffix: "SignerIdentityUnknown");
        }

        /// <summary>
        /// Picks a signer name from the field's certificate and returns an empty string when there
        /// is no field or no certificate.
        /// </summary>
        private string GetSignerSuffix()
        {
            if (this.m_signatureField?.Certificate == null)
            {
                return string.Empty;
            }

            // The email name from the certificate subject is tried first, because the false
            // argument to GetNameInfo selects the subject rather than the issuer.
            string? signerName = this.m_signatureField.Certificate.GetNameInfo(X509NameType.EmailName, false);
            // Falls back to the simple name when the email name is null, empty or only whitespace.
            if (string.IsNullOrWhiteSpace(signerName))
            {
                signerName = this.m_signatureField.Certificate.GetNameInfo(X509NameType.SimpleName, false);
            }

            // A simple name made only of whitespace is returned as it is, and RefreshValid's
            // IsNullOrEmpty test then treats it as a real name.
            return signerName ?? string.Empty;
        }
 
        /// <summary>
        /// The type pattern matches only a non-null DateTime. A missing field or a missing date
        /// falls through to the localized "Not available" text.
        /// </summary>
        private string FormatSigningDate()
        {
            if (this.m_signatureField?.SignedDate is DateTime signedDate)
            {
                CultureInfo culture = CultureInfo.CurrentCulture;
                // Joins the current culture's short date and short time patterns with a space. For
                // example, en-US "M/d/yyyy" and "h:mm tt" give "M/d/yyyy h:mm tt".
                string dateTimePattern = culture.DateTimeFormat.ShortDatePattern + " " + culture.DateTimeFormat.ShortTimePattern;
                // The stored value is formatted as it is. DateTime.ToString does no time zone
                // conversion.
                return signedDate.ToString(dateTimePattern, culture);
            }
 
            return SfPdfViewerResources.GetLocalizedString("NotAvailable") ?? "Not available";
        }
 
        /// <summary>
        /// Appends one bullet row: an auto-width column for the glyph and a star column for the
        /// wrapping text, 6 units apart. A null textColor falls back to the body text color at call
        /// time.
        /// </summary>
        private void AddBullet(string text, Color? textColor = null, string automationSuffix = "")
        {
            Color effectiveTextColor = textColor ?? this.SignatureValidationDialogBodyTextColor;
 
            Grid row = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                ColumnSpacing = 6,
                AutomationId = string.IsNullOrEmpty(automationSuffix) ? string.Empty : this.CreateAutomationId("BulletRow" + automationSuffix)
            };
 
            Label bullet = new Label
            {
                Text = "•",
                FontSize = ContentFontSize,
                FontAutoScalingEnabled = false,
                TextColor = effectiveTextColor,
                VerticalOptions = LayoutOptions.Start,
                AutomationId = string.IsNullOrEmpty(automationSuffix) ? string.Empty : this.CreateAutomationId("Bullet" + automationSuffix)
            };
            // The glyph gets an empty semantic description, leaving the text label to carry the
            // row's accessible text.
            SemanticProperties.SetDescription(bullet, string.Empty);
            Label content = new Label
            {
                Text = text,
                FontSize = ContentFontSize,
                FontAutoScalingEnabled = false,
                TextColor = effectiveTextColor,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                AutomationId = string.IsNullOrEmpty(automationSuffix) ? string.Empty : this.CreateAutomationId("BulletContent" + automationSuffix)
            };
            // The accessible text is the same as the visible bullet text.
            SfPdfViewerExtensions.SetAccessibility(content, text);
            Grid.SetColumn(bullet, 0);
            Grid.SetColumn(content, 1);
            row.Children.Add(bullet);
            row.Children.Add(content);
            // Rows are appended in call order, which is why each Refresh variant adds its bullets
            // in display order.
            this.m_bulletContainer!.Children.Add(row);
        }
 
        /// <summary>
        /// The stored result and field are cleared before the base close. The heading and bullet
        /// views keep their content until the next Refresh.
        /// </summary>
        protected override void OnClose()
        {
            this.m_validationSummary = null;
            this.m_signatureField = null;
            base.OnClose();
        }
 
        /// <summary>
        /// Disposes the resources used by the dialog.
        /// </summary>
        internal new void DisposeItem()
        {
            // Removes the Released handler added in CreateFooterButtons and clears the Handler,
            // which disconnects the platform view. Because DisposeItem is declared with new, this
            // version runs only through a SignatureValidationDialog reference, and it does not
            // call the base version.
            if (this.m_certInfoButton != null)
            {
                this.m_certInfoButton.Released -= this.OnCertInfoButtonReleased;
                this.m_certInfoButton.Handler = null;
                this.m_certInfoButton = null;
            }
            // Clears the heading's handler. Once the field is null, Refresh returns early from
            // then on.
            if (this.m_statusHeadingLabel != null)
            {
                this.m_statusHeadingLabel.Handler = null;
                this.m_statusHeadingLabel = null;
            }
            if (this.m_bulletContainer != null)
            {
                // The bullet rows are removed from the container before the container reference is
                // dropped.
                if (this.m_bulletContainer.Children != null)
                {
                    this.m_bulletContainer.Children.Clear();
                }
                this.m_bulletContainer = null;
            }
            // Resets the stored state. Setting the event to null drops every subscriber at once,
            // so no certificate request can reach an old listener.
            this.m_validationSummary = null;
            this.m_signatureField = null;
            this.CertificateInformationRequested = null;
            // Clears the binding context, so bindings on this dialog no longer resolve against an
            // old source object.
            this.BindingContext = null;
        }

        internal void SetLiquidGlassEffect(bool isEffectEnable)
        {
        }
 
        /// <summary>
        /// Copies the current color property values onto the base dialog views, the heading and the
        /// certificate button, skipping any view that does not exist. It has to run again after a
        /// color changes, which OnControlThemeChanged does.
        /// </summary>
        internal void ApplyDialogStyles()
        {
            if (this.Dialog != null)
            {
                this.Dialog.BackgroundColor = this.SignatureValidationDialogBackgroundColor;
            }
 
            if (this.BackgroundContent != null)
            {
                // The border color property is written to BackgroundContent, not to the Dialog
                // panel, which takes the background color above.
                this.BackgroundContent.BackgroundColor = this.SignatureValidationDialogBorderColor;
            }
 
            if (this.TitleLabel != null)
            {
                this.TitleLabel.TextColor = this.SignatureValidationDialogTitleTextColor;
            }
 
            if (this.CloseButton != null)
            {
                // Makes the close button visible, which reverses the hiding done in
                // ApplyLiquidGlassStyle when this runs after it.
                this.CloseButton.IsVisible = true;
                this.CloseButton.TextColor = this.SignatureValidationDialogCloseTextColor;
            }
            // The per-state colors need the MaterialIconButton type. Any other close button keeps
            // only the text color set just above.
            if (this.CloseButton is MaterialIconButton closeButton)
            {
                closeButton.NormalTextColor = this.SignatureValidationDialogCloseTextColor;
                closeButton.HoverTextColor = this.SignatureValidationDialogCloseButtonHoverTextColor;
                closeButton.PressedTextColor = this.SignatureValidationDialogCloseButtonPressedTextColor;
                closeButton.DisabledTextColor = this.SignatureValidationDialogCloseButtonDisabledTextColor;
                closeButton.NormalBackgroundColor = this.SignatureValidationDialogCloseButtonNormalBackgroundColor;
                closeButton.HoverBackgroundColor = this.SignatureValidationDialogCloseButtonHoverBackgroundColor;
                closeButton.PressedBackgroundColor = this.SignatureValidationDialogCloseButtonPressedBackgroundColor;
                closeButton.DisabledBackgroundColor = this.SignatureValidationDialogCloseButtonDisabledBackgroundColor;
                closeButton.NormalBorderColor = this.SignatureValidationDialogCloseButtonNormalBorderColor;
                closeButton.HoverBorderColor = this.SignatureValidationDialogCloseButtonHoverBorderColor;
                closeButton.PressedBorderColor = this.SignatureValidationDialogCloseButtonPressedBorderColor;
                closeButton.DisabledBorderColor = this.SignatureValidationDialogCloseButtonDisabledBorderColor;
            }
 
            // Keeps the heading in the status color when styles are reapplied, matching what
            // Refresh sets.
            if (this.m_statusHeadingLabel != null)
            {
                this.m_statusHeadingLabel.TextColor = this.SignatureValidationDialogStatusHeadingTextColor;
            }
 
            // Reapplies the theme colors to the certificate button, which also overwrites any
            // fixed colors left by ApplyLiquidGlassStyle.
            this.ApplyCertificateButtonStyles();
        }
 
        /// <summary>
        /// Applies theme state colors, a font size of 14 and a height of 40 to the certificate
        /// button. It does nothing before the button exists or after DisposeItem.
        /// </summary>
        private void ApplyCertificateButtonStyles()
        {
            if (this.m_certInfoButton == null)
            {
                return;
            }
 
            // Only a MaterialTextButton exposes the per-state color properties. A button of any
            // other type is left unstyled.
            if (this.m_certInfoButton is MaterialTextButton certButton)
            {
                certButton.NormalTextColor = this.SignatureValidationDialogCertButtonTextColor;
                certButton.HoverTextColor = this.SignatureValidationDialogCertButtonHoverTextColor;
                certButton.PressedTextColor = this.SignatureValidationDialogCertButtonPressedTextColor;
                certButton.DisabledTextColor = this.SignatureValidationDialogCertButtonDisabledTextColor;
                certButton.NormalBackgroundColor = this.SignatureValidationDialogCertButtonNormalBackgroundColor;
                certButton.HoverBackgroundColor = this.SignatureValidationDialogCertButtonHoverBackgroundColor;
                certButton.PressedBackgroundColor = this.SignatureValidationDialogCertButtonPressedBackgroundColor;
                certButton.DisabledBackgroundColor = this.SignatureValidationDialogCertButtonDisabledBackgroundColor;
                certButton.NormalBorderColor = this.SignatureValidationDialogCertButtonNormalBorderColor;
                certButton.HoverBorderColor = this.SignatureValidationDialogCertButtonHoverBorderColor;
                certButton.PressedBorderColor = this.SignatureValidationDialogCertButtonPressedBorderColor;
                certButton.DisabledBorderColor = this.SignatureValidationDialogCertButtonDisabledBorderColor;
                certButton.NormalFontSize = 14;
                certButton.HeightRequest = 40;
            }
        }
 
        /// <summary>
        /// Switches to a fixed look: it hides the close button, gives the certificate button
        /// constant primary colors with a width of 255, and makes the dialog backgrounds
        /// transparent. A later ApplyDialogStyles restores the close button and the theme colors
        /// but does not reset the width of 255.
        /// </summary>
        internal void ApplyLiquidGlassStyle()
        {
            if (this.CloseButton != null)
            {
                this.CloseButton.IsVisible = false;
            }

            // Every state gets the same primary text color, and the normal, pressed and disabled
            // states share one background, so only hover changes the look.
            if (this.m_certInfoButton is MaterialTextButton certButton)
            {
                certButton.NormalTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                certButton.HoverTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                certButton.PressedTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                certButton.DisabledTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                certButton.NormalBackgroundColor = LiquidGlassConstants.PrimaryButtonBackgroundColor;
                certButton.HoverBackgroundColor = LiquidGlassConstants.PrimaryButtonHoverColor;
                certButton.PressedBackgroundColor = LiquidGlassConstants.PrimaryButtonBackgroundColor;
                certButton.DisabledBackgroundColor = LiquidGlassConstants.PrimaryButtonBackgroundColor;
                certButton.NormalBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                certButton.HoverBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                certButton.PressedBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                certButton.DisabledBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                certButton.NormalFontSize = LiquidGlassConstants.ButtonFontSize;
                certButton.WidthRequest = 255;
            }
 
            if (this.Dialog != null)
            {
                // Both the panel and the area behind it are made transparent together.
                this.Dialog.BackgroundColor = Colors.Transparent;
                this.BackgroundContent!.BackgroundColor = Colors.Transparent;
            }
        }
 
        private void ApplyFlowDirection(FlowDirection flowDirection)
        {
            // The one place where FlowDirection is assigned, shared by the constructor and
            // UpdateFlowDirection.
            this.FlowDirection = flowDirection;
        }
 
        private void ApplyDynamicStyles()
        {
            // Registers this element with the theme system under the "SfPdfViewerTheme" key.
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }
 
        /// <summary>
        /// Links every color property to its theme resource key through SetDynamicResource, so
        /// later resource changes flow into the properties. It then pushes the values onto the
        /// views.
        /// </summary>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            this.SetDynamicResource(SignatureValidationDialogBackgroundColorProperty, "SfPdfViewerSignatureValidationDialogBackgroundColor");
            this.SetDynamicResource(SignatureValidationDialogBorderColorProperty, "SfPdfViewerSignatureValidationDialogBorderColor");
            this.SetDynamicResource(SignatureValidationDialogBodyTextColorProperty, "SfPdfViewerSignatureValidationDialogBodyTextColor");
            this.SetDynamicResource(SignatureValidationDialogStatusHeadingTextColorProperty, "SfPdfViewerSignatureValidationDialogStatusHeadingTextColor");
            this.SetDynamicResource(SignatureValidationDialogTitleTextColorProperty, "SfPdfViewerSignatureValidationDialogTitleTextColor");
            this.SetDynamicResource(SignatureValidationDialogCloseTextColorProperty, "SfPdfViewerSignatureValidationDialogCloseTextColor");
            this.SetDynamicResource(SignatureValidationDialogCloseButtonHoverTextColorProperty, "SfPdfViewerSignatureValidationDialogCloseButtonHoverTextColor");
            this.SetDynamicResource(SignatureValidationDialogCloseButtonPressedTextColorProperty, "SfPdfViewerSignatureValidationDialogCloseButtonPressedTextColor");
            this.SetDynamicResource(SignatureValidationDialogCloseButtonDisabledTextColorProperty, "SfPdfViewerSignatureValidationDialogCloseButtonDisabledTextColor");
            this.SetDynamicResource(SignatureValidationDialogCloseButtonNormalBackgroundColorProperty, "SfPdfViewerSignatureValidationDialogCloseButtonNormalBackgroundColor");
            this.SetDynamicResource(SignatureValidationDialogCloseButtonHoverBackgroundColorProperty, "SfPdfViewerSignatureValidationDialogCloseButtonHoverBackgroundColor");
            this.SetDynamicResource(SignatureValidationDialogCloseButtonPressedBackgroundColorProperty, "SfPdfViewerSignatureValidationDialogCloseButtonPressedBackgroundColor");
            this.SetDynamicResource(SignatureValidationDialogCloseButtonDisabledBackgroundColorProperty, "SfPdfViewerSignatureValidationDialogCloseButtonDisabledBackgroundColor");
            this.SetDynamicResource(SignatureValidationDialogCloseButtonNormalBorderColorProperty, "SfPdfViewerSignatureValidationDialogCloseButtonNormalBorderColor");
            this.SetDynamicResource(SignatureValidationDialogCloseButtonHoverBorderColorProperty, "SfPdfViewerSignatureValidationDialogCloseButtonHoverBorderColor");
            this.SetDynamicResource(SignatureValidationDialogCloseButtonPressedBorderColorProperty, "SfPdfViewerSignatureValidationDialogCloseButtonPressedBorderColor");
            this.SetDynamicResource(SignatureValidationDialogCloseButtonDisabledBorderColorProperty, "SfPdfViewerSignatureValidationDialogCloseButtonDisabledBorderColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonTextColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonTextColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonHoverTextColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonHoverTextColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonPressedTextColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonPressedTextColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonDisabledTextColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonDisabledTextColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonNormalBackgroundColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonNormalBackgroundColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonHoverBackgroundColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonHoverBackgroundColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonPressedBackgroundColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonPressedBackgroundColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonDisabledBackgroundColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonDisabledBackgroundColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonNormalBorderColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonNormalBorderColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonHoverBorderColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonHoverBorderColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonPressedBorderColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonPressedBorderColor");
            this.SetDynamicResource(SignatureValidationDialogCertButtonDisabledBorderColorProperty, "SfPdfViewerSignatureValidationDialogCertButtonDisabledBorderColor");
            // Restyles the dialog chrome, heading and certificate button with the newly linked
            // colors.
            this.ApplyDialogStyles();
            // The existing bullet labels captured their color when they were created, so they are
            // rebuilt to pick up the new body text color.
            this.Refresh();
        }
 
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }
        #endregion
    }
}
