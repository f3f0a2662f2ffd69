using System.IO;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A text box on a page: its text in a font size and colour, over a fill colour, inside a border of a
    /// colour and width. A font size of 0, a border width of -1 and transparent colours mean not set yet; the
    /// viewer then takes them from the free text settings.
    /// </summary>
    public class FreeTextAnnotation : Annotation
    {
        private double fontSize;

        private Color borderColor = Colors.Transparent;

        private float borderWidth = -1;

        /// <summary>
        /// Initializes a text box with the given text and bounds, in page points, on the given page (1 for
        /// the first page).
        /// </summary>
        public FreeTextAnnotation(string text, int pageNumber, RectF bounds)
        {
            this.SetPdfText(text);
            this.PageNumber = pageNumber;
            this.SetBounds(bounds);
        }

        /// <summary>
        /// Gets or sets the font size of the text, in page points.
        /// </summary>
        public double FontSize
        {
            get
            {
                return this.fontSize;
            }

            set
            {
                if (this.fontSize != value && !this.OnPropertyChanging(nameof(this.FontSize)))
                {
                    double oldValue = this.fontSize;
                    this.fontSize = value;
                    this.OnPropertyChanged(nameof(this.FontSize), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the colour of the border.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return this.borderColor;
            }

            set
            {
                if (this.borderColor != value && !this.OnPropertyChanging(nameof(this.BorderColor)))
                {
                    Color oldValue = this.borderColor;
                    this.borderColor = value;
                    this.OnPropertyChanged(nameof(this.BorderColor), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the border, in page points.
        /// </summary>
        public float BorderWidth
        {
            get
            {
                return this.borderWidth;
            }

            set
            {
                if (this.borderWidth != value && !this.OnPropertyChanging(nameof(this.BorderWidth)))
                {
                    float oldValue = this.borderWidth;
                    this.borderWidth = value;
                    this.OnPropertyChanged(nameof(this.BorderWidth), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the rotation of the text box in degrees, as read from the document.
        /// </summary>
        internal int FreeTextRotation { get; set; }

        /// <summary>
        /// Gets or sets whether the text box was just placed by the user and still waits for its text.
        /// </summary>
        internal bool IsNewlyAdded { get; set; }

        /// <summary>
        /// Gets or sets whether the text box is confirmed; one just placed is not, and its view is fitted to
        /// the text once it is typed.
        /// </summary>
        internal bool IsConfirmed { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the editor the text was typed in has been turned into a label.
        /// </summary>
        internal bool IsChangedToLabel { get; set; }

        /// <summary>
        /// Gets or sets whether the view fits its height to the text.
        /// </summary>
        internal bool IsAutoResizeRequired { get; set; }

        /// <summary>
        /// Gets or sets whether the text box is shown, and saved, from its own text and colours rather than the
        /// appearance the document stored for it.
        /// </summary>
        internal bool IsEditedFromAppearance { get; set; }

        /// <summary>
        /// Gets or sets the annotation of the document the text box was read from; null for one added here.
        /// </summary>
        internal PdfLoadedFreeTextAnnotation? loadedAnnotation { get; set; }

        /// <summary>
        /// Gets or sets the appearance entry the document stored for the text box, put back when it is saved
        /// unedited.
        /// </summary>
        internal object? pdfDictionary { get; set; }

        /// <summary>
        /// Gets the image of the stored appearance, when one was read.
        /// </summary>
        internal Stream? AppearanceImageStream { get; private set; }

        /// <summary>
        /// Gets the view showing the stored appearance.
        /// </summary>
        internal View? RenderedView { get; private set; }

        /// <summary>
        /// Sets the text typed for the text box; it is then confirmed.
        /// </summary>
        internal void SetText(string text)
        {
            this.IsConfirmed = true;
            this.Text = text;
        }

        /// <summary>
        /// Takes the image of the stored appearance, when the document gave one, as the image to show.
        /// </summary>
        internal void GetExistingAnnotationImage()
        {
            if (this.AppearanceImageStream == null && this.Stream != null)
            {
                var image = new MemoryStream();
                if (this.Stream.CanSeek)
                {
                    this.Stream.Position = 0;
                }

                this.Stream.CopyTo(image);
                image.Position = 0;
                this.AppearanceImageStream = image;
            }
        }

        /// <summary>
        /// Builds the view showing the image of the stored appearance, filling the text box.
        /// </summary>
        internal void SetView()
        {
            if (this.AppearanceImageStream is MemoryStream image)
            {
                byte[] bytes = image.ToArray();
                this.RenderedView = new Image
                {
                    Source = ImageSource.FromStream(() => new MemoryStream(bytes)),
                    Aspect = Aspect.Fill,
                };
            }
        }

        /// <summary>
        /// Drops the view and image of the stored appearance, once the text box is shown from its text.
        /// </summary>
        internal void DisposeExistingAnnotationView()
        {
            this.RenderedView = null;
            this.AppearanceImageStream?.Dispose();
            this.AppearanceImageStream = null;
        }
    }
}
