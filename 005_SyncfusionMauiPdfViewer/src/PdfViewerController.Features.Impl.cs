using IOPath = System.IO.Path;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Graphics;
using System;
using System.Diagnostics.CodeAnalysis;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Annotations;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using System.IO;
using System.Text.Json;
using Syncfusion.Pdf.Security;
using Syncfusion.Maui.PdfViewer.Internal;
using Color = Syncfusion.Maui.PdfViewer.Internal.Color;
using PdfColor = Syncfusion.Pdf.Graphics.PdfColor;
using Size = Microsoft.Maui.Graphics.Size;
using PdfDocument = Syncfusion.Pdf.Parsing.PdfLoadedDocument;
using System.Reflection.PortableExecutable;
#if ANDROID
using Android.Views;
#endif
#if IOS || MACCATALYST
using Microsoft.Maui.Platform;
#endif
#if WINDOWS
using Microsoft.Maui.Platform;
using Windows.Graphics;
using Windows.Graphics.Printing;
#endif
using Microsoft.Maui.Platform;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using PlatformThickness = Microsoft.Maui.Thickness;
using Microsoft.Maui.Devices;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.TabView;
using Microsoft.Maui.Media;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.SignaturePad;
using Path = System.IO.Path;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the event arguments used when the digital signature is created.
    /// </summary>
    internal sealed class DigitalSignatureCreatedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the signature field to receive the signature.
        /// </summary>
        public SignatureFormField SignatureField { get; }

        /// <summary>
        /// Gets the signing options to apply digital signature.
        /// </summary>
        public SigningOptions SigningOptions { get; }

        /// <summary>
        /// Gets the signature provider to sign the document.
        /// </summary>
        public ISignatureProvider? SignatureProvider { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalSignatureCreatedEventArgs"/> class.
        /// </summary>
        /// <param name="signatureField">The target signature field.</param>
        /// <param name="signingOptions">The signing options.</param>
        /// <param name="signatureProvider">The optional signature provider.</param>
        public DigitalSignatureCreatedEventArgs(SignatureFormField signatureField, SigningOptions signingOptions, ISignatureProvider? signatureProvider = null)
        {
            this.SignatureField = signatureField;
            this.SigningOptions = signingOptions ?? new SigningOptions();
            this.SignatureProvider = signatureProvider;
        }

        #endregion
    }
}
