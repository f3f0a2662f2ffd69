using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Security;
#if NET10_0_OR_GREATER
using Window = Microsoft.Maui.Controls.Window;
using Color = Microsoft.Maui.Graphics.Color;
#endif

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// View containing the UI of Certificate Information Dialog For Mobile
    /// </summary>
    internal class CertificateInformationDialogMobile : ContentView
    {
        #region Fields

        /// <summary>
        /// Field that stores certificate information dialog mobile theme settings.
        /// </summary>
        private CertificateInformationDialogMobileThemeSettings? certificateMobileSettings;

        /// <summary>
        /// Field for storing main layout.
        /// </summary>
        private Grid? mainLayout;

        /// <summary>
        /// Field for storing header section layout.
        /// </summary>
        private Grid? headerWithSeparator;

        /// <summary>
        /// Field for storing title and close button layout.
        /// </summary>
        private Grid? headerGrid;

        /// <summary>
        /// Field for storing title.
        /// </summary>
        private Label? titleLabel;

        /// <summary>
        /// Button instance to close the certificate information dialog.
        /// </summary>
        private MaterialIconButton? closeButton;

        /// <summary>
        /// Field for storing separator view.
        /// </summary>
        private BoxView? separatorBoxView;

        /// <summary>
        /// Field for storing scroll view for content.
        /// </summary>
        private ScrollView? scrollView;

        /// <summary>
        /// Field for storing grid that holds the certificate fields.
        /// </summary>
        private Grid? fieldsGrid;

        /// <summary>
        /// Field for storing the Material icon font family.
        /// </summary>
        private const string MaterialFontFamily = "MauiMaterialAssets";

        /// <summary>
        /// Label that displays the certificate subject name.
        /// </summary>
        private readonly Label subjectNameLabel;

        /// <summary>
        /// Label that displays the certificate common name.
        /// </summary>
        private readonly Label commonNameLabel;

        /// <summary>
        /// Label that displays the certificate organization.
        /// </summary>
        private readonly Label organizationLabel;

        /// <summary>
        /// Label that displays the certificate organizational unit.
        /// </summary>
        private readonly Label organizationalUnitLabel;

        /// <summary>
        /// Label that displays the certificate issuer name.
        /// </summary>
        private readonly Label issuerNameLabel;

        /// <summary>
        /// Label that displays the certificate serial number.
        /// </summary>
        private readonly Label serialNumberLabel;

        /// <summary>
        /// Label that displays the certificate thumbprint.
        /// </summary>
        private readonly Label thumbprintLabel;

        /// <summary>
        /// Label that displays the certificate signature algorithm.
        /// </summary>
        private readonly Label signatureAlgorithmLabel;

        /// <summary>
        /// Label that displays the certificate digest algorithm.
        /// </summary>
        private readonly Label digestAlgorithmLabel;

        /// <summary>
        /// Label that displays the certificate valid from value.
        /// </summary>
        private readonly Label validFromLabel;

        /// <summary>
        /// Label that displays the certificate valid to value.
        /// </summary>
        private readonly Label validToLabel;

        #endregion

        #region Property

        /// <summary>
        /// Gets or sets the certificate mobile settings.
        /// </summary>
        internal CertificateInformationDialogMobileThemeSettings? CertificateMobileSettings
        {
            get
            {
                return certificateMobileSettings;
            }
            set
            {
                if (certificateMobileSettings != null)
                {
                    certificateMobileSettings.PropertyChanged -= CertificateMobileSettings_PropertyChanged;
                }

                certificateMobileSettings = value;
                if (certificateMobileSettings != null)
                {
                    certificateMobileSettings.PropertyChanged += CertificateMobileSettings_PropertyChanged;
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateInformationDialogMobile" /> class.
        /// </summary>
        internal CertificateInformationDialogMobile()
        {
            this.subjectNameLabel = this.CreateValueLabel("SubjectNameValue");
            this.commonNameLabel = this.CreateValueLabel("CommonNameValue");
            this.organizationLabel = this.CreateValueLabel("OrganizationValue");
            this.organizationalUnitLabel = this.CreateValueLabel("OrganizationalUnitValue");
            this.issuerNameLabel = this.CreateValueLabel("IssuerNameValue");
            this.serialNumberLabel = this.CreateValueLabel("SerialNumberValue");
            this.thumbprintLabel = this.CreateValueLabel("ThumbprintValue");
            this.signatureAlgorithmLabel = this.CreateValueLabel("SignatureAlgorithmValue");
            this.digestAlgorithmLabel = this.CreateValueLabel("DigestAlgorithmValue");
            this.validFromLabel = this.CreateValueLabel("ValidFromValue");
            this.validToLabel = this.CreateValueLabel("ValidToValue");
            this.InitializeComponent();
        }

        #endregion

        #region Event

        /// <summary>
        /// Event that occurs when the dialog close button is clicked.
        /// </summary>
        internal event EventHandler? CloseRequested;

        #endregion

        #region Methods

        /// <summary>
        /// Method to Initialize the component
        /// </summary>
        private void InitializeComponent()
        {
            this.mainLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 56 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            this.titleLabel = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("CertificateInformation"),
                FontSize = 16,
                TextColor = Color.FromArgb("#1C1B1F"),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontAutoScalingEnabled = false,
                AutomationId = this.CreateAutomationId("Title")
            };
            this.titleLabel.SetAccessibility(titleLabel.Text ?? string.Empty, string.Empty, SemanticHeadingLevel.Level1);
            SemanticProperties.SetHeadingLevel(this,SemanticHeadingLevel.Level1);

            this.closeButton = new MaterialIconButton
            {
                Text = "\ue70b",
                FontFamily = MaterialFontFamily,
                FontSize = 24,
                FontAutoScalingEnabled = false,
                TextColor = Color.FromArgb("#49454F"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = this.CreateAutomationId("CloseButton")
            };
            this.closeButton.SetAccessibility("Close", string.Empty);
            this.closeButton.Clicked += this.CloseButton_Clicked;

            this.headerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 56 }
                },
                Padding = new Thickness(16, 0, 20, 0)
            };

            this.headerGrid.Children.Add(this.titleLabel);
            Grid.SetColumn(this.titleLabel, 0);
            this.headerGrid.Children.Add(this.closeButton);
            Grid.SetColumn(this.closeButton, 1);

            this.separatorBoxView = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                Color = Color.FromArgb("#CAC4D0")
            };

            this.headerWithSeparator = new Grid();
            this.headerWithSeparator.Children.Add(headerGrid);
            this.headerWithSeparator.Children.Add(separatorBoxView);

            this.mainLayout.Children.Add(this.headerWithSeparator);
            Grid.SetRow(this.headerWithSeparator, 0);

            this.fieldsGrid = this.CreateCertificateInformationView();

            this.scrollView = new ScrollView
            {
                Content = this.fieldsGrid,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };

            this.mainLayout.Children.Add(this.scrollView);
            Grid.SetRow(this.scrollView, 1);

            this.BackgroundColor = Color.FromArgb("#F7F2FB");
            this.HorizontalOptions = LayoutOptions.Fill;
            this.VerticalOptions = LayoutOptions.Fill;
            this.Content = this.mainLayout;
        }

        /// <summary>
        /// Creates a value label used to display certificate information.
        /// </summary>
        /// <param name="viewName">The name of the view element.</param>
        /// <returns>The created <see cref="Label"/> instance.</returns>
        private Label CreateValueLabel(string viewName)
        {
            return new Label
            {
                FontSize = 14,
                TextColor = Color.FromArgb("#49454F"),
                FontAutoScalingEnabled = false,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = -1,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                AutomationId = this.CreateAutomationId(viewName)
            };
        }

        /// <summary>
        /// Creates an automation ID string by combining the dialog identifier with the specified view name.
        /// </summary>
        /// <param name="viewName">The name of the view element used in the automation ID.</param>
        /// <returns>A formatted automation ID string without spaces.</returns>
        private string CreateAutomationId(string viewName)
        {
            return ("CertificateInformationDialog" + viewName).Replace(" ", "");
        }

        /// <summary>
        /// Creates the certificate information content layout.
        /// </summary>
        /// <returns>The created <see cref="Grid"/> instance.</returns>
        private Grid CreateCertificateInformationView()
        {
            var grid = new Grid
            {
                RowSpacing = 14,
                ColumnSpacing = 16,
                Padding = new Thickness(16, 16, 16, 16),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) }
                }
            };

            int rowIndex = 0;
            this.AddRow(grid, rowIndex++, "SubjectName", this.subjectNameLabel);
            this.AddRow(grid, rowIndex++, "CommonName", this.commonNameLabel);
            this.AddRow(grid, rowIndex++, "Organization", this.organizationLabel);
            this.AddRow(grid, rowIndex++, "OrganizationalUnit", this.organizationalUnitLabel);
            this.AddRow(grid, rowIndex++, "IssuerName", this.issuerNameLabel);
            this.AddRow(grid, rowIndex++, "SerialNumber", this.serialNumberLabel);
            this.AddRow(grid, rowIndex++, "Thumbprint", this.thumbprintLabel);
            this.AddRow(grid, rowIndex++, "SignatureAlgorithm", this.signatureAlgorithmLabel);
            this.AddRow(grid, rowIndex++, "DigestAlgorithm", this.digestAlgorithmLabel);
            this.AddRow(grid, rowIndex++, "ValidFrom", this.validFromLabel);
            this.AddRow(grid, rowIndex, "ValidTo", this.validToLabel);

            return grid;
        }

        /// <summary>
        /// Adds a title and value row to the certificate information grid.
        /// </summary>
        /// <param name="grid">The target <see cref="Grid"/>.</param>
        /// <param name="row">The target row index.</param>
        /// <param name="labelKey">The localized label key.</param>
        /// <param name="valueLabel">The value label.</param>
        private void AddRow(Grid grid, int row, string labelKey, Label valueLabel)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            string titleText = SfPdfViewerResources.GetLocalizedString(labelKey) ?? labelKey;

            var titleLabel = new Label
            {
                Text = titleText,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromArgb("#1C1B1F"),
                FontAutoScalingEnabled = false,
                VerticalOptions = LayoutOptions.Start,
                AutomationId = this.CreateAutomationId($"{labelKey}Title")
            };
            titleLabel.SetAccessibility(titleText, string.Empty, SemanticHeadingLevel.Level2);

            grid.Add(titleLabel, 0, row);
            grid.Add(valueLabel, 1, row);
        }

        /// <summary>
        /// Sets the signature certificate details in the dialog.
        /// </summary>
        /// <param name="field">The selected signature form field.</param>
        internal void SetCertificate(SignatureFormField field)
        {
            X509Certificate2? certificate = field.Certificate;

            if (certificate == null)
            {
                this.SetUnavailableValues();
                return;
            }

            string notAvailableText = SfPdfViewerResources.GetLocalizedString("NotAvailable") ?? "Not available";

            this.subjectNameLabel.Text = this.GetDisplayValue(this.FormatDistinguishedName(certificate.Subject), notAvailableText);

            this.commonNameLabel.Text = this.GetDisplayValue(this.GetSubjectPart(certificate, "CN=", 3), notAvailableText);

            this.organizationLabel.Text = this.GetDisplayValue(this.GetSubjectPart(certificate, "O=", 2), notAvailableText);

            this.organizationalUnitLabel.Text = this.GetDisplayValue(this.GetSubjectPart(certificate, "OU=", 3), notAvailableText);

            this.issuerNameLabel.Text = this.GetDisplayValue(this.FormatDistinguishedName(certificate.Issuer), notAvailableText);

            this.serialNumberLabel.Text = this.GetDisplayValue(certificate.SerialNumber, notAvailableText);

            this.thumbprintLabel.Text = this.GetDisplayValue(certificate.Thumbprint, notAvailableText);

            this.signatureAlgorithmLabel.Text = this.GetDisplayValue(field.ValidationResult?.SignatureAlgorithm.ToString(), notAvailableText);

            this.digestAlgorithmLabel.Text = this.GetDisplayValue(field.ValidationResult?.DigestAlgorithm.ToString(),notAvailableText);

            this.validFromLabel.Text = certificate.NotBefore.ToLocalTime().ToString("G");

            this.validToLabel.Text = certificate.NotAfter.ToLocalTime().ToString("G");
            this.UpdateValueLabelAccessibility();
        }

        /// <summary>
        /// Updates accessibility labels for certificate value fields.
        /// </summary>
        private void UpdateValueLabelAccessibility()
        {
            this.SetValueLabelAccessibility(this.subjectNameLabel, "SubjectName");
            this.SetValueLabelAccessibility(this.commonNameLabel, "CommonName");
            this.SetValueLabelAccessibility(this.organizationLabel, "Organization");
            this.SetValueLabelAccessibility(this.organizationalUnitLabel, "OrganizationalUnit");
            this.SetValueLabelAccessibility(this.issuerNameLabel, "IssuerName");
            this.SetValueLabelAccessibility(this.serialNumberLabel, "SerialNumber");
            this.SetValueLabelAccessibility(this.thumbprintLabel, "Thumbprint");
            this.SetValueLabelAccessibility(this.signatureAlgorithmLabel, "SignatureAlgorithm");
            this.SetValueLabelAccessibility(this.digestAlgorithmLabel, "DigestAlgorithm");
            this.SetValueLabelAccessibility(this.validFromLabel, "ValidFrom");
            this.SetValueLabelAccessibility(this.validToLabel, "ValidTo");
        }

        /// <summary>
        /// Sets accessibility text and hint for a certificate value label.
        /// </summary>
        /// <param name="label">The value label.</param>
        /// <param name="labelKey">The localized label key.</param>
        private void SetValueLabelAccessibility(Label? label, string labelKey)
        {
            if (label == null)
            {
                return;
            }

            string titleText = SfPdfViewerResources.GetLocalizedString(labelKey) ?? labelKey;
            label.SetAccessibility($"{titleText}: {label.Text}", string.Empty);
        }

        /// <summary>
        /// Formats distinguished name values into separate lines.
        /// </summary>
        /// <param name="value">The distinguished name value.</param>
        /// <returns>The formatted value.</returns>
        private string FormatDistinguishedName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            return string.Join(Environment.NewLine, value.Split(',').Select(x => x.Trim())
            );
        }

        /// <summary>
        /// Gets a subject part from the certificate subject.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="prefix">The subject prefix.</param>
        /// <param name="prefixLength">The prefix length.</param>
        /// <returns>The subject part value.</returns>
        private string GetSubjectPart(X509Certificate2 certificate, string prefix, int prefixLength)
        {
            foreach (string item in certificate.Subject.Split(','))
            {
                string part = item.Trim();

                if (part.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(prefixLength);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the display value or fallback text.
        /// </summary>
        /// <param name="value">The actual value.</param>
        /// <param name="fallback">The fallback value.</param>
        /// <returns>The display value.</returns>
        private string GetDisplayValue(string? value, string fallback)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            return fallback;
        }

        /// <summary>
        /// Sets unavailable values when certificate information is not available.
        /// </summary>
        private void SetUnavailableValues()
        {
            string notAvailableText = SfPdfViewerResources.GetLocalizedString("NotAvailable") ?? "Not available";
            this.subjectNameLabel.Text = notAvailableText;
            this.commonNameLabel.Text = notAvailableText;
            this.organizationLabel.Text = notAvailableText;
            this.organizationalUnitLabel.Text = notAvailableText;
            this.issuerNameLabel.Text = notAvailableText;
            this.serialNumberLabel.Text = notAvailableText;
            this.thumbprintLabel.Text = notAvailableText;
            this.signatureAlgorithmLabel.Text = notAvailableText;
            this.digestAlgorithmLabel.Text = notAvailableText;
            this.validFromLabel.Text = notAvailableText;
            this.validToLabel.Text = notAvailableText;
        }

        /// <summary>
        /// Close button click handler.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event arguments.</param>
        private void CloseButton_Clicked(object? sender, EventArgs e)
        {
            this.CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Dispose certificate information dialog mobile.
        /// </summary>
        internal void DisposeItem()
        {
            if (this.closeButton != null)
            {
                this.closeButton.Clicked -= this.CloseButton_Clicked;
                this.closeButton.Handler = null;
                this.closeButton = null;
            }

            if (this.headerGrid != null)
            {
                this.headerGrid.Children?.Clear();
                this.headerGrid = null;
            }

            if (this.headerWithSeparator != null)
            {
                this.headerWithSeparator.Children?.Clear();
                this.headerGrid = null;
                this.headerWithSeparator = null;
            }

            if (this.fieldsGrid != null)
            {
                this.fieldsGrid.Children?.Clear();
                this.fieldsGrid = null;
            }

            if (this.scrollView != null)
            {
                this.scrollView.Content = null;
                this.scrollView.Handler = null;
                this.scrollView = null;
            }

            if (this.mainLayout != null)
            {
                this.mainLayout.Children?.Clear();
                this.mainLayout = null;
            }

            this.titleLabel = null;
            this.separatorBoxView = null;

            if (this.CertificateMobileSettings != null)
            {
                this.CertificateMobileSettings.PropertyChanged -= this.CertificateMobileSettings_PropertyChanged;
                this.CertificateMobileSettings = null;
            }

            this.CloseRequested = null;
            this.BindingContext = null;
        }

        /// <summary>
        /// Applies styling to buttons in certification information dialog mobile.
        /// </summary>
        internal void ApplyStyleForButtons()
        {
            if (CertificateMobileSettings == null)
            {
                return;
            }

            if (this.titleLabel != null)
            {
                this.titleLabel.TextColor = this.CertificateMobileSettings.TitleTextColor;
                this.titleLabel.FontSize = this.CertificateMobileSettings.TitleFontSize;
            }

            if (this.closeButton != null)
            {
                this.closeButton.IsVisible = true;
                this.closeButton.NormalBackgroundColor = this.CertificateMobileSettings.CloseButtonBackgroundColor;
                this.closeButton.HoverBackgroundColor = this.CertificateMobileSettings.CloseButtonHoverBackgroundColor;
                this.closeButton.PressedBackgroundColor = this.CertificateMobileSettings.CloseButtonPressedBackgroundColor;
                this.closeButton.NormalBorderColor = this.CertificateMobileSettings.CloseButtonIconBorderColor;
                this.closeButton.HoverBorderColor = this.CertificateMobileSettings.CloseButtonHoverIconBorderColor;
                this.closeButton.PressedBorderColor = this.CertificateMobileSettings.CloseButtonPressedIconBorderColor;
                this.closeButton.NormalBorderThickness = this.CertificateMobileSettings.CloseButtonIconBorderThickness;
                this.closeButton.HoverBorderThickness = this.CertificateMobileSettings.CloseButtonHoverIconBorderThickness;
                this.closeButton.PressedBorderThickness = this.CertificateMobileSettings.CloseButtonPressedIconBorderThickness;
                this.closeButton.NormalTextColor = this.CertificateMobileSettings.CloseButtonIconForegroundColor;
                this.closeButton.HoverTextColor = this.CertificateMobileSettings.CloseButtonHoverIconForegroundColor;
                this.closeButton.PressedTextColor = this.CertificateMobileSettings.CloseButtonPressedIconForegroundColor;
                this.closeButton.NormalFontSize = this.CertificateMobileSettings.CloseButtonFontSize;
            }

            if (this.separatorBoxView != null)
            {
                this.separatorBoxView.Color = this.CertificateMobileSettings.HeaderSeparatorColor;
            }

            if (this.BackgroundColor == null || this.BackgroundColor == null)
            {
                this.BackgroundColor = this.CertificateMobileSettings.BodyBackgroundColor;
            }
            else
            {
                this.BackgroundColor = this.CertificateMobileSettings.BodyBackgroundColor;
            }

            this.ApplyFieldThemeStyles();
        }

        /// <summary>
        /// Enables or disables liquid glass effect for the dialog header.
        /// </summary>
        /// <param name="isEffectEnable">True to enable; otherwise, false.</param>
        internal void SetLiquidGlassEffect(bool isEffectEnable)
        {
        }

        /// <summary>
        /// Applies styling to the certificate information fields.
        /// </summary>
        internal void ApplyFieldThemeStyles()
        {
            if (this.CertificateMobileSettings == null || this.fieldsGrid == null)
            {
                return;
            }

            this.fieldsGrid.RowSpacing = this.CertificateMobileSettings.FieldRowSpacing;
            this.fieldsGrid.ColumnSpacing = this.CertificateMobileSettings.FieldColumnSpacing;
            this.fieldsGrid.Padding = this.CertificateMobileSettings.ContentPadding;

            this.ApplyValueLabelStyle(this.subjectNameLabel);
            this.ApplyValueLabelStyle(this.commonNameLabel);
            this.ApplyValueLabelStyle(this.organizationLabel);
            this.ApplyValueLabelStyle(this.organizationalUnitLabel);
            this.ApplyValueLabelStyle(this.issuerNameLabel);
            this.ApplyValueLabelStyle(this.serialNumberLabel);
            this.ApplyValueLabelStyle(this.thumbprintLabel);
            this.ApplyValueLabelStyle(this.signatureAlgorithmLabel);
            this.ApplyValueLabelStyle(this.digestAlgorithmLabel);
            this.ApplyValueLabelStyle(this.validFromLabel);
            this.ApplyValueLabelStyle(this.validToLabel);

            foreach (IView child in this.fieldsGrid.Children)
            {
                if (child is Label titleLabel && Grid.GetColumn(titleLabel) == 0)
                {
                    titleLabel.TextColor = this.CertificateMobileSettings.FieldTitleTextColor;
                    titleLabel.FontSize = this.CertificateMobileSettings.FieldTitleFontSize;
                }
            }
        }

        /// <summary>
        /// Applies styling to a certificate value label from theme settings.
        /// </summary>
        /// <param name="label">The value label.</param>
        private void ApplyValueLabelStyle(Label? label)
        {
            if (label == null || this.CertificateMobileSettings == null)
            {
                return;
            }

            label.TextColor = this.CertificateMobileSettings.FieldValueTextColor;
            label.FontSize = this.CertificateMobileSettings.FieldValueFontSize;
        }

        #endregion

        #region Handler

        /// <summary>
        /// Handles property changes in the CertificateMobileSettings and applies styling to buttons accordingly.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">Event data for the property changed event.</param>
        private void CertificateMobileSettings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            this.ApplyStyleForButtons();
        }
        #endregion
    }
}
