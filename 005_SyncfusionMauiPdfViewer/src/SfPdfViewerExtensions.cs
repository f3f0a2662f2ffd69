using Microsoft.Maui.Controls;
using Microsoft.Maui;

#nullable enable
namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides extension methods for the View class.
    /// </summary>
    internal static class SfPdfViewerExtensions
    {
        /// <summary>
        /// Sets accessibility properties.
        /// </summary>
        /// <param name="description"> Description to the element.</param>
        /// <param name="hint">Hint to the element.</param>
        /// <param name="headingLevel">To set heading on an element.</param>
        internal static View SetAccessibility(this View view, string description = "", string hint = "", SemanticHeadingLevel headingLevel = SemanticHeadingLevel.None)
        {
            // An explicit description wins. Otherwise a view that implements IText uses its own
            // text, and any other view keeps whatever description it already had.
            if (!string.IsNullOrEmpty(description))
                SemanticProperties.SetDescription(view, description);
            else if (view is IText itext)
                SemanticProperties.SetDescription(view, itext.Text);

            // An empty hint leaves any existing hint untouched, as None does for the heading level
            // below.
            if (!string.IsNullOrEmpty(hint))
                SemanticProperties.SetHint(view, hint);

            if (headingLevel != SemanticHeadingLevel.None)
                SemanticProperties.SetHeadingLevel(view, headingLevel);

            // The same view is returned so calls can be chained.
            return view;
        }
    }
}
