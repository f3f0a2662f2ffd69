/*
 * Builds the side panel that lists a PDF document's signature form fields inside the viewer.
 * Signed fields become expandable rows showing validation status, signer and detail text, while
 * unsigned fields sit behind one collapsible group row whose children are inserted into the list
 * only when it is expanded. The constructor resolves theme colors, builds the visual tree and
 * applies flow direction, then fills an observable collection that the list view renders through
 * one shared item template. Each template instance holds both a group-header layout and a
 * regular-row layout and shows one of them through bindings to flags on SignaturePanelItemContext.
 * Button and row taps either toggle those flags and refresh the list, or raise the panel's two
 * events, and DisposeItem unhooks handlers and drops references exactly once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Storage;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.PdfViewer;
using Syncfusion.Maui.SignaturePad;
using Syncfusion.Maui.Themes;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Security;
using ItemTappedEventArgs = Syncfusion.Maui.ListView.ItemTappedEventArgs;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Internal view for displaying signature panel in PdfViewer.
    /// </summary>
    internal class SignaturePanelView : Core.SfView, IThemeElement
    {
        /// <summary>
        /// The close icon color bindable property.
        /// </summary>
        private static readonly BindableProperty CloseIconColorProperty = BindableProperty.Create(
            nameof(CloseIconColor),
            typeof(Color),
            typeof(SignaturePanelView),
            Colors.Black,
            BindingMode.OneWay,
            propertyChanged: OnCloseIconColorChanged);

        /// <summary>
        /// Signature panel semantic color bindable properties (light theme defaults).
        /// </summary>
        internal static readonly BindableProperty SignaturePanelBackgroundColorProperty =
            BindableProperty.Create(nameof(SignaturePanelBackgroundColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromArgb("#F3EDF7"), BindingMode.OneWay);

        /// <summary>
        /// Like every color property here, the default below is only the starting value;
        /// OnControlThemeChanged later links the property to a theme resource key, after which the
        /// resource supplies the value.
        /// </summary>
        internal static readonly BindableProperty SignaturePanelHeaderSeparatorColorProperty =
            BindableProperty.Create(nameof(SignaturePanelHeaderSeparatorColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromArgb("#CAC4D0"), BindingMode.OneWay);

        /// <summary>
        /// Read once for titleLabel's initial color; the label also links the same resource key
        /// itself, so it follows theme changes without going through this property.
        /// </summary>
        internal static readonly BindableProperty SignaturePanelTitleTextColorProperty =
            BindableProperty.Create(nameof(SignaturePanelTitleTextColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromArgb("#1C1B1F"), BindingMode.OneWay);

        /// <summary>
        /// Feeds the primary row text, the three status sentences, the detail rows and the
        /// empty-list label, each of which also links the matching resource key directly.
        /// </summary>
        internal static readonly BindableProperty SignaturePanelBodyTextColorProperty =
            BindableProperty.Create(nameof(SignaturePanelBodyTextColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromArgb("#49454F"), BindingMode.OneWay);

        /// <summary>
        /// Used for the small info line that only unsigned child rows show.
        /// </summary>
        internal static readonly BindableProperty SignaturePanelSecondaryTextColorProperty =
            BindableProperty.Create(nameof(SignaturePanelSecondaryTextColor), typeof(Color), typeof(SignaturePanelView),
                Colors.Gray, BindingMode.OneWay);

        /// <summary>
        /// Copied into the normal, hover and pressed text colors of every expand button when a
        /// template instance is built.
        /// </summary>
        internal static readonly BindableProperty SignaturePanelExpanderIconColorProperty =
            BindableProperty.Create(nameof(SignaturePanelExpanderIconColor), typeof(Color), typeof(SignaturePanelView),
                Colors.Gray, BindingMode.OneWay);

        /// <summary>
        /// The pressed color below shares these RGB values but has a higher alpha (31 against 20),
        /// so a pressed expander is more opaque than a hovered one.
        /// </summary>
        internal static readonly BindableProperty SignaturePanelExpanderHoverBackgroundColorProperty =
            BindableProperty.Create(nameof(SignaturePanelExpanderHoverBackgroundColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromRgba(73, 69, 79, 20), BindingMode.OneWay);

        internal static readonly BindableProperty SignaturePanelExpanderPressedBackgroundColorProperty =
            BindableProperty.Create(nameof(SignaturePanelExpanderPressedBackgroundColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromRgba(73, 69, 79, 31), BindingMode.OneWay);

        /// <summary>
        /// Color of the bold label inside the unsigned group row.
        /// </summary>
        internal static readonly BindableProperty SignaturePanelGroupHeaderLabelColorProperty =
            BindableProperty.Create(nameof(SignaturePanelGroupHeaderLabelColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromArgb("#1C1B1F"), BindingMode.OneWay);

        /// <summary>
        /// The three status colors are chosen per item by GetStatusColor from the signature's
        /// validation status.
        /// </summary>
        internal static readonly BindableProperty SignaturePanelStatusValidColorProperty =
            BindableProperty.Create(nameof(SignaturePanelStatusValidColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromArgb("#205107"), BindingMode.OneWay);

        internal static readonly BindableProperty SignaturePanelStatusInvalidColorProperty =
            BindableProperty.Create(nameof(SignaturePanelStatusInvalidColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromArgb("#B3261E"), BindingMode.OneWay);

        internal static readonly BindableProperty SignaturePanelStatusUnknownColorProperty =
            BindableProperty.Create(nameof(SignaturePanelStatusUnknownColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromArgb("#914C00"), BindingMode.OneWay);

        /// <summary>
        /// Fallback in GetStatusColor for any status outside Valid, Invalid and Unknown, and the
        /// initial color of the fixed icon in the unsigned group row.
        /// </summary>
        internal static readonly BindableProperty SignaturePanelStatusNeutralColorProperty =
            BindableProperty.Create(nameof(SignaturePanelStatusNeutralColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromArgb("#49454F"), BindingMode.OneWay);

        /// <summary>
        /// Initial text and border colors of the certificate button; the button also links both
        /// resource keys itself.
        /// </summary>
        internal static readonly BindableProperty SignaturePanelCertificateButtonTextColorProperty =
            BindableProperty.Create(nameof(SignaturePanelCertificateButtonTextColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromArgb("#6750A4"), BindingMode.OneWay);

        internal static readonly BindableProperty SignaturePanelCertificateButtonBorderColorProperty =
            BindableProperty.Create(nameof(SignaturePanelCertificateButtonBorderColor), typeof(Color), typeof(SignaturePanelView),
                Color.FromArgb("#6750A4"), BindingMode.OneWay);

        /// <summary>
        /// Linked to a theme key in OnControlThemeChanged like the other color properties.
        /// </summary>
        internal static readonly BindableProperty SignaturePanelContentBackgroundColorProperty =
            BindableProperty.Create(nameof(SignaturePanelContentBackgroundColor), typeof(Color), typeof(SignaturePanelView),
                Colors.Transparent, BindingMode.OneWay);

        
        /// <summary>
        /// Source of the form fields, the panel settings and the flow direction; Close writes the
        /// panel's visibility back to it.
        /// </summary>
        private readonly SfPdfViewer pdfViewer;
        /// <summary>
        /// Created on every idiom, but only added to the visual tree on desktop and tablet, where
        /// it carries the backdrop and the fixed-width panel column.
        /// </summary>
        internal Grid overlayContainer;
        /// <summary>
        /// Two-row grid holding the title bar and the list; the no-signatures label shares the
        /// list's row.
        /// </summary>
        private Grid signatureContainer;
        private SfListView signatureListView;
        /// <summary>
        /// Occupies the same grid cell as the list; ShowNoSignatures and HideNoSignatures make
        /// exactly one of the two visible.
        /// </summary>
        private Label noSignaturesLabel;
        /// <summary>
        /// Kept as fields so ApplyFlowDirection, OnCloseIconColorChanged and DisposeItem can reach
        /// these controls after construction.
        /// </summary>
        private Label titleLabel;
        private MaterialIconButton closeButton;
        private BoxView titleBarSeparator;
        /// <summary>
        /// The backdrop and its tap recognizer are kept so DisposeItem can remove the recognizer
        /// from the backdrop.
        /// </summary>
        private SemiTransparentBackgroundView backgroundView;
        private TapGestureRecognizer backgroundTap;
        /// <summary>
        /// Set on the first DisposeItem call so later calls return immediately.
        /// </summary>
        private bool m_isDisposed;
        /// <summary>
        /// The one group-header item currently in signatureItems, or null when no unsigned group is
        /// shown; GroupExpandButton_Clicked uses it as the anchor for inserting and removing child
        /// rows.
        /// </summary>
        private SignaturePanelItemContext unsignedGroupHeader;
        /// <summary>
        /// Width in device-independent units of the fixed right-hand column used on desktop and
        /// tablet.
        /// </summary>
        private const double SignaturePanelWidth = 324;

        /// <summary>
        /// Raised for a tapped row that carries a field; the group-header row never raises it.
        /// </summary>
        internal event EventHandler<SignaturePanelItemSelectedEventArgs> SignaturePanelItemSelected;
        /// <summary>
        /// Raised by a row's certificate button, passing that row's field.
        /// </summary>
        internal event EventHandler<SignatureFormField> SignaturePropertiesTapped;

        /// <summary>
        /// These wrappers read and write the bindable property store. Controls built from their
        /// getters receive the value current at build time; controls that also call
        /// SetDynamicResource follow later theme changes through the key instead.
        /// </summary>
        internal Color SignaturePanelBackgroundColor
        {
            get { return (Color)GetValue(SignaturePanelBackgroundColorProperty); }
            set { SetValue(SignaturePanelBackgroundColorProperty, value); }
        }

        internal Color SignaturePanelHeaderSeparatorColor
        {
            get { return (Color)GetValue(SignaturePanelHeaderSeparatorColorProperty); }
            set { SetValue(SignaturePanelHeaderSeparatorColorProperty, value); }
        }

        internal Color SignaturePanelTitleTextColor
        {
            get { return (Color)GetValue(SignaturePanelTitleTextColorProperty); }
            set { SetValue(SignaturePanelTitleTextColorProperty, value); }
        }

        internal Color SignaturePanelBodyTextColor
        {
            get { return (Color)GetValue(SignaturePanelBodyTextColorProperty); }
            set { SetValue(SignaturePanelBodyTextColorProperty, value); }
        }

        internal Color SignaturePanelSecondaryTextColor
        {
            get { return (Color)GetValue(SignaturePanelSecondaryTextColorProperty); }
            set { SetValue(SignaturePanelSecondaryTextColorProperty, value); }
        }

        internal Color SignaturePanelExpanderIconColor
        {
            get { return (Color)GetValue(SignaturePanelExpanderIconColorProperty); }
            set { SetValue(SignaturePanelExpanderIconColorProperty, value); }
        }

        internal Color SignaturePanelExpanderHoverBackgroundColor
        {
            get { return (Color)GetValue(SignaturePanelExpanderHoverBackgroundColorProperty); }
            set { SetValue(SignaturePanelExpanderHoverBackgroundColorProperty, value); }
        }

        internal Color SignaturePanelExpanderPressedBackgroundColor
        {
            get { return (Color)GetValue(SignaturePanelExpanderPressedBackgroundColorProperty); }
            set { SetValue(SignaturePanelExpanderPressedBackgroundColorProperty, value); }
        }

        internal Color SignaturePanelGroupHeaderLabelColor
        {
            get { return (Color)GetValue(SignaturePanelGroupHeaderLabelColorProperty); }
            set { SetValue(SignaturePanelGroupHeaderLabelColorProperty, value); }
        }

        /// <summary>
        /// Read by GetStatusColor when an item is built, so an existing item keeps the color it got
        /// at that time until LoadSignatures rebuilds the list.
        /// </summary>
        internal Color SignaturePanelStatusValidColor
        {
            get { return (Color)GetValue(SignaturePanelStatusValidColorProperty); }
            set { SetValue(SignaturePanelStatusValidColorProperty, value); }
        }

        internal Color SignaturePanelStatusInvalidColor
        {
            get { return (Color)GetValue(SignaturePanelStatusInvalidColorProperty); }
            set { SetValue(SignaturePanelStatusInvalidColorProperty, value); }
        }

        internal Color SignaturePanelStatusUnknownColor
        {
            get { return (Color)GetValue(SignaturePanelStatusUnknownColorProperty); }
            set { SetValue(SignaturePanelStatusUnknownColorProperty, value); }
        }

        internal Color SignaturePanelStatusNeutralColor
        {
            get { return (Color)GetValue(SignaturePanelStatusNeutralColorProperty); }
            set { SetValue(SignaturePanelStatusNeutralColorProperty, value); }
        }

        internal Color SignaturePanelCertificateButtonTextColor
        {
            get { return (Color)GetValue(SignaturePanelCertificateButtonTextColorProperty); }
            set { SetValue(SignaturePanelCertificateButtonTextColorProperty, value); }
        }

        internal Color SignaturePanelCertificateButtonBorderColor
        {
            get { return (Color)GetValue(SignaturePanelCertificateButtonBorderColorProperty); }
            set { SetValue(SignaturePanelCertificateButtonBorderColorProperty, value); }
        }

        internal Color SignaturePanelContentBackgroundColor
        {
            get { return (Color)GetValue(SignaturePanelContentBackgroundColorProperty); }
            set { SetValue(SignaturePanelContentBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Changes are pushed into the close button's three state colors by
        /// OnCloseIconColorChanged.
        /// </summary>
        internal Color CloseIconColor
        {
            get { return (Color)GetValue(CloseIconColorProperty); }
            set { SetValue(CloseIconColorProperty, value); }
        }

        /// <summary>
        /// Writes the new color into the normal, hover and pressed states so the close glyph keeps
        /// one color in every state. It does nothing while closeButton is null, which is the case
        /// before CreateTitleBar runs and after DisposeItem, and that is why CreateTitleBar invokes
        /// it by hand once the button exists.
        /// </summary>
        private static void OnCloseIconColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SignaturePanelView view && view.closeButton != null)
            {
                // The property is declared with type Color, so the new value is a Color here.
                var color = (Color)newValue;
                view.closeButton.NormalTextColor = color;
                view.closeButton.HoverTextColor = color;
                view.closeButton.PressedTextColor = color;
            }
        }

        /// <summary>
        /// Runs first in the constructor so that any values the theme registration sets on the
        /// color properties are in place before InitializeComponent reads them.
        /// </summary>
        private void ApplyDynamicStyles()
        {
            // Update semantic colors from the theme
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        /// <summary>
        /// Links each color property to a resource key. A dynamic resource keeps the property in
        /// step with later changes to that resource, so this does not need to run again for every
        /// resource update.
        /// </summary>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // When this resource changes, OnCloseIconColorChanged forwards the new value to the
            // close button.
            SetDynamicResource(CloseIconColorProperty, "SfPdfViewerNormalDialogCloseButtonIconForegroundColor");
            SetDynamicResource(SignaturePanelBackgroundColorProperty, "SfPdfViewerSignaturePanelBackgroundColor");
            SetDynamicResource(SignaturePanelHeaderSeparatorColorProperty, "SfPdfViewerSignaturePanelHeaderSeparatorColor");
            SetDynamicResource(SignaturePanelTitleTextColorProperty, "SfPdfViewerSignaturePanelTitleTextColor");
            SetDynamicResource(SignaturePanelBodyTextColorProperty, "SfPdfViewerSignaturePanelBodyTextColor");
            SetDynamicResource(SignaturePanelSecondaryTextColorProperty, "SfPdfViewerSignaturePanelSecondaryTextColor");
            SetDynamicResource(SignaturePanelExpanderIconColorProperty, "SfPdfViewerSignaturePanelExpanderIconColor");
            SetDynamicResource(SignaturePanelExpanderHoverBackgroundColorProperty, "SfPdfViewerSignaturePanelExpanderHoverBackgroundColor");
            SetDynamicResource(SignaturePanelExpanderPressedBackgroundColorProperty, "SfPdfViewerSignaturePanelExpanderPressedBackgroundColor");
            SetDynamicResource(SignaturePanelGroupHeaderLabelColorProperty, "SfPdfViewerSignaturePanelGroupHeaderLabelColor");
            // The three status properties use the status icon keys rather than keys under the
            // signature panel prefix.
            SetDynamicResource(SignaturePanelStatusValidColorProperty, "SfPdfViewerSignatureStatusValidIconColor");
            SetDynamicResource(SignaturePanelStatusInvalidColorProperty, "SfPdfViewerSignatureStatusInvalidIconColor");
            SetDynamicResource(SignaturePanelStatusUnknownColorProperty, "SfPdfViewerSignatureStatusUnknownIconColor");
            SetDynamicResource(SignaturePanelStatusNeutralColorProperty, "SfPdfViewerSignaturePanelStatusNeutralColor");
            SetDynamicResource(SignaturePanelCertificateButtonTextColorProperty, "SfPdfViewerSignaturePanelCertificateButtonTextColor");
            SetDynamicResource(SignaturePanelCertificateButtonBorderColorProperty, "SfPdfViewerSignaturePanelCertificateButtonBorderColor");
            SetDynamicResource(SignaturePanelContentBackgroundColorProperty, "SfPdfViewerSignaturePanelContentBackgroundColor");
        }

        /// <summary>
        /// Nothing to do for common theme changes; all of this panel's colors are tied to
        /// control-level keys.
        /// </summary>
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }

        // Observable collection for bindable item source
        private readonly ObservableCollection<SignaturePanelItemContext> signatureItems = new();

        /// <summary>
        /// The order matters: theme registration, then building the controls that read the color
        /// properties, then subscribing to the viewer, whose flow-direction changes assume the
        /// controls exist.
        /// </summary>
        internal SignaturePanelView(SfPdfViewer sfPdfViewer)
        {
            this.pdfViewer = sfPdfViewer;

            // Apply dynamic styles from theme
            ApplyDynamicStyles();

            // Initialize UI components
            InitializeComponent();
            // DisposeItem removes this subscription; while it is attached, the viewer's event
            // holds a reference to this panel.
            pdfViewer.PropertyChanged += OnPdfViewerPropertyChanged;
        }

        /// <summary>
        /// Builds the list before its container because the container takes the list as an
        /// argument. The empty-list label is added afterwards into row 1, sharing the list's cell.
        /// LoadSignatures runs last because ShowNoSignatures and HideNoSignatures need both the
        /// list and the label to exist.
        /// </summary>
        private void InitializeComponent()
        {
            overlayContainer = CreateOverlayContainer();
            signatureListView = CreateSignatureListView();
            signatureContainer = CreateSignatureContainer(signatureListView);
            noSignaturesLabel = CreateNoSignaturesLabel();
            Grid.SetRow(noSignaturesLabel, 1);
            signatureContainer.Children.Add(noSignaturesLabel);

            // Desktop/Tablet: floating panel positioned on the right
            if (IsDesktopOrTablet())
            {
                Grid.SetColumn(signatureContainer, 1);
                overlayContainer.Children.Add(signatureContainer);
                this.Children.Add(overlayContainer);
            }
            else
            {
                // Phone: full-cover panel
                this.Children.Add(signatureContainer);
            }

            this.AutomationId = "SignaturePanelView";
            SemanticProperties.SetDescription(this, "Panel listing digital signatures in the PDF document.");
            AutomationProperties.SetIsInAccessibleTree(this, true);

            // Initialize flow direction and load signatures
            ApplyFlowDirection(pdfViewer?.FlowDirection ?? FlowDirection.LeftToRight);
            LoadSignatures();
        }

        /// <summary>
        /// Lays out a star-width left column holding a tap-to-close backdrop and a fixed right
        /// column for the panel. A plain grid painted with the panel background fills the right
        /// column; signatureContainer is added to that column later, so it draws above this grid.
        /// </summary>
        private Grid CreateOverlayContainer()
        {
            var overlay = new Grid
            {
                BackgroundColor = Colors.Transparent
            };

            // Two columns: left for background blocker, right for side panel
            overlay.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The left column takes whatever width remains; for example, in a window 1000 units
            // wide the backdrop column gets 1000 - 324 = 676.
            overlay.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(SignaturePanelWidth) });

            overlay.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Left column: background area that closes panel on tap
            backgroundView = new SemiTransparentBackgroundView();
            // A tap anywhere on the backdrop runs Close, which asks the viewer to hide the panel.
            backgroundTap = new TapGestureRecognizer { Command = new Command(Close) };
            backgroundView.GestureRecognizers.Add(backgroundTap);
            Grid.SetColumn(backgroundView, 0);
            overlay.Children.Add(backgroundView);

            // Right column: visible panel area
            var panelContainerBackground = new Grid
            {
                BackgroundColor = SignaturePanelBackgroundColor
            };
            // Its color is the property value at the time of construction; it is not linked to a
            // resource key.
            Grid.SetColumn(panelContainerBackground, 1);
            overlay.Children.Add(panelContainerBackground);

            return overlay;
        }

        /// <summary>
        /// Row 0 is a fixed 57-unit title bar and row 1 takes the remaining height for the list
        /// and, later, the empty-list label.
        /// </summary>
        private Grid CreateSignatureContainer(SfListView listView)
        {
            var container = new Grid
            {
                BackgroundColor = SignaturePanelBackgroundColor,
                RowSpacing = 0
            };

            // The title bar row height is fixed, while its separator sits at the bottom edge of
            // this row.
            container.RowDefinitions.Add(new RowDefinition { Height = 57 });
            container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Grid titleBar = CreateTitleBar();
            Grid.SetRow(titleBar, 0);

            Grid.SetRow(listView, 1);

            container.Children.Add(titleBar);
            container.Children.Add(listView);

            return container;
        }

        /// <summary>
        /// Builds a two-column grid with the title on a star column and the close button in a
        /// 48-unit column, then wraps it in an outer grid together with a one-unit separator
        /// aligned to the bottom. Because both children share the outer grid's single cell, the
        /// separator is drawn along the bottom edge of the title bar. Sets the titleLabel,
        /// closeButton and titleBarSeparator fields as a side effect.
        /// </summary>
        private Grid CreateTitleBar()
        {
            var titleBarGrid = new Grid
            {
                BackgroundColor = Colors.Transparent
            };
            titleBarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            titleBarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 48 });

            // Another name for the same grid, added to the wrapper below.
            var shown = titleBarGrid;

            titleLabel = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("SignatureDetails"),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16, 0, 0, 0),
                TextColor = SignaturePanelTitleTextColor
            };
            // The initial color comes from the property; the resource link then keeps the label in
            // step with theme changes.
            titleLabel.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelTitleTextColor");
            // The fallback English text is used when the localized string is null.
            titleLabel.SetAccessibility(SfPdfViewerResources.GetLocalizedString("SignatureDetails") ?? "Signature details");
            // Marks the title as a level-one heading for assistive technologies.
            SemanticProperties.SetHeadingLevel(titleLabel, SemanticHeadingLevel.Level1);
            AutomationProperties.SetIsInAccessibleTree(titleLabel, true);
            Grid.SetColumn(titleLabel, 0);
            titleBarGrid.Children.Add(titleLabel);

            // The glyph is drawn from the icon font named below, sized 18 inside a 40 by 40 round
            // button (corner radius 20 is half the size).
            closeButton = new MaterialIconButton
            {
                Text = "\uE70B",
                FontFamily = "MauiMaterialAssets",
                FontSize = 18,
                WidthRequest = 40,
                HeightRequest = 40,
                CornerRadius = 20,
                NormalTextColor = CloseIconColor,
                HoverTextColor = CloseIconColor,
                PressedTextColor = CloseIconColor,
                BorderColor = Colors.Transparent,
                AutomationId = "SignaturePanelCloseButton"
            };
            closeButton.SetAccessibility(SfPdfViewerResources.GetLocalizedString("CloseSignaturePanel") ?? "Close");
            SemanticProperties.SetDescription(closeButton, SfPdfViewerResources.GetLocalizedString("CloseSignaturePanel") ?? "Close signature panel");

            // DisposeItem removes this handler again.
            closeButton.Clicked += CloseButton_Clicked;

            // Initialize icon color from theme via CloseIconColor binding
            OnCloseIconColorChanged(this, CloseIconColor, CloseIconColor);
            Grid.SetColumn(closeButton, 1);
            titleBarGrid.Children.Add(closeButton);

            // Drawn in the header separator color; the resource link below keeps it current across
            // theme changes.
            titleBarSeparator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                Color = SignaturePanelHeaderSeparatorColor
            };
            titleBarSeparator.SetDynamicResource(BoxView.ColorProperty, "SfPdfViewerSignaturePanelHeaderSeparatorColor");

            var titleBarContainer = new Grid();
            titleBarContainer.Children.Add(shown);
            titleBarContainer.Children.Add(titleBarSeparator);

            return titleBarContainer;
        }

        /// <summary>
        /// Routes the close button through the same Close path as the backdrop tap.
        /// </summary>
        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Dynamic-height rows let a row grow and shrink as its details expand and collapse.
        /// Selection is turned off with a transparent highlight, so taps only reach ItemTapped. The
        /// list is bound to signatureItems, so inserts and removals in that collection show up as
        /// rows.
        /// </summary>
        private SfListView CreateSignatureListView()
        {
            var listView = new SfListView
            {
                AutoFitMode = AutoFitMode.DynamicHeight,
                Margin = new Thickness(0, 4, 0, 0),
                ItemsSource = signatureItems,
                SelectionMode = SelectionMode.None,
                SelectionBackground = Colors.Transparent
            };
            listView.AutomationId = "SignaturePanelListView";
            listView.SetAccessibility("Signature fields list");
            SemanticProperties.SetDescription(listView, "List of digital signature fields in the document.");

            // The factory runs once per template instance, so each realized row gets its own
            // controls and its own button handlers.
            listView.ItemTemplate = new DataTemplate(() => CreateSignatureListItem());

            // Wire up item tap event
            listView.ItemTapped += SignatureListView_ItemTapped;

            return listView;
        }

        /// <summary>
        /// Every template instance contains two layouts stacked vertically: a group-header grid
        /// visible only when IsUnsignedGroupHeader is true, and a regular-row stack visible only
        /// when IsRegularItem is true. One template therefore serves signed rows, the group header
        /// and unsigned children alike. Within the regular row, the details block shows only while
        /// IsExpanded is true.
        /// </summary>
        private View CreateSignatureListItem()
        {
            var container = new Grid
            {
                Padding = new Thickness(8, 10, 8, 10)
            };
            container.ColumnDefinitions.Add(new ColumnDefinition { Width = 32 });
            container.ColumnDefinitions.Add(new ColumnDefinition { Width = 32 });
            container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Another name for the same grid; its visibility follows the group-header flag.
            var groupHeader = container;
            groupHeader.SetBinding(VisualElement.IsVisibleProperty,
                BindingHelper.CreateBinding<SignaturePanelItemContext, bool>(nameof(SignaturePanelItemContext.IsUnsignedGroupHeader), item => item.IsUnsignedGroupHeader));

            var groupExpandButton = new MaterialIconButton
            {
                FontFamily = "MauiMaterialAssets",
                FontSize = 18,
                WidthRequest = 30,
                HeightRequest = 30,
                CornerRadius = 15,
                NormalBackgroundColor = Colors.Transparent,
                HoverBackgroundColor = SignaturePanelExpanderHoverBackgroundColor,
                PressedBackgroundColor = SignaturePanelExpanderPressedBackgroundColor,
                NormalTextColor = SignaturePanelExpanderIconColor,
                HoverTextColor = SignaturePanelExpanderIconColor,
                PressedTextColor = SignaturePanelExpanderIconColor,
                BorderColor = Colors.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "SignaturePanelGroupExpandButton"
            };
            // The glyph comes from the item's ExpandIcon, so it changes as the group's expanded
            // state changes.
            groupExpandButton.SetBinding(Button.TextProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, string>(nameof(SignaturePanelItemContext.ExpandIcon), item => item.ExpandIcon));
            // The "Self" binding makes the row's item the command parameter. The group handler
            // does not read it and uses the unsignedGroupHeader field instead.
            groupExpandButton.SetBinding(Button.CommandParameterProperty, BindingHelper.CreateBinding<object, object>("Self", item => item));
            groupExpandButton.SetAccessibility(SfPdfViewerResources.GetLocalizedString("ExpandOrCollapseSignature") ?? "Expand or collapse signature");
            // There is only one group header, so the handler does not need to know which row was
            // clicked.
            groupExpandButton.Clicked += GroupExpandButton_Clicked;
            Grid.SetColumn(groupExpandButton, 0);
            groupHeader.Children.Add(groupExpandButton);

            // A fixed glyph in the neutral status color; it uses the default font because no
            // FontFamily is set.
            var groupHeaderIcon = new MaterialIconButton
            {
                Text = "\uE772",
                FontSize = 18,
                WidthRequest = 30,
                HeightRequest = 30,
                CornerRadius = 15,
                NormalBackgroundColor = Colors.Transparent,
                HoverBackgroundColor = Colors.Transparent,
                PressedBackgroundColor = Colors.Transparent,
                NormalTextColor = SignaturePanelStatusNeutralColor,
                HoverTextColor = SignaturePanelStatusNeutralColor,
                PressedTextColor = SignaturePanelStatusNeutralColor,
                BorderColor = Colors.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "SignaturePanelGroupHeaderIcon"
            };
            // TextColor is linked to the neutral key so it follows theme changes.
            groupHeaderIcon.SetDynamicResource(Button.TextColorProperty, "SfPdfViewerSignaturePanelStatusNeutralColor");
            Grid.SetColumn(groupHeaderIcon, 1);
            groupHeader.Children.Add(groupHeaderIcon);

            // The text is fixed at build time; the group row's DisplayText is not bound here.
            var groupHeaderLabel = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                Text = SfPdfViewerResources.GetLocalizedString("UnsignedSignatureFields"),
                TextColor = SignaturePanelGroupHeaderLabelColor,
                AutomationId = "SignaturePanelGroupHeaderLabel"
            };
            groupHeaderLabel.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelGroupHeaderLabelColor");
            groupHeaderLabel.SetAccessibility(SfPdfViewerResources.GetLocalizedString("UnsignedSignatureFields") ?? "Unsigned signature fields");
            Grid.SetColumn(groupHeaderLabel, 2);
            groupHeader.Children.Add(groupHeaderLabel);

            // Holds the header and the expandable details for signed rows and unsigned child rows.
            var itemContainer = new VerticalStackLayout
            {
                Spacing = 0,
                BackgroundColor = Colors.Transparent
            };
            itemContainer.SetBinding(VisualElement.IsVisibleProperty,
                BindingHelper.CreateBinding<SignaturePanelItemContext, bool>(nameof(SignaturePanelItemContext.IsRegularItem), item => item.IsRegularItem));

            var header = CreateSignatureHeader();
            itemContainer.Children.Add(header);

            // Bound to IsExpanded, so toggling an item's flag shows or hides this block without
            // rebuilding the row.
            var details = CreateSignatureDetails();
            details.SetBinding(VisualElement.IsVisibleProperty,
                BindingHelper.CreateBinding<SignaturePanelItemContext, bool>(nameof(SignaturePanelItemContext.IsExpanded), item => item.IsExpanded));
            itemContainer.Children.Add(details);

            // Both layouts are always present in the stack; whichever one is hidden takes up no
            // space.
            var stack = new VerticalStackLayout { Spacing = 0 };
            stack.Children.Add(container);
            stack.Children.Add(itemContainer);
            return stack;
        }

        /// <summary>
        /// Uses the same 32, 32 and star columns as the group header so icons and text line up
        /// across row kinds. The expand button shows only when IsExpandable is true, which is false
        /// for unsigned children. The status icon's glyph and color come from the item, and the
        /// extra handlers below keep its state colors in sync.
        /// </summary>
        private Grid CreateSignatureHeader()
        {
            var headerGrid = new Grid
            {
                Padding = new Thickness(8, 10, 8, 10)
            };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 32 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 32 });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var expandButton = new MaterialIconButton
            {
                FontFamily = "MauiMaterialAssets",
                FontSize = 18,
                WidthRequest = 30,
                HeightRequest = 30,
                CornerRadius = 15,
                NormalBackgroundColor = Colors.Transparent,
                HoverBackgroundColor = SignaturePanelExpanderHoverBackgroundColor,
                PressedBackgroundColor = SignaturePanelExpanderPressedBackgroundColor,
                NormalTextColor = SignaturePanelExpanderIconColor,
                HoverTextColor = SignaturePanelExpanderIconColor,
                PressedTextColor = SignaturePanelExpanderIconColor,
                BorderColor = Colors.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "SignaturePanelRowExpandButton"
            };
            // The glyph reflects IsExpanded through the item's ExpandIcon.
            expandButton.SetBinding(Button.TextProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, string>(nameof(SignaturePanelItemContext.ExpandIcon), item => item.ExpandIcon));
            // Hidden for items that cannot expand, so unsigned children show no chevron column
            // content.
            expandButton.SetBinding(VisualElement.IsVisibleProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, bool>(nameof(SignaturePanelItemContext.IsExpandable), item => item.IsExpandable));
            // Gives ExpandButton_Clicked the row's item directly through CommandParameter.
            expandButton.SetBinding(Button.CommandParameterProperty, BindingHelper.CreateBinding<object, object>("Self", item => item));
            expandButton.SetAccessibility(SfPdfViewerResources.GetLocalizedString("ExpandOrCollapseSignature") ?? "Expand or collapse signature");
            // Each template instance adds this handler once at build time; DisposeItem clears the
            // template itself.
            expandButton.Clicked += ExpandButton_Clicked;
            Grid.SetColumn(expandButton, 0);
            headerGrid.Children.Add(expandButton);

            // Font auto scaling is off so the 18-unit glyph keeps its size regardless of system
            // text scaling and stays inside the 32-unit column.
            var statusIcon = new MaterialIconButton
            {
                FontSize = 18,
                FontFamily = "MauiMaterialAssets",
                FontAutoScalingEnabled = false,
                NormalBackgroundColor = Colors.Transparent,
                HoverBackgroundColor = Colors.Transparent,
                PressedBackgroundColor = Colors.Transparent,
                BorderColor = Colors.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "SignaturePanelStatusIcon"
            };
            // Glyph and TextColor follow the item; ApplyStatusColor separately sets the normal,
            // hover and pressed colors to the same value.
            statusIcon.SetBinding(Button.TextProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, string>(nameof(SignaturePanelItemContext.StatusIcon), item => item.StatusIcon));
            statusIcon.SetBinding(Button.TextColorProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, Color>(nameof(SignaturePanelItemContext.StatusColor), item => item.StatusColor));

            // Ensure status color is applied when binding context changes (e.g., item updated)
            statusIcon.BindingContextChanged += StatusIcon_BindingContextChanged;
            // The status icon sits in the second column, between the expander and the text.
            Grid.SetColumn(statusIcon, 1);
            headerGrid.Children.Add(statusIcon);
            // Passes this panel as the owner when setting up the icon's sync handler.
            AttachStatusIconPropertyHandler(statusIcon, this);

            // The stack holds the main line and, for unsigned children, a smaller info line below
            // it.
            var textStack = new VerticalStackLayout
            {
                Spacing = 1,
                VerticalOptions = LayoutOptions.Center
            };

            // Word wrap lets long signer names or field names take several lines, which the list's
            // dynamic row height accommodates.
            var primaryLabel = new Label
            {
                FontSize = 14,
                FontAutoScalingEnabled = false,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = SignaturePanelBodyTextColor,
                AutomationId = "SignaturePanelPrimaryLabel"
            };
            primaryLabel.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelBodyTextColor");
            primaryLabel.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, string>(nameof(SignaturePanelItemContext.DisplayText), item => item.DisplayText));
            textStack.Children.Add(primaryLabel);

            // Shown only when ShowFieldName is true, which CreateUnsignedChildItem sets and
            // CreateSignatureItem clears. It displays text such as "Visible signature on page 3"
            // and truncates at the tail instead of wrapping.
            var fieldNameLabel = new Label
            {
                FontSize = 11,
                TextColor = SignaturePanelSecondaryTextColor,
                LineBreakMode = LineBreakMode.TailTruncation,
                AutomationId = "SignaturePanelFieldNameLabel"
            };
            fieldNameLabel.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelSecondaryTextColor");
            fieldNameLabel.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, string>(nameof(SignaturePanelItemContext.UnsignedSignatureInfoText), item => item.UnsignedSignatureInfoText));
            fieldNameLabel.SetBinding(VisualElement.IsVisibleProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, bool>(nameof(SignaturePanelItemContext.ShowFieldName), item => item.ShowFieldName));
            textStack.Children.Add(fieldNameLabel);

            Grid.SetColumn(textStack, 2);
            headerGrid.Children.Add(textStack);
            return headerGrid;
        }

        /// <summary>
        /// Runs when a template instance receives a different item. It subscribes the icon's sync
        /// handler to the item's PropertyChanged and applies the item's StatusColor at once, so a
        /// reused row does not keep the previous item's state colors. Removing the handler just
        /// before adding it leaves a single subscription when called repeatedly for the same item,
        /// provided GetStatusIconSyncHandler returns the same delegate.
        /// </summary>
        private void StatusIcon_BindingContextChanged(object sender, EventArgs e)
        {
            // Only wired to MaterialIconButton instances, so any other sender is ignored.
            if (sender is not MaterialIconButton icon)
            {
                return;
            }

            if (icon.BindingContext is INotifyPropertyChanged oldItem)
            {
                oldItem.PropertyChanged -= icon.GetStatusIconSyncHandler();
            }

            if (icon.BindingContext is INotifyPropertyChanged currentItem)
            {
                var handler = icon.GetStatusIconSyncHandler();
                currentItem.PropertyChanged += handler;

                // Only the typed item carries a status color; other notifying contexts just get
                // the subscription.
                if (currentItem is SignaturePanelItemContext typedItem)
                {
                    ApplyStatusColor(icon, typedItem.StatusColor);
                }
            }
        }

        /// <summary>
        /// Sets up the icon's status sync handler, with this panel as its owner.
        /// </summary>
        private void AttachStatusIconPropertyHandler(MaterialIconButton icon, SignaturePanelView owner)
        {
            // Attach handler for typed SignaturePanelItemContext objects
            icon.EnsureStatusIconSyncHandler(owner);
        }

        /// <summary>
        /// Writes one color into all three button states so the status glyph does not change color
        /// on hover or press. It is internal, so other types in the assembly can call it.
        /// </summary>
        internal void ApplyStatusColor(MaterialIconButton icon, Color color)
        {
            icon.NormalTextColor = color;
            icon.HoverTextColor = color;
            icon.PressedTextColor = color;
        }

        /// <summary>
        /// The 72-unit left padding lines the details up with the row text: 8 padding plus the two
        /// 32-unit icon columns gives 72. It stacks three sentence lines, then the nested details
        /// tree.
        /// </summary>
        private View CreateSignatureDetails()
        {
            var detailsStack = new VerticalStackLayout
            {
                Spacing = 4,
                Padding = new Thickness(72, 0, 16, 12)
            };

            // Shows the validity sentence chosen by GetStatusSentence.
            var statusLine = new Label
            {
                FontSize = 13,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = SignaturePanelBodyTextColor,
                AutomationId = "SignaturePanelStatusLine"
            };
            statusLine.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelBodyTextColor");
            statusLine.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, string>(nameof(SignaturePanelItemContext.StatusText), item => item.StatusText));
            detailsStack.Children.Add(statusLine);

            // Shows the sentence from GetDocumentStatusSentence about changes after signing.
            var documentStatusLine = new Label
            {
                FontSize = 13,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = SignaturePanelBodyTextColor,
                AutomationId = "SignaturePanelDocumentStatusLine"
            };
            documentStatusLine.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelBodyTextColor");
            documentStatusLine.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, string>(nameof(SignaturePanelItemContext.DocumentStatusText), item => item.DocumentStatusText));
            detailsStack.Children.Add(documentStatusLine);

            // Shows the signer sentence from GetSignedBySentence.
            var signedByLine = new Label
            {
                FontSize = 13,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = SignaturePanelBodyTextColor,
                AutomationId = "SignaturePanelSignedByLine"
            };
            signedByLine.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelBodyTextColor");
            signedByLine.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, string>(nameof(SignaturePanelItemContext.SignedByText), item => item.SignedByText));
            detailsStack.Children.Add(signedByLine);
            // Add details section
            detailsStack.Children.Add(CreateSignatureDetailsTree());
            // Returns the whole block; CreateSignatureListItem binds its visibility to IsExpanded.
            return detailsStack;
        }

        /// <summary>
        /// A second, nested expander inside an expanded row. The header has a 28-unit button column
        /// and a bold title, and its children show only while IsSignatureDetailsExpanded is true.
        /// SignatureDetailsExpandButton_Clicked toggles that flag.
        /// </summary>
        private View CreateSignatureDetailsTree()
        {
            var treeStack = new VerticalStackLayout
            {
                Spacing = 0
            };
            var detailsHeaderGrid = new Grid();
            detailsHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 28 });
            detailsHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Another name for the same header grid.
            var detailsHeader = detailsHeaderGrid;
            var detailsSubExpandButton = new MaterialIconButton
            {
                FontFamily = "MauiMaterialAssets",
                FontSize = 17,
                WidthRequest = 26,
                HeightRequest = 26,
                CornerRadius = 13,
                NormalBackgroundColor = Colors.Transparent,
                HoverBackgroundColor = SignaturePanelExpanderHoverBackgroundColor,
                PressedBackgroundColor = SignaturePanelExpanderPressedBackgroundColor,
                NormalTextColor = SignaturePanelBodyTextColor,
                HoverTextColor = SignaturePanelBodyTextColor,
                PressedTextColor = SignaturePanelBodyTextColor,
                BorderColor = Colors.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                AutomationId = "SignaturePanelDetailsExpandButton"
            };
            detailsSubExpandButton.SetAccessibility(SfPdfViewerResources.GetLocalizedString("ExpandOrCollapseSignature") ?? "Expand or collapse signature details");
            // The glyph follows the nested expanded state through SignatureDetailsExpandIcon.
            detailsSubExpandButton.SetBinding(Button.TextProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, string>(nameof(SignaturePanelItemContext.SignatureDetailsExpandIcon), item => item.SignatureDetailsExpandIcon));            
            // As with the row expander, the command parameter carries the row's item to the click
            // handler.
            detailsSubExpandButton.SetBinding(Button.CommandParameterProperty, BindingHelper.CreateBinding<object, object>("Self", item => item));
            detailsSubExpandButton.Clicked += SignatureDetailsExpandButton_Clicked;
            Grid.SetColumn(detailsSubExpandButton, 0);
            detailsHeader.Children.Add(detailsSubExpandButton);

            var detailsTitle = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("SignatureDetails"),
                FontSize = 13,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                TextColor = SignaturePanelBodyTextColor,
                AutomationId = "SignaturePanelDetailsTitle"
            };
            detailsTitle.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelBodyTextColor");
            detailsTitle.SetAccessibility(SfPdfViewerResources.GetLocalizedString("SignatureDetails") ?? "Signature details");
            Grid.SetColumn(detailsTitle, 1);
            detailsHeader.Children.Add(detailsTitle);
            treeStack.Children.Add(detailsHeader);

            var childrenContainer = CreateSignatureDetailsChildren();
            // Bound separately from IsExpanded, so the nested state is kept while the outer
            // details are collapsed and shown again on re-expand.
            childrenContainer.SetBinding(VisualElement.IsVisibleProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, bool>(nameof(SignaturePanelItemContext.IsSignatureDetailsExpanded), item => item.IsSignatureDetailsExpanded));
            treeStack.Children.Add(childrenContainer);
            return treeStack;
        }

        /// <summary>
        /// The 28-unit left padding equals the nested button column, so the children sit indented
        /// under the details title. It holds the certificate button, the last-checked line and
        /// three label-value rows.
        /// </summary>
        private View CreateSignatureDetailsChildren()
        {
            var childrenStack = new VerticalStackLayout
            {
                Spacing = 6,
                Padding = new Thickness(28, 4, 0, 4)
            };

            // The button is round-ended (corner radius 20), outlined and without fill; its colors
            // are linked to theme keys below.
            var certificateButton = new Button
            {
                Text = SfPdfViewerResources.GetLocalizedString("CertificateInformation"),
                FontSize = 13,
                TextColor = SignaturePanelCertificateButtonTextColor,
                BackgroundColor = Colors.Transparent,
                BorderColor = SignaturePanelCertificateButtonBorderColor,
                BorderWidth = 1,
                CornerRadius = 20,
                Padding = new Thickness(16, 6),
                HorizontalOptions = LayoutOptions.Start,
                AutomationId = "SignaturePanelCertificateButton"
            };
            certificateButton.SetDynamicResource(Button.TextColorProperty, "SfPdfViewerSignaturePanelCertificateButtonTextColor");
            certificateButton.SetDynamicResource(Button.BorderColorProperty, "SfPdfViewerSignaturePanelCertificateButtonBorderColor");
            certificateButton.SetAccessibility(SfPdfViewerResources.GetLocalizedString("CertificateInformation") ?? "Certificate information");

            // Bind visibility to hide the button for non-signed fields and watermark signatures
            certificateButton.SetBinding(VisualElement.IsVisibleProperty,
                BindingHelper.CreateBinding<SignaturePanelItemContext, bool>(nameof(SignaturePanelItemContext.ShowCertificateAction), item => item.ShowCertificateAction));
            // The handler reads the item from the button's BindingContext rather than from a
            // command parameter.
            certificateButton.Clicked += CertificateButton_Clicked;
            childrenStack.Children.Add(certificateButton);

            // Shown only when HasLastChecked is true, which CreateSignatureItem sets and
            // CreateUnsignedChildItem clears.
            var lastCheckedLabel = new Label
            {
                FontSize = 12,
                TextColor = SignaturePanelBodyTextColor,
                LineBreakMode = LineBreakMode.WordWrap,
                AutomationId = "SignaturePanelLastCheckedLabel"
            };
            lastCheckedLabel.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelBodyTextColor");
            lastCheckedLabel.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, string>(nameof(SignaturePanelItemContext.LastCheckedText), item => item.LastCheckedText));
            lastCheckedLabel.SetBinding(VisualElement.IsVisibleProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, bool>(nameof(SignaturePanelItemContext.HasLastChecked), item => item.HasLastChecked));
            childrenStack.Children.Add(lastCheckedLabel);

            // Each row gets a localized title with an English fallback, the item property holding
            // its value, and a flag getter that hides the row when there is nothing to show.
            childrenStack.Children.Add(CreateDetailRow(SfPdfViewerResources.GetLocalizedString("ContactInformation") ?? "Contact Information", 
                nameof(SignaturePanelItemContext.ContactInformationText), item => item.ContactInformationText, item => item.HasContactInfo));
            childrenStack.Children.Add(CreateDetailRow(SfPdfViewerResources.GetLocalizedString("Location") ?? "Location", 
                nameof(SignaturePanelItemContext.LocationText), item => item.LocationText, item => item.HasLocationInfo));
            childrenStack.Children.Add(CreateDetailRow(SfPdfViewerResources.GetLocalizedString("Reason") ?? "Reason", 
                nameof(SignaturePanelItemContext.ReasonText), item => item.ReasonText, item => item.HasReason));

            return childrenStack;
        }

        /// <summary>
        /// Lays out a 135-unit bold title column and a wrapping value column, 8 units apart. The
        /// whole row, title included, is hidden when the has-value getter returns false, so empty
        /// contact, location or reason details take no space.
        /// </summary>
        private View CreateDetailRow(string title, string bindingProperty, Func<SignaturePanelItemContext, object> getter, Func<SignaturePanelItemContext, bool> hasValueGetter)
        {
            var grid = new Grid
            {
                ColumnSpacing = 8
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 135 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The path text passed to BindingHelper is the same for every row, while the getter
            // differs per row.
            grid.SetBinding(VisualElement.IsVisibleProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, bool>("HasValue", hasValueGetter));

            // This local variable has the same name as the titleLabel field; the field is not
            // touched here.
            var titleLabel = new Label
            {
                Text = title,
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Start,
                TextColor = SignaturePanelBodyTextColor
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelBodyTextColor");

            var valueLabel = new Label
            {
                FontSize = 12,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Start,
                TextColor = SignaturePanelBodyTextColor
            };
            valueLabel.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelBodyTextColor");
            // The getter returns object, so any value type the item exposes can be shown as label
            // text.
            valueLabel.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<SignaturePanelItemContext, object>(bindingProperty, getter));

            Grid.SetColumn(titleLabel, 0);
            Grid.SetColumn(valueLabel, 1);
            grid.Children.Add(titleLabel);
            grid.Children.Add(valueLabel);
            return grid;
        }

        /// <summary>
        /// Raises SignaturePropertiesTapped only when the sender is a button whose context is a row
        /// item with a field. Any other case returns silently.
        /// </summary>
        private void CertificateButton_Clicked(object sender, EventArgs e)
        {
            if (sender is Button button)
            {
                if (button.BindingContext is SignaturePanelItemContext item)
                {
                    if (item.Field != null)
                    {
                        SignaturePropertiesTapped?.Invoke(this, item.Field);
                    }
                }
            }
        }

        /// <summary>
        /// Flips the nested details flag on the row's item, then refreshes the list so the changed
        /// row layout is shown. Senders without a row item as command parameter are ignored.
        /// </summary>
        private void SignatureDetailsExpandButton_Clicked(object sender, EventArgs e)
        {
            if (sender is not Button button)
            {
                return;
            }

            if (button.CommandParameter is not SignaturePanelItemContext item)
            {
                return;
            }

            item.IsSignatureDetailsExpanded = !item.IsSignatureDetailsExpanded;
            signatureListView?.RefreshView();
        }

        /// <summary>
        /// Flips the outer expanded state of a row and refreshes the list. Items that are not
        /// expandable are left unchanged even if a click reaches this handler.
        /// </summary>
        private void ExpandButton_Clicked(object sender, EventArgs e)
        {
            if (sender is not Button button)
            {
                return;
            }

            if (button.CommandParameter is not SignaturePanelItemContext item)
            {
                return;
            }

            if (!item.IsExpandable)
            {
                return;
            }

            item.IsExpanded = !item.IsExpanded;
            signatureListView?.RefreshView();
        }

        /// <summary>
        /// Ignores the sender and toggles the single group header. Expanding reads the current
        /// unsigned fields again and inserts one child item per field directly after the header,
        /// keeping page order. Collapsing removes the run of child items that follows the header.
        /// For example, with items [S1, S2, H] and two unsigned fields, the children go to indices
        /// 3 and 4, giving [S1, S2, H, U1, U2]; collapsing removes index 3 twice.
        /// </summary>
        private void GroupExpandButton_Clicked(object sender, EventArgs e)
        {
            // Null when LoadSignatures created no group, so a stale click does nothing.
            if (unsignedGroupHeader == null)
            {
                return;
            }

            // Toggle group expanded state
            unsignedGroupHeader.IsExpanded = !unsignedGroupHeader.IsExpanded;

            // The flag has already been flipped, so true here means the group has just been
            // expanded.
            if (unsignedGroupHeader.IsExpanded)
            {
                // Add unsigned child fields to the collection
                int insertIndex = signatureItems.IndexOf(unsignedGroupHeader) + 1;
                // Fields are read again on every expansion, so the children reflect the viewer's
                // form fields at that moment.
                var unsignedFields = GetUnsignedFields();
                // Passed through to CreateUnsignedChildItem.
                var settings = pdfViewer.DigitalSignatureSettings.SignaturePanelSettings;
                foreach (var field in unsignedFields)
                {
                    // The index is incremented after each insert so the children keep the order of
                    // the list from GetUnsignedFields.
                    signatureItems.Insert(insertIndex++, CreateUnsignedChildItem(field, settings));
                }
            }
            else
            {
                // Remove unsigned child fields from the collection
                int groupIndex = signatureItems.IndexOf(unsignedGroupHeader);
                // Stops at the first item that is not an unsigned child or at the end of the
                // collection, so rows outside the group are never removed.
                while (groupIndex + 1 < signatureItems.Count && signatureItems[groupIndex + 1].IsUnsignedChild)
                {
                    signatureItems.RemoveAt(groupIndex + 1);
                }
            }

            // Refreshes after the collection change so the list redraws with the new rows.
            signatureListView?.RefreshView();
        }

        /// <summary>
        /// Raises SignaturePanelItemSelected for signed rows and unsigned child rows that carry a
        /// field. The group header only responds to its expand button, and items without a field
        /// are ignored.
        /// </summary>
        private void SignatureListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.DataItem is not SignaturePanelItemContext item)
            {
                return;
            }

            if (item.IsUnsignedGroupHeader)
            {
                return;
            }

            if (item.Field == null)
            {
                return;
            }

            SignaturePanelItemSelected?.Invoke(this, new SignaturePanelItemSelectedEventArgs { Field = item.Field });
        }

        /// <summary>
        /// Loads signatures from the current document and populates the list view.
        /// </summary>
        internal void LoadSignatures()
        {
            // Clearing drops any expanded unsigned children, and the header reference is reset to
            // match, so after a reload the group always starts collapsed.
            signatureItems.Clear();
            unsignedGroupHeader = null;

            // These settings decide whether signed rows, the unsigned group and the certificate
            // button appear.
            var settings = pdfViewer.DigitalSignatureSettings.SignaturePanelSettings;

            // Takes every signature field and orders it by page number. OrderBy is stable, so
            // fields on the same page keep their order from FormFields. When FormFields is null,
            // the result is null.
            var all = pdfViewer.FormFields
                ?.OfType<SignatureFormField>()
                .OrderBy(f => f.PageNumber)
                .ToList();

            // With no signature fields at all, the empty-list label is shown and the list stays
            // hidden.
            if (all == null || all.Count == 0)
            {
                ShowNoSignatures();
                return;
            }

            // Tracks whether at least one row was added, because fields can exist while the
            // settings hide all of them.
            var hasAnyShown = false;

            // Signed signatures
            foreach (var field in all.Where(f => f.IsSigned))
            {
                // When signed signatures are turned off, no signed rows are added, even though
                // signed fields exist.
                if (settings.ShowSignedSignatures)
                {
                    signatureItems.Add(CreateSignatureItem(field, settings));
                    hasAnyShown = true;
                }
            }

            // Unsigned signature form fields — group header is always a grid row; children added on demand when expanded
            var unsignedFields = all.Where(f => !f.IsSigned).ToList();
            // The group row is added only when unsigned fields are enabled and at least one
            // exists. It is always added after every signed row, so its children form the tail of
            // the list.
            if (settings.ShowUnsignedSignatures && unsignedFields.Count > 0)
            {
                // The header is expandable and starts collapsed, with a transparent status color;
                // its children are not created until GroupExpandButton_Clicked runs.
                unsignedGroupHeader = new SignaturePanelItemContext
                {
                    IsUnsignedGroupHeader = true,
                    IsExpandable = true,
                    IsExpanded = false,
                    DisplayText = SfPdfViewerResources.GetLocalizedString("UnsignedSignatureFields") ?? "Unsigned Signature Fields",
                    StatusIcon = "\uE706",
                    StatusColor = Colors.Transparent
                };
                // The header is kept in unsignedGroupHeader so the expand handler can find its
                // index.
                signatureItems.Add(unsignedGroupHeader);
                hasAnyShown = true;
            }

            // For example, if every field is signed but ShowSignedSignatures is false, nothing was
            // added and the empty-list label is shown.
            if (!hasAnyShown)
            {
                ShowNoSignatures();
            }
            else
            {
                HideNoSignatures();
            }

            // Refreshes so the rebuilt collection is drawn.
            signatureListView?.RefreshView();
        }

        /// <summary>
        /// Rebuilds the whole list from the viewer's current fields, collapsing every row and the
        /// group.
        /// </summary>
        internal void RefreshSignatures()
        {
            LoadSignatures();
        }
        /// <summary>
        /// Returns unsigned signature fields in page order, or an empty list when FormFields is
        /// null, so callers can iterate without a null check.
        /// </summary>
        private List<SignatureFormField> GetUnsignedFields()
        {
            return pdfViewer.FormFields
                ?.OfType<SignatureFormField>()
                .Where(f => !f.IsSigned)
                .OrderBy(f => f.PageNumber)
                .ToList() ?? new List<SignatureFormField>();
        }

        /// <summary>
        /// Builds a collapsed, expandable row for a signed field. A missing validation result
        /// counts as Unknown, so such a row gets the unknown icon and color, the "validity is
        /// unknown" sentence and the "not available" document sentence. The certificate button's
        /// visibility comes from the panel settings.
        /// </summary>
        private SignaturePanelItemContext CreateSignatureItem(SignatureFormField field, SignaturePanelSettings settings)
        {
            // The status is computed once and feeds the icon, the color and the sentence below.
            var status = field.ValidationResult?.SignatureStatus ?? SignatureStatus.Unknown;
            var item = new SignaturePanelItemContext
            {
                Field = field,
                FieldNameText = field.Name,
                ShowFieldName = false,
                IsExpandable = true,
                IsExpanded = false,
                IsUnsignedGroupHeader = false,
                IsUnsignedChild = false,
                ShowCertificateAction = settings.ShowCertificateDetailsAction
            };

            // The text helpers each fall back to English when a localized string is null.
            item.DisplayText = BuildSignedDisplayText(field);
            item.StatusIcon = GetStatusIcon(status);
            item.StatusColor = GetStatusColor(status);
            item.StatusText = GetStatusSentence(status);
            item.DocumentStatusText = GetDocumentStatusSentence(field);
            item.SignedByText = GetSignedBySentence(field);
            // Copies the contact, location and reason text, normalizing blank values to empty
            // strings.
            PopulateSignatureDetails(item, field);

            // The last-checked stamp uses the current culture's short date and short time patterns
            // joined with a space; for example, under en-US that is "M/d/yyyy h:mm tt".
            var culture = CultureInfo.CurrentCulture;
            var dateTimePattern = $"{culture.DateTimeFormat.ShortDatePattern} {culture.DateTimeFormat.ShortTimePattern}";
            var lastCheckedLabel = SfPdfViewerResources.GetLocalizedString("LastChecked") ?? "Last Checked";
            // The time shown is when this item was built, so it changes each time LoadSignatures
            // runs.
            item.LastCheckedText = $"{lastCheckedLabel}: {DateTime.Now.ToString(dateTimePattern, culture)}";
            item.HasLastChecked = true;

            return item;
        }

        /// <summary>
        /// Builds a row for an unsigned field that cannot be expanded. It shows "Unsigned signature
        /// field: name" and an info line such as "Visible signature on page 2" when the localized
        /// strings are null. All detail texts are empty, and the last-checked line and certificate
        /// button are off.
        /// </summary>
        private SignaturePanelItemContext CreateUnsignedChildItem(SignatureFormField field, SignaturePanelSettings settings)
        {
            var unsignedPrefix = SfPdfViewerResources.GetLocalizedString("UnsignedSignatureField") ?? "Unsigned signature field";
            // The localized key, and its fallback word, depend on whether the field is hidden.
            var visibility = SfPdfViewerResources.GetLocalizedString(field.IsHidden ? "InvisibleSignature" : "VisibleSignature")
                          ?? (field.IsHidden ? "Invisible" : "Visible");
            var signatureOnPage = SfPdfViewerResources.GetLocalizedString("SignatureOnPage") ?? "signature on page";

            var item = new SignaturePanelItemContext
            {
                Field = field,
                DisplayText = $"{unsignedPrefix}: {field.Name}",
                ShowFieldName = true,
                UnsignedSignatureInfoText = $"{visibility} {signatureOnPage} {field.PageNumber}",
                IsExpandable = false,
                IsExpanded = false,
                IsUnsignedGroupHeader = false,
                IsUnsignedChild = true,
                StatusIcon = "\uE70E",
                StatusColor = Colors.Gray,
                StatusText = string.Empty,
                DocumentStatusText = string.Empty,
                SignedByText = string.Empty,
                ContactInformationText = string.Empty,
                LocationText = string.Empty,
                ReasonText = string.Empty,
                LastCheckedText = string.Empty,
                HasLastChecked = false,
                ShowCertificateAction = false
            };

            return item;
        }

        /// <summary>
        /// A blank signer name becomes the localized "Unknown". When a signing date exists, it is
        /// appended after the literal word "on" using FormatDate; for example, a field without a
        /// name and without a date yields "Signed by Unknown".
        /// </summary>
        private string BuildSignedDisplayText(SignatureFormField field)
        {
            string signerName = !string.IsNullOrWhiteSpace(field.SignerName)
                ? field.SignerName
                : SfPdfViewerResources.GetLocalizedString("Unknown") ?? "Unknown";
            var signedBy = SfPdfViewerResources.GetLocalizedString("SignedBy") ?? "Signed by";

            if (field.SignedDate.HasValue)
                return $"{signedBy} {signerName} on {FormatDate(field.SignedDate)}";

            return $"{signedBy} {signerName}";
        }

        /// <summary>
        /// Formats a date with full weekday, month name, two-digit day, four-digit year and 12-hour
        /// time with a designator. Because no format provider is passed, day and month names come
        /// from the current culture. A null date gives the localized "not available" text.
        /// </summary>
        private string FormatDate(DateTime? date)
        {
            if (!date.HasValue)
            {
                return SfPdfViewerResources.GetLocalizedString("NotAvailable") ?? "Not available";
            }

            return date.Value.ToString("dddd, MMMM dd, yyyy 'at' h:mm tt");
        }

        /// <summary>
        /// Any status other than Valid or Invalid, Unknown included, gives the "validity is
        /// unknown" sentence.
        /// </summary>
        private string GetStatusSentence(SignatureStatus status)
        {
            return status switch
            {
                SignatureStatus.Valid => SfPdfViewerResources.GetLocalizedString("SignatureIsValid") ?? "Signature is valid",
                SignatureStatus.Invalid => SfPdfViewerResources.GetLocalizedString("SignatureIsInvalid") ?? "Signature is invalid",
                _ => SfPdfViewerResources.GetLocalizedString("SignatureValidityUnknown") ?? "Signature validity is unknown"
            };
        }

        /// <summary>
        /// Without a validation result, the document state cannot be told, so a "not available"
        /// sentence is returned. Otherwise the modified flag picks one of two sentences.
        /// </summary>
        private string GetDocumentStatusSentence(SignatureFormField field)
        {
            if (field.ValidationResult == null)
                return SfPdfViewerResources.GetLocalizedString("DocumentValidationNotAvailable") ?? "Document validation status is not available";

            return field.ValidationResult.IsDocumentModified
                ? SfPdfViewerResources.GetLocalizedString("DocumentModified") ?? "Document has been modified after signing"
                : SfPdfViewerResources.GetLocalizedString("DocumentNotModified") ?? "Document has not been modified since this signature was applied";
        }

        /// <summary>
        /// A blank signer name gives the "identity is not available" sentence instead of "Signed
        /// by" followed by blank text.
        /// </summary>
        private string GetSignedBySentence(SignatureFormField field)
        {
            if (string.IsNullOrWhiteSpace(field.SignerName))
                return SfPdfViewerResources.GetLocalizedString("SignerIdentityNotAvailable") ?? "Signer identity is not available";

            return $"{SfPdfViewerResources.GetLocalizedString("SignedBy") ?? "Signed by"} {field.SignerName}";
        }

        /// <summary>
        /// Maps a status to an icon-font glyph. Any status not named below shares the Invalid
        /// glyph.
        /// </summary>
        private string GetStatusIcon(SignatureStatus status)
        {
            return status switch
            {
                SignatureStatus.Valid => "\uE78C",
                SignatureStatus.Invalid => "\uE70E",
                SignatureStatus.Unknown => "\uE78F",
                _ => "\uE70E"
            };
        }

        /// <summary>
        /// Reads the status color properties at call time, so the result reflects the theme values
        /// current when the item is built.
        /// </summary>
        private Color GetStatusColor(SignatureStatus status)
        {
            return status switch
            {
                SignatureStatus.Valid => SignaturePanelStatusValidColor,
                SignatureStatus.Invalid => SignaturePanelStatusInvalidColor,
                SignatureStatus.Unknown => SignaturePanelStatusUnknownColor,
                _ => SignaturePanelStatusNeutralColor
            };
        }

        /// <summary>
        /// A null or unsigned field gets three empty strings. Otherwise blank or whitespace-only
        /// values are normalized to empty strings, so whitespace never counts as content.
        /// </summary>
        private void PopulateSignatureDetails(SignaturePanelItemContext item, SignatureFormField field)
        {
            if (field == null || !field.IsSigned)
            {
                item.ContactInformationText = string.Empty;
                item.LocationText = string.Empty;
                item.ReasonText = string.Empty;
                return;
            }

            item.ContactInformationText = string.IsNullOrWhiteSpace(field.ContactInfo) ? string.Empty : field.ContactInfo;
            item.LocationText = string.IsNullOrWhiteSpace(field.LocationInfo) ? string.Empty : field.LocationInfo;
            item.ReasonText = string.IsNullOrWhiteSpace(field.Reason) ? string.Empty : field.Reason;
        }

        /// <summary>
        /// Starts hidden; ShowNoSignatures reveals it when the list would be empty.
        /// </summary>
        private Label CreateNoSignaturesLabel()
        {
            var label = new Label
            {
                Text = SfPdfViewerResources.GetLocalizedString("NoDigitalSignaturesFound"),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = false,
                TextColor = SignaturePanelBodyTextColor,
                AutomationId = "SignaturePanelNoSignaturesLabel"
            };
            label.SetDynamicResource(Label.TextColorProperty, "SfPdfViewerSignaturePanelBodyTextColor");
            label.SetAccessibility(SfPdfViewerResources.GetLocalizedString("NoDigitalSignaturesFound") ?? "No digital signatures found");
            return label;
        }

        /// <summary>
        /// Hides the list and shows the label; each control is checked for null because this can
        /// run before or after they exist.
        /// </summary>
        private void ShowNoSignatures()
        {
            if (signatureListView != null)
            {
                signatureListView.IsVisible = false;
            }
            if (noSignaturesLabel != null)
            {
                noSignaturesLabel.IsVisible = true;
            }
        }

        /// <summary>
        /// The reverse of ShowNoSignatures, with the same null checks.
        /// </summary>
        private void HideNoSignatures()
        {
            if (signatureListView != null)
            {
                signatureListView.IsVisible = true;
            }

            if (noSignaturesLabel != null)
            {
                noSignaturesLabel.IsVisible = false;
            }
        }

        /// <summary>
        /// Sets the viewer's panel-visibility property to false instead of removing itself, so the
        /// viewer's own handling of that property hides the panel. With no viewer it does nothing.
        /// </summary>
        internal void Close()
        {
            if (pdfViewer != null)
            {
                pdfViewer.SetValue(SfPdfViewer.IsSignaturePanelVisibleProperty, false);
            }
        }

        /// <summary>
        /// Releases the panel once: a second call returns at the flag. It first unhooks the viewer
        /// and the list, then releases item subscribers and the collection, then detaches each
        /// stored control and nulls its field, clears both events, and finally removes itself from
        /// its parent and clears its own context and handler.
        /// </summary>
        internal void DisposeItem()
        {
            if (m_isDisposed)
                return;

            m_isDisposed = true;

            // Unhook PropertyChanged subscribers (handle null)
            if (pdfViewer != null)
            {
                // Without this, the viewer's PropertyChanged would still hold a reference to this
                // panel.
                pdfViewer.PropertyChanged -= OnPdfViewerPropertyChanged;
            }

            // Detach SfListView event handlers and clear ItemsSource
            if (signatureListView != null)
            {
                // The row tap handler is removed before the template and source are cleared.
                signatureListView.ItemTapped -= SignatureListView_ItemTapped;
                DetachTemplateButtonHandlers(signatureListView);
                // Dropping the source and template releases the list's connection to the items and
                // to the row views built from the template.
                signatureListView.ItemsSource = null;
                signatureListView.ItemTemplate = null;
                signatureListView.Handler = null;
            }

            // Unhook item property change subscribers and clear observable collection
            if (signatureItems != null)
            {
                // Null items are skipped while each remaining item drops its PropertyChanged
                // subscribers.
                foreach (var item in signatureItems)
                {
                    if (item != null)
                    {
                        item.ClearPropertyChangedSubscribers();
                    }
                }

                // Emptying the collection leaves nothing for a later refresh to render.
                signatureItems.Clear();
            }

            // Reset together with the collection, so a stray group click after disposal returns at
            // the null check.
            unsignedGroupHeader = null;
            // Detach UI element handlers
            if (closeButton != null)
            {
                // The handler is removed before the button reference is dropped.
                closeButton.Clicked -= CloseButton_Clicked;
                closeButton.Handler = null;
                closeButton = null;
            }

            if (titleBarSeparator != null)
            {
                titleBarSeparator.Handler = null;
                titleBarSeparator = null;
            }

            if (titleLabel != null)
            {
                titleLabel.Handler = null;
                titleLabel = null;
            }

            // The recognizer is removed only if the backdrop still holds it; both references are
            // then dropped.
            if (backgroundView != null && backgroundTap != null)
            {
                // Remove any gesture recognizers safely
                if (backgroundView.GestureRecognizers != null && backgroundView.GestureRecognizers.Contains(backgroundTap))
                    backgroundView.GestureRecognizers.Remove(backgroundTap);
                backgroundTap = null;
                backgroundView.Handler = null;
                backgroundView = null;
            }

            if (noSignaturesLabel != null)
            {
                noSignaturesLabel.Handler = null;
                noSignaturesLabel = null;
            }

            if (signatureContainer != null)
            {
                signatureContainer.Handler = null;
                signatureContainer = null;
            }

            if (overlayContainer != null)
            {
                overlayContainer.Handler = null;
                overlayContainer = null;
            }

            // Cleanup events
            SignaturePanelItemSelected = null;
            // Setting both events to null drops every outside subscriber.
            SignaturePropertiesTapped = null;

            // Detach from parent first (per base.Dispose contract)
            if (this.Parent is Layout parentLayout && parentLayout.Handler != null)
            {
                // Signature panel is typically parented by a Grid (overlay) or container; remove if possible
                try
                {
                    // Removal is attempted only when the parent is a layout with a live handler;
                    // an InvalidOperationException is swallowed so disposal can finish.
                    parentLayout.Children.Remove(this);
                }
                catch (InvalidOperationException)
                {
                    // ignore
                }
            }

            // Clear BindingContext and Handler if this Layout supports it
            try
            {
                // Clearing the handler last disconnects the panel from its platform view after
                // everything inside it has been released.
                this.BindingContext = null;
                this.Handler = null;
            }
            catch (InvalidOperationException)
            {
                // Some layouts may not allow clearing; ignore
            }
        }

        /// <summary>
        /// Clears PropertyChanged subscribers on every current item and removes the list's
        /// template. It returns immediately for a null list.
        /// </summary>
        private void DetachTemplateButtonHandlers(SfListView listView)
        {
            if (listView == null)
            {
                return;
            }

            // Clear PropertyChanged subscribers on items that may have DataTemplate bindings
            if (signatureItems != null)
            {
                foreach (var item in signatureItems)
                {
                    if (item != null)
                    {
                        item.ClearPropertyChangedSubscribers();
                    }
                }
            }

            listView.ItemTemplate = null;
        }

        /// <summary>
        /// Checked once during InitializeComponent, so the floating or full-cover layout choice
        /// does not change for the panel's lifetime.
        /// </summary>
        private bool IsDesktopOrTablet()
        {
            return DeviceInfo.Current.Idiom == DeviceIdiom.Desktop || DeviceInfo.Current.Idiom == DeviceIdiom.Tablet;
        }

        /// <summary>
        /// Walks from this panel up the parent chain and returns the first flow direction that is
        /// not MatchParent. For example, if the panel and its parent grid both use MatchParent and
        /// the viewer above them is RightToLeft, the result is RightToLeft. If no element in the
        /// chain sets a direction, it returns LeftToRight.
        /// </summary>
        internal FlowDirection GetEffectiveFlowDirection()
        {
            Element current = this;
            while (current is not null)
            {
                if (current is VisualElement visualElement && visualElement.FlowDirection != FlowDirection.MatchParent)
                {
                    return visualElement.FlowDirection;
                }

                current = current.Parent;
            }

            return FlowDirection.LeftToRight;
        }

        /// <summary>
        /// Sets the direction on the container and the list, rotates the close glyph 180 degrees
        /// for right-to-left so it mirrors, and refreshes the list. Each control is checked for
        /// null because this can run during construction or after disposal.
        /// </summary>
        private void ApplyFlowDirection(FlowDirection flowDirection)
        {
            if (signatureContainer is not null)
            {
                signatureContainer.FlowDirection = flowDirection;
            }

            if (signatureListView is not null)
            {
                signatureListView.FlowDirection = flowDirection;
            }

            // Mirror the close button rotation across all platforms
            var rotation = flowDirection == FlowDirection.RightToLeft ? 180 : 0;
            if (closeButton is not null)
            {
                closeButton.Rotation = rotation;
            }

            // Refresh list view to apply new flow direction bindings
            signatureListView?.RefreshView();
        }

        /// <summary>
        /// Forwards only flow direction changes of the viewer; every other property change is
        /// ignored.
        /// </summary>
        private void OnPdfViewerPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SfPdfViewer.FlowDirection) && pdfViewer is not null)
            {
                ApplyFlowDirection(pdfViewer.FlowDirection);
            }
        }
    }
}
