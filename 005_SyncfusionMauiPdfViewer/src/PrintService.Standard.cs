// Stands in for the printer on the platforms other than Windows: this build runs where no printer device exists, so the
// print job goes to a plain printer stand-in. As the Windows print service does, it renders each page through part
// 002's PdfToImageConverter at the print quality's scale; the printer receives the page images of a job, a folder of
// them put into its output folder (Printer, in the app's cache folder) once all are rendered, and the completion is
// reported to the viewer: Success when pages were printed, Cancelled when none could be.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Service for handling document printing where no print system exists: the pages go to the printer stand-in.
    /// </summary>
    internal class PrintService
    {
        /// <summary>
        /// One print job at a time; a request made while one runs is ignored, as on Windows.
        /// </summary>
        private bool isPrintStarted;

        /// <summary>
        /// Gets the folder the printer puts the pages of each job into.
        /// </summary>
        internal static string OutputFolder => Path.Combine(FileSystem.Current.CacheDirectory, "Printer");

        /// <summary>
        /// Prints the document: its pages are rendered and handed to the printer stand-in on a background thread, then the
        /// completion is reported. The window's handler plays no part, there being no print dialog.
        /// </summary>
        internal void Print(Stream documentStream, Microsoft.Maui.IElementHandler? handler, int pageCount, PrintQuality printQuality, Action<PrintStatus>? onPrintTaskCompleted)
        {
            if (isPrintStarted)
            {
                return;
            }

            isPrintStarted = true;
            float scaleFactor = GetScaleFactor(printQuality);
            Task.Run(() =>
            {
                PrintStatus status;
                try
                {
                    status = PrintPages(documentStream, pageCount, scaleFactor) > 0 ? PrintStatus.Success : PrintStatus.Cancelled;
                }
                catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or InvalidOperationException or ArgumentException)
                {
                    status = PrintStatus.Cancelled;
                }
                finally
                {
                    documentStream.Dispose();
                    isPrintStarted = false;
                }

                onPrintTaskCompleted?.Invoke(status);
            });
        }

        /// <summary>
        /// Renders the pages into a new job folder and hands it to the printer when all are there; returns the number of
        /// pages printed.
        /// </summary>
        private static int PrintPages(Stream documentStream, int pageCount, float scaleFactor)
        {
            string name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff");
            string job = Path.Combine(OutputFolder, "." + name);
            Directory.CreateDirectory(job);
            int printed = 0;
            using var converter = new Syncfusion.Maui.PdfToImageConverter.PdfToImageConverter(documentStream);
            for (int i = 0; i < pageCount; i++)
            {
                using Stream? page = converter.Convert(i, scaleFactor);
                if (page == null || page.Length == 0)
                {
                    continue;
                }

                using FileStream file = File.Create(Path.Combine(job, $"page-{i + 1}.png"));
                page.CopyTo(file);
                printed++;
            }

            if (printed > 0)
            {
                Directory.Move(job, Path.Combine(OutputFolder, name));
            }

            return printed;
        }

        /// <summary>
        /// The scale the pages are rendered at for a print quality, as on Windows.
        /// </summary>
        private static float GetScaleFactor(PrintQuality quality)
        {
            return quality switch
            {
                PrintQuality.Low => 0.5f,
                PrintQuality.Medium => 2.0f,
                PrintQuality.High => 3.0f,
                PrintQuality.Ultra => 5.0f,
                _ => 1.0f,
            };
        }
    }
}
