using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Toolbar;
using Syncfusion.Maui.Themes;
#if WINDOWS
using Windows.Graphics.Display;
#endif

#nullable disable
namespace Syncfusion.Maui.PdfViewer
{
    public partial class SfPdfViewer : SfView, ITouchListener , IThemeElement
    {
        #region Properties
        private bool IsColorPickerItem(SfToolbarItem item)=> item.Name == AnnotationsToolbarViewDesktop.ColorPickerText;
        private bool IsDeleteItem(SfToolbarItem item) => item.Name == AnnotationsToolbarViewDesktop.DeleteText;
        private bool IsCommentToolbarItem(SfToolbarItem item) => item.Name == "Comments";
        #endregion

#if WINDOWS
        void GetDensityValue()
        {
            var resolutionScale = DisplayProperties.ResolutionScale;
            m_density = (int)resolutionScale / 100.0;
        }
#endif

        void CollapseDesktopThumbnailPane()
        {
            // Collapse the desktop split pane's thumbnail column (Col 1) and its SidePanelHostGrid.
            if (DesktopContentGrid?.ColumnDefinitions.Count > 1)
            {
                var currentWidth = DesktopContentGrid.ColumnDefinitions[1].Width.Value;
                if (currentWidth > 0)
                {
                    m_lastThumbnailPaneWidth = currentWidth;
                }
                DesktopContentGrid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Absolute);
            }
            if (SidePanelHostGrid != null)
            {
                SidePanelHostGrid.IsVisible = false;
            }
        }

        void RemoveMobileViewsFromContainer()
        {
            Children.Remove(m_thumbnailMobileView);
            m_thumbnailMobileView = null;
        }
    }
}
