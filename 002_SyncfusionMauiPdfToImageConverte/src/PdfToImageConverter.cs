using System.Runtime.CompilerServices;

namespace Syncfusion.Maui.PdfToImageConverter
{
    /// <summary>
    /// Represents the converter that converts the PDF to image using the Windows.Data.Pdf API.
    /// </summary>
    public class PdfToImageConverter : IDisposable
    {
        #region Fields

        /// <summary>
        /// Represents the stream of the converter.
        /// </summary>
        private Stream? m_stream;

        /// <summary>
        /// Represents the pageCount of the converter.
        /// </summary>
        private int m_pageCount = 0;

        /// <summary>
        /// Represents the password of the converter.
        /// </summary>
        private string? m_password;

        /// <summary>
        /// Represents the PdfDocument of the converter.
        /// </summary>
        private Windows.Data.Pdf.PdfDocument? m_document;

        /// <summary>
        /// Represents the Windows.Storage.Streams.IRandomAccessStream of the converter.
        /// </summary>
        private Windows.Storage.Streams.IRandomAccessStream? m_randomAccessStream;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfToImageConverter"/> class.
        /// </summary>
        public PdfToImageConverter()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfToImageConverter"/> class with the specified PDF stream.
        /// </summary>
        /// <param name="inputStream">The stream of the PDF document to initialize the converter with.</param>
        /// <exception cref="ArgumentNullException">Thrown if inputStream is null.</exception>
        public PdfToImageConverter(Stream inputStream)
        {
            if (inputStream == null)
            {
                throw new ArgumentNullException(nameof(inputStream), "inputStream cannot be null");
            }
            m_stream = inputStream;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfToImageConverter"/> class with the specified PDF stream and password.
        /// </summary>
        /// <param name="inputStream">The stream of the PDF document to initialize the converter with.</param>
        /// <param name="password">The password to decrypt the PDF document.</param>
        /// <exception cref="ArgumentNullException">Thrown if inputStream is null.</exception>
        public PdfToImageConverter(Stream inputStream, string password)
        {
            if (inputStream == null)
            {
                throw new ArgumentNullException(nameof(inputStream), "inputStream cannot be null");
            }
            m_stream = inputStream;
            // An empty password is left unset. InitializeAsync treats null and empty the same way,
            // so either opens the document without a password.
            if (!string.IsNullOrEmpty(password))
            {
                m_password = password;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of pages in the PDF document.
        /// </summary>
        /// <value>
        /// An integer representing the total number of pages in the PDF document.
        /// </value>
        public int PageCount
        {
            get
            {
                // Zero doubles as "not yet counted". A document with no pages is therefore queried
                // again on every read, but the document itself is not reloaded once m_document is
                // set.
                if (m_pageCount == 0 && m_stream != null)
                {
                    m_pageCount = GetPageCount(m_stream);
                }
                return m_pageCount;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Loads a PDF document from the specified stream for edge-to-edge conversion.
        /// </summary>
        /// <param name="inputStream">The stream containing the PDF document to load.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="inputStream"/> is null.</exception>
        /// <remarks>
        /// If the converter was previously disposed, this method resets its disposed state
        /// so it can be reused with the provided stream.
        /// </remarks>
        public void Load(Stream inputStream)
        {
            // The cached count is cleared with the document so that PageCount is recomputed for
            // the new stream.
            this.m_pageCount = 0;
            // The old document is released before the null check. A null argument still discards
            // the loaded document and leaves m_stream pointing at the earlier stream.
            DisposeDocument();
            ResetDisposedState();
            if (inputStream == null)
            {
                throw new ArgumentNullException(nameof(inputStream), "inputStream cannot be null");
            }
            // m_password is not touched by this overload. A password set by the constructor or an
            // earlier Load still applies when this stream is opened.
            m_stream = inputStream;
        }

        /// <summary>
        /// Loads a PDF document from the specified stream using the specified password for edge-to-edge conversion.
        /// </summary>
        /// <param name="inputStream">The stream containing the PDF document to load.</param>
        /// <param name="password">The password required to decrypt the PDF document.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="inputStream"/> is null.</exception>
        /// <remarks>
        /// If the converter was previously disposed, this method resets its disposed state
        /// so it can be reused with the provided stream.
        /// </remarks>
        public void Load(Stream inputStream, string password)
        {
            this.m_pageCount = 0;
            DisposeDocument();
            ResetDisposedState();
            if (inputStream == null)
            {
                throw new ArgumentNullException(nameof(inputStream), "inputStream cannot be null");
            }
            m_stream = inputStream;
            // An empty or null password is stored as given. InitializeAsync treats both as no
            // password.
            m_password = password;
        }

        /// <summary>
        /// Converts all page of the PDF document to images and returns them as an array of streams.
        /// </summary>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <returns>
        /// An array of <see cref="Stream"/> objects, each representing a page of the PDF document converted into an image stream.
        /// </returns>
        public Stream[]? Convert(float scaleFactor = 1f)
        {
            // Returns null when no stream has been supplied, which is the case after the
            // parameterless constructor.
            return m_stream != null ? ExportAsImage(m_stream, null, null, null, null, scaleFactor) : null;
        }

        /// <summary>
        /// Converts all page of the PDF document to images and returns them as an array of streams.
        /// </summary>
        /// <param name="size">The desired width and height of the output image (non-uniform scaling allowed).</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <returns>An array of <see cref="Stream"/> objects, each representing a page of the PDF document converted into an image stream.</returns>
        public Stream[]? Convert(Microsoft.Maui.Graphics.Size size, float scaleFactor = 1f)
        {
            return m_stream != null ? ExportAsImage(m_stream, null, null, size, null, scaleFactor) : null;
        }

        /// <summary>
        /// Converts all page of the PDF document to images and returns them as an array of streams.
        /// </summary>
        /// <param name="bounds">Extracts the specified portion of the PDF page as an image.</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <returns>An array of <see cref="Stream"/> objects, each representing a page of the PDF document converted into an image stream.</returns>
        public Stream[]? Convert(Microsoft.Maui.Graphics.Rect bounds, float scaleFactor = 1f)
        {
            return m_stream != null ? ExportAsImage(m_stream, null, null, null, bounds, scaleFactor) : null;
        }

        /// <summary>
        /// Converts a specified page of the PDF document to an image and returns it as a stream.
        /// </summary>
        /// <param name="pageIndex">The index of the page to convert (0-based).</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <returns>An array of <see cref="Stream"/> objects, each representing a specified page of the PDF document converted into an image stream.</returns>
        public Stream? Convert(int pageIndex, float scaleFactor = 1f)
        {
            Stream[]? images = m_stream != null ? ExportAsImage(m_stream, pageIndex, null, null, null, scaleFactor) : null;
            // Exports a single page and returns it. This is null when there is no stream, and an
            // empty stream when the index is at or past the page count.
            return images != null && images.Length > 0 ? images[0] : null;
        }

        /// <summary>
        /// Converts a specified page of the PDF document to an image and returns it as a streams.
        /// </summary>
        /// <param name="pageIndex">The index of the page to convert (0-based).</param>
        /// <param name="size">The desired width and height of the output image (non-uniform scaling allowed).</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <returns>An array of <see cref="Stream"/> objects, each representing a specified page of the PDF document converted into an image stream.</returns>
        public Stream? Convert(int pageIndex, Microsoft.Maui.Graphics.Size size, float scaleFactor = 1f)
        {
            Stream[]? images = m_stream != null ? ExportAsImage(m_stream, pageIndex, null, size, null, scaleFactor) : null;
            return images != null && images.Length > 0 ? images[0] : null;
        }

        /// <summary>
        /// Converts a specified page of the PDF document to an image and returns it as a stream.
        /// </summary>
        /// <param name="pageIndex">The index of the page to convert (0-based).</param>
        /// <param name="bounds">Extracts the specified portion of the PDF page as an image.</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <returns>An array of <see cref="Stream"/> objects, each representing a specified page of the PDF document converted into an image stream.</returns>
        public Stream? Convert(int pageIndex, Microsoft.Maui.Graphics.Rect bounds, float scaleFactor = 1f)
        {
            Stream[]? images = m_stream != null ? ExportAsImage(m_stream, pageIndex, null, null, bounds, scaleFactor) : null;
            return images != null && images.Length > 0 ? images[0] : null;
        }

        /// <summary>  
        ///  Converts a range of pages in the PDF document to images and returns them as an array of streams.  
        /// </summary>  
        /// <param name="startPageIndex">The starting page index (inclusive).</param>  
        /// <param name="endPageIndex">The ending page index (inclusive).</param>  
        /// <param name="scaleFactor">A float value that scales the output image size.</param>  
        /// <returns>An array of <see cref="Stream"/> objects, each representing a page of the PDF document converted into an image stream.</returns>
        internal Stream[]? Convert(int startPageIndex, int endPageIndex, float scaleFactor = 1f)
        {
            Stream[]? images = m_stream != null ? ExportAsImage(m_stream, startPageIndex, endPageIndex, null, null, scaleFactor) : null;
            // An empty result is reported as null, so callers do not need to check both null and
            // zero length.
            return images != null && images.Length > 0 ? images : null;
        }

        /// <summary>  
        ///  Converts a range of pages in the PDF document to images and returns them as an array of streams.  
        /// </summary>  
        /// <param name="startPageIndex">The starting page index (inclusive).</param>  
        /// <param name="endPageIndex">The ending page index (inclusive).</param>  
        /// <param name="size">The desired width and height of the output image (non-uniform scaling allowed).</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>  
        /// <returns>An array of <see cref="Stream"/> objects, each representing a page of the PDF document converted into an image stream.</returns>
        internal Stream[]? Convert(int startPageIndex, int endPageIndex, Microsoft.Maui.Graphics.Size size, float scaleFactor = 1f)
        {
            Stream[]? images = m_stream != null ? ExportAsImage(m_stream, startPageIndex, endPageIndex, size, null, scaleFactor) : null;
            return images != null && images.Length > 0 ? images : null;
        }

        /// <summary>  
        ///  Converts a range of pages in the PDF document to images and returns them as an array of streams.  
        /// </summary>  
        /// <param name="startPageIndex">The starting page index (inclusive).</param>  
        /// <param name="endPageIndex">The ending page index (inclusive).</param>  
        /// <param name="bounds">Extracts the specified portion of the PDF page as an image.</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>  
        /// <returns>An array of <see cref="Stream"/> objects, each representing a page of the PDF document converted into an image stream.</returns>
        internal Stream[]? Convert(int startPageIndex, int endPageIndex, Microsoft.Maui.Graphics.Rect bounds, float scaleFactor = 1f)
        {
            Stream[]? images = m_stream != null ? ExportAsImage(m_stream, startPageIndex, endPageIndex, null, bounds, scaleFactor) : null;
            return images != null && images.Length > 0 ? images : null;
        }

        /// <summary>
        /// Asynchronously converts all page of the PDF document to images and returns them as an array of streams.
        /// </summary>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains an array of <see cref="Stream"/> objects,
        /// each representing a page of the PDF document converted into an image stream.
        /// </returns>
        public async Task<Stream[]?> ConvertAsync(float scaleFactor = 1f, CancellationToken cancellationToken = default)
        {
            return m_stream != null ? await ExportAsImageAsync(m_stream, null, null, null, null, scaleFactor, cancellationToken) : null;
        }

        /// <summary>
        /// Asynchronously converts all page of the PDF document to images and returns them as an array of streams.
        /// </summary>
        /// <param name="size">The desired width and height of the output image (non-uniform scaling allowed).</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains an array of <see cref="Stream"/> objects,
        /// each representing a page of the PDF document converted into an image stream.
        /// </returns>
        public async Task<Stream[]?> ConvertAsync(Microsoft.Maui.Graphics.Size size, float scaleFactor = 1f, CancellationToken cancellationToken = default)
        {
            return m_stream != null ? await ExportAsImageAsync(m_stream, null, null, size, null, scaleFactor, cancellationToken) : null;
        }

        /// <summary>
        /// Asynchronously converts all page of the PDF document to images and returns them as an array of streams.
        /// </summary>
        /// <param name="bounds">Extracts the specified portion of the PDF page as an image.</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains an array of <see cref="Stream"/> objects,
        /// each representing a page of the PDF document converted into an image stream.
        /// </returns>
        public async Task<Stream[]?> ConvertAsync(Microsoft.Maui.Graphics.Rect bounds, float scaleFactor = 1f, CancellationToken cancellationToken = default)
        {
            return m_stream != null ? await ExportAsImageAsync(m_stream, null, null, null, bounds, scaleFactor, cancellationToken) : null;
        }

        /// <summary>
        /// Asynchronously converts the specified page of the PDF document to image and returns it as a stream.
        /// </summary>
        /// <param name="pageIndex">The index of the page to convert (0-based).</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains an array of <see cref="Stream"/> objects,
        /// each representing a specified page of the PDF document converted into an image stream.
        /// </returns>
        public async Task<Stream?> ConvertAsync(int pageIndex, float scaleFactor = 1f, CancellationToken cancellationToken = default)
        {
            var images = m_stream != null ? await ExportAsImageAsync(m_stream, pageIndex, null, null, null, scaleFactor, cancellationToken) : null;
            // Returns the single exported stream, or null when there is no stream or when
            // cancellation was seen.
            return images != null ? images[0] : null;
        }

        /// <summary>
        /// Asynchronously converts the specified page of the PDF document to image and returns it as a stream.
        /// </summary>
        /// <param name="pageIndex">The index of the page to convert (0-based).</param>
        /// <param name="size">The desired width and height of the output image (non-uniform scaling allowed).</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains an array of <see cref="Stream"/> objects,
        /// each representing a specified page of the PDF document converted into an image stream.
        /// </returns>
        public async Task<Stream?> ConvertAsync(int pageIndex, Microsoft.Maui.Graphics.Size size, float scaleFactor = 1f, CancellationToken cancellationToken = default)
        {
            var images = m_stream != null ? await ExportAsImageAsync(m_stream, pageIndex, null, size, null, scaleFactor, cancellationToken) : null;
            return images != null ? images[0] : null;
        }

        /// <summary>
        /// Asynchronously converts the specified page of the PDF document to image and returns it as a stream.
        /// </summary>
        /// <param name="pageIndex">The index of the page to convert (0-based).</param>
        /// <param name="bounds">Extracts the specified portion of the PDF page as an image.</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains an array of <see cref="Stream"/> objects,
        /// each representing a specified page of the PDF document converted into an image stream.
        /// </returns>
        public async Task<Stream?> ConvertAsync(int pageIndex, Microsoft.Maui.Graphics.Rect bounds, float scaleFactor = 1f, CancellationToken cancellationToken = default)
        {
            var images = m_stream != null ? await ExportAsImageAsync(m_stream, pageIndex, null, null, bounds, scaleFactor, cancellationToken) : null;
            return images != null ? images[0] : null;
        }

        /// <summary>  
        ///  Asynchronously converts a range of pages in the PDF document to images and returns them as an array of streams.
        /// </summary>  
        /// <param name="startPageIndex">The starting page index (inclusive).</param>  
        /// <param name="endPageIndex">The ending page index (inclusive).</param>  
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains an array of <see cref="Stream"/> objects,
        /// each representing a page of the PDF document converted into an image stream.
        /// </returns>
        internal async Task<Stream[]?> ConvertAsync(int startPageIndex, int endPageIndex, float scaleFactor = 1f, CancellationToken cancellationToken = default)
        {
            return m_stream != null ? await ExportAsImageAsync(m_stream, startPageIndex, endPageIndex, null, null, scaleFactor, cancellationToken) : null;
        }

        /// <summary>  
        ///  Asynchronously converts a range of pages in the PDF document to images and returns them as an array of streams.
        /// </summary>  
        /// <param name="startPageIndex">The starting page index (inclusive).</param>  
        /// <param name="endPageIndex">The ending page index (inclusive).</param>  
        /// <param name="size">The desired width and height of the output image (non-uniform scaling allowed).</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains an array of <see cref="Stream"/> objects,
        /// each representing a page of the PDF document converted into an image stream.
        /// </returns>
        internal async Task<Stream[]?> ConvertAsync(int startPageIndex, int endPageIndex, Microsoft.Maui.Graphics.Size size, float scaleFactor = 1f, CancellationToken cancellationToken = default)
        {
            return m_stream != null ? await ExportAsImageAsync(m_stream, startPageIndex, endPageIndex, size, null, scaleFactor, cancellationToken) : null;
        }

        /// <summary>  
        ///  Asynchronously converts a range of pages in the PDF document to images and returns them as an array of streams.
        /// </summary>  
        /// <param name="startPageIndex">The starting page index (inclusive).</param>  
        /// <param name="endPageIndex">The ending page index (inclusive).</param>  
        /// <param name="bounds">Extracts the specified portion of the PDF page as an image.</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains an array of <see cref="Stream"/> objects,
        /// each representing a page of the PDF document converted into an image stream.
        /// </returns>
        internal async Task<Stream[]?> ConvertAsync(int startPageIndex, int endPageIndex, Microsoft.Maui.Graphics.Rect bounds, float scaleFactor = 1f, CancellationToken cancellationToken = default)
        {
            return m_stream != null ? await ExportAsImageAsync(m_stream, startPageIndex, endPageIndex, null, bounds, scaleFactor, cancellationToken) : null;
        }

        /// <summary>
        /// Disposes the resources used by the PDF-to-image converter.
        /// </summary>
        public void Dispose()
        {
            // Only the loaded document and its WinRT stream are released. m_stream is kept and
            // never disposed here, so the caller still owns it, and a later Convert or PageCount
            // reopens the document from it.
            m_pageCount = 0;
            DisposeDocument();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Synchronously exports pages of a PDF document as image streams.
        /// </summary>
        /// <param name="inputStream">The stream containing the PDF document.</param>
        /// <param name="pageIndex">The zero-based starting page index to export.</param>
        /// <param name="endIndex">The zero-based ending page index to export.</param>
        /// <param name="size">The desired maximum size of the output image.</param>
        /// <param name="cropRect">An optional rectangle defining the crop area within the page.</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <returns>An array of image streams representing the exported pages.</returns>
        private Stream[]? ExportAsImage(
            Stream inputStream,
            int? pageIndex,
            int? endIndex,
            Microsoft.Maui.Graphics.Size? size,
            Microsoft.Maui.Graphics.Rect? cropRect,
            float scaleFactor = 1)
        {
            // The async export runs on a thread-pool thread so that blocking on Result does not
            // wait on a context the awaits may need. Failures reach the caller wrapped in an
            // AggregateException, and this path never cancels because it uses the default token.
            return Task.Run(() => ExportAsImageAsync(inputStream, pageIndex, endIndex, size, cropRect, scaleFactor)).Result;
        }

        /// <summary>
        /// Asynchronously exports pages of a PDF document as image streams.
        /// </summary>
        /// <param name="inputStream">The stream containing the PDF document.</param>
        /// <param name="pageIndex">The zero-based starting page index to export.</param>
        /// <param name="endIndex">The zero-based ending page index to export.</param>
        /// <param name="size">The desired maximum size of the output image.</param>
        /// <param name="cropRect">An optional rectangle defining the crop area within the page.</param>
        /// <param name="scaleFactor">A float value that scales the output image size.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// A task that represents the asynchronous operation.  
        /// The task result contains an array of image streams representing the exported pages.
        /// </returns>
        private async Task<Stream[]?> ExportAsImageAsync(
            Stream inputStream,
            int? pageIndex,
            int? endIndex,
            Microsoft.Maui.Graphics.Size? size,
            Microsoft.Maui.Graphics.Rect? cropRect,
            float scaleFactor = 1f,
            CancellationToken cancellationToken = default)
        {
            // The document is opened only once and then reused. On later calls inputStream is
            // ignored until Load or Dispose clears m_document.
            if (m_document == null)
            {
                bool result = await InitializeAsync(inputStream, cancellationToken);
                // A true result means cancellation was seen before loading began. No document was
                // opened, so null is returned.
                if (result)
                    return null;
            }

            Stream[]? imageStreamArray = null;
            if (m_document != null && m_document.PageCount > 0)
            {
                int count = (int)m_document.PageCount;
                // Page selection has three cases. With no start index every page is exported. When
                // an end index is given and is not below the start, the range is inclusive, so 2
                // and 4 give Range(2, 3), which is pages 2, 3 and 4. In every other case only the
                // start page is exported, including when the end is smaller than the start.
                var pages = pageIndex == null
                    ? Enumerable.Range(0, count).ToList()
                    : endIndex is int end && pageIndex <= end
                        ? Enumerable.Range(pageIndex.Value, end - pageIndex.Value + 1).ToList()
                        : [pageIndex.Value];
                imageStreamArray = new Stream[pages.Count];
                var index = 0;
                foreach (var number in pages)
                {
                    // Both streams are created for every requested index, including out-of-range
                    // ones that are never rendered.
                    Windows.Storage.Streams.InMemoryRandomAccessStream? imgRandomAccessStream = new Windows.Storage.Streams.InMemoryRandomAccessStream();
                    MemoryStream? imageMemoryStream = new MemoryStream();

                    // A page number at or beyond the document's page count is not rendered. Its
                    // slot still receives the empty MemoryStream made above, so the result keeps
                    // one entry per requested index.
                    if (count > number)
                    {
                        // Cancellation is checked between pages, not during rendering. Streams
                        // already produced are disposed and the call returns null, not a partial
                        // array.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            for (int i = 0; i < imageStreamArray.Length; i++)
                            {
                                if (imageStreamArray[i] != null)
                                    imageStreamArray[i].Dispose();
                            }
                            Array.Clear(imageStreamArray, 0, imageStreamArray.Length);
                            return null;
                        }
                        using (var page = m_document.GetPage((uint)number))
                        {
                            // This second check covers cancellation requested while the page was
                            // being fetched.
                            if (cancellationToken.IsCancellationRequested)
                            {
                                for (int i = 0; i < imageStreamArray.Length; i++)
                                {
                                    if (imageStreamArray[i] != null)
                                        imageStreamArray[i].Dispose();
                                }
                                Array.Clear(imageStreamArray, 0, imageStreamArray.Length);
                                return null;
                            }

                            Windows.Data.Pdf.PdfPageRenderOptions options = new();

                            // page.Size is read only after the page has been fetched and the
                            // cancellation check has passed.
                            var pageSize = page.Size;
                            var originalWidth = pageSize.Width;
                            var originalHeight = pageSize.Height;

                            // A Size of Zero counts as no size, so the page's own dimensions are
                            // kept.
                            if (size != null && size != Microsoft.Maui.Graphics.Size.Zero)
                            {
                                originalWidth = size.Value.Width;
                                originalHeight = size.Value.Height;
                            }

                            // A Rect of Zero counts as no crop, and the whole page is rendered.
                            if (cropRect != null && cropRect != Microsoft.Maui.Graphics.Rect.Zero)
                            {
                                // When both a size and a crop are given, no destination size is
                                // set and the size is ignored. The public overloads never pass
                                // both.
                                if (size == null)
                                {
                                    // Crop dimensions are in points and are converted to pixels
                                    // before scaling. A 72 x 36 pt crop with scaleFactor 2 gives
                                    // 96 x 48 px, then 192 x 96. Casting to uint drops any
                                    // fraction.
                                    options.DestinationWidth = (uint)(ConvertPointToPixel(cropRect.Value.Width) * scaleFactor);
                                    options.DestinationHeight = (uint)(ConvertPointToPixel(cropRect.Value.Height) * scaleFactor);
                                }

                                // The source rectangle uses the same point-to-pixel conversion as
                                // the destination, so a crop at scale 1 renders at its own size.
                                var x = ConvertPointToPixel(cropRect.Value.X);
                                var y = ConvertPointToPixel(cropRect.Value.Y);
                                var width = ConvertPointToPixel(cropRect.Value.Width);
                                var height = ConvertPointToPixel(cropRect.Value.Height);
                                options.SourceRect = new Windows.Foundation.Rect(x, y, width, height);
                            }
                            else
                            {
                                // The page size, or the requested size, is multiplied by
                                // scaleFactor here without the point-to-pixel conversion used for
                                // crops. A width of 612 at scale 1.5 gives 918, and a fraction
                                // such as 918.75 would be truncated to 918.
                                options.DestinationWidth = (uint)(originalWidth * scaleFactor);
                                options.DestinationHeight = (uint)(originalHeight * scaleFactor);
                            }

                            // The page is rendered into a fresh in-memory stream for each page, so
                            // earlier images are never overwritten.
                            await page.RenderToStreamAsync(imgRandomAccessStream, options);

                            var image = imgRandomAccessStream.AsStream();
                            // The rendered WinRT stream is copied into a MemoryStream, and the
                            // WinRT stream is disposed right after. The stream given back to the
                            // caller therefore does not depend on it.
                            image.CopyTo(imageMemoryStream);
                            image.Dispose();
                            imgRandomAccessStream.Dispose();
                            options = null;

                            // CopyTo leaves the position at the end. Rewinding lets the caller
                            // read the image from its first byte.
                            if (imageMemoryStream.Position != 0)
                                imageMemoryStream.Position = 0;
                        }
                    }

                    // Callers own the returned streams and are responsible for disposing them. The
                    // converter keeps no reference once the locals are cleared.
                    imageStreamArray[index++] = imageMemoryStream;
                    imgRandomAccessStream = null;
                    imageMemoryStream = null;
                }
            }
            return imageStreamArray.ToArray();
        }

        /// <summary>
        /// Disposes the internal PDF document.
        /// </summary>
        private void DisposeDocument()
        {
            // The WinRT copy of the document is owned by the converter and closed here. The
            // caller's stream is left open.
            if (m_randomAccessStream != null)
            {
                m_randomAccessStream.Dispose();
            }
            m_randomAccessStream = null;
            // Clearing the reference makes the next export or PageCount read load the document
            // again.
            m_document = null;
        }

        /// <summary>
        /// Calculates the number of pages in the specified PDF stream.
        /// </summary>
        /// <param name="inputStream">The stream containing the PDF document.</param>
        /// <returns>The total number of pages in the document.</returns>
        private int GetPageCount(Stream inputStream)
        {
            var pageCount = 0;
            if (inputStream != null)
            {
                if (m_document == null)
                {
                    // GetAwaiter().GetResult() rethrows the original exception, not an
                    // AggregateException. This differs from the Result call in ExportAsImage.
                    Task.Run(() => InitializeAsync(inputStream, default)).GetAwaiter().GetResult();
                }
                pageCount = m_document != null ? (int)m_document.PageCount : 0;
            }

            return pageCount;
        }

        /// <summary>
        /// Resets the disposed state of the object to prepare it for reuse.
        /// </summary>
        private void ResetDisposedState()
        {
        }

        /// <summary>
        /// Initializes the document asynchronously by converting the input stream to a random access stream and loading the PDF document.
        /// </summary>
        /// <param name="inputStream">The input stream containing the PDF document.</param>
        /// <param name="cancellationToken">The cancellation token to stop the asynchronous operation.</param>
        /// <returns>
        /// A task that resolves to a <see cref="bool"/> indicating whether the initialization was canceled.  
        /// Returns <c>true</c> if the operation is canceled; otherwise, <c>false</c>.
        /// </returns>
        private async Task<bool> InitializeAsync(Stream inputStream, CancellationToken cancellationToken)
        {
            // Cancellation is only checked before loading starts. Once the copy and load begin,
            // they run to completion.
            if (cancellationToken.IsCancellationRequested)
                return true;

            // The random access stream is kept in a field because the loaded document reads from
            // it. It must stay open until DisposeDocument.
            m_randomAccessStream = await ConvertToRandomAccessStream(inputStream);
            // Any non-empty password selects the password overload. A wrong or missing password
            // makes the load throw, and that exception is passed up to the caller.
            m_document = string.IsNullOrEmpty(this.m_password) ? await Windows.Data.Pdf.PdfDocument.LoadFromStreamAsync(m_randomAccessStream) : await Windows.Data.Pdf.PdfDocument.LoadFromStreamAsync(m_randomAccessStream, this.m_password);
            return false;
        }

        /// <summary>
        /// Converts the specified value from points to pixels.
        /// </summary>
        /// <param name="value">The value in points to convert.</param>
        /// <returns>The value converted to pixels.</returns>
        private double ConvertPointToPixel(double value)
        {
            // 96 / 72 = 1.333..., so 72 points become 96 pixels and 36 points become 48 pixels.
            return value * (96d / 72);
        }

        /// <summary>
        /// Converts a <see cref="Stream"/> to an asynchronous random access stream suitable for WinRT.
        /// </summary>
        /// <param name="inputStream">The input stream to convert.</param>
        /// <returns>A task that represents the asynchronous conversion. The task result contains the converted <see cref="Windows.Storage.Streams.IRandomAccessStream"/>.</returns>
        private async Task<Windows.Storage.Streams.IRandomAccessStream> ConvertToRandomAccessStream(Stream inputStream)
        {
            // Create a new in-memory random access stream
            var randomAccessStream = new Windows.Storage.Streams.InMemoryRandomAccessStream();
            // Reset the input stream's position to the beginning
            inputStream.Position = 0;

            // Because of the rewind above, the whole document is copied no matter where the caller
            // left the position. The rewind needs a seekable stream, and the source is left at its
            // end afterwards.
            MemoryStream ms = new();
            inputStream.CopyTo(ms);
            // Get the output stream at the specified position
            using (var outputStream = randomAccessStream.GetOutputStreamAt(0))
            {
                // Create a DataWriter from the output stream
                using (var dataWriter = new Windows.Storage.Streams.DataWriter(outputStream!))
                {
                    // Write the byte array to the DataWriter as an asynchronous operation
                    dataWriter.WriteBytes(ms.ToArray());
                    // StoreAsync commits the buffered bytes to the output stream. Without it, the
                    // written data would stay in the writer's buffer.
                    await dataWriter.StoreAsync();

                    // Flush the output stream to ensure all data is written
                    await outputStream!.FlushAsync();
                    await dataWriter!.FlushAsync();
                    outputStream.Dispose();

                    // Detach the output stream from the DataWriter
                    dataWriter.DetachStream();
                    // The writer was detached first, so disposing it here does not close the
                    // output stream a second time.
                    dataWriter.Dispose();
                }
            }
            // The returned stream has been written through a separate output stream, and it is
            // handed to the PDF loader as is.
            return randomAccessStream;
        }
        #endregion
    }
}
