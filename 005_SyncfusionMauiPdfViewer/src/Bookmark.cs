using System.ComponentModel;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A custom bookmark: a named place (a page) the user added to the document.
    /// </summary>
    public class Bookmark : INotifyPropertyChanged
    {
        string m_name;

        /// <summary>
        /// Initializes a new instance of the <see cref="Bookmark"/> class.
        /// </summary>
        /// <param name="name">The name shown in the bookmark pane.</param>
        /// <param name="pageNumber">The one-based page number it leads to.</param>
        public Bookmark(string name, int pageNumber)
        {
            this.m_name = name;
            this.PageNumber = pageNumber;
        }

        /// <summary>
        /// Occurs when the name changes.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Gets or sets the name shown in the bookmark pane.
        /// </summary>
        public string Name
        {
            get => this.m_name;
            set
            {
                if (this.m_name != value)
                {
                    this.m_name = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Name)));
                }
            }
        }

        /// <summary>
        /// Gets the one-based page number the bookmark leads to.
        /// </summary>
        public int PageNumber { get; }
    }
}
