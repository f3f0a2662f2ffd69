using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents an event arguments that contains the renamed and deleted bookmarks.
    /// </summary>
    internal class OutlineEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether the bookmark name is renamed.
        /// </summary>
        internal string RenamedBookmark { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the bookmark is deleted.
        /// </summary>
        internal string DeletedBookmark { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutlineEventArgs" /> class.
        /// </summary>
        /// <param name="renamedBookamrk">The renamed bookmark.</param>
        /// <param name="deletedBookmark">The deleted bookmark.</param>
        internal OutlineEventArgs(string renamedBookamrk, string deletedBookmark)
        {
            // Both names are stored as given, with no check for null or empty strings.
            RenamedBookmark = renamedBookamrk;
            DeletedBookmark = deletedBookmark;
        }
    }
}
