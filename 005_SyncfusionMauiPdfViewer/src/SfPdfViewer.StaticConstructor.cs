/*
 * Registers the viewer's bindable properties when the type is first used: theme colors for the
 * toolbars, list views, context menus, sliders, toasts and tooltips, and the properties that drive
 * behavior, such as zoom, page number, document source, panel visibility and interaction modes.
 * Each BindableProperty.Create call fixes the property name, value type, declaring type, default
 * value and default binding mode, and many also attach a change callback or a coercion callback.
 * The callbacks it names run later, against each viewer instance whose value is set. Only the
 * static constructor assigns the property fields, so the instance accessors can read them.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Themes;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a control that displays PDF document.
    /// </summary>
    public partial class SfPdfViewer : SfView, ITouchListener, IThemeElement
    {
        #region  Constructor
       
        /// <summary>
        /// Runs once per app domain, before the first instance is created or any static member is
        /// used. Every line assigns a separate static field, so adding a property means adding one
        /// line here plus the matching accessor.
        /// </summary>
        static SfPdfViewer()
        {
            // Theme color properties take a Color, use OneWay as the default binding direction and
            // have no change callback. Setting one only stores the value, and the parts of the
            // viewer that read it pick it up.
            ControlBackgroundColorProperty = BindableProperty.Create("ControlBackgroundColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#FFE7E0EC"), BindingMode.OneWay);
            ToolbarDesktopBackgroundColorProperty = BindableProperty.Create("ToolbarDesktopBackgroundColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#F7F2FB"), BindingMode.OneWay);
            ToolbarDesktopTextColorProperty = BindableProperty.Create("ToolbarDesktopTextColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#49454F"), BindingMode.OneWay);
            ToolbarBorderColorProperty = BindableProperty.Create("ToolbarBorderColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#CAC4D0"), BindingMode.OneWay);
            PrimaryToolbarViewDesktopEntryViewBackgroundColorProperty = BindableProperty.Create("PrimaryToolbarViewDesktopEntryViewBackgroundColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#F7F2FB"), BindingMode.OneWay);
            // Unlike its neighbors, the default here comes from PrimaryForegroundColor rather than
            // a literal. That value must already hold a string Color.FromArgb can parse when this
            // line runs, or the type initializer fails.
            PrimaryToolbarViewDesktopEntryViewTextColorProperty = BindableProperty.Create("PrimaryToolbarViewDesktopEntryViewTextColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb(PrimaryForegroundColor), BindingMode.OneWay);
            PrimaryToolbarViewDesktopEntryViewFocusedColorProperty = BindableProperty.Create("PrimaryToolbarViewDesktopEntryViewFocusedColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#6750A4"), BindingMode.OneWay);
            PrimaryToolbarViewDesktopEntryViewUnFocusedColorProperty = BindableProperty.Create("PrimaryToolbarViewDesktopEntryViewUnFocusedColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#49454F"), BindingMode.OneWay);
            PrimaryToolbarViewDesktopSeparatorColorProperty = BindableProperty.Create("PrimaryToolbarViewDesktopSeparatorColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#CAC4D0"), BindingMode.OneWay);
            StampContextMenuSeparatorColorProperty = BindableProperty.Create("StampContextMenuSeparatorColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#CAC4D0"), BindingMode.OneWay);
            PrimaryToolbarViewEntryViewStrokeColorProperty = BindableProperty.Create("PrimaryToolbarViewEntryViewStrokeColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#49454F"), BindingMode.OneWay);
            ViewModeOptionBackgroundColorProperty = BindableProperty.Create("ViewModeOptionBackgroundColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#EEE8F4"), BindingMode.OneWay);
            ViewModeOptionTextColorProperty = BindableProperty.Create("ViewModeOptionTextColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#49454F"), BindingMode.OneWay);
            // Eight-digit hex strings passed to Color.FromArgb carry an alpha pair first, so these
            // hover and pressed defaults are translucent overlays. The six-digit strings elsewhere
            // in this constructor give fully opaque colors.
            ViewModeOptionHoverColorProperty = BindableProperty.Create("ViewModeOptionHoverColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#141C1B1F"), BindingMode.OneWay);
            ViewModeOptionPressedColorProperty = BindableProperty.Create("ViewModeOptionPressedColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#1C1B1F1F"), BindingMode.OneWay);
            TextMarkupAnnotationListViewBackgroundColorProperty = BindableProperty.Create("TextMarkupAnnotationListViewBackgroundColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#EEE8F4"), BindingMode.OneWay);
            TextMarkupAnnotationListViewTextColorProperty = BindableProperty.Create("TextMarkupAnnotationListViewTextColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#49454F"), BindingMode.OneWay);
            TextMarkupAnnotationListViewHoverColorProperty = BindableProperty.Create("TextMarkupAnnotationListViewHoverColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#141C1B1F"), BindingMode.OneWay);
            TextMarkupAnnotationListViewPressedColorProperty = BindableProperty.Create("TextMarkupAnnotationListViewPressedColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#EADDFF"), BindingMode.OneWay);
            ShapeAnnotationListViewBackgroundColorProperty = BindableProperty.Create("ShapeAnnotationListViewBackgroundColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#EEE8F4"), BindingMode.OneWay);
            ShapeAnnotationListViewTextColorProperty = BindableProperty.Create("ShapeAnnotationListViewTextColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#49454F"), BindingMode.OneWay);
            ShapeAnnotationListViewHoverColorProperty = BindableProperty.Create("ShapeAnnotationListViewHoverColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#141C1B1F"), BindingMode.OneWay);
            ShapeAnnotationListViewPressedColorProperty = BindableProperty.Create("ShapeAnnotationListViewPressedColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#EADDFF"), BindingMode.OneWay);
            DesktopToolbarStrokeSliderActiveFillColorProperty = BindableProperty.Create("DesktopToolbarStrokeSliderActiveFillColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#6750A4"), BindingMode.OneWay);
            DesktopToolbarStrokeSliderInActiveFillColorProperty = BindableProperty.Create("DesktopToolbarStrokeSliderInActiveFillColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#1F000000"), BindingMode.OneWay);
            DesktopToolbarStrokeSliderThumbStyleColorProperty = BindableProperty.Create("DesktopToolbarStrokeSliderThumbStyleColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#6750A4"), BindingMode.OneWay);
            DesktopToolbarStrokeSliderThumbOverlayStyleColorProperty = BindableProperty.Create("DesktopToolbarStrokeSliderThumbOverlayStyleColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#DFD8F7"), BindingMode.OneWay);
            // The integer overload of FromRgba takes components from 0 to 255. An alpha of 31
            // gives about 31/255 ≈ 0.12 opacity, and the hovered value on the next line, 20, gives
            // about 0.08. Pressed is therefore the same tint as hover, only more opaque.
            DesktopToolbarIconIsPressedColorProperty = BindableProperty.Create("DesktopToolbarIconIsPressedColor", typeof(Color), typeof(SfPdfViewer), Color.FromRgba(73, 69, 79, 31), BindingMode.OneWay);
            DesktopToolbarIconIsHoveredColorProperty = BindableProperty.Create("DesktopToolbarIconIsHoveredColor", typeof(Color), typeof(SfPdfViewer), Color.FromRgba(73, 69, 79, 20), BindingMode.OneWay);
            StampContextMenuBackgroundColorProperty = BindableProperty.Create("StampContextMenuBackgroundColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#EEE8F4"), BindingMode.OneWay);
            StampContextMenuIsPressedColorProperty = BindableProperty.Create("StampContextMenuIsPressedColor", typeof(Color), typeof(SfPdfViewer), Color.FromRgba(73, 69, 79, 31), BindingMode.OneWay);
            StampContextMenuIsHoveredColorProperty = BindableProperty.Create("StampContextMenuIsHoveredColor", typeof(Color), typeof(SfPdfViewer), Color.FromRgba(73, 69, 79, 20), BindingMode.OneWay);
            PageSizeListViewBackgroundColorProperty = BindableProperty.Create("PageSizeListViewBackgroundColor", typeof(Color), typeof(PageSizeListView), Color.FromArgb("#EEE8F4"), BindingMode.OneWay);
            PageSizeListViewTextColorProperty = BindableProperty.Create("PageSizeListViewTextColor", typeof(Color), typeof(PageSizeListView), Color.FromArgb("#49454F"), BindingMode.OneWay);
            PageSizeListViewHoverColorProperty = BindableProperty.Create("PageSizeListViewHoverColor", typeof(Color), typeof(PageSizeListView), Color.FromArgb("#141C1B1F"), BindingMode.OneWay);
            PageSizeListViewPressedColorProperty = BindableProperty.Create("PageSizeListViewPressedColor", typeof(Color), typeof(PageSizeListView), Color.FromArgb("#EADDFF"), BindingMode.OneWay);
            // The sticky note icon list uses the same background, text, hover and pressed defaults
            // as the text markup and shape annotation lists above.
            StickyNoteIconListViewBackgroundColorProperty = BindableProperty.Create("StickyNoteIconListViewBackgroundColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#EEE8F4"), BindingMode.OneWay);
            StickyNoteIconListViewTextColorProperty = BindableProperty.Create("StickyNoteIconListViewTextColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#49454F"), BindingMode.OneWay);
            StickyNoteIconListViewHoverColorProperty = BindableProperty.Create("StickyNoteIconListViewHoverColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#141C1B1F"), BindingMode.OneWay);
            StickyNoteIconListViewPressedColorProperty = BindableProperty.Create("StickyNoteIconListViewPressedColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#EADDFF"), BindingMode.OneWay);
            // The mobile toolbar icon states repeat the desktop pair: the same RGB with alpha 31
            // when pressed and 20 when hovered.
            MobileToolbarIconIsPressedColorProperty = BindableProperty.Create("MobileToolbarIconIsPressedColor", typeof(Color), typeof(SfPdfViewer), Color.FromRgba(73, 69, 79, 31), BindingMode.OneWay);
            MobileToolbarIconIsHoveredColorProperty = BindableProperty.Create("MobileToolbarIconIsHoveredColor", typeof(Color), typeof(SfPdfViewer), Color.FromRgba(73, 69, 79, 20), BindingMode.OneWay);
            MobileToolbarBackgroundColorProperty = BindableProperty.Create("MobileToolbarBackgroundColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#F7F2FB"), BindingMode.OneWay);
            MobileSearchBusyIndicatorColorProperty = BindableProperty.Create("MobileSearchBusyIndicatorColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#6750A4"), BindingMode.OneWay);
            MobileSeparatorColorProperty = BindableProperty.Create("MobileSeparatorColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#CAC4D0"), BindingMode.OneWay);
            ToastBackgroundColorProperty = BindableProperty.Create("ToastBackgroundColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#313033"), BindingMode.OneWay);
            ToastTextColorProperty = BindableProperty.Create("ToastTextColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#F4EFF4"), BindingMode.OneWay);
            MobileToolbarTextColorProperty = BindableProperty.Create("MobileToolbarTextColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#49454F"), BindingMode.OneWay);
            MobileToolbarSliderActiveFillColorProperty = BindableProperty.Create("MobileToolbarSliderActiveFillColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#6750A4"), BindingMode.OneWay);
            MobileToolbarSliderInActiveFillColorProperty = BindableProperty.Create("MobileToolbarSliderInActiveFillColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#1F000000"), BindingMode.OneWay);
            MobileToolbarSliderThumbStyleColorProperty = BindableProperty.Create("MobileToolbarSliderThumbStyleColor", typeof(Color), typeof(SfPdfViewer), Color.FromArgb("#6750A4"), BindingMode.OneWay);
            PageLayoutModeSelectionColorProperty = BindableProperty.Create("PageLayoutModeSelectionColor", typeof(Color), typeof(SfPdfViewer), Color.FromRgba(73, 69, 79, 31), BindingMode.OneWay);
            // An alpha of 255 makes this default fully opaque, unlike the overlay colors built
            // with FromRgba above.
            ScrollableIndicatorColorProperty = BindableProperty.Create("ScrollableIndicatorColor", typeof(Color), typeof(SfPdfViewer), Color.FromRgba(247, 242, 251, 255), BindingMode.OneWay);
            // The tooltip defaults use the named Colors.Black and Colors.White instead of hex
            // strings.
            TooltipBackgroundProperty = BindableProperty.Create("TooltipBackground", typeof(Color), typeof(SfPdfViewer), Colors.Black, BindingMode.OneWay);
            TooltipTextColorProperty = BindableProperty.Create("TooltipTextColor", typeof(Color), typeof(SfPdfViewer), Colors.White, BindingMode.OneWay);
            // The d suffix makes the default a double, matching the double value type declared for
            // this property.
            TooltipTextSizeProperty = BindableProperty.Create("TooltipTextSize", typeof(double), typeof(SfPdfViewer), 12.0d, BindingMode.OneWay);
            // This group of flags binds TwoWay by default, so when the control changes one of
            // these values itself, a binding that sets no explicit mode writes it back to its
            // source. The null argument is the validation callback, which is left out. The last
            // argument runs after the stored value changes.
            EnableLiquidGlassEffectProperty = BindableProperty.Create("EnableLiquidGlassEffect", typeof(bool), typeof(SfPdfViewer), false, BindingMode.TwoWay, null, OnIsLiquidGlassEffectEnabledChanged);
            IsOutlineViewVisibleProperty = BindableProperty.Create("IsOutlineViewVisible", typeof(bool), typeof(SfPdfViewer), false, BindingMode.TwoWay, null, OnIsOutlineViewVisibleChanged);
            IsThumbnailViewVisibleProperty = BindableProperty.Create("IsThumbnailViewVisible", typeof(bool), typeof(SfPdfViewer), false, BindingMode.TwoWay, null, OnIsThumbnailViewVisibleChanged);
            IsCommentsPanelVisibleProperty = BindableProperty.Create("IsCommentsPanelVisible", typeof(bool), typeof(SfPdfViewer), false, BindingMode.TwoWay, null, OnIsCommentsPanelVisibleChanged);
            IsSignaturePanelVisibleProperty = BindableProperty.Create("IsSignaturePanelVisible", typeof(bool), typeof(SfPdfViewer), false, BindingMode.TwoWay, null, OnIsSignaturePanelVisibleChanged);
            // The toolbars are shown by default, while each panel flag above starts hidden with
            // false.
            ShowToolbarsProperty = BindableProperty.Create("ShowToolbars", typeof(bool), typeof(SfPdfViewer), true, BindingMode.TwoWay, null, ShowToolbarsPropertyChanged);
            // The arguments are, in order: no validation, the changed callback, no changing
            // callback, then CoerceMinZoom. The coercion runs on each value assigned through the
            // property before it is stored, and OnMinZoomChanged fires only if the stored value
            // then differs from the old one.
            MinZoomFactorProperty = BindableProperty.Create("MinZoomFactor", typeof(double), typeof(SfPdfViewer), 0.25, BindingMode.OneWay, null, OnMinZoomChanged, null, CoerceMinZoom);
            // The value type is nullable, so null is an accepted value. The boxed 4.0d default
            // fits double?. With the defaults, the zoom range is 0.25 to 4.0, and the ZoomFactor
            // default of 1.0 lies inside it.
            MaxZoomFactorProperty = BindableProperty.Create("MaxZoomFactor", typeof(double?), typeof(SfPdfViewer), 4.0d, BindingMode.OneWay, null, OnMaxZoomChanged, null, CoerceMaxZoom);
            // CoerceZoom sees every assigned zoom value before it is stored, and OnZoomChanged
            // reacts only to the coerced result.
            ZoomFactorProperty = BindableProperty.Create("ZoomFactor", typeof(double), typeof(SfPdfViewer), 1.0d, BindingMode.OneWay, null, OnZoomChanged, null, CoerceZoom);
            // The default of 0 is the value before anything sets the page. OnPageNumberChanged
            // reacts to later assignments.
            PageNumberProperty = BindableProperty.Create("PageNumber", typeof(int), typeof(SfPdfViewer), 0, BindingMode.OneWay, null, OnPageNumberChanged);
            // No callback is attached, so assigning PageCount only stores the number and triggers
            // no viewer logic through this property.
            PageCountProperty = BindableProperty.Create("PageCount", typeof(int), typeof(SfPdfViewer), 0, BindingMode.OneWay);
            // Typed as object, so the property accepts a value of any type. The null default means
            // no document is set until one is assigned, and OnDocumentSourceChanged handles each
            // new value.
            DocumentSourceProperty = BindableProperty.Create("DocumentSource", typeof(object), typeof(SfPdfViewer), null, BindingMode.OneWay, null, OnDocumentSourceChanged);
            // The default is AnnotationMode.None, and OnAnnotationModeChanged runs when the stored
            // mode changes.
            AnnotationModeProperty = BindableProperty.Create("AnnotationMode", typeof(AnnotationMode), typeof(SfPdfViewer), AnnotationMode.None, BindingMode.OneWay, null, OnAnnotationModeChanged);
            // Both offsets are nullable doubles with no change callback. Assigning them through
            // these properties stores the value without running a handler registered here.
            VerticalOffsetProperty = BindableProperty.Create("VerticalOffset", typeof(double?), typeof(SfPdfViewer), 0.0d, BindingMode.OneWay);
            HorizontalOffsetProperty = BindableProperty.Create("HorizontalOffset", typeof(double?), typeof(SfPdfViewer), 0.0d, BindingMode.OneWay);
            // The extents start at 0.0 and have no callbacks.
            ExtentHeightProperty = BindableProperty.Create("ExtentHeight", typeof(double), typeof(SfPdfViewer), 0.0d, BindingMode.OneWay);
            ExtentWidthProperty = BindableProperty.Create("ExtentWidth", typeof(double), typeof(SfPdfViewer), 0.0d, BindingMode.OneWay);
            // These navigation and scroll-head switches default to enabled, each with its own
            // change callback.
            ShowScrollHeadProperty = BindableProperty.Create("ShowScrollHead", typeof(bool), typeof(SfPdfViewer), true, BindingMode.OneWay, null, OnShowScrollHeadPropertyChanged);
            EnableDocumentLinkNavigationProperty = BindableProperty.Create("EnableDocumentLinkNavigation", typeof(bool), typeof(SfPdfViewer), true, BindingMode.OneWay, null, OnEnableDocumentLinkAnnotationPropertyChanged);
            EnableHyperlinkNavigationProperty = BindableProperty.Create("EnableHyperlinkNavigation", typeof(bool), typeof(SfPdfViewer), true, BindingMode.OneWay, null, OnEnableHyperlinkNavigationPropertyChanged);
            // The TextSearchSettings instance created here is the single default object for every
            // viewer that does not assign its own, so changes made to the default object are seen
            // by all of those viewers. The next line creates TextSelectionSettings the same way,
            // and neither passes a binding mode, so both use the OneWay default of Create.
            TextSearchSettingsProperty = BindableProperty.Create("TextSearchSettings", typeof(TextSearchSettings), typeof(SfPdfViewer), new TextSearchSettings());
            TextSelectionSettingsProperty = BindableProperty.Create("TextSelectionSettings", typeof(TextSelectionSettings), typeof(SfPdfViewer), new TextSelectionSettings());
            // Text selection and double-tap zoom default to enabled, and each change runs its own
            // callback.
            EnableTextSelectionProperty = BindableProperty.Create("EnableTextSelection", typeof(bool), typeof(SfPdfViewer), true, BindingMode.OneWay, null, OnEnableTextSelectionPropertyChanged);
            AllowDoubleTapZoomProperty = BindableProperty.Create("AllowDoubleTapZoom", typeof(bool), typeof(SfPdfViewer), true, BindingMode.OneWay, null, OnAllowDoubleTapZoomChanged);
            // Continuous layout and the default zoom mode are the starting values.
            // OnPageLayoutModeChanged and OnZoomModeChanged react when either value changes.
            PageLayoutModeProperty = BindableProperty.Create("PageLayoutMode", typeof(PageLayoutMode), typeof(SfPdfViewer), PageLayoutMode.Continuous, BindingMode.OneWay, null, OnPageLayoutModeChanged);
            ZoomModeProperty = BindableProperty.Create("ZoomMode", typeof(ZoomMode), typeof(SfPdfViewer), ZoomMode.Default, BindingMode.OneWay, null, OnZoomModeChanged);
            // The object initializer sets PrintQuality to Default on the shared default
            // PrintSettings instance. Like the settings objects above, this one instance is the
            // default for every viewer that does not supply its own.
            PrintSettingsProperty = BindableProperty.Create("PrintSettings", typeof(PrintSettings), typeof(SfPdfViewer), new PrintSettings { PrintQuality = PrintQuality.Default });
            // The default is RedactionMode.None, and changes go to OnRedactionModeChanged.
            RedactionModeProperty = BindableProperty.Create("RedactionMode", typeof(RedactionMode), typeof(SfPdfViewer), RedactionMode.None, BindingMode.OneWay, null, OnRedactionModeChanged);
            // OverscanCount starts at 1, and OnOverscanCountChanged runs when a different count is
            // stored.
            OverscanCountProperty = BindableProperty.Create("OverscanCount", typeof(int), typeof(SfPdfViewer), 1, BindingMode.OneWay, null, OnOverscanCountChanged);
            // Keeping zoom across page changes is off by default, while editing form fields on the
            // next line is on by default.
            PersistZoomOnPageChangeProperty = BindableProperty.Create("PersistZoomOnPageChange", typeof(bool), typeof(SfPdfViewer), false, BindingMode.OneWay, null, OnPersistZoomOnPageChanged);
            AllowEditFormFieldsProperty = BindableProperty.Create("AllowEditFormFields", typeof(bool), typeof(SfPdfViewer), true, BindingMode.OneWay, null, OnAllowEditFormFieldsChanged);
            // No callback is attached, so setting this flag only records the value and starts no
            // other work through this property.
            IsDocumentModifiedProperty = BindableProperty.Create("IsDocumentModified", typeof(bool), typeof(SfPdfViewer), false, BindingMode.OneWay);
        }
       #endregion
    }
}
