using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Annotations;
using Syncfusion.Maui.Core.Graphics;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Toolbar;
using Syncfusion.Maui.Themes;
using Syncfusion.Maui.Core.Localization;
using Microsoft.Maui.Graphics.Text;
using Syncfusion.Maui.PdfViewer.Internal;
using Microsoft.Maui.Graphics;
using System.Collections.ObjectModel;
using Syncfusion.Maui.GridCommon.ScrollAxis;
using Syncfusion.Maui.PdfToImageConverter;
using System.Linq;
using Point = Microsoft.Maui.Graphics.Point;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Security;
using Syncfusion.Maui.PdfViewer.NavigationServices;
using Size = Microsoft.Maui.Graphics.Size;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Interactive;


#if IOS || MACCATALYST
using Foundation;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Core.InternalStickyNote;
using UIKit;
#endif


using Microsoft.Maui.Dispatching;
using Syncfusion.Maui.Core.Carousel;
using Syncfusion.Maui.PdfViewer.Internal.ContextMenu;
using Syncfusion.Maui.Toolbar.Internals;
using Syncfusion.Maui.PdfViewer.Accessibility;



#if WINDOWS


using PointerRoutedEventArgs = Microsoft.UI.Xaml.Input.PointerRoutedEventArgs;
using global::Microsoft.UI.Xaml.Input;
#endif


