/*
 * Wraps a PDF bookmark as a node that UI bindings can use, exposing its title, target page index
 * and point, an expansion flag that raises PropertyChanged, and child nodes. The constructor reads
 * everything except children from the bookmark at once. Child nodes are built only when Children
 * is first read, each wrapping one sub-bookmark in the same way.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Graphics;

#nullable disable

namespace Syncfusion.Maui.PdfViewer;

internal class BookmarkPaneBindingContext : INotifyPropertyChanged
{
    private Syncfusion.Pdf.Interactive.PdfBookmark bookmark;

    private bool isExpanded;

    private IReadOnlyList<BookmarkPaneBindingContext> children;

    public event PropertyChangedEventHandler PropertyChanged;

    internal IReadOnlyList<BookmarkPaneBindingContext> Children
    {
        get
        {
            // On the first read, one child node is created per item enumerated from the bookmark.
            // The list is then cached, so later reads return the same instances and their
            // IsExpanded state.
            if (children == null && this.bookmark != null)
            {
                children = new List<BookmarkPaneBindingContext>();

                foreach (Syncfusion.Pdf.Interactive.PdfBookmark b in this.bookmark)
                {
                    ((List<BookmarkPaneBindingContext>)children).Add(new BookmarkPaneBindingContext(b));
                }

                return children;
            }
            else
            {
                return children;
            }
        }
    }

    internal int PageIndex { get; private set; }

    internal PointF Destination { get; set; }

    public bool IsExpanded
    {
        get { return isExpanded; }
        set 
        {
            isExpanded = value;
            // Notification fires on every set, even when the value does not change.
            OnPropertyChanged(nameof(IsExpanded));
        }
    }

    public int LeftMargin { get; set; }

    public string Title { get; private set; }

    public bool HasChildren { get; private set; }
    
    internal BookmarkPaneBindingContext(Syncfusion.Pdf.Interactive.PdfBookmark bookmark)
    {
        this.bookmark = bookmark;
        this.Title = bookmark.Title;

        // A named destination takes precedence over a direct one. If neither exists, PageIndex
        // stays 0 and Destination stays (0,0).
        if (bookmark.NamedDestination != null && bookmark.NamedDestination.Destination != null)
        {
            var page = bookmark.NamedDestination.Destination.Page;
            this.PageIndex = bookmark.NamedDestination.Destination.PageIndex;
            this.Destination = new PointF(bookmark.NamedDestination.Destination.Location.X, bookmark.NamedDestination.Destination.Location.Y);
        }
        else if (bookmark.Destination != null)
        {
            var page = bookmark.Destination.Page;
            this.PageIndex = bookmark.Destination.PageIndex;
            this.Destination = new PointF(bookmark.Destination.Location.X, bookmark.Destination.Location.Y);
        }

        // Taken from Count, so it is known without building Children.
        this.HasChildren = bookmark.Count > 0;
    }

    void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
