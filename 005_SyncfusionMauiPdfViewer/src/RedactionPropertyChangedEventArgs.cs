namespace Syncfusion.Maui.PdfViewer
{
    using System.ComponentModel;

    /// <summary>
    /// Provides arguments for the PropertyChanged event of a <see cref="RedactionMark"/>.
    /// </summary>
    internal class RedactionPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        /// <summary>
        /// Gets the OldValue
        /// </summary>
        internal object? OldValue { get; }

        /// <summary>
        /// Gets the NewValue
        /// </summary>
        internal object? NewValue { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RedactionPropertyChangedEventArgs"/> class.
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="oldValue">Old Value</param>
        /// <param name="newValue">New Value</param>
        public RedactionPropertyChangedEventArgs(string? propertyName, object? oldValue, object? newValue) : base(propertyName)
        {
            // Stored as passed. Values are boxed objects and stay null when OnPropertyChanged is
            // called without them.
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }
    }
}