namespace Syncfusion.Maui.PdfViewer
{
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {
        #region Fields
        private bool m_isDocumentLoaded = false;
        private StickyNoteAnnotation focusedStickyNote = null;
        private bool m_isControlLoaded = false;
        private double? m_zoomToRequest = null;
        private Point? m_scrollToRequest = null;
        private int? m_goToPageRequest = null;
        private ViewportManager m_viewportManager;
        private PdfDocumentManager m_documentManager;
        private TextSearchManager m_textSearchManager;
        private TextInfoManager m_textInfoManager;
        private ThumbnailManager m_thumbnailManager;
        private ThumbnailPaneView m_thumbnailPaneView = null;
        private ThumbnailMobileView m_thumbnailMobileView = null;
        private PasswordRequestedEventArgs m_passwordRequestedEventArgs = null;
        private AnnotationsLoader? annotationsLoader;
        private ChangeTracker changeTracker;
        private KeyboardGestureManager m_keyboardGestureManager;
        private double? m_density = null;
        private string m_password = null;
        private CancellationTokenSource m_cancellationTokenSource = null;
        private bool? m_isAsynchronousLoadRequest = null;
        ObservableCollection<OutlineElement> documentOutline = null;
        private InkEraserView eraserPointer;
        private bool eraserPressed = false;
        private DisplayOrientation previousDeviceOrientation;
        private FreeTextAnnotation? freeText = null;
        private Border toast;
        private Label toastText;
        internal SfToolbar previousToolbar;
        private bool modificationMade = false;
        private bool isRedactionApplied = false;
        internal bool IsSmartRedaction = false;
        private PrintService printService;
        private SignatureViewOverlay signatureViewOverlay;
        private PageLayoutMode m_pageLayoutModeRequest;
        internal Syncfusion.Maui.Toolbar.ToolbarToolTipSettings TooltipSettings = new Syncfusion.Maui.Toolbar.ToolbarToolTipSettings();
        private bool m_newDocumentLoad;
        private bool m_isSignatureValidationCompleted = false;
        private bool isAnnotationLoaderInitialized = false;
        private int? m_overscanCountRequest = null;



        private List<InkAnnotation> BackUpAnnotations = new List<InkAnnotation>();
        private double m_lastThumbnailPaneWidth = 220d;
        private double preserveZoom = 1d;
        private bool isDispatcherCompletedInGotoPage = true;
        private bool? m_allowDoubleTapZoomRequest = true;

        private bool pageBufferPerSideModifiedInternal = false;
        private Syncfusion.Pdf.Security.SignatureStatus m_documentSignatureStatus;

        // Caches the set of trusted certificate thumbprints that were active when signature validation last
        // completed. Used to detect trust store removals so that previously-trusted signatures are
        // re-validated against the new revocation policy without requiring a document close/reopen.
        private HashSet<string> m_lastValidationTrustedCertificateThumbprints = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // Cached delegate for the SignatureValidated event so it can be unsubscribed on
        // sfPdfViewer dispose (avoids leaking handlers via TrustedCertificates.CollectionChanged roots).
        private System.EventHandler<SignatureValidatedEventArgs>? m_signaturePanelRefreshHandler;

        internal const string PrimaryBackgroundColor = "#F3EDF7";
        internal const string PrimaryForegroundColor = "#1C1B1F";
        private CertificateInformationDialogMobile certificateInformationDialogMobile;
        private PasswordDialog passwordDialog;
        private MessageDialog messageDialog;
        private PageNavigationErrorDialog pageNavigationErrorMessage;
        private HyperlinkDialog hyperlinkDialog;
        private CertificateInformationDialog certificateInformationDialog;
        private DigitalSignaturePadDialogBase digitalSignatureDialog;
        private SignatureValidationDialog m_signatureValidationDialog;
        private ListBoxFormFieldListDialog listBoxFormFieldListDialog;
        private ComboBoxFormFieldListDialog comboBoxFormFieldListDialog;
        private FreeTextDialog freeTextDialog;

        // Guards against re-entrant synchronization of the signature panel visibility.
        private bool m_isSyncingSignaturePanelVisibility = false;

        private SignatureFormField m_selectedSignatureFormField;

        private static readonly Microsoft.Maui.Controls.BindableProperty ControlBackgroundColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ToolbarDesktopBackgroundColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ToolbarDesktopTextColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ToolbarBorderColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PrimaryToolbarViewDesktopEntryViewBackgroundColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PrimaryToolbarViewDesktopEntryViewTextColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PrimaryToolbarViewDesktopEntryViewFocusedColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PrimaryToolbarViewDesktopEntryViewUnFocusedColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PrimaryToolbarViewDesktopSeparatorColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty StampContextMenuSeparatorColorProperty;
        private static readonly Microsoft.Maui.Controls.BindableProperty PrimaryToolbarViewEntryViewStrokeColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ViewModeOptionBackgroundColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ViewModeOptionTextColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ViewModeOptionHoverColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ViewModeOptionPressedColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty TextMarkupAnnotationListViewBackgroundColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty TextMarkupAnnotationListViewTextColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty TextMarkupAnnotationListViewHoverColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty TextMarkupAnnotationListViewPressedColorProperty;


        private static readonly Microsoft.Maui.Controls.BindableProperty ShapeAnnotationListViewBackgroundColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ShapeAnnotationListViewTextColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ShapeAnnotationListViewHoverColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ShapeAnnotationListViewPressedColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty DesktopToolbarStrokeSliderActiveFillColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty DesktopToolbarStrokeSliderInActiveFillColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty DesktopToolbarStrokeSliderThumbStyleColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty DesktopToolbarStrokeSliderThumbOverlayStyleColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty DesktopToolbarIconIsPressedColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty DesktopToolbarIconIsHoveredColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty StampContextMenuBackgroundColorProperty;
        private static readonly Microsoft.Maui.Controls.BindableProperty StampContextMenuIsPressedColorProperty;
        private static readonly Microsoft.Maui.Controls.BindableProperty StampContextMenuIsHoveredColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PageSizeListViewBackgroundColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PageSizeListViewTextColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PageSizeListViewHoverColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PageSizeListViewPressedColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty StickyNoteIconListViewBackgroundColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty StickyNoteIconListViewTextColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty StickyNoteIconListViewHoverColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty StickyNoteIconListViewPressedColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty MobileToolbarIconIsPressedColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty MobileToolbarIconIsHoveredColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty MobileToolbarBackgroundColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty MobileSearchBusyIndicatorColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty MobileSeparatorColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ToastBackgroundColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ToastTextColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty MobileToolbarTextColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty MobileToolbarSliderActiveFillColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty MobileToolbarSliderInActiveFillColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty MobileToolbarSliderThumbStyleColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PageLayoutModeSelectionColorProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty ScrollableIndicatorColorProperty;

        internal static readonly Microsoft.Maui.Controls.BindableProperty TooltipBackgroundProperty;

        internal static readonly Microsoft.Maui.Controls.BindableProperty TooltipTextColorProperty;

        internal static readonly Microsoft.Maui.Controls.BindableProperty TooltipTextSizeProperty;

        /// <summary>
        /// Identifies the <see cref="EnableLiquidGlassEffect"/> bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty EnableLiquidGlassEffectProperty;

        /// <summary>
        /// Identifies the <see cref="IsOutlineViewVisible"/> bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty IsOutlineViewVisibleProperty;

        /// <summary>
        /// Identifies the <see cref="IsThumbnailViewVisible"/> bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty IsThumbnailViewVisibleProperty;

        /// <summary>
        /// Identifies the <see cref="IsCommentsPanelVisible"/> bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty IsCommentsPanelVisibleProperty;

        /// <summary>
        /// Identifies the IsSignaturePanelVisible bindable property.
        /// </summary>
        internal static readonly Microsoft.Maui.Controls.BindableProperty IsSignaturePanelVisibleProperty;

        /// <summary>
        /// Identifies the ShowToolbars bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ShowToolbarsProperty;

        /// <summary>
        /// Identifies the MinZoomFactor bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MinZoomFactorProperty;

        /// <summary>
        /// Identifies the MaxZoomFactor bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty MaxZoomFactorProperty;

        /// <summary>
        /// Identifies the ZoomFactor bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ZoomFactorProperty;

        /// <summary>
        /// Identifies the PageNumber bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PageNumberProperty;

        /// <summary>
        /// Identifies the PageCount bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PageCountProperty;

        /// <summary>
        /// Identifies the DocumentSource bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty DocumentSourceProperty;

        /// <summary>
        /// Identifies the AnnotationMode bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty AnnotationModeProperty;

        /// <summary>
        /// Identifies the VerticalOffset bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty VerticalOffsetProperty;

        /// <summary>
        /// Identifies the HorizontalOffset bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty HorizontalOffsetProperty;

        /// <summary>
        /// Identifies the ExtentHeight bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ExtentHeightProperty;

        /// <summary>
        /// Identifies the ExtentWidth bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ExtentWidthProperty;

        /// <summary>
        /// Identifies the ShowScrollHead bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ShowScrollHeadProperty;

        /// <summary>
        /// Identifies the EnableDocumentLinkNavigation bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty EnableDocumentLinkNavigationProperty;

        /// <summary>
        /// Identifies the EnableHyperlinkNavigation bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty EnableHyperlinkNavigationProperty;

        /// <summary>
        /// Identifies the TextSearchSettings bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TextSearchSettingsProperty;

        /// <summary>
        /// Identifies the TextSelectionSettings bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty TextSelectionSettingsProperty;

        /// <summary>
        /// Identifies the EnableTextSelection bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty EnableTextSelectionProperty;
        
        /// <summary>
        /// Identifies the AllowDoubleTapZoom bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty AllowDoubleTapZoomProperty;


        /// <summary>
        /// Identifies the PageLayoutMode bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty PageLayoutModeProperty;

        /// <summary>
        /// Identifies the ZoomMode bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty ZoomModeProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PrintSettingsProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty RedactionModeProperty;

        /// <summary>
        /// Identifies the OverscanCount bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty OverscanCountProperty;

        private static readonly Microsoft.Maui.Controls.BindableProperty PersistZoomOnPageChangeProperty;

        /// <summary>
        /// Identifies the <see cref="AllowEditFormFields"/> bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty AllowEditFormFieldsProperty;

        /// <summary>
        /// Identifies the <see cref="IsDocumentModified"/> bindable property.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty IsDocumentModifiedProperty;

        #endregion

        #region Properties

        #region ExposingInternalViews
        /// <summary>
        /// Gets or sets the scroll view used for PDF scrolling.
        /// </summary>
        internal SfInteractiveScrollViewExt ScrollView
        {
            get;
            set;
        }

        /// <summary>
        /// Indicator for showing the busy status on the PDF document.
        /// </summary>
        internal BusyIndicator LoadingIndicator
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the DocumentView used for rendering the PDF.
        /// </summary>
        internal PdfDocumentView DocumentView
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the outline view for navigating PDF bookmarks.
        /// </summary>
        internal OutlineView OutlineView
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or sets comment panel
        /// </summary>
        internal CommentsPanel CommentsPanel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the signature panel view used for displaying digital signature information.
        /// </summary>
        internal SignaturePanelView SignaturePanelView
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the signature status indicator view displayed at the bottom-right corner of the page view.
        /// </summary>
        internal SignatureStatusIndicatorView SignatureStatusIndicator
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the toolbar grip container for the primary toolbar in desktop layout.
        /// </summary>
        internal Grid ToolbarGridView
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a container that has same buffers on either side of the PdfView.
        /// </summary>
        internal SinglePageViewContainer SinglePageViewContainer
        {
            get;
            set;
        }

        /// <summary>
        /// TO store the custom stamp drawed in the dialog.
        /// </summary>
        internal StandardStamps? CreatedCustomStamp
        {
            get;
            set;
        }

        /// <summary>
        /// TO handle the dialog created from initializeEvent.
        /// </summary>
        internal bool IsDialogCreated
        {
            get;
            set;
        }

        /// <summary>
        /// TO handle the ZoomMode API is called from user code or internally.
        /// </summary>
        internal bool IsZoomModeChanging { get; set; }

        /// <summary>
        /// TO handle the single page scroll view initializing.
        /// </summary>
        internal bool IsSinglePageScrollViewInitializing { get; set; }

        /// <summary>
        /// Gets or sets the indicator shown at the end of the scrollable PDF viewer area.
        /// </summary>
        internal Grid ScrollableIndicatorEnd
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the indicator shown at the start of the scrollable PDF viewer area.
        /// </summary>
        internal Grid ScrollableIndicatorStart
        {
            get;
            set;
        }

        /// <summary>
        /// Top toolbar view for mobile platforms.
        /// </summary>
        internal TopToolbarView TopToolbarMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Bottom toolbar view for mobile platforms.
        /// </summary>
        internal BottomToolbarView BottomToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Container for the scrollable PDF viewer content on mobile.
        /// </summary>
        internal ScrollableViewContainer ScrollViewGridMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Grid view for the top toolbar on mobile.
        /// </summary>
        internal Grid TopToolbarGridViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Grid view for the bottom toolbar on mobile.
        /// </summary>
        internal Grid BottomToolbarGridViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Layout containing the toolbar for secondary annotation tool options on mobile.
        /// </summary>
        internal MoreOptionToolbarLayout MoreOptionToolbarLayoutViewMobile
        {
            get;
            set;
        }

        internal MoreOptionToolbarLayout StampMoreOptionLayoutViewDesktop
        {
            get;
            set;
        }
        /// <summary>
        /// Toolbar view for shape annotations on mobile.
        /// </summary>
        internal ShapeAnnotationsToolbarView ShapeAnnotationsToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for sticky note icon options on mobile.
        /// </summary>
        internal StickyNoteIconsToolbarView StickyNoteIconsViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for redaction icon options on mobile.
        /// </summary>
        internal RedactionIconsToolbarView RedactionIconsViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for free text annotation editing on mobile.
        /// </summary>
        internal SecondaryAnnotationToolbarView FreeTextEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Get or Set the internal secondary annotation type "Ink".
        /// </summary>
        internal SecondaryAnnotationToolbarView InkEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Get or Set the internal secondary annotation type "Eraser".
        /// </summary>
        internal SecondaryAnnotationToolbarView EraserEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Get or Set the internal secondary annotation type "Line".
        /// </summary>
        internal SecondaryAnnotationToolbarView LineEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Get or Set the internal secondary annotation type "Arrow".
        /// </summary>
        internal SecondaryAnnotationToolbarView ArrowEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for rectangle annotation editing on mobile.
        /// </summary>
        internal SecondaryAnnotationToolbarView RectangleEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for circle annotation editing on mobile.
        /// </summary>
        internal SecondaryAnnotationToolbarView CircleEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for polygon annotation editing on mobile.
        /// </summary>
        internal SecondaryAnnotationToolbarView PolygonEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for polyline annotation editing on mobile.
        /// </summary>
        internal SecondaryAnnotationToolbarView PolylineEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for highlight annotation editing on mobile.
        /// </summary>
        internal SecondaryAnnotationToolbarView HighlightEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for strikeout annotation editing on mobile.
        /// </summary>
        internal SecondaryAnnotationToolbarView StrikeOutEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for underline annotation editing on mobile.
        /// </summary>
        internal SecondaryAnnotationToolbarView UnderlineEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for squiggly annotation editing on mobile.
        /// </summary>
        internal SecondaryAnnotationToolbarView SquigglyEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for sticky note annotation editing on mobile.
        /// </summary>
        internal SecondaryAnnotationToolbarView StickyNoteEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar view for stamp annotation editing on mobile.
        /// </summary>
        internal SecondaryAnnotationToolbarView StampEditToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Use to show the text markup toolbar
        /// </summary>
        internal TextMarkupToolbarView TextMarkupToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the toolbar for the more option.
        /// </summary>
        internal Toolbar MoreOptionToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the toolbar view for match case.
        /// </summary>
        internal MatchCaseToolbar MatchCaseToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Layout for the match-case toolbar on mobile devices.
        /// </summary>
        internal MoreOptionToolbarLayout MatchCaseToolbarLayoutMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the stamp view dialog for mobile platform.
        /// </summary>
        internal StampViewDialog? StampViewDialogMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the custom stamp view dialog for desktop platform.
        /// </summary>
        internal CustomStampDialog? CustomStampViewDialog
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the custom stamp view dialog for mobile platform.
        /// </summary>
        internal CustomStampDialogMobile? CustomStampViewDialogMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the search toolbar view for mobile platform.
        /// </summary>
        internal SearchToolbar SearchToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the custom view for popup slider.
        /// </summary>
        internal SliderToolbarView SliderToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the custom view for popup color selection.
        /// </summary>
        internal ColorToolbarView ColorToolbarViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Label displaying the current page count on mobile.
        /// </summary>
        internal PageCountLabelView PageCountLabelView
        {
            get;
            set;
        }

        /// <summary>
        /// Layout view for page settings on mobile.
        /// </summary>
        internal PageSettingsLayoutView PageSettingsLayoutViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the zoom mode view for mobile platform.
        /// </summary>
        internal ZoomModeView ZoomModeViewMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the margin popup lists for more option.
        /// </summary>
        internal PageLayoutModeToolbar PageSettingsLayoutMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the margin popup lists for zoom mode.
        /// </summary>
        internal ZoomToolbar ZoomModeToolbarMobile
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar Grip container for the desktop primary toolbar.
        /// </summary>
        internal Grid PrimaryToolbarGridViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Top toolbar view for desktop platform.
        /// </summary>
        internal PrimaryToolbarViewDesktop TopToolbarDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar container for secondary annotation toolbar view in desktop platform.
        /// </summary>
        internal Grid SecondaryToolbarGridViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Instance of annotation toolbar view for desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop AnnotationsToolbarViewDesktop
        {
            get;
            set;
        }
        /// <summary>
        /// Instance of redaction toolbar view for desktop platform.
        /// </summary>
        internal RedactionToolbarViewDesktop RedactionToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Container for the scrollable PDF viewer content for desktop platform.
        /// </summary>
        internal ScrollableViewContainer ScrollViewGridDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Container for secondary annotation toolbar options for desktop platform.
        /// </summary>
        internal Border MoreOptionToolbarLayoutViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for shape annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop ShapeAnnotationsToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for free text annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop FreeTextSecondaryAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Get or Set the internal secondary annotation type "Ink".
        /// </summary>
        internal AnnotationsToolbarViewDesktop InkSecondaryAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Get or Set the internal secondary annotation type "Eraser".
        /// </summary>
        internal AnnotationsToolbarViewDesktop EraserSecondaryAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Get or Set the internal secondary annotation type "Line".
        /// </summary>
        internal AnnotationsToolbarViewDesktop LineSecondaryAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Get or Set the internal secondary annotation type "Arrow".
        /// </summary>
        internal AnnotationsToolbarViewDesktop ArrowSecondaryAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for rectangle annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop RectangleSecondaryAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for circle annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop CircleSecondaryAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for polygon annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop PolygonSecondaryAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for polyline annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop PolylineSecondaryAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for highlight annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop HighlightAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for strikeout annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop StrikeOutAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for underline annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop UnderlineAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for squiggly annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop SquigglyAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for sticky note annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop StickyNoteSecondaryAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Toolbar for stamp annotation view on desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop StampAnnotationToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Use to show the text markup toolbar for desktop platform.
        /// </summary>
        internal AnnotationsToolbarViewDesktop TextMarkupToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the toolbar for the more option for desktop platform.
        /// </summary>
        internal Toolbar MoreOptionToolbarViewDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the stamp view for desktop platform.
        /// </summary>
        internal StampListView StandardStampListView
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the custom stamp list view for desktop platform.
        /// </summary>
        internal CustomStampListView CustomStampListView
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the context menu to present on the stamps for desktop platform.
        /// </summary>
        internal StampContextMenu StampContextMenu
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the shape annotation list view for desktop platform.
        /// </summary>
        internal ShapeAnnotationListView ShapeAnnotationListView
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or sets the layout for Shape annotation list View for desktop platform.
        /// </summary>
        internal MoreOptionToolbarLayout ShapeAnnotationListViewLayout
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the search dialog shown in the PDF viewer.
        /// </summary>
        internal SearchDialog SearchDialog
        {
            get;
            set;
        }

        /// <summary>
        /// Color Selection Views for desktop platform.
        /// </summary>
        internal ColorPalette ColorPalette
        {
            get;
            set;
        }

        /// <summary>
        /// Opacity Selection Views for desktop platform.
        /// </summary>
        internal OpacityPalette OpacityPalette
        {
            get;
            set;
        }

        /// <summary>
        /// Font Color Selection Views for desktop platform.
        /// </summary>
        internal FreeTextColorPalette FreeTextColorPalette
        {
            get;
            set;
        }

        /// <summary>
        /// Thickness Selection Views for desktop platform.
        /// </summary>
        internal ThicknessPalette ThicknessPalette
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the color palette used for selecting stroke and fill colors on desktop platform.
        /// </summary>
        internal StrokeAndFillColorPalette StrokeAndFillColorPalette
        {
            get;
            set;
        }

        /// <summary>
        /// FileOperationListView in Desktop.
        /// </summary>
        internal FileOperationListView FileOperationListView
        {
            get;
            set;
        }

        /// <summary>
        /// ViewModeOptions in Desktop.
        /// </summary>
        internal ViewModeOptions ViewModeOptionsDesktop
        {
            get;
            set;
        }

        /// <summary>
        /// ViewModeOptionsLayout in Desktop.
        /// </summary>
        internal MoreOptionToolbarLayout ViewModeOptionsLayout
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or sets the PageSizeListView in Desktop.
        /// </summary>
        internal PageSizeListView PageSizeListView
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or sets the layout for pagesize listview in Desktop.
        /// </summary>
        internal MoreOptionToolbarLayout PageSizeListViewLayout
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or sets the layout for Sticky Note Icon list View in Desktop.
        /// </summary>
        internal MoreOptionToolbarLayout StickyNoteIconListViewLayout
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or sets the Sticky Note Icon list View in Desktop.
        /// </summary>
        internal StickyNoteIconListView StickyNoteIconListView
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the text markup icon list view.
        /// </summary>
        internal TextMarkupAnnotationListView TextMarkupAnnotationListView
        {
            get;
            set;
        }

        /// <summary>
        ///  Gets or sets the layout for text markup annotation icon list View in Desktop.
        /// </summary>
        internal MoreOptionToolbarLayout TextMarkupListViewLayout
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the font size list view.
        /// </summary>
        internal FontSizeListView FontSizeListView
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the font size list active in desktop platform.
        /// </summary>
        internal MoreOptionToolbarLayout FontSizeListViewLayout
        {
            get;
            set;
        }

        internal MoreOptionToolbarLayout RedactionLayout
        {
            set;
            get;
        }

        internal Grid RedactionOverlay
        {
            set;
            get;
        }
        internal Grid RedactionPageDialogOverlay
        {
            set;
            get;
        }
        internal Grid DesktopContentGrid
        {
            set;
            get;
        }
        internal Grid SidePanelHostGrid
        {
            set;
            get;
        }
        internal RedactionDialog RedactionDialog
        {
            set;
            get;
        }

        internal RedactionPageDialog RedactionPageDialog
        {
            set;
            get;
        }
        internal MoreOptionToolbarLayout RedactionPageDialogLayout
        {
            set;
            get;
        }

        internal RedactionDialogMobile RedactionDialogMobile
        {
            get;
            set;
        }
        internal Border RedactionDialogMobileLayout
        {
            get;
            set;
        }

        internal StickyNoteDialog StickyNoteDialog
        {
            get;
            set;
        }

        internal RedactionApplyWarningDialog RedactionApplyWarningDialog
        {
            get;
            set;
        }
        internal SecondaryAnnotationToolbarViewModel SecondaryAnnotationToolbarViewModel { get; set; } = new SecondaryAnnotationToolbarViewModel();


        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the flatten options.
        /// </summary>
        private FlattenOptions? flattenOptions = FlattenOptions.None;

        /// <summary>
        /// Gets or sets the backup annotations.
        /// </summary>
        internal List<Annotation> BackupAnnotations { get; set; } = new List<Annotation>();

        #endregion
        #endregion
        /// <summary>
        /// Stores the last active pane's row index, assigned when the thumbnails ZoomIn button is pressed.
        /// </summary>
        internal int LastIndex;

        #region Public Properties

        /// <summary>
        /// Represents collection of toolbar settings.
        /// </summary>
        public ToolbarCollection Toolbars { get; } = new ToolbarCollection();

        /// <summary>
        /// Gets or sets the value indicating whether to navigate to the specified page number. The default value is <c>true</c>.
        /// </summary>
        public bool EnablePageNavigationDialog { get; set; } = true;

        /// <summary>
        /// Gets or sets the digital signature settings of the PDF viewer.
        /// </summary>
        public DigitalSignatureSettings DigitalSignatureSettings { get; set; } = new DigitalSignatureSettings();


        /// <summary>
        /// Gets or sets the annotation-related settings for the PDF viewer.
        /// </summary>
        /// <remarks>
        /// This property allows configuration of annotation settings such as dialog settings for annotations.
        /// </remarks>
        public AnnotationSettings AnnotationSettings { get; private set; } = new AnnotationSettings();

        #endregion

        #region Constructor

        /// <summary>
        ///  Initializes a new instance of the <see cref="SfPdfViewer"/> class. This constructor is used to create a new instance of the PDF viewer control.
        /// </summary>
        [RequiresUnreferencedCode("The SfPdfViewer Constructor is not trim compatible")]
        public SfPdfViewer()
        {

            TelemetryHelper.LogTelemetry(typeof(SfPdfViewer), typeof(SfPdfViewer), TelemetryComponentName.Viewer, false, "", "PDFViewerSDK");

            InitializeComponent();
            previousDeviceOrientation = DeviceDisplay.MainDisplayInfo.Orientation;
            LicenseHelper.ValidateLicense(this, platforms: LicensingPlatform.Windows);
            LocalizationResourceAccessor.InitializeDefaultResource("Syncfusion.Maui.PdfViewer.Resources.SfPdfViewer");
            this.AddTouchListener(this);

            if (ScrollViewGridDesktop != null)
            {
                ScrollViewGridDesktop.SizeChanged += ScrollViewGridDesktop_SizeChanged;
            }

            // Release the PDF-specific resources (document, loaded pages, annotations loader, dialogs)
            // when the handler is detached from the control.
            HandlerChanged += SfPdfViewer_HandlerChanged;

            annotationsLoader = new AnnotationsLoader();
        }

        /// <summary>
        /// Synchronizes the bindable <see cref="IsSignaturePanelVisible"/> with the panel state after DigitalSignatureSettings.IsSignaturePanelVisible changes.
        /// </summary>
        /// <param name="isVisible">The new visibility.</param>
        private void OnDigitalSignaturePanelVisibilityChanged(bool isVisible)
        {

            if (m_isSyncingSignaturePanelVisibility)
            {
                return;
            }

            m_isSyncingSignaturePanelVisibility = true;
            try
            {
                if ((bool)GetValue(IsSignaturePanelVisibleProperty) != isVisible)
                {
                    SetValue(IsSignaturePanelVisibleProperty, isVisible);
                }
            }
            finally
            {
                m_isSyncingSignaturePanelVisibility = false;
            }
        }
        /// <summary>
        /// Handles the viewport resize for desktop by propagating the new size to <see cref="SinglePageViewContainer"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arg.</param>
        private void ScrollViewGridDesktop_SizeChanged(object sender, EventArgs e)
        {
            if (sender is not ScrollableViewContainer scrollViewContainer || 
                scrollViewContainer.Width <= 0 || 
                scrollViewContainer.Height <= 0)
            {
                return;
            }
                
            SinglePageViewContainer?.PdfViewerSizeAllocated(scrollViewContainer.Width, scrollViewContainer.Height);

            if(m_isDocumentLoaded && PageLayoutMode == PageLayoutMode.Single && (ZoomMode == ZoomMode.FitToWidth || ZoomMode == ZoomMode.FitToPage))
                AdjustZoomForZoomMode(ZoomMode);
        }

        /// <summary>
        /// Handles property change events for the thumbnail pane view, specifically when its width is updated.
        /// </summary>
        private void ThumbnailPaneView_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(Microsoft.Maui.Controls.View.WidthRequest))
                return;
            if (sender is not ThumbnailPaneView thumbnailPaneView || thumbnailPaneView.WidthRequest <= 0)
                return;
            if (SidePanelHostGrid?.IsVisible != true)
                return;

