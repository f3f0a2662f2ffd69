using System.Collections.Generic;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Class to handle the redaction add remove command.
    /// </summary>
    internal class RedactionAddRemoveCommand : IChangeCommand
    {
        #region Fields
        /// <summary>
        /// Field to store the redaction mark.
        /// </summary>
        private RedactionMark? redactionMark;

        /// <summary>
        /// Field to store the redaction marks.
        /// </summary>
        private List<RedactionMark>? redactionMarks;

        /// <summary>
        /// Field to store the callback on Undo the redaction.
        /// </summary>
        private Action<RedactionMark>? redactionUndoCallBack;

        /// <summary>
        /// Field to store the callback on redo the redaction.
        /// </summary>
        private Action<RedactionMark>? redactionRedoCallBack;

        /// <summary>
        /// Field to store the callback on undo the redaction list.
        /// </summary>
        private Action<List<RedactionMark>>? redactionListUndoCallBack;

        /// <summary>
        /// Field to store the callback on redo the redaction list.
        /// </summary>
        private Action<List<RedactionMark>>? redactionListRedoCallBack;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RedactionAddRemoveCommand"/> class.
        /// </summary>
        /// <param name="mark">The redaction mark.</param>
        /// <param name="undoCallBack">The undo callback.</param>
        /// <param name="redoCallBack">The redo callback.</param>
        internal RedactionAddRemoveCommand(RedactionMark mark, Action<RedactionMark> undoCallBack, Action<RedactionMark> redoCallBack)
        {
            redactionMark = mark;
            redactionUndoCallBack = undoCallBack;
            redactionRedoCallBack = redoCallBack;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RedactionAddRemoveCommand"/> class.
        /// </summary>
        /// <param name="marks">The redaction marks.</param>
        /// <param name="undoCallBack">The undo callback.</param>
        /// <param name="redoCallBack">The redo callback.</param>
        internal RedactionAddRemoveCommand(List<RedactionMark> marks, Action<List<RedactionMark>> undoCallBack, Action<List<RedactionMark>> redoCallBack)
        {
            redactionMarks = marks;
            redactionListUndoCallBack = undoCallBack;
            redactionListRedoCallBack = redoCallBack;
        }

        #region Methods
        /// <summary>
        /// Undoes the redaction changes.
        /// </summary>
#if NET10_0_OR_GREATER
        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("The Undo method is not trim compatible")]
#endif
        public void Undo()
        {
            if (redactionMark != null)
            {
                redactionUndoCallBack?.Invoke(redactionMark);
                return;
            }

            if (redactionMarks != null)
            {
                redactionListUndoCallBack?.Invoke(redactionMarks);
            }
        }

        /// <summary>
        /// Redoes the redaction changes.
        /// </summary>
#if NET10_0_OR_GREATER
        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("The Redo method is not trim compatible")]
#endif
        public void Redo()
        {
            if (redactionMark != null)
            {
                redactionRedoCallBack?.Invoke(redactionMark);
                return;
            }

            if (redactionMarks != null)
            {
                redactionListRedoCallBack?.Invoke(redactionMarks);
            }
        }
        #endregion
    }
}
