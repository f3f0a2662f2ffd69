using System.ComponentModel;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Wraps a Bookmark for inline renaming, keeping a separate BookmarkName that follows the
    /// bookmark's own Name changes and an IsAllowEdit flag the edit entry watches.
    /// </summary>
    internal class CustomBookmarkBindingContext : INotifyPropertyChanged
    {
        /// <summary>
        /// The field to store custom bookmark 
        /// </summary>
        private Bookmark customBookmark;

        /// <summary>
        /// The field to store name of a custom bookmark 
        /// </summary>
        private string bookmarkName;

        /// <summary>
        /// Whether this item is editing / not
        /// </summary>
        private bool isAllowEdit;

        /// <summary>
        /// Get and set of the bookmark
        /// </summary>
        public Bookmark Bookmark
        {
            get
            {
                return customBookmark;
            }
            set
            {
                // Raises PropertyChanged only on a real change, so assigning the same bookmark
                // again notifies nothing.
                if (customBookmark != value)
                {
                    this.customBookmark = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Bookmark)));
                }
            }
        }

        /// <summary>
        /// Gets and sets the name of the bookmark.
        /// </summary>
        public string BookmarkName
        {
            get 
            { 
                return bookmarkName; 
            }
            set
            {
                if (bookmarkName != null)
                {
                    bookmarkName = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BookmarkName)));
                }
            }
        }

        /// <summary>
        /// Gets and sets the edit action of the bookmark.
        /// </summary>
        public bool IsAllowEdit
        {
            get
            {
                return isAllowEdit;
            }
            set
            {
                if (isAllowEdit != value)
                {
                    isAllowEdit = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsAllowEdit)));
                }
            }
        }

        /// <summary>
        /// The event raised when property value changed
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Initializes new instance of the custom bookmark binding context.
        /// </summary>
        /// <param name="customBookmark">The bookmark to bind.</param>
        public CustomBookmarkBindingContext(Bookmark customBookmark)
        {
            this.customBookmark = customBookmark;
            // The name is copied once here, and later updates arrive through
            // Bookmark_PropertyChanged.
            this.bookmarkName = customBookmark.Name;
            if (Bookmark != null)
            {
                // The subscription stores a delegate to this context in the bookmark's event, so
                // the bookmark keeps this context reachable while it lives.
                Bookmark.PropertyChanged += Bookmark_PropertyChanged;
            }
        }

        /// <summary>
        /// invokes when the property changes in crossed bookmark object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bookmark_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var bookmark = (sender as Bookmark);
            // Only Name changes are mirrored; other bookmark properties and senders that are not a
            // Bookmark are ignored.
            if (bookmark != null && e.PropertyName == nameof(Bookmark.Name))
            {
                BookmarkName = bookmark.Name;
            }
        }
    }
}
