/*
 * Builds the PDF viewer's side panel, which has two tabs: the document outline as an expandable
 * tree, and a list of custom bookmarks with rename and delete actions, plus a floating add button.
 * The host passes the outline root to PopulateInitialBookmarks. It passes its bookmark collection
 * to AssignCustomBookmarkCollection and then calls PopulateCustomBookmarks. The view wraps each
 * item in a binding context and hands those lists to two list views. Expanding an outline node
 * inserts its children into the flat list after it, and collapsing removes the deeper rows that
 * follow. Custom bookmark actions use selectedCutomBookmarkIndex, which indexes both the source
 * collection and the binding list, so both lists must keep the same order. Taps and additions are
 * reported through events, and Close takes the view out of its ScrollableViewContainer parent.
 */
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.TabView;
using Syncfusion.Maui.Themes;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Lists;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using PropertyChangingEventArgs = Microsoft.Maui.Controls.PropertyChangingEventArgs;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A view that displays a list of chapters, or bookmarks, in a hierarchical structure.
    /// </summary>
    internal class OutlineView : SfView, IThemeElement
    {
        #region Fields

        /// <summary>
        /// The list of bookmarks.
        /// </summary>
        private ObservableCollection<BookmarkPaneBindingContext>? currentListElements;

        /// <summary>
        /// The list of custom bookmarks.
        /// </summary>
        private ObservableCollection<CustomBookmarkBindingContext>? currentCustomBookmarBindingList;

        /// <summary>
        /// Custom bookmarks collection.
        /// </summary>
        private ObservableCollection<Bookmark>? customBookmarksElements;

        /// <summary>
        /// Overlay container.
        /// </summary>
        private Grid overlayContainer;

        /// <summary>
        /// The OutlineView container.
        /// </summary>
        private CustomGrid outlineContainer;
        /// <summary>
        /// TabView Container
        /// </summary>
        private Grid tabViewContainer;

        /// <summary>
        /// Displayed when no bookmarks are available.
        /// </summary>
        private Label noBookmarksLabel;

        /// <summary>
        /// Displayed when no custom bookmarks are available.
        /// </summary>
        private Label noCustomBookmarksLabel;

        /// <summary>
        /// Holds the multiple data templates to display items in a list.
        /// </summary>
        private SfListView listView;

        /// <summary>
        /// Holds the multiple data templates to display items in a list.
        /// </summary>
        private SfListView customBookmarkListView;

        /// <summary>
        /// View the content in the panel.
        /// </summary>
        private SfTabView tabView;

        /// <summary>
        /// List of tab.
        /// </summary>
        private TabItemCollection? tabItems;

        /// <summary>
        /// Add the custom bookmark.
        /// </summary>
        private Button addCustomBookmarkButton;
        /// <summary>
        /// The CustomBorder EditMenu.
        /// </summary>
        private CustomBorder editMenu;

        /// <summary>
        /// The indicates the index of the custom bookmark.
        /// </summary>
        private int selectedCutomBookmarkIndex = -1;

        /// <summary>
        /// Store the Current Entry.
        /// </summary>
        private CustomBookmarkEditEntry currentRenameEntry;

        /// <summary>
        /// Text to display in AddCustomBoomark button.
        /// </summary>
        private string customBookmarkText = SfPdfViewerResources.GetLocalizedString("AddBookmark") ?? "Add bookmark";
        /// <summary>
        /// Converter used to indicate the RTL Flow Direction
        /// </summary>
        private FlowDirectionToRotationConverter? flowDirectionToRotationConverter;
        /// <summary>
        /// Converter to indicate the collapsed and expanded state.
        /// </summary>
        private OutlineElementExpandIconConverter? outlineElementExpandIconConverter;
        /// <summary>
        /// Converter used te margin for the outline elements.
        /// </summary>
        private OutlineElementMarginConverter? outlineElementMarginConverter;
        /// <summary>
        /// Converter used to indicate the padding for the outline elements.
        /// </summary>
        private OutlineElementPaddingConverter? outlineElementPaddingConverter;
        /// <summary>
        /// Converter used to indicate the icon color for the add custom bookmark button.
        /// </summary>
        private OutlineElementCustomBookmarkIconConverter? outlineElementCustomBookmarkIconConverter;
        /// <summary>
        /// Indicates the custom bookmarkList view vertical scroll position.
        /// </summary>
        private VisualContainer? customBookmarkListViewVisualContainer;

        /// <summary>
        /// Disables the state of the floating button.
        /// </summary>
        private Microsoft.Maui.Controls.Border? floatingButtonDisableState;
        /// <summary>
        /// Indicates the SfPdfViewer Control.
        /// </summary>
        private SfPdfViewer? pdfViewer;

        /// <summary>
        /// Indicates the current page number.
        /// </summary>
        private int currentPageNumber { get; set; }
        /// <summary>
        /// Indicates the CustomBookmarkListView's vertical scroll position.
        /// </summary>
        private int customBookmarkListViewScrollY { get; set; }

        /// <summary>
        /// Store the selected More option.
        /// </summary>
        private MaterialIconButton? selectedMoreMenu;
        /// <summary>
        /// The style of the outline list view items.
        /// </summary>
        private Style? listViewItemStyle;

        /// <summary>
        /// ListView to Edit Menu.
        /// </summary>
        private SfListView? editListItem;
        #endregion

        #region Bindable Properties

        /// <summary>
        /// The bindable property for <see cref="OutlineHoverColor"/>.
        /// </summary>
        internal Color OutlineHoverColor
        {
            // Read when CreateOutlineListView builds the shared row style. The current color is
            // copied into the PointerOver setter at that moment, so later changes to this property
            // do not reach that style.
            get { return (Color)GetValue(OutlineHoverColorProperty); }
            set { SetValue(OutlineHoverColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineTitleLabelFontSize"/>.
        /// </summary>
        internal double OutlineTitleLabelFontSize
        {
            // Read each time GetListViewItemTemplate creates an outline row, so a new value
            // affects only rows created after the change.
            get { return (double)GetValue(OutlineTitleLabelFontSizeProperty); }
            set { SetValue(OutlineTitleLabelFontSizeProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineTitleLabelTextColor"/>.
        /// </summary>
        internal Color OutlineTitleLabelTextColor
        {
            // Used for the title text in both row templates, for the rename entry and for its
            // clear button. Every read happens while a row is being created.
            get { return (Color)GetValue(OutlineTitleLabelTextColorProperty); }
            set { SetValue(OutlineTitleLabelTextColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineTabViewContainerBackground"/>.
        /// </summary>
        internal Color OutlineTabViewContainerBackground
        {
            // Read once, when CreateTabViewContainer sets the background of the grid that hosts
            // the tab view.
            get { return (Color)GetValue(OutlineTabViewContainerBackgroundProperty); }
            set { SetValue(OutlineTabViewContainerBackgroundProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineContainerBackgroundColor"/>.
        /// </summary>
        internal Color OutlineContainerBackgroundColor
        {
            // Read by CreateListViewContainer for the panel background, and by each custom
            // bookmark row for the background of its rename input layout.
            get { return (Color)GetValue(OutlineContainerBackgroundColorProperty); }
            set { SetValue(OutlineContainerBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineSeparatorBackgroundColor"/>.
        /// </summary>
        internal Color OutlineSeparatorBackgroundColor
        {
            // Read by CreateTitleBar for the one-pixel separator line under the title row.
            get { return (Color)GetValue(OutlineSeparatorBackgroundColorProperty); }
            set { SetValue(OutlineSeparatorBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineTitleFontSize"/>.
        /// </summary>
        internal double OutlineTitleFontSize
        {
            // Read together with OutlineTitleTextColor by CreateTitleLabel when the title bar is
            // built.
            get { return (double)GetValue(OutlineTitleFontSizeProperty); }
            set { SetValue(OutlineTitleFontSizeProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineTitleTextColor"/>.
        /// </summary>
        internal Color OutlineTitleTextColor
        {
            get { return (Color)GetValue(OutlineTitleTextColorProperty); }
            set { SetValue(OutlineTitleTextColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderFontSize"/>.
        /// </summary>
        internal double OutlineExpanderFontSize
        {
            // The expander properties from here through the pressed border thickness are read
            // together when GetListViewItemTemplate builds the expand button of an outline row.
            get { return (double)GetValue(OutlineExpanderFontSizeProperty); }
            set { SetValue(OutlineExpanderFontSizeProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderIconForegroundColor"/>.
        /// </summary>
        internal Color OutlineExpanderIconForegroundColor
        {
            get { return (Color)GetValue(OutlineExpanderIconForegroundColorProperty); }
            set { SetValue(OutlineExpanderIconForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderHoverIconForegroundColor"/>.
        /// </summary>
        internal Color OutlineExpanderHoverIconForegroundColor
        {
            get { return (Color)GetValue(OutlineExpanderHoverIconForegroundColorProperty); }
            set { SetValue(OutlineExpanderHoverIconForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderPressedIconForegroundColor"/>.
        /// </summary>
        internal Color OutlineExpanderPressedIconForegroundColor
        {
            get { return (Color)GetValue(OutlineExpanderPressedIconForegroundColorProperty); }
            set { SetValue(OutlineExpanderPressedIconForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderCornerRadius"/>.
        /// </summary>
        internal double OutlineExpanderCornerRadius
        {
            // Stored as a double but truncated to int when assigned to the expander's
            // CornerRadius, so a value of 4.7 gives a radius of 4.
            get { return (double)GetValue(OutlineExpanderCornerRadiusProperty); }
            set { SetValue(OutlineExpanderCornerRadiusProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderBackgroundColor"/>.
        /// </summary>
        internal Color OutlineExpanderBackgroundColor
        {
            get { return (Color)GetValue(OutlineExpanderBackgroundColorProperty); }
            set { SetValue(OutlineExpanderBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderHoverBackgroundColor"/>.
        /// </summary>
        internal Color OutlineExpanderHoverBackgroundColor
        {
            get { return (Color)GetValue(OutlineExpanderHoverBackgroundColorProperty); }
            set { SetValue(OutlineExpanderHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderPressedBackgroundColor"/>.
        /// </summary>
        internal Color OutlineExpanderPressedBackgroundColor
        {
            get { return (Color)GetValue(OutlineExpanderPressedBackgroundColorProperty); }
            set { SetValue(OutlineExpanderPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderIconBorderColor"/>.
        /// </summary>
        internal Color OutlineExpanderIconBorderColor
        {
            get { return (Color)GetValue(OutlineExpanderIconBorderColorProperty); }
            set { SetValue(OutlineExpanderIconBorderColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderHoverIconBorderColor"/>.
        /// </summary>
        internal Color OutlineExpanderHoverIconBorderColor
        {
            get { return (Color)GetValue(OutlineExpanderHoverIconBorderColorProperty); }
            set { SetValue(OutlineExpanderHoverIconBorderColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderPressedIconBorderColor"/>.
        /// </summary>
        internal Color OutlineExpanderPressedIconBorderColor
        {
            get { return (Color)GetValue(OutlineExpanderPressedIconBorderColorProperty); }
            set { SetValue(OutlineExpanderPressedIconBorderColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderIconBorderThickness"/>.
        /// </summary>
        internal double OutlineExpanderIconBorderThickness
        {
            get { return (double)GetValue(OutlineExpanderIconBorderThicknessProperty); }
            set { SetValue(OutlineExpanderIconBorderThicknessProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderHoverIconBorderThickness"/>.
        /// </summary>
        internal double OutlineExpanderHoverIconBorderThickness
        {
            get { return (double)GetValue(OutlineExpanderHoverIconBorderThicknessProperty); }
            set { SetValue(OutlineExpanderHoverIconBorderThicknessProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineExpanderPressedIconBorderThickness"/>.
        /// </summary>
        internal double OutlineExpanderPressedIconBorderThickness
        {
            get { return (double)GetValue(OutlineExpanderPressedIconBorderThicknessProperty); }
            set { SetValue(OutlineExpanderPressedIconBorderThicknessProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonBackgroundColor"/>.
        /// </summary>
        internal Color OutlineCloseButtonBackgroundColor
        {
            // The close-button properties from here on are read by CreateBackButton while the
            // title bar is being built.
            get { return (Color)GetValue(OutlineCloseButtonBackgroundColorProperty); }
            set { SetValue(OutlineCloseButtonBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonHoverBackgroundColor"/>.
        /// </summary>
        internal Color OutlineCloseButtonHoverBackgroundColor
        {
            get { return (Color)GetValue(OutlineCloseButtonHoverBackgroundColorProperty); }
            set { SetValue(OutlineCloseButtonHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonPressedBackgroundColor"/>.
        /// </summary>
        internal Color OutlineCloseButtonPressedBackgroundColor
        {
            get { return (Color)GetValue(OutlineCloseButtonPressedBackgroundColorProperty); }
            set { SetValue(OutlineCloseButtonPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonFontSize"/>.
        /// </summary>
        internal double OutlineCloseButtonFontSize
        {
            // CreateBackButton assigns this value first and then sets 18 in both idiom branches,
            // so the final size of the back or close glyph comes from that later assignment.
            get { return (double)GetValue(OutlineCloseButtonFontSizeProperty); }
            set { SetValue(OutlineCloseButtonFontSizeProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonIconBorderColor"/>.
        /// </summary>
        internal Color OutlineCloseButtonIconBorderColor
        {
            get { return (Color)GetValue(OutlineCloseButtonIconBorderColorProperty); }
            set { SetValue(OutlineCloseButtonIconBorderColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonHoverIconBorderColor"/>.
        /// </summary>
        internal Color OutlineCloseButtonHoverIconBorderColor
        {
            get { return (Color)GetValue(OutlineCloseButtonHoverIconBorderColorProperty); }
            set { SetValue(OutlineCloseButtonHoverIconBorderColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonPressedIconBorderColor"/>.
        /// </summary>
        internal Color OutlineCloseButtonPressedIconBorderColor
        {
            get { return (Color)GetValue(OutlineCloseButtonPressedIconBorderColorProperty); }
            set { SetValue(OutlineCloseButtonPressedIconBorderColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonIconBorderThickness"/>.
        /// </summary>
        internal double OutlineCloseButtonIconBorderThickness
        {
            get { return (double)GetValue(OutlineCloseButtonIconBorderThicknessProperty); }
            set { SetValue(OutlineCloseButtonIconBorderThicknessProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonHoverIconBorderThickness"/>.
        /// </summary>
        internal double OutlineCloseButtonHoverIconBorderThickness
        {
            get { return (double)GetValue(OutlineCloseButtonHoverIconBorderThicknessProperty); }
            set { SetValue(OutlineCloseButtonHoverIconBorderThicknessProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonPressedIconBorderThickness"/>.
        /// </summary>
        internal double OutlineCloseButtonPressedIconBorderThickness
        {
            get { return (double)GetValue(OutlineCloseButtonPressedIconBorderThicknessProperty); }
            set { SetValue(OutlineCloseButtonPressedIconBorderThicknessProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonIconForegroundColor"/>.
        /// </summary>
        internal Color OutlineCloseButtonIconForegroundColor
        {
            get { return (Color)GetValue(OutlineCloseButtonIconForegroundColorProperty); }
            set { SetValue(OutlineCloseButtonIconForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonHoverIconForegroundColor"/>.
        /// </summary>
        internal Color OutlineCloseButtonHoverIconForegroundColor
        {
            get { return (Color)GetValue(OutlineCloseButtonHoverIconForegroundColorProperty); }
            set { SetValue(OutlineCloseButtonHoverIconForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineCloseButtonPressedIconForegroundColor"/>.
        /// </summary>
        internal Color OutlineCloseButtonPressedIconForegroundColor
        {
            get { return (Color)GetValue(OutlineCloseButtonPressedIconForegroundColorProperty); }
            set { SetValue(OutlineCloseButtonPressedIconForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkMoreIconNormalForegroundColor"/>.
        /// </summary>
        internal Color BookmarkMoreIconNormalForegroundColor
        {
            // The more-icon colors style the per-row button that opens the edit menu.
            // EditOption_Clicked, RemoveEditMenu and TapGestureRecognizer_Tapped also reapply the
            // normal and pressed backgrounds to set and clear the highlight on the selected row's
            // button.
            get { return (Color)GetValue(BookmarkMoreIconNormalForegroundColorProperty); }
            set { SetValue(BookmarkMoreIconNormalForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkMoreIconHoverForegroundColor"/>.
        /// </summary>
        internal Color BookmarkMoreIconHoverForegroundColor
        {
            get { return (Color)GetValue(BookmarkMoreIconHoverForegroundColorProperty); }
            set { SetValue(BookmarkMoreIconHoverForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkMoreIconPressedForegroundColor"/>.
        /// </summary>
        internal Color BookmarkMoreIconPressedForegroundColor
        {
            get { return (Color)GetValue(BookmarkMoreIconPressedForegroundColorProperty); }
            set { SetValue(BookmarkMoreIconPressedForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkMoreIconNormalBackgroundColor"/>.
        /// </summary>
        internal Color BookmarkMoreIconNormalBackgroundColor
        {
            get { return (Color)GetValue(BookmarkMoreIconNormalBackgroundColorProperty); }
            set { SetValue(BookmarkMoreIconNormalBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkMoreIconHoverBackgroundColor"/>.
        /// </summary>
        internal Color BookmarkMoreIconHoverBackgroundColor
        {
            get { return (Color)GetValue(BookmarkMoreIconHoverBackgroundColorProperty); }
            set { SetValue(BookmarkMoreIconHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkMoreIconPressedBackgroundColor"/>.
        /// </summary>
        internal Color BookmarkMoreIconPressedBackgroundColor
        {
            get { return (Color)GetValue(BookmarkMoreIconPressedBackgroundColorProperty); }
            set { SetValue(BookmarkMoreIconPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkEditMenuItemBackgroundColor"/>.
        /// </summary>
        internal Color BookmarkEditMenuItemBackgroundColor
        {
            // Read by CreateEditMenu for the background of the rename and delete popup.
            get { return (Color)GetValue(BookmarkEditMenuItemBackgroundColorProperty); }
            set { SetValue(BookmarkEditMenuItemBackgroundColorProperty, value); }
        }

        /// <summary>
        ///  The bindable property for <see cref="BookmarkEditMenuItemIconColor"/>.
        /// </summary>
        internal Color BookmarkEditMenuItemIconColor
        {
            get { return (Color)GetValue(BookmarkEditMenuItemIconColorProperty); }
            set { SetValue(BookmarkEditMenuItemIconColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineEditMenuItemHoverBackgroundColor"/>.
        /// </summary>
        internal Color OutlineEditMenuItemHoverBackgroundColor
        {
            // Read by EditMenuItemStyle and copied into the PointerOver setter of each edit menu
            // row as that row is created.
            get { return (Color)GetValue(OutlineEditMenuItemHoverBackgroundColorProperty); }
            set { SetValue(OutlineEditMenuItemHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        ///  The bindable property for <see cref="OutlineNoBookMarkTextColor"/>.
        /// </summary>
        internal Color OutlineNoBookMarkTextColor
        {
            // Read when CreateAndAddNoBookmarkLabel first creates the placeholder for the
            // bookmarks tab. The label is reused afterwards, so later changes to this color do not
            // reach it.
            get { return (Color)GetValue(OutlineNoBookMarkTextColorProperty); }
            set { SetValue(OutlineNoBookMarkTextColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkButtonBackgroundColor"/>.
        /// </summary>
        internal Color BookmarkButtonBackgroundColor
        {
            // Colors of the enabled add button, read once in CreateCustomBookmarkButton.
            get { return (Color)GetValue(BookmarkButtonBackgroundColorProperty); }
            set { SetValue(BookmarkButtonBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkButtonForegroundColor"/>.
        /// </summary>
        internal Color BookmarkButtonForegroundColor
        {
            get { return (Color)GetValue(BookmarkButtonForegroundColorProperty); }
            set { SetValue(BookmarkButtonForegroundColorProperty, value); }
        }
        /// <summary>
        /// The bindable property for <see cref="BookmarkButtonDisableBackgroundColor"/>.
        /// </summary>
        internal Color BookmarkButtonDisableBackgroundColor
        {
            // Colors of the inactive look shown in place of the add button, read once in
            // CreateFloatingButtonDisableState.
            get { return (Color)GetValue(BookmarkButtonDisableBackgroundColorProperty); }
            set { SetValue(BookmarkButtonDisableBackgroundColorProperty, value); }
        }
        /// <summary>
        /// The bindable property for <see cref="BookmarkButtonDisableForegroundColor"/>.
        /// </summary>
        internal Color BookmarkButtonDisableForegroundColor
        {
            get { return (Color)GetValue(BookmarkButtonDisableForegroundColorProperty); }
            set { SetValue(BookmarkButtonDisableForegroundColorProperty, value); }
        }
        /// <summary>
        /// The bindable property for <see cref="BookmarkEditMenuItemTextColor"/>.
        /// </summary>
        internal Color BookmarkEditMenuItemTextColor
        {
            get { return (Color)GetValue(BookmarkEditMenuItemTextColorProperty); }
            set { SetValue(BookmarkEditMenuItemTextColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="OutlineNoOutlineNormalTextColor"/>.
        /// </summary>
        internal Color OutlineNoOutlineNormalTextColor
        {
            // Backed by OutlineNoOutLineNormalTextColorProperty, which is registered under a name
            // string that differs from this property's name. GetValue and SetValue use the field
            // itself, not that string. The value is read when noBookmarksLabel is first created.
            get { return (Color)GetValue(OutlineNoOutLineNormalTextColorProperty); }
            set { SetValue(OutlineNoOutLineNormalTextColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconNormalBackgroundColor"/>.
        /// </summary>
        internal Color BookmarkRenameCloseIconNormalBackgroundColor
        {
            // The rename-close colors style the clear button that sits as the trailing view of
            // each row's rename input.
            get { return (Color)GetValue(BookmarkRenameCloseIconNormalBackgroundColorProperty); }
            set { SetValue(BookmarkRenameCloseIconNormalBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconHoverBackgroundColor"/>.
        /// </summary>
        internal Color BookmarkRenameCloseIconHoverBackgroundColor
        {
            get { return (Color)GetValue(BookmarkRenameCloseIconHoverBackgroundColorProperty); }
            set { SetValue(BookmarkRenameCloseIconHoverBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconPressedBackgroundColor"/>.
        /// </summary>
        internal Color BookmarkRenameCloseIconPressedBackgroundColor
        {
            get { return (Color)GetValue(BookmarkRenameCloseIconPressedBackgroundColorProperty); }
            set { SetValue(BookmarkRenameCloseIconPressedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconNormalForegroundColor"/>.
        /// </summary>
        internal Color BookmarkRenameCloseIconNormalForegroundColor
        {
            get { return (Color)GetValue(BookmarkRenameCloseIconNormalForegroundColorProperty); }
            set { SetValue(BookmarkRenameCloseIconNormalForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconHoverForegroundColor"/>.
        /// </summary>
        internal Color BookmarkRenameCloseIconHoverForegroundColor
        {
            get { return (Color)GetValue(BookmarkRenameCloseIconHoverForegroundColorProperty); }
            set { SetValue(BookmarkRenameCloseIconHoverForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconPressedForegroundColor"/>.
        /// </summary>
        internal Color BookmarkRenameCloseIconPressedForegroundColor
        {
            get { return (Color)GetValue(BookmarkRenameCloseIconPressedForegroundColorProperty); }
            set { SetValue(BookmarkRenameCloseIconPressedForegroundColorProperty, value); }
        }

        /// <summary>
        /// The bindable property for <see cref="BookmarkTextInputFocusedStrokeColor"/>.
        /// </summary>
        internal Color BookmarkTextInputFocusedStrokeColor
        {
            // Read by each custom bookmark row for the stroke of its rename input layout.
            get { return (Color)GetValue(BookmarkTextInputFocusedStrokeColorProperty); }
            set { SetValue(BookmarkTextInputFocusedStrokeColorProperty, value); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OutlineView"/> class.
        /// </summary>
        /// <param name="sfPdfviewer">The Sf Pdf viewer.</param>
        internal OutlineView(SfPdfViewer sfPdfviewer)
        {
            // Kept so Close can reset the viewer's outline visibility flag and reopen the
            // redaction toolbar. After DisposeItem sets it to null, Close no longer removes the
            // view and only clears the selected more button.
            pdfViewer = sfPdfviewer;

            // Theme resources are set up before any control is built, because InitializeComponent
            // and the Create methods copy the current values of the bindable properties into the
            // controls they make.
            ApplyDynamicStyles();
            // The converters must exist before InitializeComponent runs. The add button and its
            // inactive border bind IsVisible with outlineElementCustomBookmarkIconConverter as the
            // source, and the outline row template uses the other converters.
            flowDirectionToRotationConverter = new FlowDirectionToRotationConverter();
            outlineElementExpandIconConverter = new OutlineElementExpandIconConverter();
            outlineElementMarginConverter = new OutlineElementMarginConverter();
            outlineElementPaddingConverter = new OutlineElementPaddingConverter();
            outlineElementCustomBookmarkIconConverter = new OutlineElementCustomBookmarkIconConverter();
            // InitializeComponent builds both list views first, wraps them in the tab view and
            // then in the titled container. On desktop and tablet that container goes into column
            // 1 of the overlay grid; on phones it is added directly. The inactive border is added
            // before the add button, so the button draws above it when both occupy the same spot.
            InitializeComponent();
        }

        #endregion

        #region private Methods

        /// <summary>
        /// Initializes the OutlineView components.
        /// </summary>
        private void InitializeComponent()
        {
            this.PropertyChanged += OutlineView_PropertyChanged;

            overlayContainer = CreateOverlayContainer();
            listView = CreateOutlineListView();
            customBookmarkListView = CreateCustomBookmarkListView();
            tabViewContainer = CreateTabViewContainer(listView, customBookmarkListView);
            _ = tabViewContainer;
            addCustomBookmarkButton = CreateCustomBookmarkButton();

            outlineContainer = CreateListViewContainer(tabViewContainer);
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;
            outlineContainer.GestureRecognizers.Add(tapGestureRecognizer);

            editMenu = CreateEditMenu();
            _ = editMenu;

            floatingButtonDisableState = CreateFloatingButtonDisableState();
            _ = editMenu;

            if (DeviceInfo.Current.Idiom == DeviceIdiom.Desktop || DeviceInfo.Current.Idiom == DeviceIdiom.Tablet)
            {
                Grid.SetColumn(outlineContainer, 1);
                overlayContainer.Children.Add(outlineContainer);
                Children.Add(overlayContainer);
            }
            else
            {
                Children.Add(outlineContainer);
            }
            if (floatingButtonDisableState != null)
            {
                this.Children.Add(floatingButtonDisableState);
            }

            if (addCustomBookmarkButton != null)
            {
                this.Children.Add(addCustomBookmarkButton);
            }
        }

        /// <summary>
        /// Creates a floating button for disable state.
        /// </summary>
        private Microsoft.Maui.Controls.Border CreateFloatingButtonDisableState()
        {
            // Inverts IsEnabled, so this border shows exactly when the add button, bound to the
            // same flag without inversion, is hidden. Example: when a bookmark exists for the
            // current page, IsEnabled is false, the border appears and the button disappears.
            var isEnabledConverter = new InverseBooleanConverter();
            var label = new Label
            {
                Text = "\uE729",
                FontFamily = "MauiMaterialAssets",
                FontSize = 24,
                TextColor = BookmarkButtonDisableForegroundColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            // Uses the same 56 by 56 size and end alignment as the add button, and OnSizeAllocated
            // gives both the same margin, so the border occupies the button's place while the
            // button is hidden. It has no tap handling of its own.
            var border = new Microsoft.Maui.Controls.Border
            {
                BackgroundColor = BookmarkButtonDisableBackgroundColor,
                HeightRequest = 56,
                WidthRequest = 56,
                HorizontalOptions = LayoutOptions.End,
                Stroke = Colors.Transparent,
                Content = label,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = 16 }
            };
            border.SetBinding(VisualElement.IsVisibleProperty, BindingHelper.CreateBinding<OutlineElementCustomBookmarkIconConverter, bool>("IsEnabled", outlineElementCustomBookmarkIconConverter => outlineElementCustomBookmarkIconConverter.IsEnabled, converter: isEnabledConverter, source: outlineElementCustomBookmarkIconConverter));
            return border;
        }
        /// <summary>
        /// Represents methods that will be invoked when the tap event of the pdfViewer occurs.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void TapGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
        {
            // Any tap on the outline container first dismisses the popup, so the popup does not
            // survive a tap elsewhere in the panel.
            RemoveEditMenu();
            // Restores the normal background of the more button that was highlighted when the
            // popup opened, then forgets that button.
            if (selectedMoreMenu != null)
            {
                selectedMoreMenu.NormalBackgroundColor = BookmarkMoreIconNormalBackgroundColor;
                selectedMoreMenu = null;
            }
            // currentRenameEntry is set only when a rename entry loses focus, and UpdateRenameText
            // clears it. This branch therefore commits a rename the user left unfinished by
            // tapping elsewhere in the panel.
            if (currentRenameEntry != null)
            {
                UpdateRenameText(currentRenameEntry.Text);
            }
        }
        /// <summary>
        /// Creates the edit menu.
        /// </summary>
        private CustomBorder CreateEditMenu()
        {
            // Also assigns the field directly. EditOption_Clicked uses WidthRequest and
            // HeightRequest to place the popup, so changing these sizes moves where it appears and
            // when it gets pinned to the bottom.
            this.editMenu = new CustomBorder()
            {
                WidthRequest = 133,
                HeightRequest = 96,

                Stroke = Colors.Transparent,
                BackgroundColor = BookmarkEditMenuItemBackgroundColor
            };

            // EditListItem_ItemTapped identifies the chosen action by comparing against these same
            // localized strings. The names here and the comparisons there must use the same
            // resource keys, or taps will do nothing but close the menu.
            ObservableCollection<ContextMenuItem> items = new ObservableCollection<ContextMenuItem>()
            {
                new ContextMenuItem(SfPdfViewerResources.GetLocalizedString("Rename"), "\uE756"),
                new ContextMenuItem(SfPdfViewerResources.GetLocalizedString("Delete"), "\uE70F")
            };
            this.editMenu.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
            {
                CornerRadius = 5
            };

            this.editMenu.Shadow = new Microsoft.Maui.Controls.Shadow
            {
                Brush = new SolidColorBrush(Color.FromArgb("#000000")),
                Offset = new Point(1, 3),
                Radius = 5,
                Opacity = 0.3f
            };

            // A transparent selection background keeps a tapped action from staying highlighted;
            // the whole menu is removed right after the tap anyway.
            this.editListItem = new SfListView()
            {
                AutoFitMode = AutoFitMode.DynamicHeight,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                SelectionBackground = Colors.Transparent,
                ItemsSource = items
            };

            editListItem.ItemTapped += EditListItem_ItemTapped;
            // The template is a factory the list view calls for each item, so every row gets its
            // own labels and its own hover style.
            editListItem.ItemTemplate = new DataTemplate(() =>
            {
                // Each action row is 40 high, with the icon and caption side by side and 12 apart.
                var itemGrid = new HorizontalStackLayout
                {
                    Spacing = 12,
                    HeightRequest = 40
                };

                var iconLabel = new Label
                {
                    FontFamily = "MauiMaterialAssets",
                    FontSize = 18,
                    FontAutoScalingEnabled = false,
                    TextColor = BookmarkEditMenuItemIconColor,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(14, 11, 0, 11)
                };
                // The glyph comes from the item's Icon property and the caption from its Name, as
                // set in the items collection above.
                iconLabel.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<ContextMenuItem, string>("Icon", item => item.Icon));
                itemGrid.Children.Add(iconLabel);
                var textLabel = new Label
                {
                    FontSize = 14,
                    FontAutoScalingEnabled = false,
                    TextColor = BookmarkEditMenuItemTextColor,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(0, 10, 0, 10)
                };
                textLabel.SetBinding(Label.TextProperty, BindingHelper.CreateBinding<ContextMenuItem, string>("Name", item => item.Name));
                itemGrid.Children.Add(textLabel);
                // Attaches the Normal and PointerOver visual states so the row highlights while
                // the pointer is over it.
                this.EditMenuItemStyle(itemGrid);
                return itemGrid;
            });

            this.editMenu.Content = editListItem;
            return editMenu;
        }

        /// <summary>
        /// Builds a CommonStates group with two states: Normal sets a transparent background and
        /// PointerOver sets OutlineEditMenuItemHoverBackgroundColor. A new group and a new style
        /// are created on each call, so rows do not share visual state objects.
        /// </summary>
        private void EditMenuItemStyle(HorizontalStackLayout horizontalStackLayout)
        {
            VisualStateGroupList visualStateGroupList = new VisualStateGroupList();
            VisualStateGroup visualStateGroup = new VisualStateGroup();
            visualStateGroup.Name = "CommonStates";

            VisualState normalState = new VisualState { Name = "Normal" };
            Setter backgroundNormalStateSetter = new Setter
            {
                Property = BackgroundColorProperty,
                Value = Colors.Transparent
            };
            normalState.Setters.Add(backgroundNormalStateSetter);

            VisualState hoverState = new VisualState { Name = "PointerOver" };
            Setter backgroundHoverStateSetter = new Setter
            {
                Property = BackgroundColorProperty,
                Value = OutlineEditMenuItemHoverBackgroundColor
            };
            hoverState.Setters.Add(backgroundHoverStateSetter);
            visualStateGroup.States.Add(normalState);
            visualStateGroup.States.Add(hoverState);

            visualStateGroupList.Add(visualStateGroup);
            Setter visualStateGroupSetter = new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = visualStateGroupList };

            Style horizontalStackLayoutStyle = new Style(typeof(HorizontalStackLayout));

            horizontalStackLayoutStyle.Setters.Add(visualStateGroupSetter);

            // Each call assigns the view's Resources a new ResourceDictionary that contains only
            // this style, replacing whatever dictionary was there before.
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Add(horizontalStackLayoutStyle);
            this.Resources = resourceDictionary;

            // The style is also set directly on the row, so it applies regardless of resource
            // lookup.
            horizontalStackLayout.Style = horizontalStackLayoutStyle;
        }

        /// <summary>
        /// Handles what should occur when an item is tapped on the context menu.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void EditListItem_ItemTapped(object? sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
        {
            // Data items that are not ContextMenuItem are ignored, but the popup is still removed
            // below.
            if (e.DataItem is ContextMenuItem item)
            {
                // Actions are told apart by their displayed, localized names rather than by an
                // identifier.
                if (item.Name == SfPdfViewerResources.GetLocalizedString("Rename"))
                {
                    RenameCustomBookmarkItem();
                }
                else if (item.Name == SfPdfViewerResources.GetLocalizedString("Delete"))
                {
                    DeleteCustomBookmarkItem();
                }
            }

            // Removal runs after the action. A rename therefore leaves the row's rename input open
            // while the popup goes away.
            RemoveEditMenu();
        }

        /// <summary>
        /// Rename the custom bookmark item.
        /// </summary>
        private void RenameCustomBookmarkItem()
        {
            // There is nothing to rename before PopulateCustomBookmarks has created the binding
            // list.
            if (currentCustomBookmarBindingList == null)
            {
                return;
            }

            // selectedCutomBookmarkIndex is -1 when no row is chosen. The index was found in the
            // source collection and is used here on the binding list, which works because
            // PopulateCustomBookmarks builds the binding list in source order.
            if (selectedCutomBookmarkIndex > -1 && currentCustomBookmarBindingList.Count() > selectedCutomBookmarkIndex)
            {
                // Setting IsAllowEdit shows that row's rename input through the IsVisible binding
                // in GetCustomBookmarkListViewItemTemplate.
                currentCustomBookmarBindingList[selectedCutomBookmarkIndex].IsAllowEdit = true;
            }

            // Every other row leaves edit mode, so at most one rename input is visible at a time.
            for (int i = 0; i < currentCustomBookmarBindingList.Count; i++)
            {
                if (i != selectedCutomBookmarkIndex)
                {
                    currentCustomBookmarBindingList[i].IsAllowEdit = false;
                }
            }
        }


        /// <summary>
        /// Updates the CurrentReName text
        /// </summary>
        /// <param name="editedText"> text in the Entry.</param>
        private void UpdateRenameText(string? editedText)
        {
            // Writes only when the index is valid for the source collection. Otherwise the text is
            // dropped, but the editor is still closed below.
            if (customBookmarksElements != null && selectedCutomBookmarkIndex > -1 && selectedCutomBookmarkIndex < customBookmarksElements.Count)
            {
                var name = customBookmarksElements[selectedCutomBookmarkIndex].Name;
                // An empty entry is saved as "Untitled": clearing the text with the clear button
                // and committing gives "Untitled", while "Chapter 3" is saved as typed. A null
                // text takes the else branch and is assigned unchanged.
                if (editedText == "")
                {
                    this.customBookmarksElements[selectedCutomBookmarkIndex].Name = "Untitled";
                }
                else
                {
                    // The name is written to the Bookmark in the source collection. The entry's
                    // binding to Bookmark.Name is one-way, so this method is where typed text
                    // reaches the model.
                    this.customBookmarksElements[selectedCutomBookmarkIndex].Name = editedText;
                }
            }
            // Clears the pending entry so a later tap on the panel does not commit it a second
            // time, then hides the selected row's input.
            currentRenameEntry = null;
            CloseRenameEntry();
        }

        /// <summary>
        /// Delete the custom bookmark item.
        /// </summary>
        private void DeleteCustomBookmarkItem()
        {
            // Removes the bookmark at selectedCutomBookmarkIndex, which AssignSelectedCustomIndex
            // set when that row's more button was clicked.
            if (customBookmarksElements != null)
            {
                // The name is read before removal so the event can report which bookmark went
                // away.
                var previousName = this.customBookmarksElements[selectedCutomBookmarkIndex].Name;
                // RemoveAt raises CollectionChanged before the next line runs. Its handler removes
                // the matching binding context, shows the placeholder when the collection becomes
                // empty, and updates the add button.
                this.customBookmarksElements.RemoveAt(selectedCutomBookmarkIndex);
                // Resets the selection, because the removed index now refers to a different
                // bookmark or to none.
                selectedCutomBookmarkIndex = -1;
                // The event arguments carry an empty string and the removed bookmark's name.
                OutlineEventArgs args = new OutlineEventArgs("", previousName);
                // Subscribers are notified only after the collection and the binding list have
                // already changed.
                this.CustomBookmarkRemoved?.Invoke(this, args);
                this.selectedMoreMenu = null;
            }
        }
        /// <summary>
        /// Called when there is a change in the custom bookmark collection.
        /// </summary>
        /// <param name="sender"> sender.</param>
        /// <param name="e"> e.</param>
        private void CustomBookmarksElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs for every change to the collection passed to AssignCustomBookmarkCollection,
            // whether the change comes from this view or from the host.
            if (customBookmarksElements != null)
            {
                // An empty collection switches the bookmarks tab to the placeholder label and
                // drops all binding contexts and the selection, so no stale index remains.
                if (customBookmarksElements.Count == 0)
                {
                    CreateAndAddNoBookmarkLabel();
                    this.currentCustomBookmarBindingList?.Clear();
                    selectedCutomBookmarkIndex = -1;
                }
                else
                {
                    // Otherwise the binding list is brought in line with the source, one added or
                    // removed bookmark per call.
                    this.CheckCustomBookmarkList();
                }
            }
            // The popup is dismissed because the row it points at may have moved or been removed.
            RemoveEditMenu();
            // The change may add or remove the bookmark for the current page, which decides
            // whether the add button is shown.
            UpdateButtonState();
        }
        /// <summary>
        /// Updates the page number in the Outline view.
        /// </summary>
        /// <param name="pageNumber"> Passes the current pagenumber.</param>
        internal void UpdateOutlineViewPageNumber(int pageNumber)
        {
            // The host passes the page now shown, and the add button's state is recomputed from it
            // at once.
            this.currentPageNumber = pageNumber;
            UpdateButtonState();
        }
        /// <summary>
        /// Updates the add custom bookmark button state.
        /// </summary>
        private void UpdateButtonState()
        {
            // Before a collection is assigned, the flag keeps its previous value.
            if (outlineElementCustomBookmarkIconConverter != null && customBookmarksElements != null)
            {
                // The add button is enabled only when no custom bookmark points at the current
                // page. Example: with bookmarks on pages 2 and 5 and page 5 shown, the result is
                // false and the button hides; on page 4 it is true.
                outlineElementCustomBookmarkIconConverter.IsEnabled = !customBookmarksElements.Any(bookmark => bookmark.PageNumber == this.currentPageNumber);
            }
        }
        /// <summary>
        /// To Create a addCustomBookMarkButton
        /// </summary>
        private Button CreateCustomBookmarkButton()
        {
            // Assigns the field as well as returning the button, so the field is set even before
            // InitializeComponent stores the result.
            addCustomBookmarkButton = new Button()
            {
                Text = "\uE729",
                FontFamily = "MauiMaterialAssets",
                HeightRequest = 56,
                WidthRequest = 56,
                BackgroundColor = BookmarkButtonBackgroundColor,
                TextColor = BookmarkButtonForegroundColor,
                FontSize = 24,
                FontAutoScalingEnabled = false,
                HorizontalOptions = LayoutOptions.End,
                CornerRadius = 16,
                Shadow = new Microsoft.Maui.Controls.Shadow
                {
                    Offset = new Point(-1, 0),
                    Brush = Color.FromRgba("#000000"),
                    Radius = 8,
                    Opacity = 0.3f
                },
            };

            ToolTipProperties.SetText(addCustomBookmarkButton, customBookmarkText);
            // Visibility follows the converter's IsEnabled directly, while the inactive border
            // binds the inverse, so exactly one of the two is visible.
            addCustomBookmarkButton.SetBinding(VisualElement.IsVisibleProperty, BindingHelper.CreateBinding<OutlineElementCustomBookmarkIconConverter, bool>("IsEnabled", outlineElementCustomBookmarkIconConverter => outlineElementCustomBookmarkIconConverter.IsEnabled, source: outlineElementCustomBookmarkIconConverter));
            addCustomBookmarkButton.SetAccessibility("Add Custom Bookmark", "");
            addCustomBookmarkButton.AutomationId = "CustomBookmarksAddButton";
            // A click raises AddCustomBookmarkPressed through CustomBookmarkButton_Clicked. The
            // view itself does not add anything to the bookmark collection.
            addCustomBookmarkButton.Clicked += CustomBookmarkButton_Clicked;
            return addCustomBookmarkButton;
        }
        /// <summary>
        /// Occur when device rotates or resize the window.
        /// </summary>
        /// <param name="width"> handles width.</param>
        /// <param name="height"> handles height.</param>
        protected override void OnSizeAllocated(double width, double height)
        {
            // Both floating controls are pushed down by a top margin of height minus 120 and kept
            // 25 from the right edge. Example: for a height of 800 the top margin is 680, so the
            // 56-high button spans 680 to 736 and leaves 64 below.
            base.OnSizeAllocated(width, height);
            if (addCustomBookmarkButton != null)
            {
                this.addCustomBookmarkButton.Margin = new Thickness(0, height - 120, 25, 0);
            }
            if (floatingButtonDisableState != null)
            {
                this.floatingButtonDisableState.Margin = new Thickness(0, height - 120, 25, 0);
            }
        }

        /// <summary>
        /// This event occurs when the parent of the outline view changes.
        /// </summary>
        protected override void OnParentChanged()
        {
            base.OnParentChanged();
            // A null parent means the view was detached, as Close does. The popup and the rename
            // input are dropped so they do not reappear when the view is shown again.
            if (this.Parent == null)
            {
                RemoveEditMenu();
                CloseRenameEntry();
            }
        }

        /// <summary>
        /// Occurs when custom bookmark is pressed.
        /// </summary>
        /// <param name="sender"> sender.</param>
        /// <param name="e"> e.</param>
        private void CustomBookmarkButton_Clicked(object? sender, EventArgs e)
        {
            // Reconciles the binding list and puts the list view back into tab 1 if the
            // placeholder was showing, so the list is ready before the host adds the new bookmark.
            CheckCustomBookmarkList();
            // Any open popup is removed, and the next call hides a rename input without saving the
            // text typed into it.
            RemoveEditMenu();
            CloseRenameEntry();
            // Passes on the button's sender and arguments. Adding the bookmark happens in whatever
            // handles this event, and the resulting CollectionChanged updates the list.
            AddCustomBookmarkPressed?.Invoke(sender, e);
            // Switches to the bookmarks tab, index 1, so the new entry is visible.
            if (tabView != null && tabView.SelectedIndex != 1)
            {
                tabView.SelectedIndex = 1;
            }
        }
        /// <summary>
        /// Reconciles the binding list with the source collection by one step, covering a single
        /// appended or removed bookmark per call. It then makes sure tab 1 shows the list view
        /// instead of the placeholder.
        /// </summary>
        private void CheckCustomBookmarkList()
{
    // Does nothing to the lists until both the source collection and the binding list exist.
    if (customBookmarksElements != null && currentCustomBookmarBindingList != null)
    {
        // Add new items if there are more in the source collection
        if (customBookmarksElements.Count > currentCustomBookmarBindingList.Count)
        {
            // Treats the new bookmark as appended and wraps only the last source item. Example: a
            // source of A, B, C with a binding list of A, B gives a wrapper for C; each call adds
            // at most one wrapper.
            var oldBookmark = new CustomBookmarkBindingContext(customBookmarksElements.Last());
            currentCustomBookmarBindingList.Add(oldBookmark);
        }
        // Remove items from the binding list if the source collection is empty
        else if (customBookmarksElements.Count == 0)
        {
            // Reached only when the source is not longer than the binding list and is empty, so
            // every wrapper is dropped.
            currentCustomBookmarBindingList.Clear();
        }
        // Remove the first item from the binding list that no longer exists in the source collection
        else
        {
            // Finds the first wrapper whose bookmark is no longer in the source. Example: a source
            // of A, C with a binding list of A, B, C removes B's wrapper. Contains uses the
            // default equality of Bookmark.
            var bookmarkToRemove = currentCustomBookmarBindingList
                .FirstOrDefault(bookmark => bookmark.Bookmark != null && !customBookmarksElements.Contains(bookmark.Bookmark));
            if (bookmarkToRemove != null)
            {
                currentCustomBookmarBindingList.Remove(bookmarkToRemove);
            }
        }
    }

    // Runs when tab 1 holds something other than the list view, such as the placeholder shown
    // after the last bookmark was removed.
    if (tabItems != null && tabItems[1].Content != customBookmarkListView && customBookmarkListView != null)
    {
        // ItemsSource is assigned when none exists yet or when the source is empty, so the list
        // view points at the current binding list.
        if (customBookmarkListView.ItemsSource == null || (customBookmarksElements != null && customBookmarksElements.Count == 0))
        {
            customBookmarkListView.ItemsSource = currentCustomBookmarBindingList;
        }

        // The swap is queued on the dispatcher and happens after the current handler returns, not
        // immediately.
        this.Dispatcher.Dispatch(() => { tabItems[1].Content = customBookmarkListView; });
    }
}

        /// <summary>
        /// Hepls to assign custom bookmark collection.
        /// </summary>
        /// <param name="customBookmarks">Custom bookmark collection.</param>
        internal void AssignCustomBookmarkCollection(ObservableCollection<Bookmark> customBookmarks)
        {
            // Stores a reference to the caller's collection, not a copy, and listens for its
            // changes. This must happen before PopulateCustomBookmarks, which does nothing while
            // the field is null.
            customBookmarksElements = customBookmarks;
            this.customBookmarksElements.CollectionChanged += CustomBookmarksElements_CollectionChanged;
        }

        /// <summary>
        /// Helps to create a tabview container.
        /// </summary>
        /// <param name="listView">Outliens list view container .</param>
        /// <param name="customBookmarkListView">Custom bookmark list view.</param>
        /// <returns>A <see cref="Grid"/> that contains the <see cref="SfTabView"/></returns>
        private Grid CreateTabViewContainer(SfListView listView, SfListView customBookmarkListView)
        {
            // Builds the tab strip. Tab 0 holds the outline list and tab 1 the custom bookmarks,
            // and other methods address both tabs by these positions.
            var tabViewContainer = new Grid();
            tabViewContainer.Background = OutlineTabViewContainerBackground;
            tabViewContainer.RowSpacing = 0;
            tabView = new SfTabView();
            // Swiping between tabs is turned off; tabs change by tapping a header or when code
            // sets SelectedIndex, as CustomBookmarkButton_Clicked does.
            tabView.EnableSwiping = false;
            tabView.HeaderHorizontalTextAlignment = TextAlignment.Center;
            tabView.IndicatorWidthMode = IndicatorWidthMode.Stretch;
            // Headers are icon glyphs from the material font, and the automation ids name the two
            // tabs.
            this.tabItems = new TabItemCollection
            {
                new SfTabItem{ Header ="\uE793", FontFamily="MauiMaterialAssets", FontSize=20 ,Content=listView ,AutomationId = "Outlines"},
                new SfTabItem{ Header = "\uE794", FontFamily="MauiMaterialAssets" , FontSize =20,Content=customBookmarkListView ,AutomationId = "CustomBookmarks"}
            };

            tabView.Items = tabItems;
            tabView.SelectionChanged += TabView_SelectionChanged;
            tabViewContainer.Children.Add(tabView);
            return tabViewContainer;
        }

        /// <summary>
        /// Fires when selection changed in tabs.
        /// </summary>
        /// <param name="sender"> sender.</param>
        /// <param name="e"> e.</param>
        private void TabView_SelectionChanged(object? sender, TabSelectionChangedEventArgs e)
        {
            // Only a switch to the outline tab closes the popup and the rename input; moving to
            // the bookmarks tab leaves them as they are.
            if (e.NewIndex != 0)
                return;

            RemoveEditMenu();
            CloseRenameEntry();
        }

        #region Event handler for OutlineView_PropertyChanged
        /// <summary>
        /// Occurs when any properties is changed.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OutlineView_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // A flow direction change is passed to the expand-icon converter, and the list is
            // refreshed so each row's expander text is recomputed for the new direction.
            if (e.PropertyName == "FlowDirection" && listView != null && outlineElementExpandIconConverter != null)
            {
                outlineElementExpandIconConverter.IsRTL = this.FlowDirection == FlowDirection.RightToLeft;
                listView.RefreshItem(-1, -1, true);
            }
        }
        #endregion

        /// <summary>
        /// Handles what should occur when an item is selected.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void SfListView_ItemTapped(object? sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
        {
            // The panel closes before the event is raised. The tapped BookmarkPaneBindingContext
            // is passed as the sender, not the list view.
            Close();
            OutlineListViewItemTapped?.Invoke(e.DataItem, EventArgs.Empty);
        }
        /// <summary>
        /// Handles what should occur when a custom bookmark is tapped.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void CustomBookmarkListView_ItemTapped(object? sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
        {
            // Works like the outline handler: the panel closes first, then the tapped
            // CustomBookmarkBindingContext is passed as the sender.
            Close();
            CustomBookmarkItemTapped?.Invoke(e.DataItem, EventArgs.Empty);
        }

        /// <summary>
        /// Populate the initial bookmarks when bookmarks are available.
        /// </summary>
        /// <param name="bookmarkBase">PdfBookmarkBase.</param>
        internal void PopulateInitialBookmarks(PdfBookmarkBase bookmarkBase)
        {
            // Nothing happens once DisposeItem has released the list view.
            if (listView != null)
            {
                // A new collection on each call replaces the items of any earlier document.
                this.currentListElements = new ObservableCollection<BookmarkPaneBindingContext>();
                // Only top-level bookmarks are added here; ExpandButton_Clicked inserts children
                // later, when their parent is expanded.
                if (bookmarkBase.Count > 0)
                {
                    for (int i = 0; i < bookmarkBase.Count; i++)
                    {
                        BookmarkPaneBindingContext context = new BookmarkPaneBindingContext(bookmarkBase[i]);
                        currentListElements?.Add(context);
                    }
                    // ItemsSource is set only in the non-empty case. An empty outline leaves the
                    // list view untouched and shows the label instead.
                    listView.ItemsSource = currentListElements;
                }
                else
                {
                    // The placeholder label is created once and reused for later documents without
                    // outlines.
                    if (noBookmarksLabel == null)
                    {
                        noBookmarksLabel = new Label();
                        noBookmarksLabel.FontAttributes = FontAttributes.Bold;
                        noBookmarksLabel.Text = SfPdfViewerResources.GetLocalizedString("NoOutline");
                        noBookmarksLabel.FontSize = 16;
                        noBookmarksLabel.FontAutoScalingEnabled = false;
                        noBookmarksLabel.TextColor = OutlineNoOutlineNormalTextColor;
                        noBookmarksLabel.VerticalOptions = LayoutOptions.Center;
                        noBookmarksLabel.HorizontalOptions = LayoutOptions.Center;
                        noBookmarksLabel.VerticalTextAlignment = TextAlignment.Center;

                    }
                    if (tabItems != null)
                    {
                        // Replaces the list view in tab 0 with the label. Unload puts the list
                        // view back.
                        tabItems[0].Content = noBookmarksLabel;
                    }
                }
            }
        }

        /// <summary>
        /// Populates the initial custom bookmarks if data is available.
        /// </summary>
        internal void PopulateCustomBookmarks()
        {
            // Requires both the list view and a collection assigned through
            // AssignCustomBookmarkCollection.
            if (customBookmarkListView != null && customBookmarksElements != null)
            {
                // The binding list is rebuilt from the source in the same order, which keeps the
                // shared index used by rename and CloseRenameEntry aligned.
                this.currentCustomBookmarBindingList = new ObservableCollection<CustomBookmarkBindingContext>();
                if (customBookmarksElements.Count > 0)
                {
                    for (int i = 0; i < customBookmarksElements.Count; i++)
                    {
                        CustomBookmarkBindingContext context = new CustomBookmarkBindingContext(customBookmarksElements[i]);
                        currentCustomBookmarBindingList?.Add(context);
                    }
                    customBookmarkListView.ItemsSource = currentCustomBookmarBindingList;
                }
                else
                {
                    // With no bookmarks the tab shows the placeholder, and the binding list stays
                    // empty until bookmarks are added.
                    CreateAndAddNoBookmarkLabel();
                }
            }
        }
        /// <summary>
        /// Create and add no bookmark label if required.
        /// </summary>
        private void CreateAndAddNoBookmarkLabel()
        {
            // Skips the work when tab 1 already shows the placeholder or the tabs have been
            // disposed.
            if (tabItems != null && tabItems[1].Content != noCustomBookmarksLabel)
            {
                // The label is built once and reused each time the collection becomes empty.
                if (noCustomBookmarksLabel == null)
                {
                    noCustomBookmarksLabel = new Label();
                    noCustomBookmarksLabel.FontAttributes = FontAttributes.Bold;
                    noCustomBookmarksLabel.Text = SfPdfViewerResources.GetLocalizedString("NoBookmarks");
                    noCustomBookmarksLabel.FontSize = 16;
                    noCustomBookmarksLabel.FontAutoScalingEnabled = false;
                    noCustomBookmarksLabel.TextColor = OutlineNoBookMarkTextColor;
                    noCustomBookmarksLabel.VerticalOptions = LayoutOptions.Center;
                    noCustomBookmarksLabel.HorizontalOptions = LayoutOptions.Center;
                    noCustomBookmarksLabel.VerticalTextAlignment = TextAlignment.Center;
                }

                // The swap is queued on the dispatcher, and the tabs are checked again when it
                // runs, because DisposeItem may have cleared them by then.
                this.Dispatcher.Dispatch(() =>
                {
                    if (tabItems != null)
                    {
                        tabItems[1].Content = noCustomBookmarksLabel;
                    }
                });
            }
        }

        #region Create Outline Elements

        /// <summary>
        /// Creates a close button.
        /// </summary>
        /// <returns>A <see cref="Button"/> that applies effects and commands to various controls.</returns>
        private MaterialButton CreateBackButton()
        {
            // One button serves as close on desktop and tablet and as back on phones; in both
            // cases a click calls Close.
            var backButton = new MaterialIconButton
            {
                FontSize = OutlineCloseButtonFontSize,
                FontAttributes = FontAttributes.Bold,
                NormalTextColor = OutlineCloseButtonIconForegroundColor,
                HoverTextColor = OutlineCloseButtonHoverIconForegroundColor,
                PressedTextColor = OutlineCloseButtonPressedIconForegroundColor,
                NormalBorderColor = OutlineCloseButtonIconBorderColor,
                HoverBorderColor = OutlineCloseButtonHoverIconBorderColor,
                PressedBorderColor = OutlineCloseButtonPressedIconBorderColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                NormalBackgroundColor = OutlineCloseButtonBackgroundColor,
                HoverBackgroundColor = OutlineCloseButtonHoverBackgroundColor,
                PressedBackgroundColor = OutlineCloseButtonPressedBackgroundColor,
                NormalBorderThickness = OutlineCloseButtonIconBorderThickness,
                HoverBorderThickness = OutlineCloseButtonHoverIconBorderThickness,
                PressedBorderThickness = OutlineCloseButtonPressedIconBorderThickness
            };
            // Rotation is bound to the view's flow direction so the glyph turns in right-to-left
            // layouts. This binding uses a separate converter instance from the shared field.
            backButton.SetBinding(
                VisualElement.RotationProperty, BindingHelper.CreateBinding<OutlineView, FlowDirection>("FlowDirection", item => item.FlowDirection, converter: new FlowDirectionToRotationConverter(), source: this));
            backButton.Clicked += CloseButton_Clicked;
            // On desktop and tablet the button shows a close glyph with its margin on the right;
            // on phones it shows a back glyph with its margin on the left. CreateTitleBar places
            // it in the matching column.
            if (DeviceInfo.Current.Idiom == DeviceIdiom.Desktop || DeviceInfo.Current.Idiom == DeviceIdiom.Tablet)
            {
                backButton.Margin = new Thickness(0, 8, 8, 8);
                backButton.Text = "\uE70B";
                backButton.FontSize = 18;
                backButton.FontAutoScalingEnabled = false;
                backButton.SetAccessibility("Close", "");
                backButton.HorizontalOptions = LayoutOptions.Center;
                backButton.AutomationId = "OutlinesCloseButton";
            }
            else
            {
                backButton.Margin = new Thickness(8, 8, 0, 8);
                backButton.Text = "\uE72D";
                backButton.FontSize = 18;
                backButton.FontAutoScalingEnabled = false;
                backButton.SetAccessibility("Back", "");
                backButton.VerticalOptions = LayoutOptions.Center;
                backButton.HorizontalOptions = LayoutOptions.Center;
                backButton.AutomationId = "OutlinesBackButton";
            }

            return backButton;
        }

        /// <summary>
        /// Creates a title label.
        /// </summary>
        /// <returns>A <see cref="Label"/> that displays text.</returns>
        private Label CreateTitleLabel()
        {
            // The width is fixed from ToolbarConstants and long localized titles are cut at the
            // end, so the title does not push the button out of the bar.
            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = SfPdfViewerResources.GetLocalizedString("Outline"),
                WidthRequest = ToolbarConstants.OutlineLabelWidthRequest,
                FontSize = OutlineTitleFontSize,
                FontAutoScalingEnabled = false,
                TextColor = OutlineTitleTextColor,
                Background = Colors.Transparent,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            return titleLabel;
        }

        /// <summary>
        /// Creates a title bar.
        /// </summary>
        /// <returns>A <see cref="Grid"/> that contains label and button.</returns>
        private Grid CreateTitleBar()
        {
            // The title bar has a 56-high row with the label and button, and a 1-high row with the
            // separator.
            var backButton = CreateBackButton();
            var titleLabel = CreateTitleLabel();
            // Empty accessibility text keeps the label from being announced as a separate element.
            titleLabel.SetAccessibility("", "");
            // A one-pixel line that spans both columns in the second row, drawn by its background
            // color.
            var rectangleSeperator = new Microsoft.Maui.Controls.Shapes.Line()
            {
                HeightRequest = 1,
                BackgroundColor = OutlineSeparatorBackgroundColor,
                Fill = new SolidColorBrush(Colors.Transparent)
            };
            var titleBar = new Grid
            {
                Background = Colors.Transparent,
            };
            Grid.SetColumn(rectangleSeperator, 0);
            Grid.SetColumnSpan(rectangleSeperator, 2);
            Grid.SetRow(rectangleSeperator, 1);
            Grid.SetRow(backButton, 0);
            Grid.SetRow(titleLabel, 0);
            // The column order is mirrored by idiom. Desktop and tablet use a star title column
            // then a 48-wide button column; phones use the button column first.
            if (DeviceInfo.Current.Idiom == DeviceIdiom.Desktop || DeviceInfo.Current.Idiom == DeviceIdiom.Tablet)
            {
                titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = 48 });
                Grid.SetColumn(backButton, 1);
                Grid.SetColumn(titleLabel, 0);
                titleLabel.Margin = new Thickness(16, 16, 0, 16);
            }
            else
            {
                titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = 48 });
                titleBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                Grid.SetColumn(backButton, 0);
                Grid.SetColumn(titleLabel, 1);
                titleLabel.Margin = new Thickness(8, 16, 0, 16);
            }
            // The two rows add up to 57, which matches the height of the first row in
            // CreateListViewContainer.
            titleBar.RowDefinitions.Add(new RowDefinition { Height = 56 });
            titleBar.RowDefinitions.Add(new RowDefinition { Height = 1 });
            titleBar.Children.Add(backButton);
            titleBar.Children.Add(titleLabel);
            titleBar.Children.Add(rectangleSeperator);
            return titleBar;
        }

        /// <summary>
        /// Creates an list view.
        /// </summary>
        /// <returns>A <see cref="SfListView"/> that provide visual presentation of a group of related data items.</returns>
        private SfListView CreateOutlineListView()
        {
            // The hover style is built once per view, so a second call does not add another copy.
            if (this.listViewItemStyle == null)
            {
                VisualStateGroupList visualStateGroupList = new VisualStateGroupList();
                VisualStateGroup visualStateGroup = new VisualStateGroup();
                VisualState state1 = new VisualState();
                state1.Name = "Normal";
                state1.Setters.Add(new Setter() { Property = VisualElement.BackgroundProperty, Value = Colors.Transparent });
                visualStateGroup.States.Add(state1);
                VisualState state2 = new VisualState();
                state2.Name = "PointerOver";
                // The hover color is copied into the setter now; later theme changes do not update
                // this style.
                state2.Setters.Add(new Setter() { Property = VisualElement.BackgroundProperty, Value = OutlineHoverColor });
                visualStateGroup.States.Add(state2);
                visualStateGroupList.Add(visualStateGroup);
                // A style without a key applies to every ListViewItem in scope. It is added only
                // if Resources is not null.
                listViewItemStyle = new Style(typeof(ListViewItem));
                listViewItemStyle.Setters.Add(new Setter() { Property = VisualStateManager.VisualStateGroupsProperty, Value = visualStateGroupList });
                this.Resources?.Add(listViewItemStyle);
            }
            var listView = new SfListView()
            {
                AutoFitMode = AutoFitMode.DynamicHeight,
                Margin = new Thickness(0, 10, 0, 0),
            };
            listView.ItemTapped += SfListView_ItemTapped;
            // The factory runs for each row the list view creates, so every row gets a fresh item
            // tree from GetListViewItemTemplate.
            listView.ItemTemplate = new Microsoft.Maui.Controls.DataTemplate(() =>
            {
                return this.GetListViewItemTemplate();
            });
            return listView;
        }

        /// <summary>
        /// Creates a custom bookmark list view.
        /// </summary>
        /// <returns>A <see cref="SfListView"/> that provides visual presentation of a group of related data items.</returns>
        private SfListView CreateCustomBookmarkListView()
        {
            var customBookmarklistView = new SfListView
            {
                AutoFitMode = AutoFitMode.DynamicHeight,
                Margin = new Thickness(0, 10, 0, 0),
            };
            // Taps on a row raise CustomBookmarkItemTapped and close the panel.
            customBookmarklistView.ItemTapped += CustomBookmarkListView_ItemTapped;
            // Scroll changes record the offset that EditOption_Clicked needs, and close any open
            // popup.
            customBookmarklistView.ScrollStateChanged += CustomBookmarkListView_ScrollStateChanged;
            customBookmarklistView.ItemTemplate = new Microsoft.Maui.Controls.DataTemplate(() =>
            {
                return this.GetCustomBookmarkListViewItemTemplate();
            });
            // The visual container is fetched once and kept, so its scroll bar can be read later
            // without looking it up again.
            customBookmarkListViewVisualContainer = Syncfusion.Maui.ListView.Helpers.SfListViewHelper.GetVisualContainer(customBookmarklistView);
            return customBookmarklistView;
        }

        /// <summary>
        /// Occurs when outlineview scrolled.
        /// </summary>
        /// <param name="sender"> sender.</param>
        /// <param name="e"> e.</param>
        private void CustomBookmarkListView_ScrollStateChanged(object? sender, ScrollStateChangedEventArgs e)
        {
            // The scroll bar value is truncated to int. The popup is closed because its position
            // was computed from the offset when it opened.
            if (customBookmarkListViewVisualContainer != null && customBookmarkListViewVisualContainer.ScrollRows != null)
            {
                customBookmarkListViewScrollY = (int)customBookmarkListViewVisualContainer.ScrollRows.ScrollBar.Value;
            }
            RemoveEditMenu();
        }
        /// <summary>
        /// Get the template used to display the each Bookmark with label,button and MoreOption menu.
        /// </summary>
        /// <returns>View that helps to establish display information.</returns>
        private View GetCustomBookmarkListViewItemTemplate()
        {
            // Each row has a star column for the name and an auto column for the more button. A
            // rename input spans both columns and covers them while edit mode is on.
            var itemGrid = new Grid();
            itemGrid.Background = Colors.Transparent;
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            itemGrid.Margin = new Thickness(12, 0, 0, 0);
            // A Button used as a text label. Because it is input transparent, taps reach the list
            // view's ItemTapped instead of the button.
            var titleLabel = new Button()
            {
                FontSize = 14,
                FontAutoScalingEnabled = false,
                TextColor = OutlineTitleLabelTextColor,
                Background = Colors.Transparent,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 10, 0, 10),
                InputTransparent = true,
                BorderWidth = 0
            };
            // The displayed name comes from BookmarkName on the binding context.
            titleLabel.SetBinding(Button.TextProperty, BindingHelper.CreateBinding<CustomBookmarkBindingContext, string>("BookmarkName", item => item.BookmarkName, mode: BindingMode.TwoWay));
            titleLabel.SetAccessibility("", "");
            Grid.SetColumn(titleLabel, 0);
            itemGrid.Children.Add(titleLabel);
            // The more button sits in the auto column, and its click opens the edit popup for this
            // row.
            var settingsOptionButton = new MaterialIconButton
            {
                Text = "\uE759",
                FontSize = 14,
                FontAutoScalingEnabled = false,
                FontFamily = "MauiMaterialAssets",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                CornerRadius = 20,
                NormalBackgroundColor = BookmarkMoreIconNormalBackgroundColor,
                HoverBackgroundColor = BookmarkMoreIconHoverBackgroundColor,
                PressedBackgroundColor = BookmarkMoreIconPressedBackgroundColor,
                NormalTextColor = BookmarkMoreIconNormalForegroundColor,
                HoverTextColor = BookmarkMoreIconHoverForegroundColor,
                PressedTextColor = BookmarkMoreIconPressedForegroundColor,
                BorderColor = Colors.Transparent
            };
            Grid.SetColumn(settingsOptionButton, 1);
            settingsOptionButton.SetAccessibility("Edit", "");
            settingsOptionButton.Clicked += this.EditOption_Clicked;
            itemGrid.Children.Add(settingsOptionButton);
            // The margin of -12 cancels the row's left margin of 12, so the input starts at the
            // row's edge. It is visible only while the row's IsAllowEdit is true.
            var textInputLayout = new SfTextInputLayout
            {
                HeightRequest = 40,
                ShowHint = false,
                BackgroundColor = OutlineContainerBackgroundColor,
                FocusedStrokeThickness = 2,
                Stroke = BookmarkTextInputFocusedStrokeColor,
                ContainerType = ContainerType.Filled,
                ReserveSpaceForAssistiveLabels = false,
                Margin = new Thickness(-12, 0, 0, 0),
                InputViewPadding = new Thickness(8, 0, 0, 0),
                UnfocusedStrokeThickness = 1
            };
            textInputLayout.PropertyChanging += TextInputLayout_PropertyChanging;
            // The entry has a fixed width of 380 inside the input layout.
            var customEntry = new CustomBookmarkEditEntry
            {
                FontSize = 14,
                FontAutoScalingEnabled = false,
                Margin = new Thickness(12, 0, 0, 0),
                WidthRequest = 380,
                TextColor = OutlineTitleLabelTextColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.FromArgb("#F3EDF7")
            };
            // Pressing return commits through UpdateRenameText immediately.
            customEntry.Completed += CustomEntry_Completed;
            // Losing focus only records the entry; the text is committed later by a tap on the
            // panel through TapGestureRecognizer_Tapped.
            customEntry.Unfocused += CustomizedEntry_Unfocused;
            textInputLayout.Content = customEntry;
            var clearButton = new MaterialIconButton
            {
                Text = "\uE70B",
                FontAutoScalingEnabled = false,
                FontFamily = "MauiMaterialAssets",
                TextColor = OutlineTitleLabelTextColor,
                NormalBackgroundColor = BookmarkRenameCloseIconNormalBackgroundColor,
                HoverBackgroundColor = BookmarkRenameCloseIconHoverBackgroundColor,
                PressedBackgroundColor = BookmarkRenameCloseIconPressedBackgroundColor,
                NormalTextColor = BookmarkRenameCloseIconNormalForegroundColor,
                HoverTextColor = BookmarkRenameCloseIconHoverForegroundColor,
                PressedTextColor = BookmarkRenameCloseIconPressedForegroundColor,
                BorderColor = Colors.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 32,
                HeightRequest = 32,
                Padding = new Thickness(2),
                FontSize = 18,
                Margin = new Thickness(0, 0, 0, 2)
            };
            textInputLayout.TrailingView = clearButton;
            // Clears only the entry's text. The model keeps its name until a commit, which then
            // saves "Untitled".
            clearButton.Clicked += (s, e) =>
            {
                customEntry.Text = string.Empty;
            };
            // One-way from Bookmark.Name, so typing changes nothing until UpdateRenameText writes
            // the name back.
            customEntry.SetBinding(Entry.TextProperty, BindingHelper.CreateBinding<CustomBookmarkBindingContext, string>("Bookmark.Name", item => item.Bookmark?.Name, mode: BindingMode.OneWay));
            // Ties the rename input's visibility to IsAllowEdit, which RenameCustomBookmarkItem
            // and CloseRenameEntry switch.
            textInputLayout.SetBinding(VisualElement.IsVisibleProperty, BindingHelper.CreateBinding<CustomBookmarkBindingContext, bool>("IsAllowEdit", item => item.IsAllowEdit));
            Grid.SetColumnSpan(textInputLayout, 2);
            itemGrid.Children.Add(textInputLayout);
            return itemGrid;
        }

        /// <summary>
        /// handles when property getting changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void TextInputLayout_PropertyChanging(object? sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "IsVisible" && sender is SfTextInputLayout textInputLayout)
            {
                _ = textInputLayout.IsVisible;
            }
        }
        /// <summary>
        /// Close the current Rename Entry.
        /// </summary>
        internal void CloseRenameEntry()
        {
            // Hides the selected row's rename input without saving typed text, and does nothing
            // when no valid row is selected.
            if (selectedCutomBookmarkIndex > -1 && currentCustomBookmarBindingList != null && currentCustomBookmarBindingList.Count() > selectedCutomBookmarkIndex)
            {
                currentCustomBookmarBindingList[selectedCutomBookmarkIndex].IsAllowEdit = false;
            }
        }

        /// <summary>
        /// Handles the completion of entry.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void CustomEntry_Completed(object sender, EventArgs e)
        {
            // A sender that is not an Entry skips the commit, but the more button is still
            // forgotten.
            Entry entry = sender as Entry;
            if (entry != null)
            {
                this.UpdateRenameText(entry.Text);
            }
            // Forgets the highlighted more button; its background is not changed here.
            this.selectedMoreMenu = null;
        }

        /// <summary>
        /// Handles the Unfocused event for the CustomEntry control.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void CustomizedEntry_Unfocused(object? sender, FocusEventArgs e)
        {
            // Records the entry that lost focus so a later tap on the panel can commit its text.
            currentRenameEntry = sender as CustomBookmarkEditEntry;
        }
        /// <summary>
        /// Handles what should occur when MoreOption button is pressed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void EditOption_Clicked(object? sender, EventArgs e)
        {
            // Clears any earlier popup and rename input first, so at most one popup exists.
            RemoveEditMenu();
            CloseRenameEntry();
            if (this.editMenu != null && this.outlineContainer != null && this.customBookmarkListView != null && this.tabViewContainer != null)
            {
                if (sender is Button customMore)
                {
                    // Places the popup's right edge near the button. Example: a container X of
                    // 600, a button X of 300 and a menu width of 133 give 600 + 167 + 25 = 792.
                    var longTapX = this.outlineContainer.X + (customMore.X - editMenu.WidthRequest) + 25;
                    // Starts from the top of the list view inside the panel; the row offset is
                    // added below.
                    var longTapY = this.tabViewContainer.Y + this.customBookmarkListView.Y;
                    // The popup is added to this view's children, and its position is set through
                    // absolute layout bounds below.
                    this.Children.Add(editMenu);
                    // Reads the scroll offset again so the popup matches the list's current
                    // position.
                    if (customBookmarkListViewVisualContainer != null && customBookmarkListViewVisualContainer.ScrollRows != null)
                    {
                        customBookmarkListViewScrollY = (int)customBookmarkListViewVisualContainer.ScrollRows.ScrollBar.Value;
                    }
                    // Finds the row's index in the source collection from the button's binding
                    // context.
                    this.AssignSelectedCustomIndex(customMore.BindingContext);
                    // Adds the tapped row's height once for each row up to and including the
                    // selected one, reaching that row's bottom edge. Example: index 2 with rows 40
                    // high adds 120.
                    for (int i = 0; i <= selectedCutomBookmarkIndex; i++)
                    {
                        var itemGrid = customMore.Parent as Grid;
                        if (itemGrid != null)
                        {
                            longTapY = longTapY + itemGrid.Height;
                        }
                    }

                    // Rows scrolled out of view are subtracted, so the popup follows the visible
                    // row.
                    longTapY -= customBookmarkListViewScrollY;

                    // If the popup plus 48 would pass the bottom, it is pinned to the bottom;
                    // otherwise it moves down 48. Example: with a height of 800, a Y of 700 gives
                    // 844, so Y becomes 704; a Y of 300 becomes 348.
                    if ((longTapY + this.editMenu.HeightRequest) + 48 > this.Height)
                    {
                        longTapY = this.Height - this.editMenu.HeightRequest;
                    }
                    else
                    {
                        longTapY += 48;
                    }
                    AbsoluteLayout.SetLayoutBounds(this.editMenu, new Rect(longTapX, longTapY, this.editMenu.WidthRequest, this.editMenu.HeightRequest));
                }
            }
            // Clicking the same button twice closes the popup and clears the highlight; a
            // different button becomes the highlighted one.
            if (sender is MaterialIconButton btn)
            {
                if (this.selectedMoreMenu == btn)
                {
                    RemoveEditMenu();
                    this.selectedMoreMenu = null;
                }
                else
                {
                    this.selectedMoreMenu = btn;
                    btn.NormalBackgroundColor = BookmarkMoreIconPressedBackgroundColor;
                }
            }
        }

        /// <summary>
        /// Removes the edit menu from the container.
        /// </summary>
        private void RemoveEditMenu()
        {
            // Acts only when the popup is attached; RemoveEditMenu is called freely from many
            // handlers.
            if (this.editMenu != null && this.editMenu.Parent != null)
            {
                var existingItemTemplate = (this.editMenu.Content as SfListView)?.ItemTemplate;
                if (existingItemTemplate != null)
                {
                    var template = existingItemTemplate.CreateContent();
                    if (template is View view && view as HorizontalStackLayout is var horizontalStackLayout && horizontalStackLayout != null)
                    {
                        horizontalStackLayout.BackgroundColor = Colors.Transparent;
                    }
                    else if (template is Element element && element.Handler?.VirtualView is HorizontalStackLayout handlerLayout)
                    {
                        handlerLayout.BackgroundColor = Colors.Transparent;
                    }
                }
                // Restores the highlighted more button's normal background, but keeps the
                // reference; callers clear it when needed.
                if (this.selectedMoreMenu != null)
                {
                    this.selectedMoreMenu.NormalBackgroundColor = BookmarkMoreIconNormalBackgroundColor;
                }
                // Detaching the popup lets EditOption_Clicked add it again next time.
                this.Children.Remove(this.editMenu);
            }
        }
        /// <summary>
        /// Assigns the Selected Index of the Custom More Option.
        /// </summary>
        /// <param name="selectedItem"> indicates the current selected item.</param>
        private void AssignSelectedCustomIndex(object? selectedItem)
        {
            // Looks the bookmark up by reference in the source collection. IndexOf gives -1 when
            // it is absent. If any check fails, the previous index is kept.
            if (this.customBookmarkListView != null && customBookmarksElements != null && selectedItem as CustomBookmarkBindingContext is var bookmarkItem && bookmarkItem != null && bookmarkItem.Bookmark != null)
            {
                selectedCutomBookmarkIndex = customBookmarksElements.IndexOf(bookmarkItem.Bookmark);

            }
        }

        /// <summary>
        /// Creates a container view for the list view.
        /// </summary>
        /// <param name="listView">The bookmark item list view.</param>
        /// <returns>A <see cref="Grid"/> that contains title bar and bookmark item list view.</returns>
        private CustomGrid CreateListViewContainer(Grid listView)
        {
            // The panel that holds the title bar and the tab container.
            var outlineContainer = new CustomGrid
            {
                Background = OutlineContainerBackgroundColor,
                RowSpacing = 0,
            };
            var titleBar = CreateTitleBar();
            // A fixed 57-high row holds the title bar, and the remaining height goes to the tabs.
            outlineContainer.RowDefinitions.Add(new RowDefinition { Height = 57 });
            outlineContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            Grid.SetRow(titleBar, 0);
            Grid.SetRow(listView, 1);
            outlineContainer.Children.Add(titleBar);
            outlineContainer.Children.Add(listView);
            return outlineContainer;
        }

        /// <summary>
        /// Makes the outline, tab view and disabled button containers transparent for the liquid glass look.
        /// </summary>
        private void ApplyLiquidGlassContainerStyle()
        {
            if (this.outlineContainer != null)
            {
                this.outlineContainer.Background = Colors.Transparent;
                this.outlineContainer.Margin = new Thickness(0, 12, 12, 12);
            }
            if (this.tabViewContainer != null)
            {
                this.tabViewContainer.Background = Colors.Transparent;
            }
            if (this.floatingButtonDisableState != null)
            {
                this.floatingButtonDisableState.BackgroundColor = Colors.Transparent;
            }
        }
        /// <summary>
        /// This METHOD IS RETAINED TO MAINTAIN BACKWARD COMPATIBILITY.
        /// It has no effect.
        /// </summary>
        /// <param name="isEffectEnable">Represents whether liquid glass theme is enabled.</param>
        internal void SetLiquidGlassEffect(bool isEffectEnable)
        {
        }

        /// <summary>
        /// Return the style for Tab header and tab view component.
        /// </summary>
        /// <returns>Style</returns>
        private Microsoft.Maui.Controls.Style GetLiquidGlassTabStyle()
        {
            var style = new Microsoft.Maui.Controls.Style(typeof(SfTabItem));

            style.Setters.Add(new Setter
            {
                Property = VisualStateManager.VisualStateGroupsProperty,
                Value = new VisualStateGroupList
                {
                    new VisualStateGroup
             {
                        States =
                        {
                            new VisualState
                            {
                                Name = "Normal",
                                Setters =
                                {
                                    new Setter { Property = SfTabItem.TextColorProperty, Value = LiquidGlassConstants.TabViewNormalColor },
                                    new Setter { Property = SfTabItem.FontSizeProperty, Value = 20 }
                                }
                            },
                            new VisualState
                            {
                                Name = "Selected",
                                Setters =
                                {
                                    new Setter { Property = SfTabItem.TextColorProperty, Value = LiquidGlassConstants.TabViewSelectionColor },
                                    new Setter { Property = SfTabItem.FontSizeProperty, Value = 24 }
                                }
                            },

                            new VisualState
                            {
                                Name = "NormalFilled",
                                Setters =
                                {
                                    new Setter { Property = SfTabItem.TextColorProperty, Value = LiquidGlassConstants.TabViewNormalColor },
                                    new Setter { Property = SfTabItem.FontSizeProperty, Value = 20 }
                                }
                            },
                            new VisualState
                            {
                                Name = "SelectedFilled",
                                Setters =
                                {
                                    new Setter { Property = SfTabItem.TextColorProperty, Value = LiquidGlassConstants.TabViewSelectionColor },
                                    new Setter { Property = SfTabItem.FontSizeProperty, Value = 24 }
                                }
                            }
             }
        }
                }
            });

            return style;
        }
        /// <summary>
        /// Creates a overlay container.
        /// </summary>
        /// <returns>A <see cref="Grid"/> that contains semi-transparent backgrounds.</returns>
        private Grid CreateOverlayContainer()
        {
            // The right column is 350 wide and holds the outline container; the star column to its
            // left fills the rest of the width.
            var grid = new Grid
            {
                Background = Colors.Transparent,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
                    new ColumnDefinition { Width = 350 }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }
                }
            };

            // Left semi-transparent background
            var leftBackground = new SemiTransparentBackgroundView();
            // Tapping the left area closes the panel.
            leftBackground.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Close()) });

            // The right background lies under the outline container, which is placed in column 1
            // when the view is built.
            var rightBackground = new SemiTransparentBackgroundView();
            Grid.SetColumn(rightBackground, 1);
            grid.Children.Add(rightBackground);

            Grid.SetColumn(leftBackground, 0);
            grid.Children.Add(leftBackground);

            return grid;
        }

        /// <summary>
        /// Get the template used to display the each Bookmark with label and button.
        /// </summary>
        /// <returns>View that helps to establish display information.</returns>
        private View GetListViewItemTemplate()
        {
            // An outline row has a 48-wide column for the expand button and a star column for the
            // title.
            var itemGrid = new Grid();
            itemGrid.Background = Colors.Transparent;
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 48 });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var expanderButton = new MaterialIconButton()
            {
                FontSize = OutlineExpanderFontSize,
                FontFamily = "MauiMaterialAssets",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = (int)OutlineExpanderCornerRadius,
                NormalBackgroundColor = OutlineExpanderBackgroundColor,
                HoverBackgroundColor = OutlineExpanderHoverBackgroundColor,
                PressedBackgroundColor = OutlineExpanderPressedBackgroundColor,
                NormalTextColor = OutlineExpanderIconForegroundColor,
                HoverTextColor = OutlineExpanderHoverIconForegroundColor,
                PressedTextColor = OutlineExpanderPressedIconForegroundColor,
                NormalBorderColor = OutlineExpanderIconBorderColor,
                HoverBorderColor = OutlineExpanderHoverIconBorderColor,
                PressedBorderColor = OutlineExpanderPressedIconBorderColor,
                NormalBorderThickness = OutlineExpanderIconBorderThickness,
                HoverBorderThickness = OutlineExpanderHoverIconBorderThickness,
                PressedBorderThickness = OutlineExpanderPressedIconBorderThickness
            };
            expanderButton.SetAccessibility("Expand", "");
            // Rotation follows the view's flow direction, so the expander glyph turns for
            // right-to-left layouts.
            expanderButton.SetBinding(VisualElement.RotationProperty, BindingHelper.CreateBinding<OutlineView, FlowDirection>("FlowDirection", view => view.FlowDirection, converter: flowDirectionToRotationConverter, source: this));
            // The glyph text comes from IsExpanded through the expand-icon converter, which also
            // uses the converter's IsRTL flag.
            expanderButton.SetBinding(Button.TextProperty, BindingHelper.CreateBinding<BookmarkPaneBindingContext, bool>("IsExpanded", view => view.IsExpanded, converter: this.outlineElementExpandIconConverter));
            // CommandParameter is bound to the row's own binding context, which is how
            // ExpandButton_Clicked finds the item that was clicked.
            expanderButton.SetBinding(Button.CommandParameterProperty, BindingHelper.CreateBinding<object, object>("Self", item => item, (item, value) => { }));
            // The expand button is hidden for rows without children.
            expanderButton.SetBinding(VisualElement.IsVisibleProperty, BindingHelper.CreateBinding<BookmarkPaneBindingContext, bool>("HasChildren", viewModel => viewModel.HasChildren));
            Grid.SetColumn(expanderButton, 0);
            expanderButton.Clicked += ExpandButton_Clicked;
            itemGrid.Children.Add(expanderButton);
            var titleLabel = new Button()
            {
                FontSize = OutlineTitleLabelFontSize,
                FontAutoScalingEnabled = false,
                TextColor = OutlineTitleLabelTextColor,
                Background = Colors.Transparent,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(0, 10, 0, 10),
                InputTransparent = true,
                BorderWidth = 0
            };
            titleLabel.SetBinding(Button.TextProperty, BindingHelper.CreateBinding<BookmarkPaneBindingContext, string>("Title", item => item.Title));
            titleLabel.SetAccessibility("", "");
            // Indentation comes from LeftMargin through the margin converter, and LeftMargin grows
            // by 12 per nesting level in UpdateItemsOnExpand.
            itemGrid.SetBinding(View.MarginProperty, BindingHelper.CreateBinding<BookmarkPaneBindingContext, int>("LeftMargin", item => item.LeftMargin, converter: outlineElementMarginConverter));
            // Padding depends on HasChildren, so rows with and without an expand button are laid
            // out through the padding converter.
            itemGrid.SetBinding(Microsoft.Maui.Controls.Layout.PaddingProperty, BindingHelper.CreateBinding<BookmarkPaneBindingContext, bool>("HasChildren", item => item.HasChildren, converter: outlineElementPaddingConverter));
            Grid.SetColumn(titleLabel, 1);
            itemGrid.Children.Add(titleLabel);
            return itemGrid;
        }

        /// <summary>
        /// Handles what should occur when expand button is clicked.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void ExpandButton_Clicked(object? sender, EventArgs e)
        {
            // The clicked button carries its row's binding context as CommandParameter.
            Button? pressedExpanderButton = (Button)sender;
            var viewModel = pressedExpanderButton?.CommandParameter as BookmarkPaneBindingContext;
            if (pressedExpanderButton != null && viewModel != null && currentListElements != null)
            {
                // The index of the row right after the clicked item, or the list's count when the
                // item is last.
                var currentParentIndex = currentListElements.IndexOf(viewModel) + 1;
                BookmarkPaneBindingContext? nextParent = null;
                // nextParent is the row that currently follows the item; expansion inserts
                // children before it.
                if (currentParentIndex < currentListElements.Count)
                {
                    nextParent = currentListElements[currentParentIndex];
                }
                // A collapsed item is expanded by inserting its children; an expanded one is
                // collapsed by removing the deeper rows after it.
                if (!viewModel.IsExpanded)
                {
                    UpdateItemsOnExpand(viewModel, nextParent);
                }
                else
                {
                    // While the item is expanded, the row right after it is its first visible
                    // child, so removal starts there.
                    var currentChild = currentListElements[currentParentIndex];
                    // Collapsing removes the rows that follow the item until it meets the first
                    // row whose LeftMargin is not greater than the item's. For instance, for an item at 0 with
                    // children at 12 and a grandchild at 24, all three deeper rows go, and removal
                    // stops at the next row at 0.
                    while (currentChild.LeftMargin > viewModel.LeftMargin && currentParentIndex < currentListElements.Count)
                    {
                        // Removing by value shifts the next row into the same index.
                        currentListElements.Remove(currentChild);
                        if (currentParentIndex < currentListElements.Count)
                        {
                            currentChild = currentListElements[currentParentIndex];
                        }
                    }
                }

                // The flag is toggled after the list has changed, which updates the expander glyph
                // through its binding.
                viewModel.IsExpanded = !viewModel.IsExpanded;
            }
        }

        /// <summary>
        /// Insert the child items in the parent.
        /// </summary>
        /// <param name="parent">The parent viewmodel.</param>
        /// <param name="nextParent">The next parent viewmodel.</param>
        private void UpdateItemsOnExpand(BookmarkPaneBindingContext parent, BookmarkPaneBindingContext? nextParent)
        {
            // Inserts each child before the anchor row, or at the end when there is none,
            // recursing into children that were left expanded.
            if (currentListElements != null && parent.Children != null)
            {
                foreach (var child in parent.Children)
                {
                    // The index is computed again for each child, so children keep their order.
                    // Example: with a parent at 0 and anchor N at 1, c1 goes to 1, N moves to 2,
                    // and c2 goes to 2.
                    var index = currentListElements.Count;
                    if (nextParent != null)
                    {
                        index = currentListElements.IndexOf(nextParent);
                    }
                    // Each level is indented 12 more than its parent: 0, 12, 24.
                    child.LeftMargin = parent.LeftMargin + 12;
                    currentListElements.Insert(index, child);
                    // Descendants that were expanded before are shown again. Their rows go before
                    // the same anchor, so they land right after their own parent.
                    if (child.HasChildren && child.IsExpanded)
                    {
                        UpdateItemsOnExpand(child, nextParent);
                    }
                }
            }
        }

        #endregion
        #region Button Click Handler

        /// <summary>
        /// Handles what should occur when close button is tapped.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void CloseButton_Clicked(object? sender, EventArgs e)
        {
            // After closing, the highlighted more button is forgotten.
            Close();
            this.selectedMoreMenu = null;
        }
        #endregion
        #endregion

        /// <summary>
        /// Occurs when bookmark item tapped.
        /// </summary>
        internal event EventHandler<EventArgs>? OutlineListViewItemTapped;

        /// <summary>
        /// Occurs when bookmark item tapped.
        /// </summary>
        internal event EventHandler<EventArgs>? CustomBookmarkItemTapped;

        /// <summary>
        /// Occurs when AddCustomBookmark Button is presseds.
        /// </summary>
        internal event EventHandler<EventArgs>? AddCustomBookmarkPressed;

        /// <summary>
        /// Handles what should occur when custom bookmark removed.
        /// </summary>
        internal event EventHandler<OutlineEventArgs>? CustomBookmarkRemoved;

        /// <summary>
        /// Helps to clear the selection in outline view.
        /// </summary>
        internal void ClearSelection()
        {
            // Clears the selection in both lists without touching their items.
            listView?.SelectedItems?.Clear();
            customBookmarkListView?.SelectedItems?.Clear();
        }

        /// <summary>
        /// Close the outline view.
        /// </summary>
        internal void Close()
        {
            // Acts only while hosted by a ScrollableViewContainer and while the viewer reference
            // is still set; otherwise it only forgets the more button.
            var outlineContainer = this.Parent as ScrollableViewContainer;
            if (outlineContainer != null)
            {
                var viewer = this.pdfViewer;
                if (viewer != null)
                {
                    // Resets the viewer's flag so its visibility state matches the closed panel.
                    viewer.SetValue(SfPdfViewer.IsOutlineViewVisibleProperty, false);
                    if (viewer.ShowToolbars)
                    {
                        // When the desktop toolbar has a Redaction item and redaction is active or
                        // marks exist, closing the panel reopens the redaction toolbar.
                        if (viewer.TopToolbarDesktop?.Items?.GetByName("Redaction") != null)
                        {
                            if (viewer.RedactionMode == RedactionMode.Rect || viewer.RedactionMode == RedactionMode.Text || viewer.RedactionMarks.Count > 0)
                            {
                                viewer.OpenRedactionToolbar();
                            }
                        }
                    }
                    // Removal is queued on the dispatcher. When it runs, the parent becomes null
                    // and OnParentChanged clears the popup and rename state.
                    this.Dispatch(() =>
                    {
                        outlineContainer.Children.Remove(this);
                    });

                }
            }
            this.selectedMoreMenu = null;
        }

        /// <summary>
        /// Helps to unload the outline view.
        /// </summary>
        internal void Unload()
        {
            // Runs when the outline list was shown empty; both tabs get their list views back so
            // the next document starts from the normal layout.
            if (outlineContainer != null && listView != null && noBookmarksLabel != null)
            {
                if (this.currentListElements?.Count == 0)
                {
                    if (tabItems != null && tabItems[0].Content != listView)
                    {
                        tabItems[0].Content = listView;
                    }
                    if (tabItems != null && tabItems[1].Content != customBookmarkListView)
                    {
                        tabItems[1].Content = customBookmarkListView;
                    }
                }
            }
            // Drops the outline rows and closes the panel.
            this.currentListElements?.Clear();
            this.Close();
        }

        /// <summary>
        /// Binds the theme-dependent properties of the view to the corresponding 'SfPdfViewer*' theme resources.
        /// </summary>
        public void OnControlThemeChanged(string oldTheme, string newTheme)
        {
            // Binds each theme-aware property to its resource key. Controls built earlier keep the
            // values they were given, so only controls created afterwards reflect the new
            // resources.
            this.SetDynamicResource(OutlineHoverColorProperty, "SfPdfViewerNormalContextMenuHoverColor");
            this.SetDynamicResource(OutlineTitleFontSizeProperty, "SfPdfViewerNormalOutlineTitleFontSize");
            this.SetDynamicResource(OutlineTitleTextColorProperty, "SfPdfViewerNormalOutlineTitleTextColor");
            this.SetDynamicResource(OutlineTabViewContainerBackgroundProperty, "SfPdfViewerOutlineTabViewContainerBackgroundColor");
            this.SetDynamicResource(OutlineNoBookMarkTextColorProperty, "SfPdfViewerOutlineNoBookMarkTextColor");
            this.SetDynamicResource(OutlineExpanderFontSizeProperty, "SfPdfViewerNormalOutlineExpanderFontSize");
            this.SetDynamicResource(OutlineExpanderCornerRadiusProperty, "SfPdfViewerNormalOutlineExpanderCornerRadius");
            this.SetDynamicResource(OutlineExpanderBackgroundColorProperty, "SfPdfViewerNormalOutlineExpanderBackgroundColor");
            this.SetDynamicResource(OutlineExpanderHoverBackgroundColorProperty, "SfPdfViewerHoverOutlineExpanderBackgroundColor");
            this.SetDynamicResource(OutlineExpanderPressedBackgroundColorProperty, "SfPdfViewerPressedOutlineExpanderBackgroundColor");
            this.SetDynamicResource(OutlineExpanderIconBorderColorProperty, "SfPdfViewerNormalOutlineExpanderButtonIconBorderColor");
            this.SetDynamicResource(OutlineExpanderHoverIconBorderColorProperty, "SfPdfViewerHoverOutlineExpanderButtonIconBorderColor");
            this.SetDynamicResource(OutlineExpanderPressedIconBorderColorProperty, "SfPdfViewerPressedOutlineExpanderButtonIconBorderColor");
            this.SetDynamicResource(OutlineExpanderIconBorderThicknessProperty, "SfPdfViewerNormalOutlineExpanderButtonIconBorderThickness");
            this.SetDynamicResource(OutlineExpanderHoverIconBorderThicknessProperty, "SfPdfViewerHoverOutlineExpanderButtonIconBorderThickness");
            this.SetDynamicResource(OutlineExpanderPressedIconBorderThicknessProperty, "SfPdfViewerPressedOutlineExpanderButtonIconBorderThickness");
            this.SetDynamicResource(OutlineExpanderIconForegroundColorProperty, "SfPdfViewerNormalOutlineExpanderButtonIconForegroundColor");
            this.SetDynamicResource(OutlineExpanderHoverIconForegroundColorProperty, "SfPdfViewerHoverOutlineExpanderButtonIconForegroundColor");
            this.SetDynamicResource(OutlineExpanderPressedIconForegroundColorProperty, "SfPdfViewerPressedOutlineExpanderButtonIconForegroundColor");
            this.SetDynamicResource(OutlineSeparatorBackgroundColorProperty, "SfPdfViewerNormalOutlineSeparatorBackgroundColor");
            this.SetDynamicResource(OutlineContainerBackgroundColorProperty, "SfPdfViewerNormalOutlineContainerBackgroundColor");
            this.SetDynamicResource(OutlineTitleLabelFontSizeProperty, "SfPdfViewerNormalOutlineTitleLabelFontSize");
            this.SetDynamicResource(OutlineTitleLabelTextColorProperty, "SfPdfViewerNormalOutlineTitleLabelTextColor");
            this.SetDynamicResource(OutlineCloseButtonBackgroundColorProperty, "SfPdfViewerNormalOutlineCloseButtonBackgroundColor");
            this.SetDynamicResource(OutlineCloseButtonHoverBackgroundColorProperty, "SfPdfViewerHoverOutlineCloseButtonBackgroundColor");
            this.SetDynamicResource(OutlineCloseButtonPressedBackgroundColorProperty, "SfPdfViewerPressedOutlineCloseButtonBackgroundColor");
            this.SetDynamicResource(OutlineCloseButtonFontSizeProperty, "SfPdfViewerNormalOutlineCloseButtonFontSize");
            this.SetDynamicResource(OutlineCloseButtonIconBorderColorProperty, "SfPdfViewerNormalOutlineCloseButtonIconBorderColor");
            this.SetDynamicResource(OutlineCloseButtonHoverIconBorderColorProperty, "SfPdfViewerHoverOutlineCloseButtonIconBorderColor");
            this.SetDynamicResource(OutlineCloseButtonPressedIconBorderColorProperty, "SfPdfViewerPressedOutlineCloseButtonIconBorderColor");
            this.SetDynamicResource(OutlineCloseButtonIconBorderThicknessProperty, "SfPdfViewerNormalOutlineCloseButtonIconBorderThickness");
            this.SetDynamicResource(OutlineCloseButtonHoverIconBorderThicknessProperty, "SfPdfViewerHoverOutlineCloseButtonIconBorderThickness");
            this.SetDynamicResource(OutlineCloseButtonPressedIconBorderThicknessProperty, "SfPdfViewerPressedOutlineCloseButtonIconBorderThickness");
            this.SetDynamicResource(OutlineCloseButtonIconForegroundColorProperty, "SfPdfViewerNormalOutlineCloseButtonIconForegroundColor");
            this.SetDynamicResource(OutlineCloseButtonHoverIconForegroundColorProperty, "SfPdfViewerHoverOutlineCloseButtonIconForegroundColor");
            this.SetDynamicResource(OutlineCloseButtonPressedIconForegroundColorProperty, "SfPdfViewerPressedOutlineCloseButtonIconForegroundColor");
            this.SetDynamicResource(BookmarkMoreIconNormalBackgroundColorProperty, "SfPdfViewerNormalBookmarkMoreIconBackgroundColor");
            this.SetDynamicResource(BookmarkMoreIconHoverBackgroundColorProperty, "SfPdfViewerHoverBookmarkMoreIconBackgroundColor");
            this.SetDynamicResource(BookmarkMoreIconPressedBackgroundColorProperty, "SfPdfViewerPressedBookmarkMoreIconBackgroundColor");
            this.SetDynamicResource(BookmarkMoreIconNormalForegroundColorProperty, "SfPdfViewerNormalBookmarkMoreIconForegroundColor");
            this.SetDynamicResource(BookmarkMoreIconHoverForegroundColorProperty, "SfPdfViewerHoverBookmarkMoreIconForegroundColor");
            this.SetDynamicResource(BookmarkMoreIconPressedForegroundColorProperty, "SfPdfViewerPressedBookmarkMoreIconForegroundColor");
            this.SetDynamicResource(BookmarkEditMenuItemBackgroundColorProperty, "SfPdfViewerNormalBookmarkEditMenuItemBackgroundColor");
            this.SetDynamicResource(BookmarkEditMenuItemIconColorProperty, "SfPdfViewerNormalBookmarkEditMenuItemIconColor");
            this.SetDynamicResource(OutlineEditMenuItemHoverBackgroundColorProperty, "SfPdfViewerNormalOutlineMenuItemHoverBackgroundColor");
            this.SetDynamicResource(BookmarkButtonDisableBackgroundColorProperty, "SfPdfViewerDisableBookmarkButtonBackgroundColor");
            this.SetDynamicResource(BookmarkButtonDisableForegroundColorProperty, "SfPdfViewerDisableBookmarkButtonForegroundColor");
            this.SetDynamicResource(BookmarkButtonBackgroundColorProperty, "SfPdfViewerNormalBookmarkButtonBackgroundColor");
            this.SetDynamicResource(BookmarkButtonForegroundColorProperty, "SfPdfViewerNormalBookmarkButtonForegroundColor");
            this.SetDynamicResource(BookmarkEditMenuItemTextColorProperty, "SfPdfViewerNormalBookmarkEditMenuItemTextColor");
            this.SetDynamicResource(OutlineNoOutLineNormalTextColorProperty, "SfPdfViewerOutlineNoOutlineNormalTextColor");
            this.SetDynamicResource(BookmarkRenameCloseIconNormalBackgroundColorProperty, "SfPdfViewerNormalBookmarkRenameCloseIconBackgroundColor");
            this.SetDynamicResource(BookmarkRenameCloseIconHoverBackgroundColorProperty, "SfPdfViewerHoverBookmarkRenameCloseIconBackgroundColor");
            this.SetDynamicResource(BookmarkRenameCloseIconPressedBackgroundColorProperty, "SfPdfViewerPressedBookmarkRenameCloseIconBackgroundColor");
            this.SetDynamicResource(BookmarkRenameCloseIconNormalForegroundColorProperty, "SfPdfViewerNormalBookmarkRenameCloseIconForegroundColor");
            this.SetDynamicResource(BookmarkRenameCloseIconHoverForegroundColorProperty, "SfPdfViewerHoverBookmarkRenameCloseIconForegroundColor");
            this.SetDynamicResource(BookmarkRenameCloseIconPressedForegroundColorProperty, "SfPdfViewerPressedBookmarkRenameCloseIconForegroundColor");
            this.SetDynamicResource(BookmarkTextInputFocusedStrokeColorProperty, "SfPdfViewerBookmarkTextInputFocusedStrokeColor");
        }
        private void ApplyDynamicStyles()
        {
            // Registers this view with the theme system under the viewer's theme key; the
            // constructor runs this before any control is built.
            ThemeElement.InitializeThemeResources(this, "SfPdfViewerTheme");
        }

        /// <summary>
        /// This METHOD IS RETAINED TO MAINTAIN BACKWARD COMPATIBILITY.
        /// Occurs when a common theme is changed to another common theme.
        /// </summary>
        /// <param name="oldTheme"> Specifies the theme that is changed.</param>
        /// <param name="newTheme"> Specifies the applying theme name.</param>
        public void OnCommonThemeChanged(string oldTheme, string newTheme)
        {
        }
        /// <summary>
        /// Disposes the Outline Item and its elements.
        /// </summary>
        internal void DisposeItem()
        {
            // Releases the viewer reference; after this, Close no longer removes the view.
            if (pdfViewer != null)
            {
                pdfViewer = null;
            }

            if (editListItem != null)
            {
                // The popup's list is emptied and unhooked, and the field is dropped, so a later
                // EditOption_Clicked finds the popup list gone.
                editListItem.Clear();
                editListItem.ItemTapped -= EditListItem_ItemTapped;
                editListItem.ItemTemplate = null;
                editListItem = null;
            }
            currentListElements?.Clear();
            currentListElements = null;
            currentCustomBookmarBindingList?.Clear();
            currentCustomBookmarBindingList = null;
            // This clears the host's collection, because the view holds a reference to it. The
            // clear raises CollectionChanged while the handler is still attached, so the
            // placeholder logic runs while the tabs still exist.
            customBookmarksElements?.Clear();
            customBookmarksElements = null;
            if (customBookmarkListView != null)
            {
                // Handlers are removed before the template and handler are dropped, so the list
                // view no longer calls back into this view.
                customBookmarkListView.ItemTapped -= CustomBookmarkListView_ItemTapped;
                customBookmarkListView.ScrollStateChanged -= CustomBookmarkListView_ScrollStateChanged;
                customBookmarkListView.ItemTemplate = null;
                customBookmarkListView.Handler = null;
                customBookmarkListView.Clear();
            }
            if (listView != null)
            {
                // The outline list view gets the same release steps and its field is set to null.
                listView.ItemTapped -= SfListView_ItemTapped;
                listView.ItemTemplate = null;
                listView.Clear();
                listView.Handler = null;
                listView = null;
            }

            if (tabItems != null)
            {
                // Emptying the tabs makes later calls that check tabItems for null skip their
                // work.
                tabItems.Clear();
                tabItems = null;
            }

            if (tabView != null)
            {
                // Unhooks tab selection before dropping the tab view.
                tabView.SelectionChanged -= TabView_SelectionChanged;
                tabView.Handler = null;
                tabView = null;
            }
            tabViewContainer?.Clear();
        }

        #region BindableProperty
        /// <summary>
        /// Each property below is registered on OutlineView with a default value, which is used
        /// until a theme resource bound in OnControlThemeChanged supplies one.
        /// </summary>
        private static readonly BindableProperty OutlineTitleLabelFontSizeProperty =
              BindableProperty.Create(nameof(OutlineTitleLabelFontSize), typeof(double), typeof(OutlineView), 14.0d);

        private static readonly BindableProperty OutlineTitleLabelTextColorProperty =
              BindableProperty.Create(nameof(OutlineTitleLabelTextColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#1C1B1F"));

        private static readonly BindableProperty OutlineTabViewContainerBackgroundProperty =
              BindableProperty.Create(nameof(OutlineTabViewContainerBackground), typeof(Color), typeof(OutlineView),Color.FromArgb("#F3EDF7"));

        private static readonly BindableProperty OutlineNoBookMarkTextColorProperty =
              BindableProperty.Create(nameof(OutlineNoBookMarkTextColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#1C1B1F"));

        private static readonly BindableProperty OutlineContainerBackgroundColorProperty =
              BindableProperty.Create(nameof(OutlineContainerBackgroundColor), typeof(Color), typeof(OutlineView),Color.FromArgb("#F3EDF7"));

        private static readonly BindableProperty OutlineSeparatorBackgroundColorProperty =
              BindableProperty.Create(nameof(OutlineSeparatorBackgroundColor), typeof(Color), typeof(OutlineView),Color.FromArgb("#CAC4D0"));

        private static readonly BindableProperty OutlineTitleFontSizeProperty =
              BindableProperty.Create(nameof(OutlineTitleFontSize), typeof(double), typeof(OutlineView), 16.0d);

        private static readonly BindableProperty OutlineTitleTextColorProperty =
              BindableProperty.Create(nameof(OutlineTitleTextColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#1C1B1F"));

        private static readonly BindableProperty OutlineExpanderFontSizeProperty =
              BindableProperty.Create(nameof(OutlineExpanderFontSize), typeof(double), typeof(OutlineView), 18.0d);

        private static readonly BindableProperty OutlineExpanderIconForegroundColorProperty =
              BindableProperty.Create(nameof(OutlineExpanderIconForegroundColor), typeof(Color), typeof(OutlineView),Color.FromArgb("#49454F"));

        private static readonly BindableProperty OutlineExpanderHoverIconForegroundColorProperty =
              BindableProperty.Create(nameof(OutlineExpanderHoverIconForegroundColor), typeof(Color), typeof(OutlineView),Color.FromArgb("#49454F"));

        private static readonly BindableProperty OutlineExpanderPressedIconForegroundColorProperty =
              BindableProperty.Create(nameof(OutlineExpanderPressedIconForegroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#49454F"));

        /// <summary>
        /// The default of 0 gives square expander buttons until a theme supplies a radius.
        /// </summary>
        private static readonly BindableProperty OutlineExpanderCornerRadiusProperty =
              BindableProperty.Create(nameof(OutlineExpanderCornerRadius), typeof(double), typeof(OutlineView), 0.0d);

        private static readonly BindableProperty OutlineExpanderBackgroundColorProperty =
              BindableProperty.Create(nameof(OutlineExpanderBackgroundColor), typeof(Color), typeof(OutlineView), Colors.Transparent);

        private static readonly BindableProperty OutlineExpanderHoverBackgroundColorProperty =
              BindableProperty.Create(nameof(OutlineExpanderHoverBackgroundColor), typeof(Color), typeof(OutlineView),Color.FromRgba(73, 69, 79, 20));

        private static readonly BindableProperty OutlineExpanderPressedBackgroundColorProperty =
              BindableProperty.Create(nameof(OutlineExpanderPressedBackgroundColor), typeof(Color), typeof(OutlineView),Color.FromRgba(73, 69, 79, 31));

        private static readonly BindableProperty OutlineExpanderIconBorderColorProperty =
              BindableProperty.Create(nameof(OutlineExpanderIconBorderColor), typeof(Color), typeof(OutlineView), Colors.Transparent);

        private static readonly BindableProperty OutlineExpanderHoverIconBorderColorProperty =
              BindableProperty.Create(nameof(OutlineExpanderHoverIconBorderColor), typeof(Color), typeof(OutlineView), Colors.Transparent);

        private static readonly BindableProperty OutlineExpanderPressedIconBorderColorProperty =
              BindableProperty.Create(nameof(OutlineExpanderPressedIconBorderColor), typeof(Color), typeof(OutlineView),  Colors.Transparent);

        private static readonly BindableProperty OutlineExpanderIconBorderThicknessProperty =
              BindableProperty.Create(nameof(OutlineExpanderIconBorderThickness), typeof(double), typeof(OutlineView), 0.0d);

        private static readonly BindableProperty OutlineExpanderHoverIconBorderThicknessProperty =
              BindableProperty.Create(nameof(OutlineExpanderHoverIconBorderThickness), typeof(double), typeof(OutlineView), 0.0d);

        private static readonly BindableProperty OutlineExpanderPressedIconBorderThicknessProperty =
              BindableProperty.Create(nameof(OutlineExpanderPressedIconBorderThickness), typeof(double), typeof(OutlineView), 0.0d);

        private static readonly BindableProperty OutlineCloseButtonBackgroundColorProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonBackgroundColor), typeof(Color), typeof(OutlineView), Colors.Transparent);

        private static readonly BindableProperty OutlineCloseButtonHoverBackgroundColorProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonHoverBackgroundColor), typeof(Color), typeof(OutlineView), Color.FromRgba(73, 69, 79, 20));

        private static readonly BindableProperty OutlineCloseButtonPressedBackgroundColorProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonPressedBackgroundColor), typeof(Color), typeof(OutlineView), Color.FromRgba(73, 69, 79, 31));

        /// <summary>
        /// This default of 24 is overwritten by 18 in both idiom branches of CreateBackButton.
        /// </summary>
        private static readonly BindableProperty OutlineCloseButtonFontSizeProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonFontSize), typeof(double), typeof(OutlineView), 24.0d);

        private static readonly BindableProperty OutlineCloseButtonIconBorderColorProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonIconBorderColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#49454F"));

        private static readonly BindableProperty OutlineCloseButtonHoverIconBorderColorProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonHoverIconBorderColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#49454F"));

        private static readonly BindableProperty OutlineCloseButtonPressedIconBorderColorProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonPressedIconBorderColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#49454F"));

        private static readonly BindableProperty OutlineCloseButtonIconBorderThicknessProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonIconBorderThickness), typeof(double), typeof(OutlineView), 0.0d);

        private static readonly BindableProperty OutlineCloseButtonHoverIconBorderThicknessProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonHoverIconBorderThickness), typeof(double), typeof(OutlineView), 0.0d);

        private static readonly BindableProperty OutlineCloseButtonPressedIconBorderThicknessProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonPressedIconBorderThickness), typeof(double), typeof(OutlineView), 0.0d);

        private static readonly BindableProperty OutlineCloseButtonIconForegroundColorProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonIconForegroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#49454F"));

        private static readonly BindableProperty OutlineCloseButtonHoverIconForegroundColorProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonHoverIconForegroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#49454F"));

        private static readonly BindableProperty OutlineCloseButtonPressedIconForegroundColorProperty =
              BindableProperty.Create(nameof(OutlineCloseButtonPressedIconForegroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#49454F"));

        private static readonly BindableProperty BookmarkMoreIconNormalForegroundColorProperty =
              BindableProperty.Create(nameof(BookmarkMoreIconNormalForegroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#49454F"));

        private static readonly BindableProperty BookmarkMoreIconHoverForegroundColorProperty =
              BindableProperty.Create(nameof(BookmarkMoreIconHoverForegroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#49454F"));

        private static readonly BindableProperty BookmarkMoreIconPressedForegroundColorProperty =
              BindableProperty.Create(nameof(BookmarkMoreIconPressedForegroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#49454F"));

        private static readonly BindableProperty BookmarkMoreIconNormalBackgroundColorProperty =
              BindableProperty.Create(nameof(BookmarkMoreIconNormalBackgroundColor), typeof(Color), typeof(OutlineView), Colors.Transparent);

        private static readonly BindableProperty BookmarkMoreIconHoverBackgroundColorProperty =
              BindableProperty.Create(nameof(BookmarkMoreIconHoverBackgroundColor), typeof(Color), typeof(OutlineView), Colors.Transparent);

        private static readonly BindableProperty BookmarkMoreIconPressedBackgroundColorProperty =
              BindableProperty.Create(nameof(BookmarkMoreIconPressedBackgroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#1F49454F"));

        private static readonly BindableProperty BookmarkEditMenuItemBackgroundColorProperty =
              BindableProperty.Create(nameof(BookmarkEditMenuItemBackgroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#EEE8F4"));

        private static readonly BindableProperty BookmarkEditMenuItemIconColorProperty =
               BindableProperty.Create(nameof(BookmarkEditMenuItemIconColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#1C1B1F"));

        private static readonly BindableProperty OutlineEditMenuItemHoverBackgroundColorProperty =
              BindableProperty.Create(nameof(OutlineEditMenuItemHoverBackgroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#1C1B1F14"));

        private static readonly BindableProperty BookmarkButtonBackgroundColorProperty =
             BindableProperty.Create(nameof(BookmarkButtonBackgroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#6750A4"));

        private static readonly BindableProperty BookmarkButtonForegroundColorProperty =
             BindableProperty.Create(nameof(BookmarkButtonForegroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#FFFFFF"));

        private static readonly BindableProperty BookmarkButtonDisableBackgroundColorProperty =
             BindableProperty.Create(nameof(BookmarkButtonDisableBackgroundColor), typeof(Color), typeof(OutlineView), Color.FromRgba(28,27,31,10));

        private static readonly BindableProperty BookmarkButtonDisableForegroundColorProperty =
            BindableProperty.Create(nameof(BookmarkButtonDisableForegroundColor), typeof(Color), typeof(OutlineView), Color.FromRgba(27,31,97,96));
        /// <summary>
        /// The bindable property for <see cref="BookmarkEditMenuItemTextColor"/>.
        /// </summary>
        private static readonly BindableProperty BookmarkEditMenuItemTextColorProperty =
             BindableProperty.Create(nameof(BookmarkEditMenuItemTextColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#1C1B1F"));

        /// <summary>
        /// The bindable property for <see cref="OutlineNoOutlineNormalTextColor"/>.
        /// </summary>
        private static readonly BindableProperty OutlineNoOutLineNormalTextColorProperty =
            BindableProperty.Create("OutlineNoOutlineTextColor", typeof(Color), typeof(OutlineView), Color.FromArgb("#611C1B1F"));

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconNormalBackgroundColor"/>.
        /// </summary>
        private static readonly BindableProperty BookmarkRenameCloseIconNormalBackgroundColorProperty =
             BindableProperty.Create(nameof(BookmarkRenameCloseIconNormalBackgroundColor), typeof(Color), typeof(OutlineView), Colors.Transparent);

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconHoverBackgroundColor"/>.
        /// </summary>
        private static readonly BindableProperty BookmarkRenameCloseIconHoverBackgroundColorProperty =
             BindableProperty.Create(nameof(BookmarkRenameCloseIconHoverBackgroundColor), typeof(Color), typeof(OutlineView), Color.FromRgba(73, 69, 79, 20));

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconPressedBackgroundColor"/>.
        /// </summary>
        private static readonly BindableProperty BookmarkRenameCloseIconPressedBackgroundColorProperty =
             BindableProperty.Create(nameof(BookmarkRenameCloseIconPressedBackgroundColor), typeof(Color), typeof(OutlineView), Color.FromRgba(73, 69, 79, 31));

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconNormalForegroundColor"/>.
        /// </summary>
        private static readonly BindableProperty BookmarkRenameCloseIconNormalForegroundColorProperty =
             BindableProperty.Create(nameof(BookmarkRenameCloseIconNormalForegroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#1C1B1F"));

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconHoverForegroundColor"/>.
        /// </summary>
        private static readonly BindableProperty BookmarkRenameCloseIconHoverForegroundColorProperty =
             BindableProperty.Create(nameof(BookmarkRenameCloseIconHoverForegroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#1C1B1F"));

        /// <summary>
        /// The bindable property for <see cref="BookmarkRenameCloseIconPressedForegroundColor"/>.
        /// </summary>
        private static readonly BindableProperty BookmarkRenameCloseIconPressedForegroundColorProperty =
             BindableProperty.Create(nameof(BookmarkRenameCloseIconPressedForegroundColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#49454F"));

        /// <summary>
        /// The bindable property for <see cref="BookmarkTextInputFocusedStrokeColor"/>.
        /// </summary>
        private static readonly BindableProperty BookmarkTextInputFocusedStrokeColorProperty =
             BindableProperty.Create(nameof(BookmarkTextInputFocusedStrokeColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#6750A4"));

        /// <summary>
        /// The bindable property for <see cref="OutlineHoverColor"/>.
        /// </summary>
        private static readonly BindableProperty OutlineHoverColorProperty =
             BindableProperty.Create(nameof(OutlineHoverColor), typeof(Color), typeof(OutlineView), Color.FromArgb("#141C1B1F"));

        #endregion
    }
}
