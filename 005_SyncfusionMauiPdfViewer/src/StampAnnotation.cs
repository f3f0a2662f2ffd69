using System;
using System.IO;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A stamp on a page: a standard stamp (a caption such as "APPROVED" in a coloured frame) or a custom one
    /// drawn from an image or a view. Its view is what the page shows; a custom stamp's image is what is saved.
    /// </summary>
    public class StampAnnotation : Annotation
    {
        private View? customStampView;

        /// <summary>
        /// Initializes a standard stamp, its top left at the given position of the given page (1 for the first
        /// page), sized to its caption.
        /// </summary>
        public StampAnnotation(StampType stampType, int pageNumber, PointF position)
        {
            this.StampType = stampType;
            this.PageNumber = pageNumber;
            string caption = GetCaption(stampType);
            StandardStamps look = new StampsData().StandardStampItems.FirstOrDefault(item => item.LabelText == caption)
                ?? new StandardStamps { LabelText = caption, LabelTextColor = Color.FromArgb("#B82021"), BorderColor = Color.FromArgb("#B82021"), BorderBackground = Color.FromArgb("#F9E4E4"), BorderHeight = 36, BorderWidth = 24 + 9 * caption.Length };
            float width = (float)(look.BorderWidth ?? 24 + 9 * caption.Length);
            float height = (float)(look.BorderHeight ?? 36);
            this.SetBounds(new RectF(position.X, position.Y, width, height));
            this.Position = position;
            this.View = new Border
            {
                Stroke = look.BorderColor,
                StrokeThickness = 2,
                BackgroundColor = look.BorderBackground,
                StrokeShape = new RoundRectangle { CornerRadius = 4 },
                Content = new Label
                {
                    Text = caption,
                    TextColor = look.LabelTextColor,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                },
            };
        }

        /// <summary>
        /// Initializes a custom stamp showing the given image, with the given bounds in page points, on the
        /// given page (1 for the first page).
        /// </summary>
        public StampAnnotation(Stream stream, int pageNumber, RectF bounds)
        {
            this.IsCustomStamp = true;
            this.PageNumber = pageNumber;
            this.SetBounds(bounds);
            this.Position = new PointF(bounds.Center.X, bounds.Center.Y);
            var image = new MemoryStream();
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }

            stream.CopyTo(image);
            image.Position = 0;
            this.Stream = image;
            byte[] bytes = image.ToArray();
            this.View = new Image { Source = ImageSource.FromStream(() => new MemoryStream(bytes)), Aspect = Aspect.Fill };
        }

        /// <summary>
        /// Initializes a custom stamp showing the given view on the given page: with the given bounds, or, when
        /// they are empty, centred on the position with the size its view measures.
        /// </summary>
        internal StampAnnotation(View view, int pageNumber, RectF bounds, PointF position)
        {
            this.IsCustomStamp = true;
            this.PageNumber = pageNumber;
            this.SetBounds(bounds);
            this.Position = position;
            this.customStampView = view;
            this.View = view;
        }

        /// <summary>
        /// Gets the standard stamp shown; a custom stamp has none of its own.
        /// </summary>
        public StampType StampType { get; }

        /// <summary>
        /// Gets or sets the view a custom stamp shows; setting it replaces what the stamp shows, and the new
        /// view's image is what is saved.
        /// </summary>
        internal View? CustomStampView
        {
            get
            {
                return this.customStampView;
            }

            set
            {
                if (this.customStampView != value)
                {
                    this.customStampView = value;
                    this.IsCustomStamp = true;
                    this.View = value!;
                    this.OnPropertyChanged(nameof(this.CustomStampView));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the stamp is drawn from an image or a view rather than a standard caption.
        /// </summary>
        internal bool IsCustomStamp { get; set; }

        /// <summary>
        /// Gets or sets whether the custom view changed since the stamp was read, so that its new image must be
        /// saved in place of the stored appearance.
        /// </summary>
        internal bool IsCustomStampViewChanged { get; set; }

        /// <summary>
        /// Gets the point the stamp was placed at, in page points; a signature without bounds yet is centred on it.
        /// </summary>
        internal PointF Position { get; private set; }

        /// <summary>
        /// Gets or sets whether the stamp is a signature.
        /// </summary>
        internal bool IsSignature { get; set; }

        /// <summary>
        /// Gets or sets whether the signature is placed in a signature form field.
        /// </summary>
        internal bool IsFormFieldSignature { get; set; }

        /// <summary>
        /// Gets or sets whether the signature's form field is read-only, which keeps the signature in place.
        /// </summary>
        internal bool IsOnReadOnlySignatureField { get; set; }

        /// <summary>
        /// Gets the width-to-height ratio the stamp keeps while it is resized.
        /// </summary>
        internal float AspectRatio { get; private set; } = 1f;

        /// <summary>
        /// Gets or sets the rotation of the page the stamp was read from, in degrees.
        /// </summary>
        internal int LoadedPageRotation { get; set; }

        /// <summary>
        /// Gets or sets the rotation the document gave the stamp itself, in degrees.
        /// </summary>
        internal int AnnotationRotation { get; set; }

        /// <summary>
        /// Gets or sets the bounds a signature is fitted to within its form field; the stamp moves there.
        /// </summary>
        internal RectF SignatureBounds
        {
            get
            {
                return this.BoundingBox;
            }

            set
            {
                RectF oldValue = this.BoundingBox;
                if (oldValue != value)
                {
                    this.SetBounds(value);
                    this.OnPropertyChanged(nameof(this.SignatureBounds), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Sets the ratio the stamp keeps while it is resized.
        /// </summary>
        internal void SetAspectRatio(float aspectRatio)
        {
            this.AspectRatio = aspectRatio;
        }

        /// <summary>
        /// Gives the caption of a standard stamp: its name in capitals, words apart, as "NOT APPROVED".
        /// </summary>
        internal static string GetCaption(StampType stampType)
        {
            string name = stampType.ToString();
            var caption = new System.Text.StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]))
                {
                    caption.Append(' ');
                }

                caption.Append(char.ToUpperInvariant(name[i]));
            }

            return caption.ToString();
        }
    }
}
