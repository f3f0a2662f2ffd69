using System.ComponentModel;
using Syncfusion.Pdf.Parsing;
using Rect = Microsoft.Maui.Graphics.Rect;
using Size = Microsoft.Maui.Graphics.Size;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Loads a PDF document (from a stream or bytes, with a password if it is encrypted), keeps it with the layout of
    /// its pages, and hands it to the views: the pages are stacked top to bottom, centred on the widest one and scaled
    /// by <see cref="PageSizeMultiplier"/>; their images come from the <see cref="PageContentManager"/>.
    /// </summary>
    internal class PdfDocumentManager : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The gap between two pages, in page units.
        /// </summary>
        internal const double PageGap = 8;

        /// <summary>
        /// The message a wrong or missing password fails with; the viewer keeps its password dialog open on it.
        /// </summary>
        internal const string InvalidPasswordMessage = "Can't open an encrypted document. The password is invalid.";

        double m_pageSizeMultiplier = 1;
        int m_pageCount;
        Task? m_annotationsLoadingTask;
        Task? m_formFieldLoadingTask;
        CancellationTokenSource? m_annotationsLoadingCancellation;

        public event PropertyChangedEventHandler? PropertyChanged;

        internal event EventHandler<DocumentLoadedEventArgs>? DocumentLoadingCompleted;

        internal event EventHandler<DocumentLoadFailedEventArgs>? DocumentLoadingFailed;

        internal event EventHandler<PasswordRequestedEventArgs>? PasswordRequested;

        internal event EventHandler? PasswordVerified;

        internal event EventHandler? AnnotationsLoadingCompleted;

        /// <summary>
        /// Occurs when the page cache manager is created; the argument names it.
        /// </summary>
        internal event EventHandler<string>? PdfPageCacheMangerAssigned;

        /// <summary>
        /// Gets the loaded document, null while none is loaded.
        /// </summary>
        internal PdfLoadedDocument? LoadedDocument { get; private set; }

        /// <summary>
        /// Gets the password the loaded document was opened with.
        /// </summary>
        internal string? Password { get; private set; }

        /// <summary>
        /// Gets the bounds of each page (by zero-based index) in the unzoomed document layout.
        /// </summary>
        internal Dictionary<int, Rect>? PagesBoundsInfo { get; private set; }

        /// <summary>
        /// Gets the width of the widest page in the layout.
        /// </summary>
        internal double MaxPageWidth { get; private set; }

        /// <summary>
        /// Gets the renderer of the page images.
        /// </summary>
        internal PdfPageContentManager PageContentManager { get; } = new PdfPageContentManager();

        /// <summary>
        /// Gets the cache of pre-rendered page images, once <see cref="InitializePdfPageCacheManager"/> made it.
        /// </summary>
        internal PdfPageCacheManager? PdfPageCacheManager { get; private set; }

        internal AnnotationsLoader? annotationsLoader;

        internal TextInfoManager? TextInfoManager { get; set; }

        internal CancellationTokenSource? CancellationTokenSource { get; set; }

        internal bool IsLoadingInProgress { get; set; }

        /// <summary>
        /// Sets the screen density whole-page images are rendered at.
        /// </summary>
        internal double DeviceDensity
        {
            set => this.PageContentManager.DeviceDensity = value;
        }

        /// <summary>
        /// Gets or sets the factor from page units to layout units; the layout is made again when it changes.
        /// </summary>
        internal double PageSizeMultiplier
        {
            get => this.m_pageSizeMultiplier;
            set
            {
                if (this.m_pageSizeMultiplier != value && value > 0)
                {
                    this.m_pageSizeMultiplier = value;
                    if (this.PdfPageCacheManager != null)
                    {
                        this.PdfPageCacheManager.PageSizeMultiplier = value;
                    }

                    if (this.LoadedDocument != null)
                    {
                        this.UpdatePagesBounds(this.LoadedDocument);
                    }

                    this.OnPropertyChanged(nameof(this.PageSizeMultiplier));
                }
            }
        }

        /// <summary>
        /// Gets the number of pages of the loaded document.
        /// </summary>
        internal int PageCount
        {
            get => this.m_pageCount;
            private set
            {
                if (this.m_pageCount != value)
                {
                    this.m_pageCount = value;
                    this.OnPropertyChanged(nameof(this.PageCount));
                }
            }
        }

        internal void LoadNewDocument(Stream stream, string? password, FlattenOptions? flattenOptions)
        {
            byte[] bytes;
            try
            {
                if (stream.CanSeek)
                {
                    stream.Position = 0;
                }

                using var copy = new MemoryStream();
                stream.CopyTo(copy);
                bytes = copy.ToArray();
            }
            catch (Exception exception)
            {
                this.InvokeDocumentLoadFailed(exception, exception.Message);
                return;
            }

            this.Load(bytes, stream, password, flattenOptions);
        }

        internal void LoadNewDocument(byte[] bytes, string? password, FlattenOptions? flattenOptions)
        {
            this.Load(bytes, bytes, password, flattenOptions);
        }

        /// <summary>
        /// After the document's content changed (redaction applied): saves it with the viewer's annotations and form field
        /// values, which are read again from it, opens the saved bytes again and renders pages from them, dropping the
        /// cached page images; the viewer then reloads its pages.
        /// </summary>
        internal void ReloadDocument()
        {
            if (this.LoadedDocument == null)
            {
                return;
            }

            this.CancelAnnotationsLoadingTask(true);
            byte[] bytes;
            using (var saved = new MemoryStream())
            {
                if (this.annotationsLoader != null)
                {
                    this.annotationsLoader.Save(saved);
                }
                else
                {
                    this.LoadedDocument.Save(saved);
                }

                bytes = saved.ToArray();
            }

            var document = new PdfLoadedDocument(new MemoryStream(bytes, false), this.Password);
            this.LoadedDocument.Dispose();
            this.LoadedDocument = document;
            this.PdfPageCacheManager?.Unload();
            this.PageContentManager.Reload(new MemoryStream(bytes, false), this.Password);
            this.PdfPageCacheManager?.SetContentManager(this.PageContentManager);
            this.UpdatePagesBounds(document);
            this.PageCount = document.PageCount;
            this.StartAnnotationsLoading(document);
        }

        /// <summary>
        /// Releases the loaded document, its renderer and cache.
        /// </summary>
        internal void UnloadCurrentDocument()
        {
            this.CancelAnnotationsLoadingTask(false);
            this.PageContentManager.DestroyCurrentPageContentProvider();
            this.PdfPageCacheManager?.Unload();
            this.LoadedDocument?.Dispose();
            this.LoadedDocument = null;
            this.PagesBoundsInfo = null;
            this.MaxPageWidth = 0;
            this.PageCount = 0;
            this.IsLoadingInProgress = false;
        }

        internal void InvokeDocumentLoadFailed(Exception exception, string message)
        {
            this.IsLoadingInProgress = false;
            var args = new DocumentLoadFailedEventArgs();
            args.SetData(exception, message);
            this.DocumentLoadingFailed?.Invoke(this, args);
        }

        /// <summary>
        /// Gets the size of the whole layout: the widest page by the stacked pages with their gaps.
        /// </summary>
        internal Size GetDocumentSize()
        {
            if (this.PagesBoundsInfo == null || this.PagesBoundsInfo.Count == 0)
            {
                return Size.Zero;
            }

            return new Size(this.MaxPageWidth, this.PagesBoundsInfo[this.PagesBoundsInfo.Count - 1].Bottom + (PageGap * this.PageSizeMultiplier));
        }

        internal Rect GetFactoredRect(Rect rect, double factor)
        {
            return new Rect(rect.X * factor, rect.Y * factor, rect.Width * factor, rect.Height * factor);
        }

        internal Syncfusion.Drawing.RectangleF GetFactoredRectangle(Syncfusion.Drawing.RectangleF rect, float factor)
        {
            return new Syncfusion.Drawing.RectangleF(rect.X * factor, rect.Y * factor, rect.Width * factor, rect.Height * factor);
        }

        /// <summary>
        /// Converts a rectangle on a page as shown (page units) into the page view's coordinates.
        /// </summary>
        internal Rect ConvertPdfPageRectToClientPageRect(Syncfusion.Drawing.RectangleF rect, int pageIndex)
        {
            return this.GetFactoredRect(new Rect(rect.X, rect.Y, rect.Width, rect.Height), this.PageSizeMultiplier);
        }

        /// <summary>
        /// Makes the cache that renders pages ahead of the viewport (once) and tells the viewer.
        /// </summary>
        internal void InitializePdfPageCacheManager()
        {
            if (this.PdfPageCacheManager != null)
            {
                return;
            }

            this.PdfPageCacheManager = new PdfPageCacheManager { PageSizeMultiplier = this.PageSizeMultiplier };
            this.PdfPageCacheManager.SetContentManager(this.PageContentManager);
            this.PdfPageCacheMangerAssigned?.Invoke(this, nameof(this.PdfPageCacheManager));
        }

        /// <summary>
        /// Stops reading the annotations and form fields; waits for the reading to end when asked.
        /// </summary>
        internal void CancelAnnotationsLoadingTask(bool waitForCompletion)
        {
            this.m_annotationsLoadingCancellation?.Cancel();
            if (waitForCompletion)
            {
                this.WaitForAnnotationLoading();
                this.WaitForFormFieldLoading();
            }
        }

        /// <summary>
        /// Waits until the annotations of every page are read.
        /// </summary>
        internal void WaitForAnnotationLoading() => Wait(this.m_annotationsLoadingTask);

        /// <summary>
        /// Waits until the form fields are read.
        /// </summary>
        internal void WaitForFormFieldLoading() => Wait(this.m_formFieldLoadingTask);

        public void Dispose()
        {
            this.UnloadCurrentDocument();
            this.PdfPageCacheManager?.Dispose();
            this.PdfPageCacheManager = null;
            this.TextInfoManager = null;
            this.annotationsLoader = null;
        }

        /// <summary>
        /// Opens the bytes (a missing or wrong password asks for one or fails), lays the pages out, opens the renderer
        /// on them, reports the loaded document, then reads its annotations and form fields in the background.
        /// </summary>
        void Load(byte[] bytes, object documentSource, string? password, FlattenOptions? flattenOptions)
        {
            this.IsLoadingInProgress = true;
            this.CancelAnnotationsLoadingTask(true);
            PdfLoadedDocument document;
            try
            {
                document = new PdfLoadedDocument(new MemoryStream(bytes, false), password);
                if (flattenOptions == FlattenOptions.Unsupported && FlattenUnsupportedAnnotations(document) is byte[] flattened)
                {
                    document.Dispose();
                    bytes = flattened;
                    document = new PdfLoadedDocument(new MemoryStream(bytes, false), password);
                }
            }
            catch (UnauthorizedAccessException exception) when (string.IsNullOrEmpty(password))
            {
                this.IsLoadingInProgress = false;
                this.PasswordRequested?.Invoke(this, new PasswordRequestedEventArgs { DocumentSource = documentSource, Exception = exception });
                return;
            }
            catch (UnauthorizedAccessException exception)
            {
                this.InvokeDocumentLoadFailed(exception, InvalidPasswordMessage);
                return;
            }
            catch (Exception exception)
            {
                this.InvokeDocumentLoadFailed(exception, exception.Message);
                return;
            }

            if (this.CancellationTokenSource?.IsCancellationRequested == true)
            {
                document.Dispose();
                this.InvokeDocumentLoadFailed(new OperationCanceledException(), "Document loading has been cancelled");
                return;
            }

            if (!string.IsNullOrEmpty(password))
            {
                this.PasswordVerified?.Invoke(this, EventArgs.Empty);
            }

            this.PageContentManager.DestroyCurrentPageContentProvider();
            this.PdfPageCacheManager?.Unload();
            this.LoadedDocument?.Dispose();
            this.LoadedDocument = document;
            this.Password = password;
            try
            {
                this.PageContentManager.CreateNewPageContentProvider(this, new MemoryStream(bytes, false), password);
            }
            catch (Exception exception)
            {
                this.UnloadCurrentDocument();
                this.InvokeDocumentLoadFailed(exception, exception.Message);
                return;
            }

            this.PdfPageCacheManager?.SetContentManager(this.PageContentManager);
            this.UpdatePagesBounds(document);
            this.PageCount = document.PageCount;
            var size = this.GetDocumentSize();
            this.StartAnnotationsLoading(document);
            this.IsLoadingInProgress = false;
            this.DocumentLoadingCompleted?.Invoke(this, new DocumentLoadedEventArgs(size.Width, size.Height, document.PageCount));
        }

        /// <summary>
        /// Lays the pages out: each (turned a quarter when rotated so) scaled by the multiplier, centred on the widest,
        /// one under the other with a gap before each.
        /// </summary>
        void UpdatePagesBounds(PdfLoadedDocument document)
        {
            var sizes = new List<Size>();
            for (int i = 0; i < document.PageCount; i++)
            {
                var page = document.Pages[i];
                bool turned = page.Rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle90 || page.Rotation == Syncfusion.Pdf.PdfPageRotateAngle.RotateAngle270;
                double width = (turned ? page.Size.Height : page.Size.Width) * this.PageSizeMultiplier;
                double height = (turned ? page.Size.Width : page.Size.Height) * this.PageSizeMultiplier;
                sizes.Add(new Size(width, height));
            }

            double maxWidth = sizes.Count > 0 ? sizes.Max(size => size.Width) : 0;
            double gap = PageGap * this.PageSizeMultiplier;
            double y = gap;
            var bounds = new Dictionary<int, Rect>();
            for (int i = 0; i < sizes.Count; i++)
            {
                bounds[i] = new Rect((maxWidth - sizes[i].Width) / 2, y, sizes[i].Width, sizes[i].Height);
                y += sizes[i].Height + gap;
            }

            this.MaxPageWidth = maxWidth;
            this.PagesBoundsInfo = bounds;
        }

        /// <summary>
        /// Reads every page's annotations, and the form, on the thread pool; reports when the annotations are read.
        /// </summary>
        void StartAnnotationsLoading(PdfLoadedDocument document)
        {
            var cancellation = new CancellationTokenSource();
            this.m_annotationsLoadingCancellation = cancellation;
            var token = cancellation.Token;
            this.m_formFieldLoadingTask = Task.Run(() => _ = document.Form?.Fields, token);
            this.m_annotationsLoadingTask = Task.Run(() =>
            {
                for (int i = 0; i < document.PageCount && !token.IsCancellationRequested; i++)
                {
                    _ = ((PdfLoadedPage)document.Pages[i]).Annotations.Count;
                }

                if (!token.IsCancellationRequested)
                {
                    this.AnnotationsLoadingCompleted?.Invoke(this, EventArgs.Empty);
                }
            }, token);
        }

        /// <summary>
        /// Flattens into their pages the annotations the viewer does not show as its own (those of no kind it reads,
        /// except form fields and links), so that their appearance is rendered with the page.
        /// </summary>
        /// <returns>The saved document, or null when it has none of them.</returns>
        static byte[]? FlattenUnsupportedAnnotations(PdfLoadedDocument document)
        {
            bool flattened = false;
            for (int i = 0; i < document.PageCount; i++)
            {
                foreach (var annotation in ((PdfLoadedPage)document.Pages[i]).Annotations)
                {
                    string? subtype = annotation.Dictionary["Subtype"]?.ToString()?.TrimStart('/');
                    if (annotation.GetType() == typeof(Syncfusion.Pdf.Interactive.PdfLoadedAnnotation) && subtype != "Widget" && subtype != "Link")
                    {
                        annotation.Flatten = true;
                        flattened = true;
                    }
                }
            }

            if (!flattened)
            {
                return null;
            }

            using var saved = new MemoryStream();
            document.Save(saved);
            return saved.ToArray();
        }

        static void Wait(Task? task)
        {
            try
            {
                task?.Wait();
            }
            catch (AggregateException)
            {
                // A cancelled or failed read leaves the annotations to be read when their page is shown.
            }
        }

        void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
