using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides data for the password requested event.
    /// </summary>
    /// <remarks>The <see cref="Password"/>and <see cref="Handled"/> properties can be modified to control whether or not
    /// the event should be handled.</remarks>
    public class PasswordRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the password for accessing the PDF document.
        /// </summary>
        public string? Password { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the password request has been handled by setting the valid password to the <see cref = "Password"/> property.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Gets or sets the document source object.
        /// </summary>
        internal object? DocumentSource { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="Exception"/> occurred.
        /// </summary>
        internal Exception? Exception { get; set; }

        /// <summary>
        /// Clears the <see cref="DocumentSource"/> and <see cref="Exception"/> on document unload.
        /// </summary>
        internal void Unload()
        {
            // Only the internal document source and exception are cleared, and Password and
            // Handled keep their values across the unload. The checks only skip assigning null to
            // a value that is already null.
            if (DocumentSource != null)
                DocumentSource = null;
            if (Exception != null)
                Exception = null;
        }
    }
}
