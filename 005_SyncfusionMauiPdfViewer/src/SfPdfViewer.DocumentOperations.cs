using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Sliders;
using Syncfusion.Maui.Themes;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Primitives;
using Syncfusion.Pdf;
using SynDrawing = Syncfusion.Drawing;
using SynPdf = Syncfusion.Pdf.Interactive;
using SynIOStream = Syncfusion.Pdf.IO;
using static Syncfusion.Maui.PdfViewer.TelemetryManager;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the control for viewing PDF file.
    /// </summary>
    /// <remarks>
    /// The <see cref="SfPdfViewer"/> is a control used to view PDF files. It provides API that allows you to
    /// view, print, save and annotate PDF documents, and to import and export annotations and form data.
    /// </remarks>
    /// <example>
    /// <para><b>Example:</b></para />
    /// # [MainPage.xaml.cs](#tab/tabid-6)
    /// <code>
    /// <![CDATA[
    /// using Syncfusion.Maui.PdfViewer;
    /// public partial class MainPage : ContentPage
    /// {
    ///     Stream docStream;
    ///     public MainPage()
    ///     {
    ///         InitializeComponent();
    ///         docStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.PDF_Succinctly.pdf");
    ///         // Loading the PDF to SfPdfViewer.
    ///         pdfViewer.LoadDocumentAsync(docStream);
    ///     }
    /// }
    /// ]]>
    /// </code>
    /// </example>
    public partial class SfPdfViewer : Core.SfView, ITouchListener, IThemeElement
    {
        #region Public Methods
        /// <summary>
        /// Moves to the previous page in the PDF document, based on the currently displayed page.
        /// </summary>
        public void GoToPreviousPage()
        {
            // The zoom factor is captured before navigation, so the dispatched action can restore
            // it on the page that appears next.
            preserveZoom = ZoomFactor;
            if (PageLayoutMode == PageLayoutMode.Continuous)
            {
                // In continuous mode, a move before page 1 is passed to GoToPage, which sends it
                // to the viewport manager without a range check.
                GoToPage(PageNumber - 1);
            }
            else if (PageLayoutMode == PageLayoutMode.Single)
            {
                // The helper is async void, so it returns at its first await. The caller does not
                // wait for the page move to finish before it queues the zoom restore.
                GoToPreviousPageInSinglePageViewMode();
                DispatcherUtils.Dispatch(this, () =>
                {
                    // The view is looked up by PageNumber - 1, one page before the current number.
                    // For example, on page 5 the zoom is reapplied to the view of page 4.
                    var view = GetCurrentSinglePageView(PageNumber - 1);
                    view?.ZoomTo(preserveZoom, new Point(view.ScrollX, view.ScrollY));
                });
            }
        }

        /// <summary>
        /// Moves to the next page in the PDF document, based on the currently displayed page.
        /// </summary>
        /// <remarks>
        ///
        /// Use the <see cref="SfPdfViewer.GoToNextPage"/> method to move from one page to next page.
        /// </remarks>
        /// <example>
        /// <para><b>Example:</b></para />
        /// # [MainPage.xaml.cs](#tab/tabid-7)
        /// <code>
        /// <![CDATA[
        /// using Syncfusion.Maui.PdfViewer;
        /// public partial class MainPage : ContentPage
        /// {
        ///     Stream docStream;
        ///     public MainPage()
        ///     {
        ///         InitializeComponent();
        ///         docStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.PDF_Succinctly.pdf");
        ///         // Loading the PDF to SfPdfViewer.
        ///         pdfViewer.LoadDocument(docStream);
        ///     }
        ///     // This method is called for Go to next page button.
        ///     void GoToNextPageButtonClicked(object sender, EventArgs e)
        ///     {
        ///          pdfViewer.GoToNextPage();
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public void GoToNextPage()
        {
            // The zoom factor is captured before navigation, so the dispatched action can restore
            // it on the page that appears next.
            preserveZoom = ZoomFactor;
            if (PageLayoutMode == PageLayoutMode.Continuous)
            {
                GoToPage(PageNumber + 1);
            }
            else if (PageLayoutMode == PageLayoutMode.Single)
            {
                GoToNextPageInSinglePageViewMode();
                DispatcherUtils.Dispatch(this, () =>
                {
                    // The view is looked up by PageNumber + 1. For example, on page 5 the zoom is
                    // reapplied to the view of page 6.
                    var view = GetCurrentSinglePageView(PageNumber + 1);
                    view?.ZoomTo(preserveZoom, new Point(view.ScrollX, view.ScrollY));
                });
            }
        }

        private async void GoToNextPageInSinglePageViewMode()
        {
            if (this.SinglePageViewContainer != null)
            {
                // The container's current horizontal translation is passed on, so the move
                // continues from the position the page is currently shifted to.
                await this.SinglePageViewContainer.GoToNextPage((float)this.SinglePageViewContainer.TranslationX);
            }
        }

        private async void GoToPreviousPageInSinglePageViewMode()
        {
            if (this.SinglePageViewContainer != null)
            {
                await this.SinglePageViewContainer.GoToPreviousPage((float)this.SinglePageViewContainer.TranslationX);
            }
        }

        /// <summary>
        /// Goes to the required PDF document bookmark.
        /// </summary>
        /// <param name="customBookmark">Pass the bookmark (CustomBookmark) to go to.</param>
        /// <remarks>
        /// Use the <see cref="SfPdfViewer.GoToBookmark" /> method to navigate between the PDF bookmarks.
        /// </remarks>
        /// <example>
        /// # [MainPage.xaml.cs](#tab/tabid-8)
        /// <code>
        /// <![CDATA[
        /// using Syncfusion.Maui.PdfViewer;
        /// public partial class MainPage : ContentPage
        /// {
        ///     Stream docStream;
        ///     public MainPage()
        ///     {
        ///         InitializeComponent();
        ///         docStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.PDF_Succinctly.pdf");
        ///         // Loading the PDF to SfPdfViewer.
        ///         pdfViewer.LoadDocument(docStream);
        ///     }
        ///     // This method is called for Go to bookmark button.
        ///     void GoToBookmarkButtonClicked(object sender, EventArgs e)
        ///     {
        ///         Bookmark customBookmark = pdfViewer.Bookmarks[0] as Bookmark;
        ///         pdfViewer.GoToBookmark(customBookmark);
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public void GoToBookmark(Bookmark customBookmark)
        {
            GoToPage(customBookmark.PageNumber);
        }

        /// <summary>
        /// Method to print the opened PDF document.
        /// </summary>
        /// <remarks>
        /// The <see cref="SfPdfViewer.PrintDocument"/> method launches the printing interface where the PDF document is selected.
        /// </remarks>
        /// <example>
        /// <para><b>Example:</b></para />
        /// # [MainPage.xaml.cs](#tab/tabid-9)
        /// <code>
        /// <![CDATA[
        /// using Syncfusion.Maui.PdfViewer;
        /// public partial class MainPage : ContentPage
        /// {
        ///     Stream docStream;
        ///     public MainPage()
        ///     {
        ///         InitializeComponent();
        ///         docStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.PDF_Succinctly.pdf");
        ///         // Loading the PDF to SfPdfViewer.
        ///         pdfViewer.LoadDocument(docStream);
        ///     }
        ///     // This method is called for Print button.
        ///     void PrintButtonClicked(object sender, EventArgs e)
        ///     {
        ///         pdfViewer.PrintDocument();
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public void PrintDocument()
        {
            TelemetryManager.LogTelemetry("Print");
            MemoryStream stream = new MemoryStream();
            annotationsLoader?.SaveDocumentForPrinting(stream);
            // An empty stream means nothing was written, either because there is no annotations
            // loader or because the save produced no bytes. In that case, the stream is released
            // and printing is skipped.
            if (stream.Length == 0)
            {
                stream.Dispose();
                return;
            }


            // The print service is created on first use and then reused for later prints.
            if (printService == null)
            {
                printService = new PrintService();
            }

            // The print button stays disabled until OnPrintCompleted enables it again, so a second
            // print cannot start while one is in progress.
            SetPrintButtonEnabled(false);

            // The stream is handed to the print service and is not disposed here.
            printService.Print(stream, this.Window.Handler, PageCount, this.PrintSettings.PrintQuality,
                OnPrintCompleted);
        }

        private void SetPrintButtonEnabled(bool isEnabled)
        {
            TopToolbarDesktop?.EnableOrDisablePrintButton(isEnabled);
            // The mobile more-options toolbar is updated only when it is a MoreOptionToolbarView.
            if (MoreOptionToolbarViewMobile is MoreOptionToolbarView mobileMoreOptionToolbarView)
            {
                mobileMoreOptionToolbarView.EnableOrDisablePrintButton(isEnabled);
            }
        }

        private void UpdateDigitalSignatureToolbarItemVisibility()
        {
            // With no DigitalSignatureSettings, validation counts as disabled, and the toolbar
            // item is hidden on both desktop and mobile.
            bool isDigitalSignatureValidationEnabled = (DigitalSignatureSettings != null && DigitalSignatureSettings.EnableValidation);
            TopToolbarDesktop?.UpdateDigitalSignatureToolbarItemVisibility(isDigitalSignatureValidationEnabled);
            TopToolbarMobile?.UpdateDigitalSignatureToolbarItemVisibility(isDigitalSignatureValidationEnabled);
        }

        private void OnPrintCompleted(PrintStatus status)
        {
            // The completion callback is marshalled to the main thread, so the toolbar update and
            // the PrintDocumentCompleted handlers always run on the UI thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                SetPrintButtonEnabled(true);
                PrintDocumentCompleted?.Invoke(this,new PrintDocumentCompletedEventArgs(status));
            });

        }

        /// <summary>
        ///  Method to save the opened PDF document with annotations and form fields data.
        /// </summary>
        /// <param name="outputStream">Pass the output stream as parameter.</param>
        public void SaveDocument(Stream outputStream)
        {
            annotationsLoader?.Save(outputStream);
        }

        /// <summary>
        /// Asynchronously saves the PDF document along with its annotations and form field data.
        /// </summary>
        /// <param name="outputStream">The destination <see cref="Stream"/> where the saved PDF will be written.
        /// Ensure this stream is seekable before calling.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> used to cancel the operation.</param>
        /// <remarks>
        /// This method performs the save operation on a background thread and does not block the UI.
        /// Use <see cref="SaveDocumentAsync(Stream, CancellationToken)"/> when saving large documents
        /// or when maintaining UI responsiveness is required.
        /// </remarks>
        /// <example>
        /// <code>
        /// using var stream = File.Create("output.pdf");
        /// var cts = new CancellationTokenSource();
        ///
        /// await pdfViewer.SaveDocumentAsync(stream, cts.Token);
        /// </code>
        /// </example>
        public async Task SaveDocumentAsync(Stream outputStream, CancellationToken cancellationToken = default)
        {
            // The save runs on a thread-pool thread. With no annotations loader, the task
            // completes without writing anything.
            await Task.Run(() =>
            {
                annotationsLoader?.Save(outputStream, cancellationToken);
            });
        }

        /// <summary>
        /// Asynchronously imports annotations into the PDF document.
        /// </summary>
        /// <param name="annotationDataStream">A <see cref="Stream"/> containing the annotation data.
        /// Stream must be readable and seekable.</param>
        /// <param name="annotationDataFormat">Specifies the annotation data format to be imported.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> used to cancel the operation.</param>
        /// <remarks>
        /// The import operation runs on a background thread. This method is recommended when importing 
        /// a large number of annotations or when UI responsiveness must be preserved.
        /// </remarks>
        /// <example>
        /// <code>
        /// using var stream = File.OpenRead("annotations.json");
        /// var cts = new CancellationTokenSource();
        ///
        /// await pdfViewer.ImportAnnotationsAsync(stream, AnnotationDataFormat.Json, cts.Token);
        /// </code>
        /// </example>
        public async Task ImportAnnotationsAsync(Stream annotationDataStream, AnnotationDataFormat annotationDataFormat, CancellationToken cancellationToken = default)
        {
            TelemetryManager.LogTelemetry("Annotation Import/Export");
            await Task.Run(() =>
            {
                // Both the import and AddAnnotations run on the thread-pool thread.
                var annotations = annotationsLoader?.ImportAndGetAnnotations(annotationDataStream, annotationDataFormat, cancellationToken);
                // A cancellation requested after parsing still prevents the parsed annotations
                // from being added.
                if (annotations != null && annotations.Any() && !cancellationToken.IsCancellationRequested)
                {
                    AddAnnotations(annotations);
                }

                // The loaded event is raised even when nothing was imported or the import was
                // cancelled.
                InvokeAnnotationsLoadedEvent();
            });
        }

        /// <summary>
        /// Exports annotations present in the PDF document to a stream.
        /// </summary>
        /// <param name="stream">
        /// The <see cref="Stream"/> where the exported annotations will be written.
        /// The stream must be writable and remain open for the duration of the method.
        /// </param>
        /// <param name="dataFormat">
        /// Specifies the export format for the annotations. Supported formats typically include:
        /// <see cref="AnnotationDataFormat.Json"/>.
        /// </param>
        /// <param name="annotations">
        /// An optional list of annotations to export. If this parameter is null,
        /// all annotations currently present in the document will be exported.
        /// </param>
        /// <remarks>
        /// This is a synchronous export operation that blocks until the annotations have been fully  written to the stream.
        /// Use <see cref="ExportAnnotationsAsync"/> if non-blocking behavior is required for large documents or when the UI must remain responsive.
        /// </remarks>
        /// <example>
        /// var stream = new MemoryStream();
        /// pdfViewer.ExportAnnotations(stream, AnnotationDataFormat.Json);
        /// </example>
        public void ExportAnnotations(Stream stream, AnnotationDataFormat dataFormat, List<Annotation> annotations = null)
        {
            TelemetryManager.LogTelemetry("Annotation Import/Export");
            // A null annotations list is passed through as is. The loader exports every annotation
            // in that case, as documented above.
            annotationsLoader?.ExportAnnotations(stream, dataFormat, CancellationToken.None, annotations!);
        }

        /// <summary>
        /// Asynchronously exports annotations from the PDF document to a stream.
        /// </summary>
        /// <param name="stream">
        /// The <see cref="Stream"/> where the exported annotations will be written.
        /// Must be writable and supports asynchronous operations.
        /// </param>
        /// <param name="dataFormat">
        /// Specifies the export format for the annotations. Supported values typically include:
        /// <see cref="AnnotationDataFormat.Json"/>.
        /// </param>
        /// <param name="annotations">
        /// An optional list of annotations to export. If null, all annotations in the document are exported.
        /// </param>
        /// <param name="cancellationToken">
        /// A <see cref="CancellationToken"/> that allows the export operation to be canceled.
        /// </param>
        /// <remarks>
        /// The export operation is executed on a background thread to prevent blocking the UI,
        /// making this method suitable for large documents that contain many annotations.
        /// </remarks>
        /// <example>
        /// using var stream = new MemoryStream();
        /// var cts = new CancellationTokenSource();
        ///
        /// await pdfViewer.ExportAnnotationsAsync(stream, AnnotationDataFormat.Json, cancellationToken: cts.Token);
        /// </example>
        public async Task ExportAnnotationsAsync(Stream stream, AnnotationDataFormat dataFormat, List<Annotation> annotations = null, CancellationToken cancellationToken = default)
        {
            TelemetryManager.LogTelemetry("Annotation Import/Export");
                await Task.Run(() =>
                {
                    annotationsLoader?.ExportAnnotations(stream, dataFormat, cancellationToken, annotations!);
                });
        }

        /// <summary>
        /// Exports form field data to a stream.
        /// </summary>
        /// <param name="stream">The stream to which the form field data is exported.</param>
        /// <param name="dataFormat">The format of the data to be exported.</param>
        /// <example>
        /// <para><b>Example:</b></para />
        /// # [MainPage.xaml.cs](#tab/tabid-10)
        /// <code>
        /// <![CDATA[
        /// using Syncfusion.Maui.PdfViewer;
        /// public partial class MainPage : ContentPage
        /// {
        ///     Stream docStream;
        ///     public MainPage()
        ///     {
        ///         InitializeComponent();
        ///         docStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.PDF_Succinctly.pdf");
        ///         // Loading the PDF to SfPdfViewer.
        ///         pdfViewer.LoadDocument(docStream);
        ///     }
        ///      // This method is called for Export form data button.
        ///     async void ExportFormDataButtonClicked(object sender, EventArgs e)
        ///     {
        ///         var myFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "formData.fdf");
        ///         using FileStream stream = File.Open(myFile, FileMode.Create, FileAccess.ReadWrite);
        ///         pdfViewer.ExportFormData(stream, Syncfusion.Pdf.Parsing.DataFormat.Fdf); 
        ///         await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(myFile) });
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public void ExportFormData(Stream stream, DataFormat dataFormat)
        {
            TelemetryManager.LogTelemetry("Form Field Import/Export");
            // The synchronous export cannot be cancelled because it passes CancellationToken.None.
            annotationsLoader?.ExportFormData(stream, dataFormat, CancellationToken.None);
        }

        /// <summary>
        /// Asynchronously exports form field data to a stream.
        /// </summary>
        /// <param name="stream">
        /// The target <see cref="Stream"/> where the exported form field data will be written.
        /// The stream must be writable for the duration of the operation.
        /// </param>
        /// <param name="dataFormat">
        /// Specifies the format in which the form data should be exported (e.g., XFDF or FDF).
        /// </param>
        /// <param name="cancellationToken">
        /// A <see cref="CancellationToken"/> that allows the caller to cancel the export operation.
        /// </param>
        /// <remarks>
        /// This method runs on a background thread and does not block the UI, allowing
        /// seamless operation even with large forms or many fields.
        /// Use this when exporting form data to files, network streams, or memory buffers.
        /// </remarks>
        /// <example>
        /// using var stream = File.Create("form_data.xfdf");
        /// var cts = new CancellationTokenSource();
        ///
        /// await pdfViewer.ExportFormDataAsync(stream, DataFormat.Xfdf, cts.Token);
        /// </example>
        public async Task ExportFormDataAsync(Stream stream, DataFormat dataFormat, CancellationToken cancellationToken = default)
        {
            TelemetryManager.LogTelemetry("Form Field Import/Export");

                await Task.Run(() =>
                {
                    annotationsLoader?.ExportFormData(stream, dataFormat, cancellationToken);
                });
        }

        /// <summary>   
        /// Imports annotations from a stream.
        /// </summary>
        /// <param name="stream">The stream from which annotations are imported.</param>
        /// <param name="annotationDataFormat">The format of the annotation data to be imported.</param>
        /// <example>
        /// <para><b>Example:</b></para />
        /// # [MainPage.xaml.cs](#tab/tabid-11)
        /// <code>
        /// <![CDATA[
        /// using Syncfusion.Maui.PdfViewer;
        /// public partial class MainPage : ContentPage
        /// {
        ///     Stream docStream;
        ///     public MainPage()
        ///     {
        ///         InitializeComponent();
        ///         docStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.PDF_Succinctly.pdf");
        ///         // Loading the PDF to SfPdfViewer.
        ///         pdfViewer.LoadDocument(docStream);
        ///     }
        ///     // This method is called for Import annotations button.
        ///     void ImportAnnotationButtonClicked(object sender, EventArgs e)
        ///     {
        ///         var myFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Annotations.xfdf");
        ///         using FileStream stream = File.OpenRead(myFile);
        ///         pdfViewer.ImportAnnotations(stream, Syncfusion.Pdf.Parsing.AnnotationDataFormat.Xfdf); 
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public void ImportAnnotations(Stream stream, AnnotationDataFormat annotationDataFormat)
        {
            TelemetryManager.LogTelemetry("Annotation Import/Export");
            var annotations = annotationsLoader?.ImportAndGetAnnotations(stream, annotationDataFormat, CancellationToken.None);
            // An empty or null result adds nothing, but AnnotationsLoaded is still raised.
            if (annotations != null && annotations.Any())
            {
                AddAnnotations(annotations);
            }

            InvokeAnnotationsLoadedEvent();
        }

        /// <summary>
        /// Imports form data from a data stream into the PDF form fields.
        /// </summary>
        /// <param name="stream">
        /// The <see cref="Stream"/> containing the form data to be imported.
        /// </param>
        /// <param name="dataFormat">
        /// Specifies the format in which the form data is provided (e.g., XFDF, XML, or FDF).
        /// </param>
        /// <param name="continueImportOnError">
        /// If <see langword="true"/>, the value of particular fields which are failed to import 
        /// will be set as empty; otherwise the import operation will be aborted.
        /// </param>
        /// <remarks>
        /// <para>
        /// This method blocks until the entire import operation completes.
        /// Use <see cref="ImportFormDataAsync(Stream, DataFormat, bool, CancellationToken)"/>
        /// if performing the operation on a background thread is preferred.
        /// </para>
        /// </remarks>
        /// <example>
        /// <code>
        /// using var stream = File.OpenRead("formdata.xfdf");
        /// 
        /// pdfViewer.ImportFormData(
        ///     stream,
        ///     DataFormat.Xfdf,
        ///     continueImportOnError: true);
        /// </code>
        /// </example>
        public void ImportFormData(Stream stream, DataFormat dataFormat, bool continueImportOnError = false)
        {
            TelemetryManager.LogTelemetry("Form Field Import/Export");
            // Runs the shared import with no cancellation. That method records the change for
            // undo.
            ImportFormData(stream, dataFormat, continueImportOnError, CancellationToken.None);
        }

        /// <summary>
        /// Takes a single undo snapshot around the whole import, so one undo step reverts every
        /// imported field at once. When the document has no form fields, nothing is imported and no
        /// change is registered.
        /// </summary>
        private void ImportFormData(Stream stream, DataFormat dataFormat, bool continueImportOnError,
            CancellationToken cancellationToken)
        {
            TelemetryManager.LogTelemetry("Form Field Import/Export");
            if (FormFields.Any())
            {
                var records = new List<FormFieldChangeRecord>();

                foreach (var formField in FormFields)
                {
                    //Snapshot old value
                    object? oldValue = GetFormFieldValue(formField);
                    // Signature fields are read but never recorded, so undo and redo never touch
                    // them.
                    if (formField is not SignatureFormField)
                    {
                        var record = new FormFieldChangeRecord(formField)
                        {
                            OldValue = oldValue
                        };

                        records.Add(record);
                    }
                }


                if (annotationsLoader != null)
                {
                    // The per-field change handler is detached while the loader writes the
                    // imported values, so those writes are not recorded one by one. The single
                    // FormFieldEditCommand below covers them all.
                    annotationsLoader.FormFieldPropertyChanged -= AnnotationsLoader_FormFieldPropertyChanged;
                    try
                    {
                        annotationsLoader.ImportFormData(stream, dataFormat, continueImportOnError, cancellationToken);
                    }
                    finally
                    {
                        // The handler is attached again right after the import, also one that fails, so later
                        // edits by the user are tracked as usual.
                        annotationsLoader.FormFieldPropertyChanged += AnnotationsLoader_FormFieldPropertyChanged;
                    }
                }



                // New values are read only after the import has finished, so each record pairs its
                // pre-import and post-import value.
                foreach (var record in records)
                {
                    record.NewValue = GetFormFieldValue(record.FormField);
                }

                // A command is registered even when the import changed no value, and the document
                // is flagged as modified in either case.
                CheckChangeTrackerReady();
                var command = new FormFieldEditCommand(records);
                changeTracker?.RegisterChange(command);
                SetDocumentModifiedState(true);
            }
        }

        /// <summary>
        /// Imports form Data from the specified stream into the current document asynchronously.
        /// </summary>
        /// <param name="stream">The stream from which form Data is imported.</param>
        /// <param name="dataFormat">The format of the form Data to be imported.</param>
        /// <param name="continueImportOnError">
        /// If <see langword="true"/>, the value of particular fields which are failed to import 
        /// will be set as empty; otherwise the import operation will be aborted.
        /// </param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> used to cancel the operation.</param>
        /// <remarks>
        /// Ensure that the document is fully loaded before importing form Data asynchronously.
        /// </remarks>
        /// <example>
        /// <para><b>Example:</b></para />
        /// # [MainPage.xaml.cs](#tab/tabid-12)
        /// <code>
        /// <![CDATA[
        /// using Syncfusion.Maui.PdfViewer;
        /// public partial class MainPage : ContentPage
        /// {
        ///     Stream docStream, formStream;
        ///     public MainPage()
        ///     {
        ///         InitializeComponent();
        ///         docStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.PDF_Succinctly.pdf");
        ///         formStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.InteractiveForms.xfdf");
        ///         // Loading the PDF to SfPdfViewer.
        ///         pdfViewer.LoadDocument(docStream);
        ///     }
        ///     // This method is called for Import form data button.
        ///     async void ImportFormDataButtonClicked(object sender, EventArgs e)
        ///     {
        ///         await pdfViewer.ImportFormDataAsync(formStream, Syncfusion.Pdf.Parsing.DataFormat.Xfdf);
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public async Task ImportFormDataAsync(Stream stream, DataFormat dataFormat, bool continueImportOnError = false, CancellationToken cancellationToken = default)
        {
            TelemetryManager.LogTelemetry("Form Field Import/Export");
                await Task.Run(() =>
                {
                    // The whole import, including the undo snapshot and the change registration,
                    // runs on the thread-pool thread.
                    ImportFormData(stream, dataFormat, continueImportOnError, cancellationToken);
                });
        }

        /// <summary>
        /// Unloads the currently loaded document asynchronously in the PDF viewer.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous unload operation.
        /// </returns>
        public async Task UnloadDocumentAsync()
        {
            // Unload is dispatched from a thread-pool thread through DispatcherUtils rather than
            // called directly.
            await Task.Run(() =>
            {
                DispatcherUtils.Dispatch(this, () => { Unload(); });
            });
        }

        /// <summary>
        /// Loads the specified PDF document asynchronously into the PDF viewer.
        /// </summary>
        /// <param name="documentStream">
        /// The <see cref="Stream"/> containing the PDF document to be loaded.
        /// </param>
        /// <param name="password">
        /// Optional password to open encrypted PDF documents.
        /// </param>
        /// <param name="flattenOptions">
        /// Specifies how annotations and form fields should be flattened when loading the document.
        /// Defaults to <see cref="FlattenOptions.None"/>.
        /// </param>
        /// <param name="cancellationTokenSource">
        /// Optional <see cref="CancellationTokenSource"/> used to support cancellation
        /// of the PDF loading operation. If not provided, a new cancellation source is created.
        /// </param>
        /// <returns>
        /// A task representing the asynchronous document loading operation.
        /// </returns>
        /// <remarks>
        /// This method can be used at any time to load the PDF document after control creation.
        /// </remarks>
        /// <example>
        /// <para><b>Example:</b></para />
        /// # [MainPage.xaml.cs](#tab/tabid-13)
        /// <code>
        /// <![CDATA[
        /// using Syncfusion.Maui.PdfViewer;
        /// public partial class MainPage : ContentPage
        /// {
        ///     Stream docStream;
        ///     public MainPage()
        ///     {
        ///         InitializeComponent();
        ///         docStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.PDF_Succinctly.pdf");
        ///         // Loading the PDF to SfPdfViewer.
        ///         pdfViewer.LoadDocumentAsync(docStream);
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public async Task LoadDocumentAsync(Stream documentStream, string? password = null,
            FlattenOptions? flattenOptions = FlattenOptions.None, CancellationTokenSource? cancellationTokenSource = null)
        {
            m_newDocumentLoad = true;
            
            // If the control is not loaded yet, the inputs are only stored by BackupLoadInputs. A
            // later call to this method replaces the stored inputs.
            if (m_isControlLoaded)
            {
                // Cancel the control's CancellationTokenSource
                CancelCurrentProgress();
                
                // Wait while a previous load is still in progress
                while (m_documentManager is { IsLoadingInProgress: true }) { }
                
                // A caller-supplied source lets the caller cancel this load. Without one, a new
                // source replaces the one cancelled above.
                m_cancellationTokenSource = cancellationTokenSource ?? new CancellationTokenSource();

                // The load itself runs on a thread-pool thread, so the awaiting caller is not
                // blocked while the document is parsed.
                await Task.Run(() =>
                {
                    LoadDocument(documentStream, password, flattenOptions);
                });
            }
            else
            {
                // The final true marks this as the asynchronous path. The synchronous overloads
                // pass false.
                BackupLoadInputs(documentStream, password, flattenOptions, cancellationTokenSource, true);
            }
        }

        /// <summary>
        /// Loads the specified PDF document into the PDF viewer.
        /// </summary>
        /// <param name="documentStream">
        /// The <see cref="Stream"/> containing the PDF document to be loaded.
        /// </param>
        /// <param name="password">
        /// Optional password to open encrypted PDF documents.
        /// </param>
        /// <param name="flattenOptions">
        /// Specifies how annotations and form fields should be flattened when loading the document.
        /// Defaults to <see cref="FlattenOptions.None"/>.
        /// </param>
        /// <remarks>
        /// This method can be used at any time to load the PDF document after control creation.
        /// </remarks>
        public void LoadDocument(Stream documentStream, string? password = null , FlattenOptions? flattenOptions = FlattenOptions.None)
        {
            m_newDocumentLoad = true;

            LoadingIndicator?.CanShowBusy(true);
            SetDocumentModifiedState(false);

            // When documentStream is null, nothing is loaded or stored. The busy indicator and
            // modified state set above remain as they are.
            if (documentStream != null)
            {
                if (m_isControlLoaded)
                {
                    // CheckReadyToLoad receives the password before the document manager opens the
                    // new document.
                    CheckReadyToLoad(password);
                    m_documentManager?.LoadNewDocument(documentStream, password, flattenOptions);
                }
                else
                    BackupLoadInputs(documentStream, password, flattenOptions, null, false);
            }
        }
        
        /// <summary>
        /// Loads the specified PDF document asynchronously into the PDF viewer.
        /// </summary>
        /// <param name="documentBytes">
        /// The <see cref="byte"/> array containing the PDF document to be loaded.
        /// </param>
        /// <param name="password">
        /// Optional password to open encrypted PDF documents.
        /// </param>
        /// <param name="flattenOptions">
        /// Specifies how annotations and form fields should be flattened when loading the document.
        /// Defaults to <see cref="FlattenOptions.None"/>.
        /// </param>
        /// <param name="cancellationTokenSource">
        /// Optional <see cref="CancellationTokenSource"/> used to support cancellation
        /// of the PDF loading operation. If not provided, a new cancellation source is created.
        /// </param>
        /// <returns>
        /// A task representing the asynchronous document loading operation.
        /// </returns>
        /// <remarks>
        /// This method can be used at any time to load the PDF document after control creation.
        /// </remarks>
        public async Task LoadDocumentAsync(byte[] documentBytes, string? password = null,
            FlattenOptions? flattenOptions = FlattenOptions.None, CancellationTokenSource? cancellationTokenSource = null)
        {
            m_newDocumentLoad = true;
            
            // Follows the same cancel, wait and replace sequence as the stream overload.
            if (m_isControlLoaded)
            {
                // Cancel the control's CancellationTokenSource
                CancelCurrentProgress();
                
                // Wait while a previous load is still in progress
                while (m_documentManager is { IsLoadingInProgress: true }) { }
                
                m_cancellationTokenSource = cancellationTokenSource ?? new CancellationTokenSource();

                await Task.Run(() =>
                {
                    LoadDocument(documentBytes, password, flattenOptions);
                });
            }
            else
            {
                BackupLoadInputs(documentBytes, password, flattenOptions, cancellationTokenSource, true);
            }
        }
        
        /// <summary>
        /// Loads the specified PDF document into the PDF viewer.
        /// </summary>
        /// <param name="documentBytes">
        /// The <see cref="byte"/> array containing the PDF document to be loaded.
        /// </param>
        /// <param name="password">
        /// Optional password to open encrypted PDF documents.
        /// </param>
        /// <param name="flattenOptions">
        /// Specifies how annotations and form fields should be flattened when loading the document.
        /// Defaults to <see cref="FlattenOptions.None"/>.
        /// </param>
        /// <remarks>
        /// This method can be used at any time to load the PDF document after control creation.
        /// </remarks>
        public void LoadDocument(byte[] documentBytes, string? password = null, 
            FlattenOptions? flattenOptions = FlattenOptions.None)
        {
            m_newDocumentLoad = true;

            LoadingIndicator?.CanShowBusy(true);
            SetDocumentModifiedState(false);

            // Unlike the stream overload, there is no null check on the byte array here.
            if (m_isControlLoaded)
            {
                CheckReadyToLoad(password);
                m_documentManager?.LoadNewDocument(documentBytes, password, flattenOptions);
            }
            else
                BackupLoadInputs(documentBytes, password, flattenOptions, null, false);
        }

        /// <summary>
        /// Clears the form field data in the PDF document.
        /// </summary>
        /// <param name="pageNumber">It is the page number that to be cleared.</param>
        /// <example>
        /// # [MainPage.xaml.cs](#tab/tabid-14)
        /// <code>
        /// <![CDATA[
        /// using Syncfusion.Maui.PdfViewer;
        /// public partial class MainPage : ContentPage
        /// {
        ///     Stream docStream;
        ///     public MainPage()
        ///     {
        ///         InitializeComponent();
        ///         docStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.PDF_Succinctly.pdf");
        ///         // Loading the PDF to SfPdfViewer.
        ///         pdfViewer.LoadDocument(docStream);
        ///     }
        ///     // This method is called for clear form data button.
        ///     void ClearFormDataButtonClicked(object sender, EventArgs e)
        ///     {
        ///         pdfViewer.ClearFormData(28);
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public void ClearFormData(int pageNumber = 0)
        {
            TelemetryManager.LogTelemetry("Form Field Add/Edit");
            if (FormFields.Any())
            {
                List<FormFieldChangeRecord> records = new List<FormFieldChangeRecord>();

                List<FormField> fields = FormFields.ToList();

                // A page number outside 1..PageCount, including the default 0, clears every field.
                // For example, with 10 pages, ClearFormData(3) resets only page 3 fields, while
                // ClearFormData(0) or ClearFormData(28) resets all of them.
                if (pageNumber > 0 && pageNumber <= PageCount)
                    fields = fields.Where(x => x.PageNumber == pageNumber).ToList();

                foreach (var formField in fields)
                {
                    // The old and new values are read around Reset, so the record holds the
                    // field's real reset value and not an assumed empty one.
                    object? oldValue = GetFormFieldValue(formField);
                    formField.Reset();
                    object? newValue = GetFormFieldValue(formField);
                    if (formField is not SignatureFormField)
                    {
                        var record = new FormFieldChangeRecord(formField, oldValue, newValue);
                        records.Add(record);
                    }
                }

                // All resets go into one command, so a single undo restores every cleared field.
                // Unlike the import path, this does not change the document-modified state.
                CheckChangeTrackerReady();
                var command = new FormFieldEditCommand(records);
                changeTracker?.RegisterChange(command);
            }
        }

        /// <summary>
        /// Returns the value that undo and redo compare for each field type. Any other field type,
        /// including signature fields, yields null.
        /// </summary>
        private object GetFormFieldValue(FormField formField)
        {
            TelemetryManager.LogTelemetry("Form Field Add/Edit");
            if (formField is TextFormField textField)
            {
                return textField.Text;
            }
            else if (formField is CheckboxFormField checkBox)
            {
                return checkBox.IsChecked;
            }
            else if (formField is RadioButtonFormField radioBtn)
            {
                return radioBtn.SelectedItem;
            }
            else if (formField is ComboBoxFormField combo)
            {
                return combo.SelectedItem;
            }
            else if (formField is ListBoxFormField listBox)
            {
                // The selected items are copied into a new collection, so later selection changes
                // on the list box do not alter a value that a change record already holds.
                return new ObservableCollection<string>(listBox.SelectedItems);
            }
            else
                return null;
        }

        /// <summary>
        /// Scrolls the encapsulated scrollable content to horizontal offset and vertical offset.
        /// </summary>
        /// <param name="horizontalOffset">Pass the horizontal offset value to be scrolled.</param>
        /// <param name="verticalOffset">Pass the vertical offset value to be scrolled.</param>
        /// <remarks>
        /// Use the <see cref="SfPdfViewer.ScrollToOffset"/> method for scrolling to the desired area in the PDF document.
        /// </remarks>
        /// <example>
        /// # [MainPage.xaml.cs](#tab/tabid-15)
        /// <code>
        /// <![CDATA[
        /// using Syncfusion.Maui.PdfViewer;
        /// public partial class MainPage : ContentPage
        /// {
        ///     Stream docStream;
        ///     public MainPage()
        ///     {
        ///         InitializeComponent();
        ///         docStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.PDF_Succinctly.pdf");
        ///         // Loading the PDF to SfPdfViewer.
        ///         pdfViewer.LoadDocument(docStream);
        ///     }
        ///     // This method is called for scroll to offset button.
        ///     void GoToPageButtonClicked(object sender, EventArgs e)
        ///     {
        ///        pdfViewer.ScrollToOffset(200, 100);
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public void ScrollToOffset(double horizontalOffset, double verticalOffset)
        {
            if (m_isDocumentLoaded)
            {
                // Continuous mode scrolls to an absolute offset in the whole document. Single-page
                // mode scrolls the current page view to the given offset within that page. Neither
                // call is awaited or animated.
                if (PageLayoutMode == PageLayoutMode.Continuous)
                    ScrollView?.ScrollToAsync(horizontalOffset, verticalOffset, false);
                else
                {
                    var singlPageView = GetCurrentSinglePageView(PageNumber);
                    singlPageView?.ScrollToAsync(horizontalOffset, verticalOffset, false);
                }
            }
            else
                m_scrollToRequest = new Point(horizontalOffset, verticalOffset);
        }

        /// <summary>
        /// Goes to the required PDF document page.
        /// </summary>
        /// <param name="pageNumber">Pass the page number to go to.</param>
        /// <remarks>
        /// Use the <see cref="SfPdfViewer.GoToPage"/> method to go to the desired page.
        /// </remarks>
        /// <example>
        /// <para><b>Example:</b></para />
        /// # [MainPage.xaml.cs](#tab/tabid-16)
        /// <code>
        /// <![CDATA[
        /// using Syncfusion.Maui.PdfViewer;
        /// public partial class MainPage : ContentPage
        /// {
        ///     Stream docStream;
        ///     public MainPage()
        ///     {
        ///         InitializeComponent();
        ///         docStream = typeof(MainPage).GetTypeInfo().Assembly.GetManifestResourceStream("PDFViewerGettingStarted.Assets.PDF_Succinctly.pdf");
        ///         // Loading the PDF to SfPdfViewer.
        ///         pdfViewer.LoadDocument(docStream);
        ///     }
        /// }
        /// ]]>
        /// </code>
        /// </example>
        public void GoToPage(int pageNumber)
        {
            // preserveZoom is refreshed only after the previous dispatched restore has run. If
            // GoToPage is called again quickly, the zoom captured before the first call is kept
            // rather than a value from the middle of the transition.
            if (isDispatcherCompletedInGotoPage)
            {
                preserveZoom = ZoomFactor;
            }

            // An open page-navigation error dialog is closed on every navigation attempt,
            // including one made before the document has loaded.
            if (pageNavigationErrorMessage != null)
            {
                CloseDialog(pageNavigationErrorMessage);
                pageNavigationErrorMessage = null;
            }

            if (m_isDocumentLoaded)
            {
                if (PageLayoutMode == PageLayoutMode.Single)
                {
                    // In single-page mode, out-of-range numbers are ignored. The continuous branch
                    // below passes the number on without this check.
                    if (pageNumber > 0 && pageNumber <= PageCount)
                    {
                        if (SinglePageViewContainer != null)
                        {
                            SinglePageViewContainer.IsMovedByScrollHead = false;
                            SinglePageViewContainer.Intialize(pageNumber, false);
                            AdjustZoomForZoomMode(ZoomMode);

                            // Without persisted zoom, the new page takes the factor that
                            // AdjustZoomForZoomMode just set. With persisted zoom, the factor from
                            // before navigation is restored once the dispatcher has run, after the
                            // new page view has been set up.
                            if (!PersistZoomOnPageChange)
                            {
                                var view = GetCurrentSinglePageView(pageNumber);
                                view?.ZoomTo(ZoomFactor, new Point(view.ScrollX, view.ScrollY));
                            }
                            else
                            {
                                isDispatcherCompletedInGotoPage = false;
                                //need it for maintaining the zoom factor while navigating to next/previous page.
                                this.Dispatcher.Dispatch(() =>
                                {
                                    var view = GetCurrentSinglePageView(pageNumber);
                                    view?.ZoomTo(preserveZoom, new Point(view.ScrollX, view.ScrollY));
                                    isDispatcherCompletedInGotoPage = true;
                                });
                            }

                        }

                        // The viewport manager takes zero-based indices, so page 1 becomes index
                        // 0.
                        m_viewportManager?.GoToPage(pageNumber - 1);
                    }
                }
                else
                    m_viewportManager?.GoToPage(pageNumber - 1);
            }
            else
                m_goToPageRequest = pageNumber;
        }

        /// <summary>
        /// Goes the given bookmark.
        /// </summary>
        /// <param name="outlineElement">Bookmark to be navigated.</param>
        public void GoToOutlineElement(OutlineElement outlineElement)
        {
            TelemetryManager.LogTelemetry("Bookmark");
            if (outlineElement != null)
            {
                var pageIndex = outlineElement.PageIndex;
                // The destination is converted to a PointF and passed with the zero-based page
                // index, and ScrollToLocation applies zoom and page scaling. A null element is
                // ignored.
                PointF destination = new PointF(outlineElement.Destination.X, outlineElement.Destination.Y);
                ScrollToLocation(pageIndex, destination);
            }
        }

        internal void ScrollToLocation(int pageIndex, PointF destination)
        {
            if (m_documentManager != null && m_documentManager.PagesBoundsInfo != null)
            {
                // pageIndex is zero-based here. It indexes PagesBoundsInfo directly and is
                // converted to a one-based page number only for GoToPage.
                int pageNumber = pageIndex;
                // Page bounds and the destination are scaled by the zoom factor, and the
                // destination is also scaled by PageSizeMultiplier. For example, with Top 1000,
                // Left 20, zoom 2, multiplier 1.5 and a destination of (50, 100): x = 150, y =
                // 300, top = 2000 and left = 40. Continuous mode then scrolls to (190, 2300).
                var top = m_documentManager.PagesBoundsInfo[pageNumber].Top * ZoomFactor;
                var left = m_documentManager.PagesBoundsInfo[pageNumber].Left * ZoomFactor;
                var x = destination.X * m_documentManager.PageSizeMultiplier * ZoomFactor;
                var y = destination.Y * m_documentManager.PageSizeMultiplier * ZoomFactor;
                if (PageLayoutMode == PageLayoutMode.Continuous)
                    ScrollToOffset(x + left, y + top);
                else
                {
                    // Single-page mode shows one page at a time, so the page origin is left out.
                    // The code moves to the page first and then scrolls to the in-page offset.
                    GoToPage(pageIndex + 1);
                    ScrollToOffset(x, y);
                }
            }
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Collapses the toolbar rows by setting their heights to 0. Mobile uses rows 0 and 3.
        /// Desktop uses rows 0 and 1. Each block runs only when its own views exist, so the mobile
        /// and desktop layouts are handled independently.
        /// </summary>
        private void HideToolbar()
        {
            if (ToolbarGridView?.RowDefinitions != null && BottomToolbarGridViewMobile != null && TopToolbarGridViewMobile != null)
            {
                ToolbarGridView.RowDefinitions[0].Height = 0.0;
                ToolbarGridView.RowDefinitions[3].Height = 0.0;
                BottomToolbarGridViewMobile.IsVisible = false;
                TopToolbarGridViewMobile.IsVisible = false;

                // Secondary mobile toolbars and pickers are hidden too, so none of them stays on
                // screen after the main toolbars are collapsed.
                if (ColorToolbarViewMobile?.FixedToolbarView != null)
                {
                    ColorToolbarViewMobile.FixedToolbarView.IsVisible = false;
                    ColorToolbarViewMobile.IsStrokeColorToolbarVisible = false;
                    ColorToolbarViewMobile.IsFillColorToolbarVisible = false;
                }

                if (SliderToolbarViewMobile?.FixedToolbarView != null)
                {
                    SliderToolbarViewMobile.FixedToolbarView.IsVisible = false;
                    SliderToolbarViewMobile.IsThicknessToolbarVisible = false;
                    SliderToolbarViewMobile.IsFillOpacityToolbarVisible = false;
                }

                if (StickyNoteIconsViewMobile != null && StickyNoteIconsViewMobile.ScrollableToolbar != null)
                {
                    StickyNoteIconsViewMobile.ScrollableToolbar.IsVisible = false;
                }

                if (RedactionIconsViewMobile != null && RedactionIconsViewMobile.ScrollableToolbar != null)
                {
                    RedactionIconsViewMobile.ScrollableToolbar.IsVisible = false;
                }

                if (MoreOptionToolbarLayoutViewMobile != null)
                {
                    MoreOptionToolbarLayoutViewMobile.IsVisible = false;
                }

                if (PageSettingsLayoutViewMobile != null)
                {
                    PageSettingsLayoutViewMobile.IsVisible = false;
                }

                if (ZoomModeViewMobile != null)
                {
                    ZoomModeViewMobile.IsVisible = false;
                }

                if (MatchCaseToolbarLayoutMobile != null)
                {
                    MatchCaseToolbarLayoutMobile.IsVisible = false;
                }

                if (ScrollableIndicatorEnd != null && ScrollableIndicatorStart != null)
                {
                    ScrollableIndicatorEnd.IsVisible = false;
                    ScrollableIndicatorStart.IsVisible = false;
                }

                if (StampViewDialogMobile != null && StampViewDialogMobile.IsVisible)
                {
                    StampViewDialogMobile.IsVisible = false;
                }
                // Any open signature dialog is closed along with the mobile toolbars.
                CloseSignatureDialog();

                if (ShapeAnnotationsToolbarViewMobile != null && ShapeAnnotationsToolbarViewMobile.ScrollableIndicatorEnd != null && ShapeAnnotationsToolbarViewMobile.ScrollableIndicatorStart != null)
                {
                    ShapeAnnotationsToolbarViewMobile.ScrollableIndicatorEnd.IsVisible = false;
                    ShapeAnnotationsToolbarViewMobile.ScrollableIndicatorStart.IsVisible = false;
                }
            }

            if (ToolbarGridView?.RowDefinitions != null && PrimaryToolbarGridViewDesktop != null && SecondaryToolbarGridViewDesktop != null)
            {
                ToolbarGridView.RowDefinitions[0].Height = 0.0;
                ToolbarGridView.RowDefinitions[1].Height = 0.0;
                PrimaryToolbarGridViewDesktop.IsVisible = false;
                SecondaryToolbarGridViewDesktop.IsVisible = false;

                if (AnnotationsToolbarViewDesktop != null && AnnotationsToolbarViewDesktop.ScrollableToolbar != null)
                {
                    AnnotationsToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                }

                if (RedactionToolbarViewDesktop != null && RedactionToolbarViewDesktop.ScrollableToolbar != null)
                {
                    RedactionToolbarViewDesktop.ScrollableToolbar.IsVisible = false;
                }
                // On desktop, overlay toolbars are closed and signature mode is left. Other
                // annotation modes stay active.
                CloseOverlayToolbar();

                if (AnnotationMode == AnnotationMode.Signature)
                {
                    AnnotationMode = AnnotationMode.None;
                }

            }

            // Handles a desktop layout that has a primary toolbar but no secondary toolbar.
            if (ToolbarGridView?.RowDefinitions != null && PrimaryToolbarGridViewDesktop != null && SecondaryToolbarGridViewDesktop == null)
            {
                ToolbarGridView.RowDefinitions[0].Height = 0.0;
                ToolbarGridView.RowDefinitions[1].Height = 0.0;
                PrimaryToolbarGridViewDesktop.IsVisible = false;
            }
        }

        /// <summary>
        /// Restores row heights: 64 for each mobile toolbar and 56 for the desktop primary toolbar.
        /// The desktop secondary row stays at 0, so only the primary toolbar comes back.
        /// </summary>
        private void ShowToolbar()
        {
            TelemetryManager.LogTelemetry("Toolbar");
            if (ToolbarGridView?.RowDefinitions != null && BottomToolbarGridViewMobile != null && TopToolbarGridViewMobile != null)
            {
                // A mobile row is restored only when its toolbar view is itself visible, so a
                // toolbar hidden on its own stays collapsed.
                if (TopToolbarMobile != null && TopToolbarMobile.IsVisible)
                {
                    ToolbarGridView.RowDefinitions[0].Height = 64.0;
                    TopToolbarGridViewMobile.IsVisible = true;
                }

                if (BottomToolbarViewMobile != null && BottomToolbarViewMobile.IsVisible)
                {
                    ToolbarGridView.RowDefinitions[3].Height = 64.0;
                    BottomToolbarGridViewMobile.IsVisible = true;
                }
            }

            if (ToolbarGridView?.RowDefinitions != null && PrimaryToolbarGridViewDesktop != null && SecondaryToolbarGridViewDesktop != null)
            {
                ToolbarGridView.RowDefinitions[0].Height = ToolbarConstants.TopToolbarDesktopHeight;
                ToolbarGridView.RowDefinitions[1].Height = 0.0;
                PrimaryToolbarGridViewDesktop.IsVisible = true;
            }

            // Handles the desktop layout without a secondary toolbar. It sets the same heights as
            // the block above.
            if (ToolbarGridView?.RowDefinitions != null && PrimaryToolbarGridViewDesktop != null && SecondaryToolbarGridViewDesktop == null)
            {
                ToolbarGridView.RowDefinitions[0].Height = ToolbarConstants.TopToolbarDesktopHeight;
                ToolbarGridView.RowDefinitions[1].Height = 0.0;
                PrimaryToolbarGridViewDesktop.IsVisible = true;
            }
        }

        private void ShowOutlineView()
        {
            TelemetryManager.LogTelemetry("Bookmark");
            // Other dialogs, the thumbnail pane and the comments panel are closed first, so the
            // outline panel is the only side panel shown.
            this.CloseAllDialogs();
            this.CloseThumbnailPane();
            this.CloseCommentsPanel();
            {
                // The outline view is created only once a document is loaded. Its event handlers
                // are attached only at creation, so reopening it never adds duplicate
                // subscriptions.
                if (OutlineView == null && m_isDocumentLoaded && m_documentManager != null && m_documentManager.LoadedDocument != null)
                {
                    OutlineView = new OutlineView(this);
                    if(annotationsLoader != null && annotationsLoader.CustomBookmarks != null)
                    {
                        // Custom bookmarks are assigned before they are populated below.
                        OutlineView.AssignCustomBookmarkCollection(annotationsLoader.CustomBookmarks);
                    }
                    OutlineView.UpdateOutlineViewPageNumber(PageNumber);

                    if (FlowDirection == FlowDirection.RightToLeft)
                        OutlineView.FlowDirection = FlowDirection.RightToLeft;

                    OutlineView.PopulateInitialBookmarks(m_documentManager.LoadedDocument.Bookmarks);
                    OutlineView.PopulateCustomBookmarks();
                    this.OutlineView.OutlineListViewItemTapped += OutlineView_OutlineListViewItemTapped;
                    this.OutlineView.CustomBookmarkItemTapped += OutlineView_CustomBookmarkItemTapped;
                    this.OutlineView.AddCustomBookmarkPressed += OutlineView_AddCustomBookmarkPressed;
                    // The view is added to the grid through the dispatcher rather than in this
                    // call.
                    DispatcherUtils.Dispatch(this, () => { ScrollViewGridDesktop?.Add(OutlineView); });
                }
                else if (OutlineView != null && OutlineView.Parent == null && m_isDocumentLoaded)
                {
                    OutlineView.ClearSelection();
                    DispatcherUtils.Dispatch(this, () => { ScrollViewGridDesktop?.Add(OutlineView); });
                }
                // While the outline is open, the document view is removed from the accessibility
                // tree.
                if (DocumentView != null)
                    AutomationProperties.SetIsInAccessibleTree(DocumentView, false);
            }
        }

        #endregion
   }
}
