/*
 * Fixed sizes, spacings, font metrics, glyph strings and colours for the thumbnail pane and its
 * mobile view, gathered in one static class so every part of the thumbnail UI reads the same
 * values. The shown converters read the highlight colours and the border thicknesses from it.
 * ThumbnailItemBindingContext reads the card size as its default and fallback image size, and
 * reads the maximum image sizes as the box that each page is fitted into. The colours are parsed
 * once, when the type is first used.
 */
using Microsoft.Maui.Controls.Shapes;

using Syncfusion.Maui.Core;

using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;

namespace Syncfusion.Maui.PdfViewer
{
    internal static class ThumbnailConstants
    {
        internal const double CollapsedPaneWidth = 212d;
        internal const double ExpandedPaneWidth = 540d;
        internal const double ExpandedThresholdWidth = 320d;
        internal const double ResizeHandleWidth = 8d;
        internal const double PaneBorderThickness = 1d;
        /// <summary>
        /// BoolToThumbnailBorderThicknessConverter returns this for a current page under the dark
        /// theme, instead of SelectedThumbnailBorderThickness (1), so in the dark theme the
        /// selected border is twice as thick.
        /// </summary>
        internal const double DarkThemeSelectedThumbnailBorderThickness = 2d;

        internal const double PaneHeaderHeight = 55d;
        internal const double PaneHeaderLeftPadding = 12d;
        internal const double PaneHeaderRightPadding = 8d;
        internal const double PaneHeaderTitleHeight = 24d;
        internal const double PaneTitleFontSize = 16d;
        internal const double PaneTitleLineHeight = 24d;
        internal const double PaneTitleLetterSpacing = 0.15;
        internal const double PaneCloseIconFontSize = 24d;
        internal const string CloseIconGlyph = "\uE70B";
        internal const double ResizeGripIconWidth = 8d;
        internal const double ResizeGripIconHeight = 10d;
        internal const double ResizeGripIconFontSize = 10d;
        internal const double ResizeGripIconLineHeight = 10d;
        internal const double ResizeGripIconCharacterSpacing = 0.25;
        internal const string ResizeGripIconGlyph = "\uE724";

        internal const int CollapsedColumnCount = 1;
        internal const int ExpandedColumnCount = 3;
        internal const double PaneGridColumnSpacing = 60d;
        internal const double PaneGridSidePadding = 60d;
        internal const double PaneThumbnailCardToCardSpacing = 68d;
        internal const double PaneTopContentPadding = 20d;

        internal const double MobileViewWidth = 360d;
        internal const double MobileHeaderHeight = 56d;
        internal const double MobileHeaderLeftPadding = 24d;
        internal const double MobileBackIconTitleSpacing = 16d;
        internal const double MobileBackIconWidth = 24d;
        internal const double MobileBackIconHeight = 24d;
        internal const double MobileBackIconFontSize = 24d;
        internal const double MobileBackIconLineHeight = 24d;
        internal const double MobileBackIconLetterSpacing = 0.25;
        internal const string MobileBackIconGlyph = "\uE72D";
        internal const double MobileTitleWidth = 127d;
        internal const double MobileTitleHeight = 24d;
        internal const double MobileTitleFontSize = 16d;
        internal const double MobileTitleLineHeight = 24d;
        internal const double MobileTitleLetterSpacing = 0.15;
        internal const int MobileTitleFontWeight = 500;
        internal const int MobileMinColumnCount = 1;
        internal const int MobileDefaultColumnCount = 2;
        internal const int MobileMaxColumnCount = 6;
        internal const double MobileContentTopPadding = 40d;
        internal const double MobileGridHorizontalSpacing = 60d;
        internal const double MobileThumbnailRowSpacing = 60d;
        /// <summary>
        /// ThumbnailManager keeps its own InitialGenerationCount with the same value of 12, so
        /// changing this constant does not change how many pages that class renders first.
        /// </summary>
        internal const int ThumbnailPrefetchPageCount = 12;

        /// <summary>
        /// ThumbnailItemBindingContext starts both its desktop and mobile image sizes at 100 x 132,
        /// and falls back to this size when a page size is zero, negative or not finite.
        /// </summary>
        internal const double ThumbnailCardWidth = 100d;
        internal const double ThumbnailCardHeight = 132d;
        internal const double ThumbnailCardCornerRadius = 4d;
        internal const double MobileThumbnailWidth = 100d;
        internal const double MobileThumbnailHeight = 132d;
        internal const double MobileThumbnailCornerRadius = 4d;
        /// <summary>
        /// The converter returns 0 for a page that is not current, so other pages draw no border,
        /// and returns 1 for the current page in the light theme.
        /// </summary>
        internal const double NormalThumbnailBorderThickness = 0d;
        internal const double SelectedThumbnailBorderThickness = 1d;
        internal const double ThumbnailToPageNumberSpacing = 4d;
        internal const double ThumbnailExpandedAvailableWidth = 420d;
        /// <summary>
        /// For a page that is strictly wider than tall, the desktop fit uses the landscape limit of
        /// 160. Any other page, including a square one, uses 100. The height limit of 132 applies
        /// in both cases.
        /// </summary>
        internal const double ThumbnailImageMaxPortraitWidth = 100d;
        internal const double ThumbnailImageMaxLandscapeWidth = 160d;
        internal const double ThumbnailImageMaxHeight = 132d;
        /// <summary>
        /// On mobile the landscape limit is 132 rather than 160, so a landscape page fills a square
        /// of at most 132 x 132.
        /// </summary>
        internal const double MobileThumbnailImageMaxPortraitWidth = 100d;
        internal const double MobileThumbnailImageMaxLandscapeWidth = 132d;
        internal const double MobileThumbnailImageMaxHeight = 132d;
        internal const double PageNumberFontSize = 14d;
        internal const double PageNumberLineHeight = 20d;
        internal const double PageNumberCharacterSpacing = 0.1;
        internal const double ThumbnailShadow1OffsetX = 0d;
        internal const double ThumbnailShadow1OffsetY = 1d;
        internal const double ThumbnailShadow1Blur = 3d;
        internal const float ThumbnailShadow1Opacity = 0.15f;

        /// <summary>
        /// Each colour is parsed from its hex string once, when the type is initialised.
        /// </summary>
        internal static readonly Color PaneBackgroundColor = Color.FromArgb("#F7F2FB");
        /// <summary>
        /// This reuses the pane colour rather than parsing a value of its own, so the mobile view
        /// always matches the pane background.
        /// </summary>
        internal static readonly Color MobileBackgroundColor = PaneBackgroundColor;
        internal static readonly Color PaneBorderColor = Color.FromArgb("#CAC4D0");
        internal static readonly Color ThumbnailCardBackgroundColor = Colors.White;
        internal static readonly Color TextColor = Color.FromArgb("#1C1B1F");
        internal static readonly Color IconColor = Color.FromArgb("#49454F");
        /// <summary>
        /// BoolToHighlightColorConverter chooses between these two using
        /// Application.Current.RequestedTheme. A theme other than dark, or no current application,
        /// gets the light colour.
        /// </summary>
        internal static readonly Color LightThemeHighlightColor = Color.FromArgb("#6750A4");
        internal static readonly Color DarkThemeHighlightColor = Color.FromArgb("#D0BCFF");
        internal static readonly Color NormalThumbnailBorderColor = Colors.Transparent;
        internal static readonly Color ResizeHandleBackgroundColor = Color.FromArgb("#F3EDF7");
    }
}
