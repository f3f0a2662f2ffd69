namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides information about an event that occurs before a signing operation fails.
    /// </summary>
    public sealed class SigningFailedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the type of error that occurred during the signing process.
        /// </summary>
        public SigningErrorType ErrorType { get; }

        /// <summary>
        /// Gets the error message describing the cause of the failure.
        /// </summary>
        public string ErrorMessage { get; }

        /// <summary>
        /// Gets the signing options associated with the failed signing operation.
        /// </summary>
        public SigningOptions? SigningOptions { get; }

        /// <summary>
        /// Gets the inner exception that caused the signing failure, if available.
        /// </summary>
        public Exception? InnerException { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SigningFailedEventArgs"/> class.
        /// </summary>
        /// <param name="errorType">The type of error that occurred during signing.</param>
        /// <param name="errorMessage">The message describing the error.</param>
        /// <param name="signingOptions">The signing options at the time of failure.</param>
        /// <param name="innerException">The original exception, if available; otherwise, null.</param>
        internal SigningFailedEventArgs(
            SigningErrorType errorType, 
            string errorMessage, 
            SigningOptions? signingOptions, 
            Exception? innerException = null)
        {
            // All four values are fixed at construction. The signing options may be null, and the
            // inner exception stays null when none is passed, so handlers must check both before
            // use. Error type and message are declared non-nullable.
            this.ErrorType = errorType;
            this.ErrorMessage = errorMessage;
            this.SigningOptions = signingOptions;
            this.InnerException = innerException;
        }
    }
}
