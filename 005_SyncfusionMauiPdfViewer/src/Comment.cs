using System;
using System.ComponentModel;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A reply to an annotation: its author, text and the date it was last changed. The annotation listens to
    /// its comments, so a changed reply marks the annotation's comments as changed.
    /// </summary>
    public class Comment : INotifyPropertyChanged
    {
        private string? author;

        private string? text;

        private DateTime modifiedDate = DateTime.Now;

        /// <summary>
        /// Initializes a new reply with no author or text, dated now.
        /// </summary>
        public Comment()
        {
        }

        /// <summary>
        /// Initializes a reply with its author, text and date.
        /// </summary>
        internal Comment(string? author, string? text, DateTime modifiedDate)
        {
            this.author = author;
            this.text = text;
            this.modifiedDate = modifiedDate;
        }

        /// <summary>
        /// Occurs when the author, text or date of the reply changes.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Gets or sets the author of the reply.
        /// </summary>
        public string? Author
        {
            get => this.author;
            set => this.Set(ref this.author, value, nameof(this.Author));
        }

        /// <summary>
        /// Gets or sets the text of the reply.
        /// </summary>
        public string? Text
        {
            get => this.text;
            set => this.Set(ref this.text, value, nameof(this.Text));
        }

        /// <summary>
        /// Gets or sets the date the reply was last changed.
        /// </summary>
        public DateTime ModifiedDate
        {
            get => this.modifiedDate;
            set => this.Set(ref this.modifiedDate, value, nameof(this.ModifiedDate));
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
