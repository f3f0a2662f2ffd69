namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Sizes shared by the toolbars, their drop-down lists and the panels they open.
    /// </summary>
    internal static class ToolbarConstants
    {
        /// <summary>
        /// Height of the desktop primary toolbar (the first row of the toolbar grid); drop-downs open below it.
        /// </summary>
        internal const double TopToolbarDesktopHeight = 56;

        /// <summary>
        /// Width of one icon of the mobile toolbars, used to sum the width of the trailing icons.
        /// </summary>
        internal const double IconSize = 48;

        /// <summary>
        /// Width of the desktop zoom drop-down list.
        /// </summary>
        internal const double ListViewWidthDesktop = 175;

        /// <summary>
        /// Width of the mobile zoom and page layout drop-down lists.
        /// </summary>
        internal const double ListViewWidthMobile = 200;

        /// <summary>
        /// Width of the desktop page layout options list.
        /// </summary>
        internal const double ViewModeOptionsListViewWidth = 200;

        /// <summary>
        /// Width of the label of a list item made of an icon and a label.
        /// </summary>
        internal const double ToolBarButtonIconLabelWidthRequest = 130;

        /// <summary>
        /// Width of the mobile more-options menu.
        /// </summary>
        internal const double MoreOptionToolbarWidth = 200;

        /// <summary>
        /// Distance from the top of the viewer to the mobile menus opened from the top toolbar.
        /// </summary>
        internal const double MoreOptionToolbarTopMargin = 56;

        /// <summary>
        /// Width of the mobile page layout menu, used to place it under its icon.
        /// </summary>
        internal const double PageLayoutToolbarMobileWidth = 100;

        /// <summary>
        /// Width of the mobile zoom menu, used to place it under its icon.
        /// </summary>
        internal const double ZoomModeToolbarMobileWidth = 75;

        /// <summary>
        /// Height of the mobile match-case menu of the search toolbar.
        /// </summary>
        internal const double MatchCaseMenuHeight = 56;

        /// <summary>
        /// Width of the desktop search dialog (its WidthRequest).
        /// </summary>
        internal const double SearchDialogWidth = 437;

        /// <summary>
        /// Width of the result label of the desktop search dialog.
        /// </summary>
        internal const double SearchDialogLabelWidthRequest = 60;

        /// <summary>
        /// Width of a bookmark's label in the outline view.
        /// </summary>
        internal const double OutlineLabelWidthRequest = 200;

        /// <summary>
        /// Width of the comments panel when it opens.
        /// </summary>
        internal const double CommentsPanelWidth = 320;

        /// <summary>
        /// Smallest width the comments panel can be resized to.
        /// </summary>
        internal const double CommentsPanelMinWidth = 240;

        /// <summary>
        /// Height of the tab bar of the stamp dialog.
        /// </summary>
        internal const double StampTabBarHeight = 48;
    }
}
