/*
 * Wraps a PdfToImageConverter around a PDF stream and renders whole pages or page regions into
 * image streams. CreateNewPageContentProvider or LoadPdfStreamForAndroid must run first; until
 * then, and after DestroyCurrentPageContentProvider, every render method returns null. The async
 * methods check the disposed flag again after awaiting, so a render that finishes after
 * destruction is thrown away. Every non-null result passes through ValidateResult, which rewinds
 * it and drops it if cancellation was requested.
 */
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.PdfToImageConverter;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The <see cref="PdfPageContentManager"/> class is used to retrieve and show the PDF content and control its lifecycle.
    /// It provides APIs to retrieve each page of the PDF document as a Stream.
    /// </summary>
    internal class PdfPageContentManager
    {
        #region Fields

        /// <summary>
        /// Set together by the create or load methods and cleared together by
        /// DestroyCurrentPageContentProvider; m_isDisposed blocks rendering even if the provider
        /// reference is still held.
        /// </summary>
        PdfToImageConverter.PdfToImageConverter? m_pageContentProvider;
        Stream? m_stream;
        bool m_isDisposed;

        /// <summary>
        /// Multiplies the zoom factor for whole-page renders only; region renders pass zoomFactor
        /// unchanged.
        /// </summary>
        internal double DeviceDensity = 1.0;

        #endregion

        #region Methods

        /// <summary>
        /// Creates the PDF page content provider.
        /// </summary>
        internal void CreateNewPageContentProvider(PdfDocumentManager pdfDocumentManager, Stream stream, string? password = null)
        {
            // Kept so DestroyCurrentPageContentProvider can dispose the source stream along with
            // the provider.
            m_stream = stream;
            m_isDisposed = false;
            if (string.IsNullOrEmpty(password))
            {
                m_pageContentProvider = new PdfToImageConverter.PdfToImageConverter(stream);
            }
            else
            {
                m_pageContentProvider = new PdfToImageConverter.PdfToImageConverter(stream, password);
            }
        }

        internal void LoadPdfStreamForAndroid(Stream stream, PdfDocumentManager pdfDocumentManager)
        {
            m_isDisposed = false;
            m_pageContentProvider = new PdfToImageConverter.PdfToImageConverter(stream);
            try
            {
                // The count itself is unused; if reading it throws, the document manager unloads
                // and raises its load-failed notification with the exception. m_stream is not
                // assigned on this path, so destruction leaves this stream to its caller.
                int pageCount = m_pageContentProvider.PageCount;
            }
            catch(System.Exception ex)
            {
                pdfDocumentManager?.UnloadCurrentDocument();
                pdfDocumentManager?.InvokeDocumentLoadFailed(ex, ex.Message);
            }
        }

        internal void Reload(Stream steam, string? password = null)
        {
            m_pageContentProvider?.Load(steam);
        }

        ///<summary>
        ///Destroys the current pdf document page content provider to render PDF conte.
        ///</summary>
        internal void DestroyCurrentPageContentProvider()
        {
            // The flag is raised before disposal so in-flight async renders see it when they
            // resume.
            m_isDisposed = true;
            if (m_pageContentProvider != null)
            {
                m_pageContentProvider.Dispose();
            }
            if (m_stream != null)
            {
                m_stream.Dispose();
                m_stream = null;
            }
            m_pageContentProvider = null;
        }

        internal Stream? GetPage(int pageIndex, Size size, double zoomFactor)
        {
            if (m_pageContentProvider == null || m_isDisposed)
                return null;

            if (m_pageContentProvider == null || m_isDisposed)
                return null;
            // The render scale is zoomFactor times DeviceDensity, so zoom 1.5 at density 2.0
            // renders at 3.0.
            Stream? result = m_pageContentProvider.Convert(pageIndex, size, (float)(zoomFactor * DeviceDensity));
            result = this.ValidateResult(result);

            return result;
        }

        internal async Task<Stream?> GetPageAsync(int pageIndex, Size size, double zoomFactor, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (m_pageContentProvider == null || m_isDisposed)
            {
                return null;
            }

            Stream? result = null;
            // The provider may be destroyed while this await is pending.
            result = await this.m_pageContentProvider.ConvertAsync(pageIndex, size, (float)(zoomFactor * DeviceDensity), cancellationToken);

            // A result produced after destruction is disposed here so it is not leaked, and the
            // caller gets null.
            if (m_isDisposed || m_pageContentProvider == null)
            {
                result?.Dispose();
                return null;
            }

            result = this.ValidateResult(result, cancellationToken);
            return result;
        }

        internal async Task<Stream?> GetPageRegionAsync(int pageIndex, Rect region, double zoomFactor, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (m_pageContentProvider == null || m_isDisposed)
            {
                return null;
            }

            Stream? result = null;
            // Unlike the page methods, the region scale is the raw zoomFactor.
            result = await this.m_pageContentProvider.ConvertAsync(pageIndex, region, (float)zoomFactor, cancellationToken);

            if (m_isDisposed || m_pageContentProvider == null)
            {
                result?.Dispose();
                return null;
            }

            result = this.ValidateResult(result, cancellationToken);
            return result;
        }

        internal Stream? GetPageRegion(int pageIndex, Rect region, double zoomFactor)
        {
            if (m_pageContentProvider == null || m_isDisposed)
                return null;

            if (m_pageContentProvider == null || m_isDisposed)
                return null;
            Stream? result = m_pageContentProvider.Convert(pageIndex, region, (float)zoomFactor);
            result = this.ValidateResult(result);

            return result;
        }

        /// <summary>
        /// Callers read from the start, so the position is reset before anything else is checked.
        /// </summary>
        Stream? ValidateResult(Stream? result, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (result != null)
            {
                // Reset position for viewer consumption
                result.Position = 0;

                // Sync callers pass the default token, which is never cancelled, so for them this
                // step only rewinds; a cancelled async result is disposed and null is returned.
                if (cancellationToken.IsCancellationRequested)
                {
                    result.Dispose();
                    result = null;
                }
            }

            return result;
        }

        #endregion
    }
}
