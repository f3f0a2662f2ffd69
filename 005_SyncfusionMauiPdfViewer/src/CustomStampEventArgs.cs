using Microsoft.Maui.Controls.Handlers.Items;
using System;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Event data for a created custom stamp: the stamp's border and, when given, the label holding
    /// its text.
    /// </summary>
    internal class CustomStampEventArgs:EventArgs
    {
        /// <summary>
        /// Gets or sets the view representing the custom stamp.
        /// </summary>
        internal Microsoft.Maui.Controls.Border? StampView { get;set;}
        
        /// <summary>
        /// Gets or sets the label that displays custom stamp text.
        /// </summary>
        internal Microsoft.Maui.Controls.Label? CustomStampLabel { get;set;}

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomStampEventArgs"/> class.
        /// </summary>
        /// <param name="stampView">The view representing the custom stamp.</param>
        /// <param name="customStampLabel">The label containing the custom stamp text.</param>
        internal CustomStampEventArgs(Microsoft.Maui.Controls.Border stampView, Label customStampLabel)
        {
            this.StampView = stampView;
            this.CustomStampLabel= customStampLabel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomStampEventArgs"/> class.
        /// </summary>
        /// <param name="stampView">The view representing the custom stamp.</param>
        internal CustomStampEventArgs(Microsoft.Maui.Controls.Border stampView)
        {
            // CustomStampLabel is not set here and remains null.
            this.StampView = stampView;
        }
    }
}
