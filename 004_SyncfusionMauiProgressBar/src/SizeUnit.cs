namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// An Enum that specifies the step size unit.
    /// </summary>
    public enum SizeUnit
    {
        /// <summary>
        /// The pixel is the size unit of step progress bar step size and step content size.
        /// </summary>
        Pixel,

        /// <summary>
        ///  The factor is the size unit of step progress bar step size and step content size.
        /// </summary>
        Factor,
    }
}