            SetSidePanelHostWidth(thumbnailPaneView.WidthRequest);

            if (!m_isDocumentLoaded && PageLayoutMode == PageLayoutMode.Single && (ZoomMode == ZoomMode.FitToWidth || ZoomMode == ZoomMode.FitToPage))
                return;
            DispatcherUtils.Dispatch(this, () =>
            {
                if (ScrollViewGridDesktop is null || ScrollViewGridDesktop.Width <= 0 || ScrollViewGridDesktop.Height <= 0)
                    return;

                SinglePageViewContainer?.PdfViewerSizeAllocated(ScrollViewGridDesktop.Width, ScrollViewGridDesktop.Height);
                AdjustZoomForZoomMode(ZoomMode);
            });
        }
        #endregion

        private void SfPdfViewer_HandlerChanged(object? sender, EventArgs e)
        {
            if (Handler == null)
            {
                CloseAllDialogs();
                DispatcherUtils.Dispatch(this, CleanupResources);
            }
        }

        #region Cleaning
        /// <summary>
        /// Cleanup method for to-release every initialized resource.
        /// </summary>
        private void CleanupResources()
        {
            // Clear the visibility relay before cleanup so changes raised during teardown are not forwarded.
            if (DigitalSignatureSettings != null)
            {
                DigitalSignatureSettings.SignaturePanelVisibilityChanged = null;
            }
            CleanupAnnotationsLoader();
            CleanupManagers();
            CleanupViews();
            CleanupScrollView();
            CleanupToolbars();
            CleanupMobileSpecificComponents();
            CleanupDesktopComponents();
            CleanupListViews();
            CleanupSignatureOverlay();
            CleanupRedactionWarningDialog();
            CleanupStampAndOutlineComponents();
            CleanupDigitalSignatureDialogs();
            CleanupChildrenAndVariables();
        }

        private void CleanupAnnotationsLoader()
        {
            if (annotationsLoader != null)
            {
                UnsubscribeAnnotationsLoaderEvents();
                annotationsLoader.Dispose();
                annotationsLoader = null;
                isAnnotationLoaderInitialized = false;
            }
        }
        #endregion
    }
}
