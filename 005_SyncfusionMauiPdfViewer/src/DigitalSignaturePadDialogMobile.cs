using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.SignaturePad;
using Syncfusion.Maui.TabView;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Defines the mobile layout for the digital signature dialog content.
    /// </summary>
    internal sealed class DigitalSignaturePadDialogMobile : DigitalSignaturePadDialogBase
    {
        #region Fields

        private MaterialIconButton? m_headerApplyButton;

        private Color? m_headerApplyActiveTextColor;

        private Grid? m_header;

        private MaterialIconButton? m_backButton;

        private Label? m_headerTitle;

        private BoxView? m_headerDivider;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalSignaturePadDialogMobile"/> class.
        /// </summary>
        public DigitalSignaturePadDialogMobile()
        {
            InitializeDialog();
        }

        #endregion

        #region Base Overrides

        /// <summary>
        /// Gets a value indicating whether the mobile dialog should occupy the full screen.
        /// </summary>
        protected override bool UseFullScreenLayout => true;

        /// <summary>
        /// Gets the dialog width based on device display width.
        /// </summary>
        protected override double DialogWidth => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;

        /// <summary>
        /// Gets the dialog corner radius for mobile. The dialog is full-screen so corners are squared.
        /// </summary>
        protected override double DialogCornerRadius => 0;

        protected override void ApplyPlatformThemeStyles()
        {
            base.ApplyPlatformThemeStyles();

            if (m_header != null)
            {
                m_header.BackgroundColor = HeaderBackgroundColor;
            }

            if (m_headerTitle != null)
            {
                m_headerTitle.TextColor = DialogTitleTextColor;
            }

            if (m_backButton != null)
            {
                m_backButton.NormalTextColor = CloseButtonNormalTextColor;
                m_backButton.HoverTextColor = CloseButtonHoverTextColor;
                m_backButton.PressedTextColor = CloseButtonPressedTextColor;
            }

            if (m_headerApplyButton != null)
            {
                m_headerApplyButton.NormalTextColor = CloseButtonNormalTextColor;
                m_headerApplyButton.HoverTextColor = CloseButtonHoverTextColor;
                m_headerApplyButton.PressedTextColor = CloseButtonPressedTextColor;
                m_headerApplyActiveTextColor = CloseButtonNormalTextColor;
            }

            if (m_headerDivider != null)
            {
                m_headerDivider.Color = TabDividerColor;
            }
        }

        /// <summary>
        /// Creates the mobile header with back and apply action buttons.
        /// </summary>
        protected override Grid CreateHeader()
        {
            m_header = new Grid
            {
                Padding = new Thickness(4, 0, 4, 0),
                HeightRequest = 56,
                BackgroundColor = HeaderBackgroundColor,
                AutomationId = "DigitalSignatureHeader",
            };

            m_header.AddColumnDefinition(new ColumnDefinition { Width = 56 });
            m_header.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Star });
            m_header.AddColumnDefinition(new ColumnDefinition { Width = 56 });

            m_backButton = new MaterialIconButton
            {
                Text = "\uE72D",
                FontAutoScalingEnabled = false,
                FontFamily = "MauiMaterialAssets",
                NormalTextColor = CloseButtonNormalTextColor,
                HoverTextColor = CloseButtonHoverTextColor,
                PressedTextColor = CloseButtonPressedTextColor,
                NormalBackgroundColor = Colors.Transparent,
                NormalFontSize = 24,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "DigitalSignatureBackButton",
            };
            m_backButton.SetBinding(VisualElement.RotationProperty,
                BindingHelper.CreateBinding<DigitalSignaturePadDialogMobile, FlowDirection>(
                    nameof(FlowDirection),
                    item => item.FlowDirection,
                    converter: new FlowDirectionToRotationConverter(),
                    source: this));
            m_backButton.Clicked += (s, e) => RequestClose();

            m_headerTitle = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("AddSignature") ?? "Add Signature",
                FontAutoScalingEnabled = false,
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                TextColor = DialogTitleTextColor,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "DigitalSignatureTitle",
            };

            MaterialIconButton applyButton = new MaterialIconButton
            {
                Text = "\uE70C",
                FontAutoScalingEnabled = false,
                FontFamily = "MauiMaterialAssets",
                NormalTextColor = CloseButtonNormalTextColor,
                HoverTextColor = CloseButtonHoverTextColor,
                PressedTextColor = CloseButtonPressedTextColor,
                NormalBackgroundColor = Colors.Transparent,
                NormalFontSize = 24,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "DigitalSignatureApplyButton",
            };
            applyButton.Clicked += (s, e) => OnSignClicked(s, e);
            m_headerApplyButton = applyButton;
            m_headerApplyActiveTextColor = CloseButtonNormalTextColor;

            m_header.Add(m_backButton, 0, 0);
            m_header.Add(m_headerTitle, 1, 0);
            m_header.Add(applyButton, 2, 0);

            return m_header;
        }

        /// <summary>
        /// Creates the mobile content area and keeps signature actions fixed above scrolled metadata.
        /// </summary>
        protected override Grid CreateContent()
        {
            Grid contentArea = new Grid
            {
                Padding = new Thickness(16, 0, 16, 0),
                RowSpacing = 8,
                AutomationId = "DigitalSignatureContentArea",
            };

            contentArea.AddRowDefinition(new RowDefinition { Height = 48 });
            contentArea.AddRowDefinition(new RowDefinition { Height = 1 });
            contentArea.AddRowDefinition(new RowDefinition { Height = 200 });
            contentArea.AddRowDefinition(new RowDefinition { Height = GridLength.Auto });
            contentArea.AddRowDefinition(new RowDefinition { Height = GridLength.Star });

            m_tabView = new SfTabView
            {
                EnableSwiping = false,
                AutomationId = "DigitalSignatureTabView",
            };

            ConfigureTabView(m_tabView);
            m_tabView.SelectionChanged += OnTabSelectionChanged;

            m_tabView.Items.Add(CreateTab(SfPdfViewerResources.GetLocalizedString("Draw") ?? "Draw", "DigitalSignatureDrawTab"));
            m_tabView.Items.Add(CreateTab(SfPdfViewerResources.GetLocalizedString("Type") ?? "Type", "DigitalSignatureTextTab"));
            m_tabView.Items.Add(CreateTab(SfPdfViewerResources.GetLocalizedString("Upload") ?? "Upload", "DigitalSignatureImageTab"));
            m_tabView.Items.Add(CreateTab(SfPdfViewerResources.GetLocalizedString("None") ?? "None", "DigitalSignatureNoneTab"));
            m_tabView.SelectedIndex = DrawTabIndex;

            contentArea.Add(m_tabView, 0, 0);

            m_headerDivider = new BoxView
            {
                Color = TabDividerColor,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(-16, 0, -16, 0),
                AutomationId = "DigitalSignatureTabDivider",
            };

            contentArea.Add(m_headerDivider, 0, 1);

            m_previewBorder = CreatePreview();
            contentArea.Add(m_previewBorder, 0, 2);

            m_actionGrid = CreateActionRow();
            contentArea.Add(m_actionGrid, 0, 3);

            ScrollView metadataScroll = new ScrollView
            {
                Content = CreateMetadataRow(),
                VerticalOptions = LayoutOptions.Fill,
                AutomationId = "DigitalSignatureMetadataScroll",
            };

            contentArea.Add(metadataScroll, 0, 4);

            return contentArea;
        }

        /// <summary>
        /// Creates the mobile metadata section.
        /// </summary>
        /// <returns>The metadata grid.</returns>
        protected override Grid CreateMetadataRow()
        {
            Grid metadataGrid = new Grid
            {
                RowSpacing = 12,
                Margin = new Thickness(0, 8, 0, 16),
                VerticalOptions = LayoutOptions.Start,
                AutomationId = "DigitalSignatureMetadataGrid",
            };

            for (int i = 0; i < 6; i++)
            {
                metadataGrid.AddRowDefinition(new RowDefinition { Height = GridLength.Auto });
            }

            m_nameCheckBox = CreateCheckBox(m_showName, OnNameChanged);
            m_dateCheckBox = CreateCheckBox(m_showDate, OnDateChanged);
            m_locationCheckBox = CreateCheckBox(m_showLocation, OnLocationChanged);
            m_labelCheckBox = CreateCheckBox(m_showLabel, OnLabelChanged);
            m_reasonCheckBox = CreateCheckBox(m_showReason, OnReasonChanged);

            m_nameCheckBox.AutomationId = "DigitalSignatureShowNameCheckBox";
            m_dateCheckBox.AutomationId = "DigitalSignatureShowDateCheckBox";
            m_locationCheckBox.AutomationId = "DigitalSignatureShowLocationCheckBox";
            m_labelCheckBox.AutomationId = "DigitalSignatureShowLabelCheckBox";
            m_reasonCheckBox.AutomationId = "DigitalSignatureShowReasonCheckBox";

            var nameeEntryLayout = CreateMetadataInputLayout(SfPdfViewerResources.GetLocalizedString("Name") ?? "Name", "DigitalSignatureNameEntry", out CustomizedEntry nameEntry);
            m_commonNameEntry = nameEntry;
            m_commonNameEntry.Text = m_commonName;
            m_commonNameEntry.TextChanged += OnCommonNameChanged;

            var locationEntryLayout = CreateMetadataInputLayout(SfPdfViewerResources.GetLocalizedString("Location") ?? "Location", "DigitalSignatureLocationEntry", out CustomizedEntry locationEntry);
            m_locationEntry = locationEntry;
            m_locationEntry.Text = m_location;
            m_locationEntry.TextChanged += OnLocationTextChanged;

            var reasonEntryLayout = CreateMetadataInputLayout(SfPdfViewerResources.GetLocalizedString("Reason") ?? "Reason", "DigitalSignatureReasonEntry", out CustomizedEntry reasonEntry);
            m_reasonEntry = reasonEntry;
            m_reasonEntry.Text = m_reason;
            m_reasonEntry.TextChanged += OnReasonTextChanged;

            metadataGrid.Add(new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("IncludeText") ?? "Include Text",
                FontSize = 13,
                FontAutoScalingEnabled = false,
                TextColor = DialogBodyTextColor,
                Margin = new Thickness(0, 0, 0, 4),
            }, 0, 0);

            metadataGrid.Add(EntryRow(m_nameCheckBox, nameeEntryLayout), 0, 1);
            metadataGrid.Add(CreateCheckBoxItem(m_dateCheckBox, SfPdfViewerResources.GetLocalizedString("Date") ?? "Date"), 0, 2);
            metadataGrid.Add(EntryRow(m_locationCheckBox, locationEntryLayout), 0, 3);
            metadataGrid.Add(CreateCheckBoxItem(m_labelCheckBox, SfPdfViewerResources.GetLocalizedString("Label") ?? "Label"), 0, 4);
            metadataGrid.Add(EntryRow(m_reasonCheckBox, reasonEntryLayout), 0, 5);

            SyncMetadataEntryStates();

            return metadataGrid;
        }

        private Grid EntryRow(SfCheckBox checkBox, Syncfusion.Maui.Core.SfTextInputLayout inputLayout)
        {
            Grid row = new Grid
            {
                ColumnSpacing = 5,
                HeightRequest = 48,
            };

            row.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Auto });
            row.AddColumnDefinition(new ColumnDefinition { Width = GridLength.Star });
            row.Add(checkBox, 0, 0);
            row.Add(inputLayout, 1, 0);

            return row;
        }

        /// <summary>
        /// Creates the bottom buttons; mobile uses header actions, so this row is intentionally empty.
        /// </summary>
        protected override Grid CreateBottomButtons()
        {
            return new Grid
            {
                HeightRequest = 0,
                IsVisible = false,
            };
        }

        protected override void OnDrawClicked(object? sender, EventArgs e)
        {
            if (DeviceInfo.Current.Idiom == DeviceIdiom.Phone)
            {
                ShowDrawView();
                return;
            }

            base.OnDrawClicked(sender, e);
        }

        protected override void ConfigureTabView(SfTabView tabView)
        {
            tabView.EnableSwiping = false;
            tabView.Padding = new Thickness(0);
            tabView.IndicatorPlacement = TabIndicatorPlacement.Top;
            tabView.TabWidthMode = TabWidthMode.Default;
        }

        protected override void OnSignEnabledStateChanged(bool enabled)
        {
            base.OnSignEnabledStateChanged(enabled);

            if (m_headerApplyButton != null)
            {
                m_headerApplyButton.IsEnabled = enabled;

                if (m_headerApplyActiveTextColor != null)
                {
                    m_headerApplyButton.NormalTextColor = enabled
                        ? m_headerApplyActiveTextColor
                        : m_headerApplyActiveTextColor.WithAlpha(0.38f);
                }
            }
        }

        #endregion
    }
}
