/*
 * Builds and fills a dialog that shows the details of the X.509 certificate attached to a PDF
 * signature field. The constructor creates eleven value labels and places each one beside a
 * localized bold title in a two-column grid. The grid sits inside a size-limited scroll view, and
 * the footer gets a single OK button. SetCertificate writes the certificate's subject, subject
 * parts, issuer, serial number, thumbprint, validation algorithms and validity dates into those
 * labels, shows a localized "not available" text for missing values, and then refreshes each
 * label's screen-reader text. Assigned theme settings restyle the buttons, title, frame and grid
 * whenever any of their properties change; closing resets the values, and DisposeItem detaches
 * handlers and drops the views.
 */
namespace Syncfusion.Maui.PdfViewer
{
    using System.ComponentModel;
    using Syncfusion.Maui.Core.Dialogs;
    using System.Security.Cryptography.X509Certificates;

    using Microsoft.Maui.Controls.Shapes;

    using Syncfusion.Pdf.Security;

    /// <summary>
    /// Represents a dialog box for displaying the certificate information associated with a signature field in the PDF viewer.
    /// </summary>
    internal class CertificateInformationDialog : DialogBase
    {
        #region Fields

        /// <summary>
        /// Backing field for CertificateSettings. The setter moves the PropertyChanged subscription
        /// along with the value, so only the current settings object restyles this dialog.
        /// </summary>
        private CertificateInformationDialogThemeSettings certificateSettings;

        /// <summary>
        /// The eleven value labels are created in the constructor, placed in the grid's second
        /// column and filled by SetCertificate. They become null after DisposeItem, which is why
        /// every use checks for null first.
        /// </summary>
        private Label? subjectNameLabel;
        private Label? commonNameLabel;
        private Label? organizationLabel;
        private Label? organizationalUnitLabel;
        private Label? issuerNameLabel;
        private Label? serialNumberLabel;
        private Label? thumbprintLabel;
        private Label? signatureAlgorithmLabel;
        private Label? digestAlgorithmLabel;
        private Label? validFromLabel;
        private Label? validToLabel;
        /// <summary>
        /// Kept so ApplyStyleForButtons and ApplyLiquidGlassStyle can restyle the OK button and
        /// DisposeItem can unhook its Released handler.
        /// </summary>
        private MaterialButton? okButton;
        /// <summary>
        /// Kept so ApplyFieldThemeStyles can replace the width of 480 and height cap of 390 set in
        /// CreateCertificateInformationView.
        /// </summary>
        private ScrollView? contentScrollView;

        /// <summary>
        /// Evaluated on every read, so a change of localization culture takes effect the next time
        /// values are filled. The English text is used when the resource lookup returns null.
        /// </summary>
        private static string NotAvailable => SfPdfViewerResources.GetLocalizedString("NotAvailable") ?? "Not available";

        #endregion

        #region Properties

