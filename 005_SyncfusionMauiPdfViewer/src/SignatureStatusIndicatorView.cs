namespace Syncfusion.Maui.PdfViewer
{
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Shapes;
    using Microsoft.Maui.Graphics;
    using Syncfusion.Maui.Themes;
    using Syncfusion.Pdf.Security;
    using System;
    using System.Collections.Concurrent;
    using System.ComponentModel;
    /// <summary>
    /// View for displaying the signature status indicator.
    /// </summary>
    internal sealed class SignatureStatusIndicatorView : Border, IThemeElement
    {
        #region Fields
        private readonly Grid m_statusGrid;

        private readonly Label m_iconLabel;

        private readonly Label m_statusLabel;

        private readonly MaterialIconButton m_closeButton;

        private bool m_hasSignatures;

        private SignatureStatus m_status;

        private bool m_isDocumentModified;
        #endregion

        #region Bindable Properties

        /// <summary>
        /// Identifies the close icon color bindable property.
        /// </summary>
        private static readonly BindableProperty CloseIconColorProperty = BindableProperty.Create("CloseIconColor", typeof(Color), typeof(SignatureStatusIndicatorView), Colors.Black, BindingMode.OneWay, propertyChanged: OnCloseIconColorChanged);

        /// <summary>
        /// Identifies the valid icon color bindable property.
        /// </summary>
        private static readonly BindableProperty ValidIconColorProperty = BindableProperty.Create("ValidIconColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#205107"), BindingMode.OneWay);

        /// <summary>
        /// Identifies the valid text color bindable property.
        /// </summary>
        private static readonly BindableProperty ValidTextColorProperty = BindableProperty.Create("ValidTextColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#205107"), BindingMode.OneWay);

        /// <summary>
        /// Identifies the valid background color bindable property.
        /// </summary>
        private static readonly BindableProperty ValidBackgroundColorProperty = BindableProperty.Create("ValidBackgroundColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#DFE3DB"), BindingMode.OneWay);

        /// <summary>
        /// Identifies the valid border color bindable property.
        /// </summary>
        private static readonly BindableProperty ValidBorderColorProperty = BindableProperty.Create("ValidBorderColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#205107"), BindingMode.OneWay);

        /// <summary>
        /// Identifies the unknown icon color bindable property.
        /// </summary>
        private static readonly BindableProperty UnknownIconColorProperty = BindableProperty.Create("UnknownIconColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#914C00"), BindingMode.OneWay);

        /// <summary>
        /// Identifies the unknown text color bindable property.
        /// </summary>
        private static readonly BindableProperty UnknownTextColorProperty = BindableProperty.Create("UnknownTextColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#914C00"), BindingMode.OneWay);

        /// <summary>
        /// Identifies the unknown background color bindable property.
        /// </summary>
        private static readonly BindableProperty UnknownBackgroundColorProperty = BindableProperty.Create("UnknownBackgroundColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#EFE3DA"), BindingMode.OneWay);

        /// <summary>
        /// Identifies the unknown border color bindable property.
        /// </summary>
        private static readonly BindableProperty UnknownBorderColorProperty = BindableProperty.Create("UnknownBorderColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#914C00"), BindingMode.OneWay);

        /// <summary>
        /// Identifies the invalid icon color bindable property.
        /// </summary>
        private static readonly BindableProperty InvalidIconColorProperty = BindableProperty.Create("InvalidIconColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#B3261E"), BindingMode.OneWay);

        /// <summary>
        /// Identifies the invalid text color bindable property.
        /// </summary>
        private static readonly BindableProperty InvalidTextColorProperty = BindableProperty.Create("InvalidTextColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#B3261E"), BindingMode.OneWay);

        /// <summary>
        /// Identifies the invalid background color bindable property.
        /// </summary>
        private static readonly BindableProperty InvalidBackgroundColorProperty = BindableProperty.Create("InvalidBackgroundColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#F4DDDE"), BindingMode.OneWay);

        /// <summary>
        /// Identifies the invalid border color bindable property.
        /// </summary>
        private static readonly BindableProperty InvalidBorderColorProperty = BindableProperty.Create("InvalidBorderColor", typeof(Color), typeof(SignatureStatusIndicatorView), Color.FromArgb("#B3261E"), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the close icon color.
        /// </summary>
        private Color CloseIconColor
        {
            get { return (Color)GetValue(CloseIconColorProperty); }
            set { SetValue(CloseIconColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon color for valid signatures.
        /// </summary>
        private Color ValidIconColor
        {
            get { return (Color)GetValue(ValidIconColorProperty); }
            set { SetValue(ValidIconColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text color for valid signatures.
        /// </summary>
        private Color ValidTextColor
        {
            get { return (Color)GetValue(ValidTextColorProperty); }
            set { SetValue(ValidTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background color for valid signatures.
        /// </summary>
        private Color ValidBackgroundColor
        {
            get { return (Color)GetValue(ValidBackgroundColorProperty); }
            set { SetValue(ValidBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the border color for valid signatures.
        /// </summary>
        private Color ValidBorderColor
        {
            get { return (Color)GetValue(ValidBorderColorProperty); }
            set { SetValue(ValidBorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon color for unknown signatures.
        /// </summary>
        private Color UnknownIconColor
        {
            get { return (Color)GetValue(UnknownIconColorProperty); }
            set { SetValue(UnknownIconColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text color for unknown signatures.
        /// </summary>
        private Color UnknownTextColor
        {
            get { return (Color)GetValue(UnknownTextColorProperty); }
            set { SetValue(UnknownTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background color for unknown signatures.
        /// </summary>
        private Color UnknownBackgroundColor
        {
            get { return (Color)GetValue(UnknownBackgroundColorProperty); }
            set { SetValue(UnknownBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the border color for unknown signatures.
        /// </summary>
        private Color UnknownBorderColor
        {
            get { return (Color)GetValue(UnknownBorderColorProperty); }
            set { SetValue(UnknownBorderColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon color for invalid signatures.
        /// </summary>
        private Color InvalidIconColor
        {
            get { return (Color)GetValue(InvalidIconColorProperty); }
            set { SetValue(InvalidIconColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text color for invalid signatures.
        /// </summary>
        private Color InvalidTextColor
        {
            get { return (Color)GetValue(InvalidTextColorProperty); }
            set { SetValue(InvalidTextColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background color for invalid signatures.
        /// </summary>
        private Color InvalidBackgroundColor
        {
            get { return (Color)GetValue(InvalidBackgroundColorProperty); }
            set { SetValue(InvalidBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the border color for invalid signatures.
        /// </summary>
        private Color InvalidBorderColor
        {
            get { return (Color)GetValue(InvalidBorderColorProperty); }
            set { SetValue(InvalidBorderColorProperty, value); }
        }

        /// <summary>
        /// Applies the new close icon color to the close button.
        /// </summary>
        private static void OnCloseIconColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The property can change before the constructor assigns m_closeButton, for example
            // while theme resources are set up. The check keeps the callback from reaching a null
            // button.
            if (bindable is SignatureStatusIndicatorView view && view.m_closeButton != null)
            {
                view.ApplyCloseIconColor((Color)newValue);
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureStatusIndicatorView"/> class.
        /// </summary>
        internal SignatureStatusIndicatorView()
        {
            // Runs before any child control exists. A CloseIconColor change raised during this
            // call reaches OnCloseIconColorChanged while m_closeButton is still null. The null
            // check there skips it, and the colour is applied to the button once it has been
            // created.
            ApplyDynamicStyles();

            m_iconLabel = new Label
            {
                FontSize = 16,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                AutomationId = "SignatureStatusIcon",
                FontAutoScalingEnabled = false
            };

            m_statusLabel = new Label
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                LineBreakMode = LineBreakMode.CharacterWrap,
                AutomationId = "SignatureStatusMessage",
                FontAutoScalingEnabled = false
            };
            SemanticProperties.SetHeadingLevel(m_statusLabel, SemanticHeadingLevel.None);

            // The close glyph is a character in the MauiMaterialAssets icon font, so FontFamily
            // must stay that font for the icon to render.
            m_closeButton = new MaterialIconButton
            {
                Text = "\uE70B", 
                FontFamily = "MauiMaterialAssets",
                NormalFontSize = 16,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 16,
                HeightRequest = 32,
                WidthRequest = 32,
                FontAutoScalingEnabled = false,
                AutomationId = "SignatureStatusClose"
            };
            SemanticProperties.SetDescription(m_closeButton, SfPdfViewerResources.GetLocalizedString("Close") ?? "Close");
            SemanticProperties.SetHint(m_closeButton, "Closes the signature status indicator");
            m_closeButton.Clicked += OnCloseButtonClicked;
            // Pushes the current value by hand. The change callback may have been skipped while
            // the button was null, and it never fires for the Colors.Black default because no
            // change took place.
            ApplyCloseIconColor(CloseIconColor);

            // The icon and close columns size to their content. The star column gives the message
            // all the remaining width, and CharacterWrap lets long or localized text wrap inside
            // that column instead of pushing the close button off the banner.
            m_statusGrid = new Grid
            {
                Padding = new Thickness(12),
                ColumnSpacing = 12,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },   
                    new ColumnDefinition { Width = GridLength.Star },   
                    new ColumnDefinition { Width = GridLength.Auto },   
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                }
            };

            m_statusGrid.Add(m_iconLabel, 0, 0);
            m_statusGrid.Add(m_statusLabel, 1, 0);
            m_statusGrid.Add(m_closeButton, 2, 0);

            // Only the shape and thickness are fixed here. Stroke is assigned per status in
            // UpdateStatusDisplay and cleared to null for an unrecognized status.
            this.StrokeShape = new RoundRectangle();
            this.StrokeThickness = 1;
            this.Padding = 0;
            this.AutomationId = "SignatureStatusIndicator";
            SemanticProperties.SetDescription(this, "Signature status indicator");
            // Keeps the banner in the accessibility tree so its description, which
            // UpdateStatusDisplay replaces per status, is announced.
            AutomationProperties.SetIsInAccessibleTree(this, true);

            this.Content = m_statusGrid;

            // Starts hidden. Only HasSignatures set to true makes the banner visible.
            this.IsVisible = false;
        }
        #endregion

        #region Internal Properties

       /// <summary>
        /// Gets or sets a value indicating whether the document has signature forms.
        /// </summary>
        internal bool HasSignatures
        {
            get { return m_hasSignatures; }
            set
            {
                m_hasSignatures = value;
                // Setting true shows the banner without redrawing its content. Whatever the last
                // update produced is shown, so Status or UpdateStatus must have been set first for
                // meaningful content.
                this.IsVisible = value;
                if (!value)
                {
                    // Passes false instead of m_isDocumentModified. This redraw never shows the
                    // "modified" wording, and the stored flag is left unchanged for later Status
                    // or IsDocumentModified updates.
                    UpdateStatusDisplay(m_status, false);
                }
            }
        }

        /// <summary>
        /// Gets or sets the signature status.
        /// </summary>
        internal SignatureStatus Status
        {
            get { return m_status; }
            set
            {
                m_status = value;
                // Each setter redraws immediately. Setting Status and then IsDocumentModified
                // redraws twice, and the first redraw uses the old modified flag. UpdateStatus
                // assigns both values and redraws once.
                UpdateStatusDisplay(m_status, m_isDocumentModified);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the document is modified.
        /// </summary>
        internal bool IsDocumentModified
        {
            get { return m_isDocumentModified; }
            set
            {
                m_isDocumentModified = value;
                UpdateStatusDisplay(m_status, m_isDocumentModified);
            }
        }
        #endregion

        #region Internal Methods

       /// <summary>
        /// Updates the signature status display.
        /// </summary>
        /// <param name="status">The signature status.</param>
        /// <param name="isDocumentModified">Whether the document has been modified.</param>
        internal void UpdateStatus(SignatureStatus status, bool isDocumentModified)
        {
            // Both fields are assigned before the redraw, so the banner never shows a mix of the
            // new status and the old modified flag. Visibility is changed only by the default case
            // of UpdateStatusDisplay.
            m_status = status;
            m_isDocumentModified = isDocumentModified;

            UpdateStatusDisplay(m_status, m_isDocumentModified);
        }
        #endregion
        #region Private Properties

        /// <summary>
        /// Applies dynamic styles for view.
        /// </summary>
        private void ApplyDynamicStyles()
        {
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

       /// <summary>
        /// Handles the theme changes based on the theme.
        /// </summary>
        /// <param name="oldTheme">The old theme.</param>
        /// <param name="newTheme">The new theme.</param>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Binds each colour to a theme resource key. When a value resolves, it replaces the
            // defaults declared on the bindable properties.
            SetDynamicResource(CloseIconColorProperty, "SfPdfViewerNormalDialogCloseButtonIconForegroundColor");
            SetDynamicResource(ValidIconColorProperty, "SfPdfViewerSignatureStatusValidIconColor");
            SetDynamicResource(ValidTextColorProperty, "SfPdfViewerSignatureStatusValidTextColor");
            SetDynamicResource(ValidBackgroundColorProperty, "SfPdfViewerSignatureStatusValidBackgroundColor");
            SetDynamicResource(ValidBorderColorProperty, "SfPdfViewerSignatureStatusValidBorderColor");
            SetDynamicResource(UnknownIconColorProperty, "SfPdfViewerSignatureStatusUnknownIconColor");
            SetDynamicResource(UnknownTextColorProperty, "SfPdfViewerSignatureStatusUnknownTextColor");
            SetDynamicResource(UnknownBackgroundColorProperty, "SfPdfViewerSignatureStatusUnknownBackgroundColor");
            SetDynamicResource(UnknownBorderColorProperty, "SfPdfViewerSignatureStatusUnknownBorderColor");
            SetDynamicResource(InvalidIconColorProperty, "SfPdfViewerSignatureStatusInvalidIconColor");
            SetDynamicResource(InvalidTextColorProperty, "SfPdfViewerSignatureStatusInvalidTextColor");
            SetDynamicResource(InvalidBackgroundColorProperty, "SfPdfViewerSignatureStatusInvalidBackgroundColor");
            SetDynamicResource(InvalidBorderColorProperty, "SfPdfViewerSignatureStatusInvalidBorderColor");
        }

        /// <summary>
        /// Handles common theme change logic.
        /// </summary>
        /// <param name="oldTheme">The previous theme.</param>
        /// <param name="newTheme">The new theme.</param>
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

       /// <summary>
        /// Applies the close icon color to all states.
        /// </summary>
        private void ApplyCloseIconColor(Color color)
        {
            // The same colour is used for every state, so hovering or pressing the button never
            // changes the icon colour.
            m_closeButton.NormalTextColor = color;
            m_closeButton.HoverTextColor = color;
            m_closeButton.PressedTextColor = color;
        }

        /// <summary>
        /// Hides the indicator when the close button is clicked.
        /// </summary>
        private void OnCloseButtonClicked(object sender, EventArgs e)
        {
            // Closing only hides the banner. The status setters never make it visible again. Only
            // setting HasSignatures to true shows it once more.
            this.IsVisible = false;
        }

        /// <summary>
        /// Updates the status display based on signature status.
        /// </summary>
        /// <param name="status">The signature status.</param>
        /// <param name="isDocumentModified">Whether the document has been modified.</param>
        private void UpdateStatusDisplay(SignatureStatus status, bool isDocumentModified)
        {
            // isDocumentModified affects only the Invalid case. For Valid and Unknown the same
            // text is shown whatever its value.
            switch (status)
            {
                case SignatureStatus.Valid:
                    // The icon glyph is a character in the font set on the next line. Each case
                    // sets both, so changing the status never leaves a glyph paired with the wrong
                    // font.
                    m_iconLabel.Text = "\uE78C";
                    m_iconLabel.FontFamily = "MauiMaterialAssets";
                    // Colours are read only when the display is updated. A theme change later
                    // updates these bindable properties, but only the close icon has a change
                    // callback. The label, background and stroke colours shown stay as they are
                    // until the next call here.
                    m_iconLabel.TextColor = ValidIconColor;
                    m_statusLabel.TextColor = ValidTextColor;
                    m_statusLabel.Text = SfPdfViewerResources.GetLocalizedString("SignatureStatusValid") ??
                                        "The document has been digitally signed and all the signatures are valid.";
                    m_statusGrid.BackgroundColor = ValidBackgroundColor;
                    this.Stroke = new SolidColorBrush(ValidBorderColor);
                    // Uses the same localized key as the label, so with localization the
                    // description matches the visible text. Without it, the shorter English
                    // fallback is read instead of the label's sentence.
                    SemanticProperties.SetDescription(this, SfPdfViewerResources.GetLocalizedString("SignatureStatusValid") ?? "All signatures are valid");
                    break;

                case SignatureStatus.Unknown:
                    m_iconLabel.Text = "\uE790";
                    m_iconLabel.FontFamily = "MauiMaterialAssets";
                    m_iconLabel.TextColor = UnknownIconColor;
                    m_statusLabel.TextColor = UnknownTextColor;
                    m_statusLabel.Text = SfPdfViewerResources.GetLocalizedString("SignatureStatusUnknown") ??
                                        "The document has been digitally signed and at least one signature has problem.";
                    m_statusGrid.BackgroundColor = UnknownBackgroundColor;
                    this.Stroke = new SolidColorBrush(UnknownBorderColor);
                    SemanticProperties.SetDescription(this, SfPdfViewerResources.GetLocalizedString("SignatureStatusUnknown") ?? "At least one signature has a problem");
                    break;

                case SignatureStatus.Invalid:
                    m_iconLabel.Text = "\uE70E"; 
                    m_iconLabel.FontFamily = "MauiMaterialAssets";
                    m_iconLabel.TextColor = InvalidIconColor;
                    m_statusLabel.TextColor = InvalidTextColor;
                    // `??` binds tighter than `?:`, so each branch falls back to its own English
                    // text. A missing "SignatureStatusInvalidModified" string never falls through
                    // to the unmodified message.
                    m_statusLabel.Text = isDocumentModified
                                        ? SfPdfViewerResources.GetLocalizedString("SignatureStatusInvalidModified") ?? "The document has been digitally signed, but it has been modified since it was signed and at least one signature is invalid."
                                        : SfPdfViewerResources.GetLocalizedString("SignatureStatusInvalid") ?? "The document has been digitally signed and at least one signature is invalid.";
                    m_statusGrid.BackgroundColor = InvalidBackgroundColor;
                    this.Stroke = new SolidColorBrush(InvalidBorderColor);
                    // Picks the description with the same flag as the label text above, so the
                    // spoken and the shown message agree on whether the document was modified.
                    SemanticProperties.SetDescription(this, isDocumentModified ? "Document modified after signing — at least one signature is invalid" : "At least one signature is invalid");
                    break;

                // Any value other than Valid, Unknown or Invalid hides the banner and removes it
                // from the accessibility tree. The labels keep their previous text and colours.
                // The early return skips re-adding the banner to the tree below.
                default:                    
                    this.IsVisible = false;
                    this.Stroke = null;
                    SemanticProperties.SetDescription(this, string.Empty);
                    AutomationProperties.SetIsInAccessibleTree(this, false);
                    return;
            }

            // Reached only for the three known statuses. It undoes the removal done by the default
            // case, so a banner that was hidden by an unknown value is announced again after a
            // valid update.
            AutomationProperties.SetIsInAccessibleTree(this, true);
        }

        /// <summary>
        /// Disposes the item.
        /// </summary>
        internal void DisposeItem()
        {
            // Unhooks the click handler so the button no longer holds a reference back to this
            // view.
            if (m_closeButton != null)
            {
                m_closeButton.Clicked -= OnCloseButtonClicked;
            }

            // Detaches the grid and its children. Status updates made after this still change the
            // labels, but nothing is displayed.
            m_statusGrid?.Children?.Clear();
            this.Content = null;
        }
        #endregion
    }
}
