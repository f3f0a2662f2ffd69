using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Gets or sets the visual appearance for a digital signature stored as pure data.
    /// </summary>
    public sealed class SignatureAppearanceSettings
{
    /// <summary>
    /// Gets or sets the signature appearance mode.
    /// </summary>
    public SignatureAppearanceMode Mode { get; set; }

    /// <summary>
    /// Gets or sets whether the signer name is shown.
    /// </summary>
    public bool ShowSignerName { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the sign date is shown.
        /// </summary>
        public bool ShowDate { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the signature field shows a Label: prefix.
        /// </summary>
        public bool ShowLabels { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the Reason: line is shown.
        /// </summary>
        public bool ShowReason { get; set; }

        /// <summary>
        /// Gets or sets whether the Location: line is shown.
        /// </summary>
        public bool ShowLocation { get; set; }

        /// <summary>
        /// Gets or sets the image bytes used when it is not a handwritten signature
        /// but a predefined image appearance.
        /// </summary>
        public byte[] ImageBytes { get; set; }

        /// <summary>
        /// Gets or sets the stroke data when the appearance is handwritten.
        /// </summary>
        public List<List<float>> SignaturePoints { get; set; }
    }
}
