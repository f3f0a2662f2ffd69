using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The dialog a signature is drawn in: the drawing pad with its back, clear and apply actions. Applying takes the
    /// strokes as the created signature's item and raises SignatureCreated; back raises CloseRequested.
    /// </summary>
    internal class SignaturePadDialog : Grid, IIntegratedSigatureDialog
    {
        private readonly DrawSignaturePadView padView;

        internal SignaturePadDialog()
        {
            padView = new DrawSignaturePadView();
            padView.ApplyRequested += PadView_ApplyRequested;
            padView.CloseRequested += PadView_CloseRequested;
            Children.Add(padView);
        }

        public event EventHandler? SignatureCreated;

        public event EventHandler? CloseRequested;

        event EventHandler IIntegratedSigatureDialog.SignatureCreated
        {
            add => SignatureCreated += value;
            remove => SignatureCreated -= value;
        }

        event EventHandler IIntegratedSigatureDialog.CloseRequested
        {
            add => CloseRequested += value;
            remove => CloseRequested -= value;
        }

        /// <summary>
        /// Gets the signature made by the last apply, null before it.
        /// </summary>
        internal SignatureItem? CreatedSignature { get; private set; }

        /// <summary>
        /// Clears the pad for a new signature.
        /// </summary>
        internal void Reset()
        {
            ((ISignatureCreateView)padView).Reset();
            CreatedSignature = null;
        }

        internal void DisposeItem()
        {
            padView.ApplyRequested -= PadView_ApplyRequested;
            padView.CloseRequested -= PadView_CloseRequested;
            padView.DisposeItem();
            SignatureCreated = null;
            CloseRequested = null;
            Children.Clear();
        }

        private void PadView_ApplyRequested(object? sender, EventArgs e)
        {
            CreatedSignature = ((ISignatureCreateView)padView).GetSignatureItem();
            SignatureCreated?.Invoke(this, EventArgs.Empty);
        }

        private void PadView_CloseRequested(object? sender, EventArgs e)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
