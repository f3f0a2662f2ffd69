using System;
using Syncfusion.Maui.PdfViewer.Annotations;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides data for a text markup annotation request, carrying the selected markup type.
    /// </summary>
    internal class TextMarkupRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// The markup type arrives as a name string and is stored as given.
        /// </summary>
        internal TextMarkupRequestedEventArgs(string textMarkupAnnotationType)
        {
            TextMarkupAnnotationType = textMarkupAnnotationType;
        }

        internal string TextMarkupAnnotationType { get; set; }
    }
}