        internal CertificateInformationDialogThemeSettings CertificateSettings
        {
            get
            {
                return this.certificateSettings;
            }

            // The old object is unsubscribed before the swap. Assigning the same instance again
            // therefore still leaves exactly one subscription, and assigning null only detaches.
            set
            {
                if (this.certificateSettings != null)
                {
                    this.certificateSettings.PropertyChanged -= this.CertificateSettings_PropertyChanged;
                }

                this.certificateSettings = value;

                if (this.certificateSettings != null)
                {
                    this.certificateSettings.PropertyChanged += this.CertificateSettings_PropertyChanged;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any property change, whichever one it is, reapplies the whole theme.
        /// ApplyStyleForButtons ends by calling ApplyFieldThemeStyles, so field colors and spacing
        /// follow as well.
        /// </summary>
        private void CertificateSettings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            this.ApplyStyleForButtons();
        }

        /// <summary>
        /// Joins the dialog's Name with the view suffix and strips all spaces. For example, Name
        /// "Certificate Info" with "OkButton" gives "CertificateInfoOkButton".
        /// </summary>
        private string CreateAutomationId(string viewName)
        {
            return (Name + viewName).Replace(" ", string.Empty);
        }

        /// <summary>
        /// Order matters here: the value labels must exist before CreateCertificateInformationView
        /// runs, because AddRow only places value labels that are not null. Reversing the two calls
        /// would give a grid that holds only titles.
        /// </summary>
        internal CertificateInformationDialog()
        {
            Title = SfPdfViewerResources.GetLocalizedString("CertificateInformation");
            CreateCertificateContent();
            contentScrollView = CreateCertificateInformationView();
            AddBody(contentScrollView);
            AddFooterOptions(new List<MaterialButton> { CreateOkButton() });

            // The dialog title is marked as a level-1 heading, so screen readers announce it above
            // the level-2 field titles added by AddRow.
            if (TitleLabel is Label titleLabel)
            {
                titleLabel.AutomationId = CreateAutomationId("Title");
                titleLabel.SetAccessibility(titleLabel.Text ?? string.Empty, string.Empty, SemanticHeadingLevel.Level1);
            }

            SemanticProperties.SetHeadingLevel(this, SemanticHeadingLevel.Level1);

            _ = Dialog;
        }

        private void CreateCertificateContent()
        {
            // All value labels start at size 14. ApplyValueLabelStyle can later replace their size
            // and color from the theme settings.
            const double valueFontSize = 14;

            subjectNameLabel = CreateValueLabel(valueFontSize, CreateAutomationId("SubjectNameValue"));
            commonNameLabel = CreateValueLabel(valueFontSize, CreateAutomationId("CommonNameValue"));
            organizationLabel = CreateValueLabel(valueFontSize, CreateAutomationId("OrganizationValue"));
            organizationalUnitLabel = CreateValueLabel(valueFontSize, CreateAutomationId("OrganizationalUnitValue"));
            issuerNameLabel = CreateValueLabel(valueFontSize, CreateAutomationId("IssuerNameValue"));
            serialNumberLabel = CreateValueLabel(valueFontSize, CreateAutomationId("SerialNumberValue"));
            thumbprintLabel = CreateValueLabel(valueFontSize, CreateAutomationId("ThumbprintValue"));
            signatureAlgorithmLabel = CreateValueLabel(valueFontSize, CreateAutomationId("SignatureAlgorithmValue"));
            digestAlgorithmLabel = CreateValueLabel(valueFontSize, CreateAutomationId("DigestAlgorithmValue"));
            validFromLabel = CreateValueLabel(valueFontSize, CreateAutomationId("ValidFromValue"));
            validToLabel = CreateValueLabel(valueFontSize, CreateAutomationId("ValidToValue"));
        }

        /// <summary>
        /// Word wrapping combined with Fill lets long values, such as the subject or thumbprint,
        /// wrap inside the second column instead of widening the dialog. Turning off auto-scaling
        /// keeps the text at the set size.
        /// </summary>
        private Label CreateValueLabel(double fontSize, string automationId)
        {
            Label label = new Label
            {
                FontSize = fontSize,
                TextColor = Color.FromArgb("#49454F"),
                FontAutoScalingEnabled = false,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
            };

            label.AutomationId = automationId;
            return label;
        }

        private ScrollView CreateCertificateInformationView()
        {
            // Two equal star columns split the width evenly between titles and values.
            Grid content = new Grid
            {
                RowSpacing = 12,
                ColumnSpacing = 24,
            };

            content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // The row index is incremented after each call, so rows 0 through 10 hold the eleven
            // pairs in display order. The last call passes row without incrementing because no row
            // follows it.
            int row = 0;
            this.AddRow(content, row++, "SubjectName", subjectNameLabel);
            this.AddRow(content, row++, "CommonName", commonNameLabel);
            this.AddRow(content, row++, "Organization", organizationLabel);
            this.AddRow(content, row++, "OrganizationalUnit", organizationalUnitLabel);
            this.AddRow(content, row++, "IssuerName", issuerNameLabel);
            this.AddRow(content, row++, "SerialNumber", serialNumberLabel);
            this.AddRow(content, row++, "Thumbprint", thumbprintLabel);
            this.AddRow(content, row++, "SignatureAlgorithm", signatureAlgorithmLabel);
            this.AddRow(content, row++, "DigestAlgorithm", digestAlgorithmLabel);
            this.AddRow(content, row++, "ValidFrom", validFromLabel);
            this.AddRow(content, row, "ValidTo", validToLabel);

            ScrollView scrollView = new ScrollView
            {
                Content = content,
            };

            // The fixed width and height cap make the content scroll once the wrapped values grow
            // taller than 390 units. ApplyFieldThemeStyles replaces both values when theme
            // settings exist.
            scrollView.WidthRequest = 480;
            scrollView.MaximumHeightRequest = 390;

            return scrollView;
        }

        /// <summary>
        /// Each call adds one auto-height row definition, so callers must pass row indexes in
        /// sequence from 0 for every pair to get its own row. The title goes in column 0 as a
        /// level-2 heading, and the raw key is shown when the localized lookup returns null.
        /// </summary>
        private void AddRow(Grid grid, int row, string labelKey, Label? valueLabel)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            string localizedTitle = SfPdfViewerResources.GetLocalizedString(labelKey) ?? labelKey;

            Label titleLabel = new Label
            {
                Text = localizedTitle,
                FontSize = 14,
                TextColor = Color.FromArgb("#1C1B1F"),
                FontAttributes = FontAttributes.Bold,
                FontAutoScalingEnabled = false,
                VerticalOptions = LayoutOptions.Start,
            };

            titleLabel.AutomationId = CreateAutomationId(labelKey + "Title");

            titleLabel.SetAccessibility(localizedTitle, string.Empty, SemanticHeadingLevel.Level2);
            Grid.SetRow(titleLabel, row);
            Grid.SetColumn(titleLabel, 0);
            grid.Children.Add(titleLabel);

            // A null value label leaves the row showing only its title.
            if (valueLabel != null)
            {
                Grid.SetRow(valueLabel, row);
                Grid.SetColumn(valueLabel, 1);
                grid.Children.Add(valueLabel);
            }
        }

        /// <summary>
        /// Splits the subject distinguished name on commas and returns the text after the first
        /// component that starts with CN=, matched case-insensitively after trimming. For "CN=Test
        /// Signer, O=Example, C=US" it returns "Test Signer". With no CN component it returns
        /// empty, which SetCertificate turns into the fallback text.
        /// </summary>
        private static string GetCommonName(X509Certificate2 cert)
        {
            foreach (string part in cert.Subject.Split(','))
            {
                string trimmed = part.Trim();
                if (trimmed.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                    return trimmed.Substring(3);
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the same scan for the first O= component. "OU=" parts never match because their
        /// second character is U, not "=". For "CN=A, OU=Sales, O=Example" the result is "Example".
        /// </summary>
        private static string GetOrganization(X509Certificate2 cert)
        {
            foreach (string part in cert.Subject.Split(','))
            {
                string trimmed = part.Trim();
                if (trimmed.StartsWith("O=", StringComparison.OrdinalIgnoreCase))
                    return trimmed.Substring(2);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns only the first OU= component; any later OU components are ignored.
        /// </summary>
        private static string GetOrganizationalUnit(X509Certificate2 cert)
        {

            foreach (string part in cert.Subject.Split(','))
            {
                string trimmed = part.Trim();
                if (trimmed.StartsWith("OU=", StringComparison.OrdinalIgnoreCase))
                    return trimmed.Substring(3);
            }

            return string.Empty;
        }

        /// <summary>
        /// Fills every value label from the field's certificate and validation result. With no
        /// certificate, every label shows the fallback, and accessibility text is still refreshed
        /// so screen readers announce the fallback too.
        /// </summary>
        internal void SetCertificate(SignatureFormField field)
        {
            X509Certificate2? cert = field.Certificate;

            if (cert == null)
            {
                this.SetUnavailableValues();
                this.UpdateValueLabelAccessibility();
                return;
            }

            // The fallback is resolved once and shared by all labels in this call.
            string fallback = NotAvailable;

            if (subjectNameLabel != null)
            {
                subjectNameLabel.Text = GetDisplayValue(cert.Subject, fallback);
            }

            if (commonNameLabel != null)
            {
                commonNameLabel.Text = GetDisplayValue(GetCommonName(cert), fallback);
            }

            if (organizationLabel != null)
            {
                organizationLabel.Text = GetDisplayValue(GetOrganization(cert), fallback);
            }

            if (organizationalUnitLabel != null)
            {
                organizationalUnitLabel.Text = GetDisplayValue(GetOrganizationalUnit(cert), fallback);
            }

            if (issuerNameLabel != null)
            {
                issuerNameLabel.Text = GetDisplayValue(cert.Issuer, fallback);
            }

            if (serialNumberLabel != null)
            {
                serialNumberLabel.Text = GetDisplayValue(cert.SerialNumber, fallback);
            }

            if (thumbprintLabel != null)
            {
                thumbprintLabel.Text = GetDisplayValue(cert.Thumbprint, fallback);
            }

            if (signatureAlgorithmLabel != null)
            {
                // When the field has no validation result, the null-conditional yields null and
                // GetDisplayValue shows the fallback. Otherwise the label shows the algorithm
                // value converted with ToString.
                signatureAlgorithmLabel.Text = GetDisplayValue(field.ValidationResult?.SignatureAlgorithm.ToString(), fallback);
            }

            if (digestAlgorithmLabel != null)
            {
                digestAlgorithmLabel.Text = GetDisplayValue(field.ValidationResult?.DigestAlgorithm.ToString(), fallback);
            }

            if (validFromLabel != null)
            {
                // The validity dates never use the fallback. NotBefore is converted to local time
                // and formatted with the current culture's general "G" pattern, which is the short
                // date followed by the long time.
                validFromLabel.Text = cert.NotBefore.ToLocalTime().ToString("G");
            }

            if (validToLabel != null)
            {
                validToLabel.Text = cert.NotAfter.ToLocalTime().ToString("G");
            }

            // Must run after the texts are set, because the accessibility description copies each
            // label's current text.
            this.UpdateValueLabelAccessibility();
        }

        /// <summary>
        /// Uses the same keys as AddRow, so the spoken title matches the visible one.
        /// </summary>
        private void UpdateValueLabelAccessibility()
        {
            this.SetValueLabelAccessibility(subjectNameLabel, "SubjectName");
            this.SetValueLabelAccessibility(commonNameLabel, "CommonName");
            this.SetValueLabelAccessibility(organizationLabel, "Organization");
            this.SetValueLabelAccessibility(organizationalUnitLabel, "OrganizationalUnit");
            this.SetValueLabelAccessibility(issuerNameLabel, "IssuerName");
            this.SetValueLabelAccessibility(serialNumberLabel, "SerialNumber");
            this.SetValueLabelAccessibility(thumbprintLabel, "Thumbprint");
            this.SetValueLabelAccessibility(signatureAlgorithmLabel, "SignatureAlgorithm");
            this.SetValueLabelAccessibility(digestAlgorithmLabel, "DigestAlgorithm");
            this.SetValueLabelAccessibility(validFromLabel, "ValidFrom");
            this.SetValueLabelAccessibility(validToLabel, "ValidTo");
        }

        /// <summary>
        /// Builds "title: value". For example, a localized title "Serial number" and text "01AB"
        /// give "Serial number: 01AB". No heading level is set, so the value is read as plain text
        /// under its level-2 title. A null label is skipped.
        /// </summary>
        private void SetValueLabelAccessibility(Label? label, string labelKey)
        {
            if (label == null)
            {
                return;
            }

            string localizedTitle = SfPdfViewerResources.GetLocalizedString(labelKey) ?? labelKey;
            label.SetAccessibility(
                localizedTitle + ": " + label.Text,
                string.Empty,
                SemanticHeadingLevel.None);
        }

        /// <summary>
        /// Null, empty and whitespace-only values all become the fallback. For example, "  " is
        /// shown as the localized "not available" text.
        /// </summary>
        private static string GetDisplayValue(string? value, string fallback)
        {
            return string.IsNullOrWhiteSpace(value) ? fallback : value;
        }

        /// <summary>
        /// Sets every existing value label to the localized "not available" text. It is used both
        /// for a field without a certificate and when the dialog closes.
        /// </summary>
        private void SetUnavailableValues()
        {
            string fallback = NotAvailable;

            if (subjectNameLabel != null)
            {
                subjectNameLabel.Text = fallback;
            }

            if (commonNameLabel != null)
            {
                commonNameLabel.Text = fallback;
            }

            if (organizationLabel != null)
            {
                organizationLabel.Text = fallback;
            }

            if (organizationalUnitLabel != null)
            {
                organizationalUnitLabel.Text = fallback;
            }

            if (issuerNameLabel != null)
            {
                issuerNameLabel.Text = fallback;
            }

            if (serialNumberLabel != null)
            {
                serialNumberLabel.Text = fallback;
            }

            if (thumbprintLabel != null)
            {
                thumbprintLabel.Text = fallback;
            }

            if (signatureAlgorithmLabel != null)
            {
                signatureAlgorithmLabel.Text = fallback;
            }

            if (digestAlgorithmLabel != null)
            {
                digestAlgorithmLabel.Text = fallback;
            }

            if (validFromLabel != null)
            {
                validFromLabel.Text = fallback;
            }

            if (validToLabel != null)
            {
                validToLabel.Text = fallback;
            }
        }

        private MaterialButton CreateOkButton()
        {
            // The field is assigned here so the styling methods and DisposeItem can reach the
            // button later. The accessibility name falls back to "OK" when the lookup returns
            // null.
            okButton = this.CreateTextButton(SfPdfViewerResources.GetLocalizedString("Ok"));
            okButton.FontAutoScalingEnabled = false;
            okButton.AutomationId = this.CreateAutomationId("OkButton");
            okButton.SetAccessibility(SfPdfViewerResources.GetLocalizedString("Ok") ?? "OK", string.Empty, SemanticHeadingLevel.None);
            // The dialog is dismissed on Released, which OkButton_Clicked handles.
            okButton.Released += this.OkButton_Clicked;
            return okButton;
        }

        private void OkButton_Clicked(object? sender, EventArgs e)
        {
            // The button that raised the event has its style reset before Close hides the dialog.
            this.ResetButtonStyleOnClose(sender);
            Close();
        }

        /// <summary>
        /// Used to set the styles to buttons in the certificate information dialog.
        /// </summary>
        internal void ApplyStyleForButtons()
        {
            // Returns without changes when no settings are assigned, for example before assignment
            // or after DisposeItem.
            if (this.CertificateSettings == null)
            {
                return;
            }

            // The OK button is styled only when it is a MaterialTextButton. Its size is fixed at
            // 91 by 40 whatever the theme says.
            if (this.okButton is MaterialTextButton okTextButton)
            {
                okTextButton.NormalTextColor = this.CertificateSettings.OkButtonTextColor;
                okTextButton.HoverTextColor = this.CertificateSettings.OkButtonHoverTextColor;
                okTextButton.PressedTextColor = this.CertificateSettings.OkButtonPressedTextColor;
                okTextButton.DisabledTextColor = this.CertificateSettings.OkButtonDisabledTextColor;
                okTextButton.NormalBackgroundColor = this.CertificateSettings.OkButtonBackgroundColor;
                okTextButton.HoverBackgroundColor = this.CertificateSettings.OkButtonHoverBackgroundColor;
                okTextButton.PressedBackgroundColor = this.CertificateSettings.OkButtonPressedBackgroundColor;
                okTextButton.DisabledBackgroundColor = this.CertificateSettings.OkButtonDisabledBackgroundColor;
                okTextButton.NormalBorderColor = this.CertificateSettings.OkButtonBorderColor;
                okTextButton.HoverBorderColor = this.CertificateSettings.OkButtonHoverBorderColor;
                okTextButton.PressedBorderColor = this.CertificateSettings.OkButtonPressedBorderColor;
                okTextButton.DisabledBorderColor = this.CertificateSettings.OkButtonDisabledBorderColor;
                okTextButton.NormalBorderThickness = this.CertificateSettings.OkButtonBorderThickness;
                okTextButton.HoverBorderThickness = this.CertificateSettings.OkButtonHoverBorderThickness;
                okTextButton.PressedBorderThickness = this.CertificateSettings.OkButtonPressedBorderThickness;
                okTextButton.DisabledBorderThickness = this.CertificateSettings.OkButtonDisabledBorderThickness;
                okTextButton.NormalFontSize = this.CertificateSettings.OkButtonFontSize;
                okTextButton.NormalCornerRadius = this.CertificateSettings.OkButtonCornerRadius;
                okTextButton.WidthRequest = 91.0;
                okTextButton.HeightRequest = 40.0;
            }

            // The close button is made visible again here because ApplyLiquidGlassStyle hides it.
            var closeButton = this.CloseButton;
            if (closeButton != null)
            {
                closeButton.NormalBackgroundColor = this.CertificateSettings.CloseButtonBackgroundColor;
                closeButton.HoverBackgroundColor = this.CertificateSettings.CloseButtonHoverBackgroundColor;
                closeButton.PressedBackgroundColor = this.CertificateSettings.CloseButtonPressedBackgroundColor;
                closeButton.NormalBorderColor = this.CertificateSettings.CloseButtonIconBorderColor;
                closeButton.HoverBorderColor = this.CertificateSettings.CloseButtonHoverIconBorderColor;
                closeButton.PressedBorderColor = this.CertificateSettings.CloseButtonPressedIconBorderColor;
                closeButton.NormalBorderThickness = this.CertificateSettings.CloseButtonIconBorderThickness;
                closeButton.HoverBorderThickness = this.CertificateSettings.CloseButtonHoverIconBorderThickness;
                closeButton.PressedBorderThickness = this.CertificateSettings.CloseButtonPressedIconBorderThickness;
                closeButton.NormalTextColor = this.CertificateSettings.CloseButtonIconForegroundColor;
                closeButton.HoverTextColor = this.CertificateSettings.CloseButtonHoverIconForegroundColor;
                closeButton.PressedTextColor = this.CertificateSettings.CloseButtonPressedIconForegroundColor;
                closeButton.NormalFontSize = this.CertificateSettings.CloseButtonFontSize;
                closeButton.IsVisible = true;
            }

            if (TitleLabel != null)
            {
                TitleLabel.FontSize = CertificateSettings.DialogTitleFontSize;
                TitleLabel.TextColor = CertificateSettings.DialogTitleTextColor;
                TitleLabel.WidthRequest = 200d;
            }

            if (Dialog != null)
            {
                Dialog.BackgroundColor = CertificateSettings.DialogBackgroundColor;
            }

            // The outer frame uses the theme's border color as its background and takes its stroke
            // thickness and corner radius from the settings. The radius is cast to float to match
            // RoundRectangle.
            if (BackgroundContent != null)
            {
                BackgroundContent.BackgroundColor = CertificateSettings.DialogBorderColor;
                BackgroundContent.StrokeThickness = CertificateSettings.DialogBorderThickness;
                if (BackgroundContent.StrokeShape is RoundRectangle roundRectangle)
                {
                    roundRectangle.CornerRadius = (float)CertificateSettings.DialogCornerRadius;
                }
            }

            // Ending with the field styles lets one settings change restyle the whole dialog.
            this.ApplyFieldThemeStyles();
        }

        /// <summary>
        /// Styles the OK button from shared constants rather than the theme settings, hides the
        /// close button, makes both backgrounds transparent and rounds the frame to a radius of 34.
        /// A later ApplyStyleForButtons call, such as one triggered by a settings property change,
        /// overwrites these values and shows the close button again.
        /// </summary>
        internal void ApplyLiquidGlassStyle()
        {
            if (this.okButton is MaterialTextButton okTextButton)
            {
                okTextButton.NormalTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                okTextButton.HoverTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                okTextButton.PressedTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                okTextButton.DisabledTextColor = LiquidGlassConstants.PrimaryButtonTextColor;
                okTextButton.NormalBackgroundColor = LiquidGlassConstants.PrimaryButtonBackgroundColor;
                okTextButton.HoverBackgroundColor = LiquidGlassConstants.PrimaryButtonHoverColor;
                okTextButton.PressedBackgroundColor = LiquidGlassConstants.PrimaryButtonBackgroundColor;
                okTextButton.DisabledBackgroundColor = LiquidGlassConstants.PrimaryButtonBackgroundColor;
                okTextButton.NormalBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                okTextButton.HoverBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                okTextButton.PressedBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                okTextButton.DisabledBorderColor = LiquidGlassConstants.ButtonStrokeColor;
                okTextButton.NormalBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                okTextButton.HoverBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                okTextButton.PressedBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                okTextButton.DisabledBorderThickness = LiquidGlassConstants.ButtonStrokeThickness;
                okTextButton.NormalFontSize = LiquidGlassConstants.ButtonFontSize;
                okTextButton.NormalCornerRadius = 20d;
                okTextButton.WidthRequest = 98d;
            }

            if (this.TitleLabel != null)
            {
                this.TitleLabel.FontSize = 16d;
            }

            if (this.CloseButton != null)
            {
                this.CloseButton.IsVisible = false;
            }

            if (this.Dialog != null)
            {
                this.Dialog.BackgroundColor = Colors.Transparent;
            }

            if (this.BackgroundContent != null)
            {
                this.BackgroundContent.BackgroundColor = Colors.Transparent;
                if (this.BackgroundContent.StrokeShape is RoundRectangle roundRectangle)
                {
                    roundRectangle.CornerRadius = 34;
                }
            }
        }

        internal void ApplyFieldThemeStyles()
        {
            // Requires both the settings and the scroll view, so this returns early after
            // DisposeItem.
            if (this.CertificateSettings == null || contentScrollView == null)
            {
                return;
            }

            contentScrollView.WidthRequest = this.CertificateSettings.DialogScrollViewerWidthRequest;
            contentScrollView.MaximumHeightRequest = this.CertificateSettings.DialogScrollViewerMaximumHeightRequest;

            if (contentScrollView.Content is Grid grid)
            {
                grid.RowSpacing = this.CertificateSettings.FieldRowSpacing;
                grid.ColumnSpacing = this.CertificateSettings.FieldColumnSpacing;
                this.ApplyValueLabelStyle(subjectNameLabel);
                this.ApplyValueLabelStyle(commonNameLabel);
                this.ApplyValueLabelStyle(organizationLabel);
                this.ApplyValueLabelStyle(organizationalUnitLabel);
                this.ApplyValueLabelStyle(issuerNameLabel);
                this.ApplyValueLabelStyle(serialNumberLabel);
                this.ApplyValueLabelStyle(thumbprintLabel);
                this.ApplyValueLabelStyle(signatureAlgorithmLabel);
                this.ApplyValueLabelStyle(digestAlgorithmLabel);
                this.ApplyValueLabelStyle(validFromLabel);
                this.ApplyValueLabelStyle(validToLabel);

                // Titles are recognized by their column: value labels sit in column 1, so every
                // Label in column 0 is treated as a title and gets the title color and size.
                foreach (IView child in grid.Children)
                {
                    if (child is Label titleLabel && Grid.GetColumn(titleLabel) == 0)
                    {
                        titleLabel.TextColor = this.CertificateSettings.FieldTitleTextColor;
                        titleLabel.FontSize = this.CertificateSettings.FieldTitleFontSize;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for a null label or when no settings are assigned.
        /// </summary>
        private void ApplyValueLabelStyle(Label? label)
        {
            if (label == null || this.CertificateSettings == null)
            {
                return;
            }

            label.TextColor = this.CertificateSettings.FieldValueTextColor;
            label.FontSize = this.CertificateSettings.FieldValueFontSize;
        }

        internal void SetLiquidGlassEffect(bool isEffectEnable)
        {
        }

        /// <summary>
        /// Invokes when close the dialog.
        /// </summary>
        protected override void OnClose()
        {
            // Clears the values before the base close, so a reopened dialog does not show the
            // previous certificate before SetCertificate runs again.
            this.SetUnavailableValues();
            base.OnClose();
        }

        /// <summary>
        /// Detaches the OK button's handler and drops the value labels, grid children, scroll view
        /// and settings. Afterwards SetCertificate writes nothing because every label is null, and
        /// ApplyStyleForButtons returns early because no settings remain.
        /// </summary>
        internal void DisposeItem()
        {
            if (this.okButton != null)
            {
                this.okButton.Released -= this.OkButton_Clicked;
                // Clearing the handler disconnects the button from its platform view.
                this.okButton.Handler = null;
                this.okButton = null;
            }

            subjectNameLabel = null;
            commonNameLabel = null;
            organizationLabel = null;
            organizationalUnitLabel = null;
            issuerNameLabel = null;
            serialNumberLabel = null;
            thumbprintLabel = null;
            signatureAlgorithmLabel = null;
            digestAlgorithmLabel = null;
            validFromLabel = null;
            validToLabel = null;

            if (this.contentScrollView != null)
            {
                // Clearing the grid's children detaches the title and value labels before the
                // scroll view lets go of the grid.
                if (this.contentScrollView.Content is Grid grid && grid.Children != null)
                {
                    grid.Children.Clear();
                }

                this.contentScrollView.Content = null;
                this.contentScrollView.Handler = null;
                this.contentScrollView = null;
            }

            // Assigning null through the setter also removes the handler. Removing a handler that
            // is no longer attached has no effect, so the double removal is harmless.
            if (this.CertificateSettings != null)
            {
                this.CertificateSettings.PropertyChanged -= this.CertificateSettings_PropertyChanged;
                this.CertificateSettings = null!;
            }

            this.BindingContext = null;
        }

        #endregion
    }
}
