using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Toolbar;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The desktop redaction toolbar, shown in the second row of the viewer's toolbar grid when redaction is
    /// chosen in the primary toolbar: mark text, mark an area, mark pages, the properties of the marks, apply
    /// the marks and delete the selected mark.
    /// </summary>
    internal class RedactionToolbarViewDesktop : Toolbar
    {
        private readonly SfPdfViewer pdfViewer;

        internal RedactionToolbarViewDesktop(SfPdfViewer pdfViewer)
        {
            this.pdfViewer = pdfViewer;
            Name = "RedactionToolbar";
            Items = new ToolbarItemCollection(this);
            TextMarkButton = AddButton("RedactText", ToolbarMaterialFontName.TextRedact);
            AreaMarkButton = AddButton("RedactArea", ToolbarMaterialFontName.AreaRedact);
            RedactPagesButton = AddButton("RedactPages", ToolbarMaterialFontName.PageRedact);
            PropertiesButton = AddButton("Properties", ToolbarMaterialFontName.EditProperties);
            ApplyButton = AddButton("Apply", ToolbarMaterialFontName.CircleCheck);
            // Apply and Delete start disabled. The tap handler ignores disabled items until
            // something enables them.
            ApplyButton.IsEnabled = false;
            DeleteButton = AddButton("Delete", ToolbarMaterialFontName.Delete);
            DeleteButton.IsEnabled = false;
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.AutomationId = Name;
                ScrollableToolbar.Background = pdfViewer.ToolbarDesktopBackgroundColor;
                ScrollableToolbar.Tapped += ScrollableToolbar_Tapped;
                if (pdfViewer.TooltipSettings != null)
                {
                    ScrollableToolbar.ToolTipSettings = pdfViewer.TooltipSettings;
                }
            }
        }

        internal View TextMarkButton { get; }

        internal View AreaMarkButton { get; }

        internal View RedactPagesButton { get; }

        internal View PropertiesButton { get; }

        internal View ApplyButton { get; }

        internal View DeleteButton { get; }

        /// <summary>
        /// Releases the toolbar's items and handlers.
        /// </summary>
        internal void DisposeItem()
        {
            if (ScrollableToolbar != null)
            {
                ScrollableToolbar.Tapped -= ScrollableToolbar_Tapped;
            }

            ReleaseToolbars();
        }

        private View AddButton(string key, string icon)
        {
            var view = new ToolbarButtonIcon(icon) { Margin = new Thickness(4, 8, 4, 8) };
            view.AutomationId = Name + key;
            SemanticProperties.SetDescription(view, view.AutomationId);
            string tooltip = SfPdfViewerResources.GetLocalizedString(key);
            // The item's Name is the key that the tap handler switches on. The tooltip falls back
            // to that key when no localized text exists.
            ScrollableToolbar?.Items?.Add(new SfToolbarItem { View = view, Name = key, Alignment = ToolbarItemAlignment.Center, ToolTipText = string.IsNullOrEmpty(tooltip) ? key : tooltip });
            Items?.AddExistingItem(new ToolbarItem(view, key));
            return view;
        }

        /// <summary>
        /// Marks the button of the current redaction mode as pressed.
        /// </summary>
        private void UpdateModeButtons()
        {
            TextMarkButton.Background = pdfViewer.RedactionMode == RedactionMode.Text ? pdfViewer.DesktopToolbarIconIsPressedColor : Colors.Transparent;
            AreaMarkButton.Background = pdfViewer.RedactionMode == RedactionMode.Rect ? pdfViewer.DesktopToolbarIconIsPressedColor : Colors.Transparent;
        }

        private void ScrollableToolbar_Tapped(object? sender, ToolbarTappedEventArgs e)
        {
            string? key = e.NewToolbarItem?.Name;
            // Taps on a disabled button are ignored here, because the toolbar still reports them.
            if (key == null || e.NewToolbarItem?.View?.IsEnabled == false)
            {
                return;
            }

            switch (key)
            {
                case "RedactText":
                    // Tapping the active mode turns it off. Annotation mode is cleared so that
                    // redaction and annotation never run at once.
                    pdfViewer.RedactionMode = pdfViewer.RedactionMode == RedactionMode.Text ? RedactionMode.None : RedactionMode.Text;
                    // The highlight is refreshed after the mode changes, so it shows the new mode,
                    // covering both the text and the area button.
                    UpdateModeButtons();
                    pdfViewer.AnnotationMode = AnnotationMode.None;
                    break;
                case "RedactArea":
                    pdfViewer.RedactionMode = pdfViewer.RedactionMode == RedactionMode.Rect ? RedactionMode.None : RedactionMode.Rect;
                    UpdateModeButtons();
                    pdfViewer.AnnotationMode = AnnotationMode.None;
                    break;
                case "RedactPages":
                    // The pressed colour is set here and is not cleared by this class.
                    RedactPagesButton.Background = pdfViewer.DesktopToolbarIconIsPressedColor;
                    pdfViewer.ShowRedactionPageDialog();
                    break;
                case "Properties":
                    PropertiesButton.Background = pdfViewer.DesktopToolbarIconIsPressedColor;
                    pdfViewer.ShowRedactionDialog();
                    break;
                case "Apply":
                    // The warning dialog is created only once, on the first Apply tap, even when
                    // there are no marks yet.
                    if (pdfViewer.RedactionApplyWarningDialog == null)
                    {
                        pdfViewer.CreateRedactionApplyWarningDialog();
                    }

                    // When RedactionMarks is null the comparison is false, so no warning is shown
                    // and the button is not highlighted.
                    if (pdfViewer.RedactionMarks?.Count > 0)
                    {
                        ApplyButton.Background = pdfViewer.DesktopToolbarIconIsPressedColor;
                        pdfViewer.ShowRedactionWarningDialog();
                    }

                    break;
                case "Delete":
                    // Delete does nothing when no mark is selected.
                    if (pdfViewer.SelectedRedactionMark != null)
                    {
                        pdfViewer.RemoveRedactionMark(pdfViewer.SelectedRedactionMark);
                    }

                    break;
            }
        }
    }
}
