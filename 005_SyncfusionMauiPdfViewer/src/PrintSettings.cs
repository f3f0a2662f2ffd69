namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the settings applied while printing a document.
    /// </summary>
    public class PrintSettings
    {
        /// <summary>
        /// Gets or sets the quality of the print.
        /// </summary>
        /// <value>It represents the quality of the print and it's by default <see cref="Syncfusion.Maui.PdfViewer.PrintQuality.Default"/>.</value>
        public PrintQuality PrintQuality
        {
            get
            {
                return m_printQuality;
            }

            set
            {
                // Any value is stored. A value outside the known qualities prints at the Default
                // scale factor of 1.0.
                m_printQuality = value;
            }
        }

        /// <summary>
        /// Field backing for the <see cref="PrintQuality"/>
        /// </summary>
        private PrintQuality m_printQuality = PrintQuality.Default;
    }
}
