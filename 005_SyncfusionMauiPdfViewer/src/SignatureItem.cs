using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A signature the user created and may add to pages: the view that shows it in the signature list.
    /// </summary>
    internal class SignatureItem
    {
        internal SignatureItem(View view)
        {
            this.View = view;
        }

        internal View View { get; set; }
    }

    /// <summary>
    /// A drawn signature: the ink of its strokes, in the coordinates of the pad they were drawn on; a page it is added to
    /// gets a copy of the ink.
    /// </summary>
    internal class InkSignatureItem : SignatureItem
    {
        internal InkSignatureItem(InkAnnotation ink) : base(CreatePreview(ink))
        {
            this.Ink = ink;
        }

        internal InkAnnotation Ink { get; }

        /// <summary>
        /// A view drawing the strokes of the ink, scaled to fit it.
        /// </summary>
        private static View CreatePreview(InkAnnotation ink)
        {
            return new GraphicsView
            {
                HeightRequest = 48,
                WidthRequest = 160,
                Drawable = new InkPreview(ink.PointsCollection, ink.Color),
            };
        }

        private sealed class InkPreview : IDrawable
        {
            private readonly List<List<float>> strokes;

            private readonly Color color;

            internal InkPreview(List<List<float>> strokes, Color color)
            {
                this.strokes = strokes;
                this.color = color;
            }

            public void Draw(ICanvas canvas, RectF dirtyRect)
            {
                var xs = this.strokes.SelectMany(stroke => stroke.Where((value, index) => index % 2 == 0)).DefaultIfEmpty(0).ToList();
                var ys = this.strokes.SelectMany(stroke => stroke.Where((value, index) => index % 2 == 1)).DefaultIfEmpty(0).ToList();
                var bounds = new RectF(xs.Min(), ys.Min(), xs.Max() - xs.Min(), ys.Max() - ys.Min());
                float scale = bounds.Width > 0 && bounds.Height > 0 ? System.Math.Min((dirtyRect.Width - 4) / bounds.Width, (dirtyRect.Height - 4) / bounds.Height) : 1;
                canvas.StrokeColor = this.color;
                canvas.StrokeSize = 2;
                canvas.StrokeLineCap = LineCap.Round;
                foreach (List<float> stroke in this.strokes)
                {
                    var path = new PathF();
                    for (int i = 0; i + 1 < stroke.Count; i += 2)
                    {
                        var point = new PointF(2 + ((stroke[i] - bounds.X) * scale), 2 + ((stroke[i + 1] - bounds.Y) * scale));
                        if (i == 0)
                        {
                            path.MoveTo(point);
                        }
                        else
                        {
                            path.LineTo(point);
                        }
                    }

                    canvas.DrawPath(path);
                }
            }
        }
    }
}
