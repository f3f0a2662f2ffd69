// Stands in for Syncfusion.Pdf.Interactive.PdfAnnotation (with PdfAnnotationFlags, PdfAnnotationBorder and
// PdfBorderEffect), the base of a page's annotations: the entries all annotations share. Bounds are in points from the
// top left of the unrotated page; the annotation is written through PDFsharp when the document is saved.
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf.Primitives;

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>
    /// The annotation flags of PDF's /F entry.
    /// </summary>
    [Flags]
    public enum PdfAnnotationFlags
    {
        Hidden = 2,
        Print = 4,
        NoZoom = 8,
        NoRotate = 16,
        Locked = 128,
    }

    /// <summary>
    /// The border width, written to both /Border and /BS; its three properties are the one width.
    /// </summary>
    public class PdfAnnotationBorder
    {
        private readonly PdfAnnotation m_owner;

        private float m_width = 1;

        internal PdfAnnotationBorder(PdfAnnotation owner)
        {
            this.m_owner = owner;
        }

        public int BorderWidth
        {
            get => (int)this.m_width;
            set => this.SetWidth(value);
        }

        public float BorderLineWidth
        {
            get => this.m_width;
            set => this.SetWidth(value);
        }

        public float Width
        {
            get => this.m_width;
            set => this.SetWidth(value);
        }

        internal void Load(float width)
        {
            this.m_width = width;
        }

        private void SetWidth(float width)
        {
            this.m_width = width;
            this.m_owner.MarkModified();
        }
    }

    /// <summary>
    /// The border effect (/BE): a style whose name "Cloudy" draws the border as clouds, and the clouds' intensity.
    /// </summary>
    public class PdfBorderEffect
    {
        public Enum? Style { get; set; }

        public float Intensity { get; set; }
    }

    public abstract class PdfAnnotation
    {
        private RectangleF m_bounds;

        private PdfColor m_color;

        private PdfColor m_innerColor;

        private string? m_author;

        private string? m_subject;

        private string? m_text;

        private string? m_name;

        private DateTime m_modifiedDate;

        private float m_opacity = 1;

        private PdfAnnotationFlags m_flags = PdfAnnotationFlags.Print;

        private bool m_flatten;

        private PdfAnnotationBorder m_border;

        private PdfBorderEffect? m_borderEffect;

        internal PdfAnnotation(string subtype, RectangleF bounds)
        {
            this.Subtype = subtype;
            this.m_bounds = bounds;
            this.m_border = new PdfAnnotationBorder(this);
            this.Dictionary = new PdfDictionary(this.MarkModified);
            this.Comments = this is PdfLoadedAnnotation ? new PdfLoadedPopupAnnotationCollection(this) : new PdfPopupAnnotationCollection(this);
        }

        public RectangleF Bounds
        {
            get => this.m_bounds;
            set => this.Set(ref this.m_bounds, value);
        }

        /// <summary>
        /// The colour (/C): the stroke of shapes, lines and markups, the fill of free text.
        /// </summary>
        public PdfColor Color
        {
            get => this.m_color;
            set => this.Set(ref this.m_color, value);
        }

        /// <summary>
        /// The interior colour (/IC) of closed shapes.
        /// </summary>
        public PdfColor InnerColor
        {
            get => this.m_innerColor;
            set => this.Set(ref this.m_innerColor, value);
        }

        public string? Author
        {
            get => this.m_author;
            set => this.Set(ref this.m_author, value);
        }

        public string? Subject
        {
            get => this.m_subject;
            set => this.Set(ref this.m_subject, value);
        }

        public string? Text
        {
            get => this.m_text;
            set => this.Set(ref this.m_text, value);
        }

        public string? Name
        {
            get => this.m_name;
            set => this.Set(ref this.m_name, value);
        }

        public DateTime ModifiedDate
        {
            get => this.m_modifiedDate;
            set => this.Set(ref this.m_modifiedDate, value);
        }

        public float Opacity
        {
            get => this.m_opacity;
            set => this.Set(ref this.m_opacity, value);
        }

        public PdfAnnotationFlags AnnotationFlags
        {
            get => this.m_flags;
            set => this.Set(ref this.m_flags, value);
        }

        /// <summary>
        /// When set, saving draws the annotation into the page's content and leaves the annotation out.
        /// </summary>
        public bool Flatten
        {
            get => this.m_flatten;
            set => this.Set(ref this.m_flatten, value);
        }

        public PdfAnnotationBorder Border
        {
            get => this.m_border;
            set => this.Set(ref this.m_border, value);
        }

        public PdfAnnotationBorder LineBorder => this.m_border;

        public PdfBorderEffect BorderEffect
        {
            get => this.m_borderEffect ??= new PdfBorderEffect();
            set => this.Set(ref this.m_borderEffect, value);
        }

        public PdfDictionary Dictionary { get; }

        /// <summary>
        /// The replies to the annotation, written as text annotations in reply to it (/IRT).
        /// </summary>
        public PdfPopupAnnotationCollection Comments { get; }

        internal string Subtype { get; }

        internal bool IsModified { get; private set; }

        internal bool AppearanceRequested { get; private set; }

        /// <summary>
        /// Where a loaded annotation stands in its page's /Annots array; null for one made here.
        /// </summary>
        internal int? AnnotsIndex { get; set; }

        internal PdfLoadedPage? Page { get; set; }

        // The entries of the kinds of annotation, set through the properties of the subclasses.
        internal int[]? Points;

        internal List<List<float>>? InkPoints;

        internal List<RectangleF>? MarkupBounds;

        internal PdfTextMarkupAnnotationType MarkupType;

        internal PdfLineEndingStyle LineEnding;

        internal Enum? IconValue;

        /// <summary>
        /// The icon's name as read (/Name), when it is no <see cref="PdfPopupIcon"/>.
        /// </summary>
        internal string? IconName;

        internal PdfAnnotationRotateAngle RotateValue;

        internal PdfColor BorderColorValue;

        internal PdfColor TextColorValue;

        internal PdfFont? FontValue;

        internal string? MarkupTextValue;

        internal PdfAppearance? AppearanceValue;

        /// <summary>
        /// When set, saving writes a new appearance stream (/AP) drawn from the annotation's entries.
        /// </summary>
        public void SetAppearance(bool appearance)
        {
            this.AppearanceRequested = appearance;
            this.MarkModified();
        }

        /// <summary>
        /// Sets a custom entry of the annotation's dictionary; null removes it.
        /// </summary>
        public void SetValues(string key, string? value)
        {
            this.Dictionary[key] = value;
        }

        internal void MarkModified()
        {
            this.IsModified = true;
        }

        /// <summary>
        /// Forgets the changes: the entries were just read from the file.
        /// </summary>
        internal void MarkLoaded()
        {
            this.IsModified = false;
            this.Dictionary.Changed.Clear();
        }

        internal void Set<T>(ref T field, T value)
        {
            field = value;
            this.MarkModified();
        }
    }
}
