using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents a change that can be undone and redone.
    /// </summary>
    internal interface IChangeCommand
    {
        /// <summary>
        /// Applies the change again.
        /// </summary>
        [RequiresUnreferencedCode("The Undo method is not trim compatible")]
        void Redo();

        /// <summary>
        /// Reverts the change.
        /// </summary>
        [RequiresUnreferencedCode("The Undo method is not trim compatible")]
        void Undo();
    }
}
