namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// An Image that is always horizontally centred and can carry the stream it was created from.
    /// </summary>
    internal class StampImage : Image
    {
        /// <summary>
        /// Gets or sets the image stream for the stamp image.
        /// </summary>
        public Stream? ImageStream { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StampImage"/> class.
        /// </summary>
        internal StampImage() : base()
        {
            this.HorizontalOptions = LayoutOptions.Center;
        }
    }
}
