using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A note pinned to a page: an icon at a position, with the note's text shown in a pop-up. The icon keeps
    /// its size on screen at every zoom, so the note is moved but not resized.
    /// </summary>
    public class StickyNoteAnnotation : Annotation
    {
        /// <summary>
        /// The size of the icon, in page points.
        /// </summary>
        private const float IconSize = 24f;

        private StickyNoteIcon icon;

        /// <summary>
        /// Initializes a note with the given icon and text, its icon's top left at the given position of the
        /// given page (1 for the first page).
        /// </summary>
        public StickyNoteAnnotation(StickyNoteIcon icon, string text, int pageNumber, PointF position)
        {
            this.icon = icon;
            this.SetPdfText(text);
            this.PageNumber = pageNumber;
            this.SetBounds(new RectF(position.X, position.Y, IconSize, IconSize));
            this.IsNewlyAdded = true;
        }

        /// <summary>
        /// Gets or sets the icon the note is shown with.
        /// </summary>
        public StickyNoteIcon Icon
        {
            get
            {
                return this.icon;
            }

            set
            {
                if (this.icon != value && !this.OnPropertyChanging(nameof(this.Icon)))
                {
                    StickyNoteIcon oldValue = this.icon;
                    this.icon = value;
                    this.OnPropertyChanged(nameof(this.Icon), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the position of the icon's top left, in page points.
        /// </summary>
        internal PointF Position => this.BoundingBox.Location;

        /// <summary>
        /// Gets or sets whether the note is confirmed; a note just placed is not, until its text is given.
        /// </summary>
        internal bool IsConfirmed { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the note was just placed by the user; its pop-up then opens for its text.
        /// </summary>
        internal bool IsNewlyAdded { get; set; }

        /// <summary>
        /// Gets whether the note's pop-up is shown for it, while the pointer is over it or it is edited.
        /// </summary>
        internal bool IsFocused { get; private set; }

        /// <summary>
        /// Gets the viewport the note's icon follows.
        /// </summary>
        internal ViewportManager? ViewportManager { get; private set; }

        /// <summary>
        /// Gives the note the viewport its icon follows.
        /// </summary>
        internal void AssignViewportManager(ViewportManager viewportManager)
        {
            this.ViewportManager = viewportManager;
        }

        /// <summary>
        /// Marks the note as the one whose pop-up is shown.
        /// </summary>
        internal void Focus()
        {
            this.IsFocused = true;
        }

        /// <summary>
        /// Marks the note's pop-up as closed.
        /// </summary>
        internal void Unfocus()
        {
            this.IsFocused = false;
        }

        /// <summary>
        /// Gives the bounds of the icon at its default size, at the note's position.
        /// </summary>
        internal RectF GetDefualtStickyNoteSize()
        {
            return new RectF(this.Position.X, this.Position.Y, IconSize, IconSize);
        }
    }
}
