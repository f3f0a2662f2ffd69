using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a checkbox widget associated with a form field in a PDF document.
    /// </summary>
    internal class CheckBoxWidget : Widget
    {
        #region Public properties

        /// <summary>
        /// Gets or sets whether the checkbox widget is checked
        /// </summary>
        internal bool IsChecked { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Adds only IsChecked to a Widget; the constructor passes field, bounds and page index
        /// straight to the base.
        /// </summary>
        internal CheckBoxWidget(FormField field, RectF bounds, int pageIndex) : base(field, bounds, pageIndex)
        {
           
        }

        #endregion
    }
}
