namespace Syncfusion.Maui.PdfViewer
{
    internal class PdfPageContentView : Image
    {
        /// <summary>
        /// Track the current content source to ensure the same stream instance is 
        /// not disposed twice from DisposeSource -> DisposeCurrentStream.
        /// </summary>
        private Stream? m_currentContentStream = null;

        internal void SetSource(Stream source)
        {
            // A stream that cannot be read is ignored, and the current image stays.
            if (source!=null && !IsStreamClosed(source))
            {
                // The image reads from a copy, because this view takes ownership of the caller's
                // stream and disposes it on the next page or clear.
                var copiedStream = new MemoryStream();
                source.CopyTo(copiedStream);
                Source = ImageSource.FromStream(() =>
                {
                    // CopyTo leaves the copy at its end, so rewind it each time the image reads
                    // it.
                    copiedStream.Position = 0;
                    return copiedStream;
                });
                DisposeCurrentStream();
                m_currentContentStream = source;
            }
        }

        bool IsStreamClosed(Stream stream)
        {
            return !stream.CanRead;
        }

        internal void DisposeSource()
        {
            if(Source is StreamImageSource streamImageSource)
            {
                streamImageSource.Stream = null;
            }
            Source = null;
            DisposeCurrentStream();
        }
        private void DisposeCurrentStream()
        {
            if (m_currentContentStream != null)
            {
                m_currentContentStream.Dispose();
                m_currentContentStream = null;
            }
        }
    }
}
