using System;
using System.IO;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Media;

namespace Syncfusion.Maui.PdfViewer
{
    public partial class SfPdfViewer
    {
        /// <summary>
        /// Runs the action on the viewer's dispatcher (at once when already on its thread).
        /// </summary>
        internal void Dispatch(Action action)
        {
            DispatcherUtils.Dispatch(this, action);
        }

        /// <summary>
        /// Handles a stamp made in the custom stamp dialog: its preview is captured as the stamp's image,
        /// the stamp joins the custom stamps, the dialog closes and the stamp mode starts, so that the next
        /// tap on a page places the new stamp.
        /// </summary>
        private async void OnCustomStampCreated(object? sender, CustomStampEventArgs e)
        {
            if (e.StampView == null)
            {
                return;
            }

            // Square corners, so that the captured image has no rounded border.
            e.StampView.StrokeShape = new RoundRectangle { CornerRadius = 0 };
            IScreenshotResult? screenshot = await e.StampView.CaptureAsync();
            if (screenshot == null)
            {
                return;
            }

            var stream = new MemoryStream();
            await screenshot.CopyToAsync(stream);
            stream.Position = 0;
            Label label = e.CustomStampLabel ?? new Label();
            CreatedCustomStamp = new StandardStamps
            {
                BorderBackground = e.StampView.BackgroundColor,
                LabelText = label.Text,
                LabelTextColor = label.TextColor,
                BorderColor = label.TextColor,
                BorderHeight = 36,
                BorderWidth = e.StampView.Width,
                StampImageStream = stream,
            };
            CustomStampListView?.StampsData?.CustomStampItems?.Add(CreatedCustomStamp);
            if (CustomStampListView != null)
            {
                CustomStampListView.CustomStamp = true;
            }

            if (sender is View view)
            {
                OnCustomStampModalViewDisappearing(EventArgs.Empty);
                view.IsVisible = false;
            }

            AnnotationMode = AnnotationMode.Stamp;
            ShowToast(SfPdfViewerResources.GetLocalizedString("AddStampToastMessage"), LayoutOptions.Center);
        }
    }
}
