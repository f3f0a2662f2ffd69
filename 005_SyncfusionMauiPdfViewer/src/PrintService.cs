using System.IO;
using System.Runtime.InteropServices;
using WinRT.Interop;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Printing;
using Windows.Graphics.Printing;
using Windows.Storage.Streams;
using Syncfusion.Maui.PdfToImageConverter;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Service for handling document printing on Windows platform.
    /// </summary>
    internal class PrintService
    {
        #region Fields

        /// <summary>
        /// The no of pages in the document.
        /// </summary>
        private int pageCount;

        /// <summary>
        /// The printDocument.
        /// </summary>
        private PrintDocument? printDocument;

        /// <summary>
        /// Shows the UI for printing.
        /// </summary>
        private IPrintDocumentSource? printDocumentSource;

        /// <summary>
        /// The current window where the print of document is needed to process.
        /// </summary>
        private nint activeWindow;

        /// <summary>
        /// Used to manages printManager.
        /// </summary>
        private PrintManager? printManager;

        /// <summary>
        /// Print Task for print operation.
        /// </summary>
        private PrintTask? printTask;

        /// <summary>
        /// The content Stream.
        /// </summary>
        private PdfToImageConverter? m_pageContentProvider;

        /// <summary>
        /// Is print in started or not.
        /// </summary>
        private bool isPrintStarted;

        /// <summary>
        /// The printDocumentName.
        /// </summary>
        private string printDocumentName = "document";

        /// <summary>
        /// The scale factor for image rendering.
        /// </summary>
        private float m_scaleFactor = 1.0f;

        /// <summary>
        /// On print task completed.
        /// </summary>
        private Action<PrintStatus>? m_onPrintTaskcompleted;

        #endregion

        #region Public methods

        /// <summary>
        /// Executes print.
        /// </summary>
        /// <param name="documentStream">Defines the documentStream to implement print operation.</param>
        /// <param name="handler">Defines the handler.</param>
        /// <param name="pageCount">Defines the collection of pages to print.</param>
        /// <param name="printQuality">Defines the print quality option.</param>
        /// <param name="onPrintTaskCompleted">Triggers after the print task completed.</param>
        internal void Print(Stream documentStream, Microsoft.Maui.IElementHandler? handler, int pageCount, PrintQuality printQuality, Action<PrintStatus>? onPrintTaskCompleted)
        {
            // Exceptions raised in this method are reported to the caller as Cancelled rather than
            // thrown.
            try
            {
                // Only a WinUI Window platform view can host the print UI; for any other or a null
                // handler nothing happens and the callback is not invoked.
                if (handler?.PlatformView is Window activeWindows)
                {
                    float scaleFactor = GetScaleFactor(printQuality);

                    PrintDocument(documentStream, activeWindows, pageCount, scaleFactor, onPrintTaskCompleted);
                }
            }
            catch
            {
                onPrintTaskCompleted?.Invoke(PrintStatus.Cancelled);
            }
        }

        /// <summary>
        /// Gets the scale factor from the given PrintQuality.
        /// </summary>
        /// <param name="quality">Defines the print quality.</param>
        /// <returns>Float value.</returns>
        private float GetScaleFactor(PrintQuality quality)
        {
            // The factor scales the rendered page image, so High renders each page at three times
            // the Default resolution. Unknown values fall back to 1.0, the same as Default.
            return quality switch
            {
                PrintQuality.Low => 0.5f,
                PrintQuality.Default => 1.0f,
                PrintQuality.Medium => 2.0f,
                PrintQuality.High => 3.0f,
                PrintQuality.Ultra => 5.0f,
                _ => 1.0f,
            };
        }

        /// <summary>
        /// Implements the logic to print the document.
        /// </summary>
        /// <param name="inputDocumentStream">Provides the input stream for document to print.</param>
        /// <param name="window">Provides the active window in which the print has to process.</param>
        /// <param name="totalPageCount">Provides the total page count for the document to print.</param>
        /// <param name="scaleFactor">Defines the scale factor for the print quality options.</param>
        /// <param name="onPrintTaskCompleted">Defines the after print task completed.</param>
        internal async void PrintDocument(Stream inputDocumentStream, Window window, int totalPageCount, float scaleFactor, Action<PrintStatus>? onPrintTaskCompleted)
        {
            // Only one print session runs at a time. The flag is set in RegisterForPrint and
            // cleared in PrintTask_Completed, and a request made in between is ignored without
            // invoking its callback.
            if (!isPrintStarted)
            {
                try
                {
                    m_scaleFactor = scaleFactor;
                    m_onPrintTaskcompleted = onPrintTaskCompleted;
                    // Every preview and printed page is rendered from the caller's stream, so that
                    // stream must stay readable until PrintTask_Completed disposes the converter.
                    m_pageContentProvider = new PdfToImageConverter(inputDocumentStream);
                    activeWindow = WindowNative.GetWindowHandle(window);
                    pageCount = totalPageCount;
                    // The handlers must be attached before the print UI opens, because opening it
                    // raises PrintTaskRequested on the print manager.
                    RegisterForPrint();
                    await PrintManagerInterop.ShowPrintUIForWindowAsync(activeWindow);
                }
                catch
                {
                    if (printManager != null)
                    {
                        printManager.PrintTaskRequested -= new Windows.Foundation.TypedEventHandler<PrintManager, PrintTaskRequestedEventArgs>(PrintTaskRequested);
                        printManager = null;
                    }

                    m_pageContentProvider?.Dispose();
                    m_pageContentProvider = null;
                    printDocument = null;
                    printDocumentSource = null;
                    isPrintStarted = false;
                    onPrintTaskCompleted?.Invoke(PrintStatus.Cancelled);
                }
            }
        }

        /// <summary>
        /// Converts the input stream into the random access stream referance.
        /// </summary>
        /// <param name="stream">Provides the stream to convert.</param>
        /// <returns>The random access stream.</returns>
        private async Task<IRandomAccessStream> ConvertToRandomAccessStream(Stream stream)
        {
            var randomAccessStream = new InMemoryRandomAccessStream();
            //// Write the data from a DataWriter to the output stream.

            var contentStream = new MemoryStream();
            // The copy starts at the source stream's current position.
            stream.CopyTo(contentStream);
            using (var outputStreamValue = randomAccessStream.GetOutputStreamAt(0))
            {
                using (var dataWriter = new DataWriter(outputStreamValue))
                {
                    var task = new Task(() => dataWriter.WriteBytes(contentStream.ToArray()));
                    task.Start();
                    await task;
                    await dataWriter.StoreAsync();
                    await outputStreamValue.FlushAsync();
                    await dataWriter.FlushAsync();
                    outputStreamValue.Dispose();
                    // Detaching keeps the writer's Dispose from closing the stream it wrote to.
                    dataWriter.DetachStream();
                    dataWriter.Dispose();
                }
            }

            contentStream.Dispose();
            // Callers seek to 0 before reading and own disposal of the returned stream.
            return randomAccessStream;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Implements the logic to register the print.
        /// </summary>
        private void RegisterForPrint()
        {
            // This stays true until PrintTask_Completed runs, which blocks new print requests.
            isPrintStarted = true;
            printDocument = new PrintDocument();
            printDocumentSource = printDocument.DocumentSource;
            // The handlers are method groups on this instance, so the equal delegates built in
            // AddPrintPages remove these subscriptions.
            printDocument.Paginate += new PaginateEventHandler(CreatePrintPreviewPages);
            printDocument.GetPreviewPage += new GetPreviewPageEventHandler(GetPrintPreviewPage);
            printDocument.AddPages += new AddPagesEventHandler(AddPrintPages);
            printManager = PrintManagerInterop.GetForWindow(activeWindow);
            // This subscription is removed in PrintTask_Completed once the task ends.
            printManager.PrintTaskRequested += new Windows.Foundation.TypedEventHandler<PrintManager, PrintTaskRequestedEventArgs>(PrintTaskRequested);
        }

        /// <summary>
        /// Fires on Paginate event and sets the preview count.
        /// </summary>
        /// <param name="sender">The Sender.</param>
        /// <param name="e">e.</param>
        private void CreatePrintPreviewPages(object sender, PaginateEventArgs e)
        {
            // This only sets the task option; the detail of each page image comes from
            // m_scaleFactor.
            e.PrintTaskOptions.PrintQuality = Windows.Graphics.Printing.PrintQuality.Fax;
            PrintDocument printDocument = (PrintDocument)sender;
            // The preview count is the caller's pageCount, and Final tells the preview that no
            // more pages will follow.
            printDocument.SetPreviewPageCount(pageCount, PreviewPageCountType.Final);
        }

        /// <summary>
        /// Fires on GetPreviewPage event and sets the print preview pages.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">e.</param>
        private async void GetPrintPreviewPage(object sender, GetPreviewPageEventArgs e)
        {
            // Preview page numbers are 1-based and the converter takes a 0-based index, so preview
            // page 1 renders index 0.
            PrintDocument printDocument = (PrintDocument)sender;

            // Get image stream for current page
            var pdfPageStream = m_pageContentProvider?.Convert(e.PageNumber - 1, m_scaleFactor);

            // No preview page is set when the converter is gone or returns no stream.
            if (pdfPageStream != null)
            {
                // Convert to RandomAccessStream asynchronously
                var imageStream = await ConvertToRandomAccessStream(pdfPageStream);

                // Create a page with a centered image
                Image image = new Image();
                image.Name = Guid.NewGuid().ToString();
                BitmapImage bitmapImage = new BitmapImage();

                // Convert stream to BitmapImage
                imageStream.Seek(0); // Ensure stream is at the beginning
                bitmapImage.SetSource(imageStream);

                image.Source = bitmapImage;
                imageStream.Dispose();
                // Set the image as the print preview page to display
                printDocument.SetPreviewPage(e.PageNumber, image);
            }

            // The rendered page stream is disposed whether or not a preview page was produced.
            pdfPageStream?.Dispose();
        }

        /// <summary>
        /// Fires on AddPages event and accepts the print preview pages.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">e.</param>
        private async void AddPrintPages(object? sender, AddPagesEventArgs e)
        {
            // Every page from index 0 to pageCount - 1 is added, one page image at a time.
            for (int i = 0; i < pageCount; i++)
            {
                // Get image stream for current page
                var pdfPageStream = m_pageContentProvider?.Convert(i, m_scaleFactor);

                // A page that renders to no stream is left out, so the output can have fewer pages
                // than pageCount.
                if (pdfPageStream != null)
                {
                    // Convert to RandomAccessStream asynchronously
                    var imageStream = await ConvertToRandomAccessStream(pdfPageStream);

                    // Create a page with a centered image
                    Image image = new Image();
                    BitmapImage bitmapImage = new BitmapImage();

                    // Convert stream to BitmapImage
                    imageStream.Seek(0); // Ensure stream is at the beginning
                    bitmapImage.SetSource(imageStream);

                    image.Source = bitmapImage;
                    imageStream.Dispose();
                    // Add it to the printing document and dispose the resources
                    printDocument?.AddPage(image);
                }

                pdfPageStream?.Dispose();
            }

            // Indicate that all the pages have been added
            printDocument?.AddPagesComplete();

            if (printDocument != null)
            {
                // If you clone the delegate, delegate points to original reference.
                // You should remove and subscribe the delegate, otherwise, add page will occur.
                printDocument.Paginate -= new PaginateEventHandler(CreatePrintPreviewPages);
                printDocument.GetPreviewPage -= new GetPreviewPageEventHandler(GetPrintPreviewPage);
                printDocument.AddPages -= new AddPagesEventHandler(AddPrintPages);
            }
        }

        /// <summary>
        /// Fires on PrintTaskRequested event and create print task.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">e.</param>
        private void PrintTaskRequested(PrintManager sender, PrintTaskRequestedEventArgs e)
        {
            // The print UI asks for the document through this callback, which hands over the
            // source captured in RegisterForPrint.
            printTask = e.Request.CreatePrintTask(printDocumentName, (sourceRequested) =>
            {
                sourceRequested.SetSource(printDocumentSource);
            });

            // This handler is removed inside PrintTask_Completed itself.
            printTask.Completed += new Windows.Foundation.TypedEventHandler<PrintTask, PrintTaskCompletedEventArgs>(PrintTask_Completed);
        }

        /// <summary>
        /// Fires on PrintTask Completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">e.</param>
        private void PrintTask_Completed(PrintTask sender, PrintTaskCompletedEventArgs args)
        {
            // Only Submitted counts as Printed; every other completion is reported as Cancelled.
            PrintStatus printStatus = args.Completion == PrintTaskCompletion.Submitted ? PrintStatus.Printed : PrintStatus.Cancelled;

            // Dispose the print task
            if (printTask != null && printManager != null)
            {
                // isPrintStarted is reset only inside this branch.
                isPrintStarted = false;
                printTask.Completed -= new Windows.Foundation.TypedEventHandler<PrintTask, PrintTaskCompletedEventArgs>(PrintTask_Completed);
                printManager.PrintTaskRequested -= new Windows.Foundation.TypedEventHandler<PrintManager, PrintTaskRequestedEventArgs>(PrintTaskRequested);

                printTask = null;
                printManager = null;
            }

            // Dispose the imageFileReader
            if (m_pageContentProvider is not null)
            {
                // Disposing the converter ends this session's use of the caller's document stream.
                m_pageContentProvider.Dispose();
                m_pageContentProvider = null;
            }

            if (printDocument != null || printDocumentSource is not null)
            {
                printDocument = null;
                printDocumentSource = null;
            }

            // The callback runs after the session state is reset, so a Print call made from it is
            // accepted.
            m_onPrintTaskcompleted?.Invoke(printStatus);
        }

        #endregion
    }
}
