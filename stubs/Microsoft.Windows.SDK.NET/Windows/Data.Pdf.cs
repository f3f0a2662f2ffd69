// Stand-in for the Windows.Data.Pdf types of Microsoft.Windows.SDK.NET (Windows only): a PDF document read from a
// random access stream and its pages rendered to PNG, handed on to PDFtoImage (PDFium and SkiaSharp). Sizes are in
// device-independent pixels (96 per inch), as Windows reports them.
using PDFtoImage;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Data.Pdf
{
    /// <summary>A loaded PDF document.</summary>
    public sealed class PdfDocument
    {
        private readonly byte[] m_bytes;
        private readonly string? m_password;

        private PdfDocument(byte[] bytes, string? password)
        {
            m_bytes = bytes;
            m_password = password;
            // A missing or wrong password makes PDFium refuse the document here.
            PageCount = (uint)Conversion.GetPageCount(bytes, password);
        }

        public uint PageCount { get; }

        public static Task<PdfDocument> LoadFromStreamAsync(IRandomAccessStream inputStream)
        {
            return LoadFromStreamAsync(inputStream, null);
        }

        public static Task<PdfDocument> LoadFromStreamAsync(IRandomAccessStream inputStream, string? password)
        {
            using var stream = inputStream.AsStream();
            using var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return Task.Run(() => new PdfDocument(bytes.ToArray(), password));
        }

        /// <summary>Gets the page at the given 0-based index.</summary>
        public PdfPage GetPage(uint pageIndex)
        {
            if (pageIndex >= PageCount)
            {
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            }
            var size = Conversion.GetPageSize(m_bytes, (int)pageIndex, m_password);
            return new PdfPage(m_bytes, m_password, pageIndex, new Size(size.Width * PdfPage.PointToDip, size.Height * PdfPage.PointToDip));
        }
    }

    /// <summary>A page of a <see cref="PdfDocument"/>.</summary>
    public sealed class PdfPage : IDisposable
    {
        internal const double PointToDip = 96d / 72;

        private readonly byte[] m_bytes;
        private readonly string? m_password;

        internal PdfPage(byte[] bytes, string? password, uint index, Size size)
        {
            m_bytes = bytes;
            m_password = password;
            Index = index;
            Size = size;
        }

        public uint Index { get; }

        /// <summary>Gets the size of the page in device-independent pixels.</summary>
        public Size Size { get; }

        /// <summary>
        /// Renders the source rectangle (the whole page when it is empty) as a PNG of the destination size into the
        /// stream. A destination side left 0 follows the other by the source's aspect ratio; both 0 keep the source's
        /// own size.
        /// </summary>
        public Task RenderToStreamAsync(IRandomAccessStream outputStream, PdfPageRenderOptions options)
        {
            var source = options.SourceRect.Width > 0 && options.SourceRect.Height > 0 ? options.SourceRect : new Rect(0, 0, Size.Width, Size.Height);
            double width = options.DestinationWidth;
            double height = options.DestinationHeight;
            if (width == 0 && height == 0)
            {
                width = source.Width;
                height = source.Height;
            }
            else if (width == 0)
            {
                width = height * source.Width / source.Height;
            }
            else if (height == 0)
            {
                height = width * source.Height / source.Width;
            }
            var renderOptions = new RenderOptions
            {
                Width = Math.Max(1, (int)Math.Round(width)),
                Height = Math.Max(1, (int)Math.Round(height)),
                // The bounds are in points, and the width and height are then those of the bounds.
                Bounds = new System.Drawing.RectangleF((float)(source.X / PointToDip), (float)(source.Y / PointToDip), (float)(source.Width / PointToDip), (float)(source.Height / PointToDip)),
                DpiRelativeToBounds = true,
            };
            return Task.Run(async () =>
            {
                using var png = new MemoryStream();
                Conversion.SavePng(png, m_bytes, (int)Index, m_password, renderOptions);
                using var writer = new DataWriter(outputStream.GetOutputStreamAt(0));
                writer.WriteBytes(png.ToArray());
                await writer.StoreAsync();
            });
        }

        public void Dispose()
        {
        }
    }

    /// <summary>What part of a page to render and at which size (0 = not set).</summary>
    public sealed class PdfPageRenderOptions
    {
        public uint DestinationWidth { get; set; }

        public uint DestinationHeight { get; set; }

        public Rect SourceRect { get; set; }
    }
}
