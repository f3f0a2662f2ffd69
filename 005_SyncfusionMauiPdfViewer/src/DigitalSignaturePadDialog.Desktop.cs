/*
 * Gives the signature dialog a desktop layout: a 560-wide panel with a 28 corner radius, and a tab
 * view that ignores swipes, sizes each tab to its header and puts the indicator below.
 */
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.TabView;
using Syncfusion.Maui.Toolbar;
using ISFView = Microsoft.Maui.IView;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Hosts the digital signature pad using a wider, desktop-oriented layout.
    /// </summary>
    internal sealed class DigitalSignaturePadDialogDesktop : DigitalSignaturePadDialogBase
    {
        /// <summary>Initializes a desktop-oriented signature dialog.</summary>
        public DigitalSignaturePadDialogDesktop()
        {
            InitializeDialog();
        }

        protected override double DialogWidth => 560;

        protected override double DialogCornerRadius => 28;

        protected override void ConfigureTabView(SfTabView tabView)
        {
            // With swiping off, dragging over the tab content does not switch tabs.
            tabView.EnableSwiping = false;
            tabView.TabBarSize = 48;
            tabView.TabWidthMode = TabWidthMode.SizeToContent;
            // Only the left side gets padding, so the headers start 24 in.
            tabView.TabHeaderPadding = new Thickness(24, 0, 0, 0);
            tabView.IndicatorPlacement = TabIndicatorPlacement.Bottom;
            tabView.AutomationId = "DigitalSignatureDesktopTabView";
        }
    }
}
