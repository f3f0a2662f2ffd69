using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Tracks changes for annotations or form fields, providing Undo and Redo functionality based on the command pattern.
    /// </summary>
    internal class ChangeTracker : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Gets the stack of change commands that can be undone.
        /// </summary>
        internal Stack<IChangeCommand> UndoStack = new Stack<IChangeCommand>();

        /// <summary>
        /// Gets the stack of change commands that can be redone.
        /// </summary>
        internal Stack<IChangeCommand> RedoStack = new Stack<IChangeCommand>();

        #endregion

        #region Fields
        /// <summary>
        /// Backing field for the <see cref="CanUndo"/> property.
        /// </summary>
        bool canUndo;

        /// <summary>
        /// Backing field for the <see cref="CanRedo"/> property.
        /// </summary>
        bool canRedo;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether an undo or redo operation is currently in progress.
        /// </summary>
        internal bool UndoRedoOperationInProgress { get; set; }

        #endregion

        #region Events
        /// <inheritdoc />
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Gets or sets a value indicating whether an undo operation can be performed.
        /// </summary>
        internal bool CanUndo
        {
            get => canUndo;

            set
            {
                // PropertyChanged fires only when the value actually changes, not on every update.
                if (canUndo != value)
                {
                    canUndo = value;
                    OnPropertyChanged("CanUndo");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a redo operation can be performed.
        /// </summary>
        internal bool CanRedo
        {
            get => canRedo;

            set
            {
                if (canRedo != value)
                {
                    canRedo = value;
                    OnPropertyChanged("CanRedo");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that determines if a bulk form change in progress
        /// </summary>
        internal bool IsBulkFormChangeInProgress
        {
            get;
            private set;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event with the provided property name.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Performs an undo operation by reverting the last change.
        /// </summary>
        [RequiresUnreferencedCode("The Undo method is not trim compatible")]
        internal void Undo()
        {
            if (this.CanUndo)
            {
                // Set before the command runs, so property changes it triggers do not reach
                // RegisterChange. Otherwise they would push a new command and clear the redo
                // stack.
                this.UndoRedoOperationInProgress = true;
                // The pop relies on CanUndo matching the stack count. Pushing onto UndoStack
                // directly, without RegisterChange, leaves CanUndo stale.
                IChangeCommand command = UndoStack.Pop();
                // Listeners can read this during command.Undo to tell a multi-field form edit from
                // a single one. It is reset after the stacks are updated.
                this.IsBulkFormChangeInProgress = command is FormFieldEditCommand fieldEditCommand && fieldEditCommand.IsBulkEdit;
                command.Undo();
                RedoStack.Push(command);
                this.UndoRedoOperationInProgress = false;
                // Updated after the flag is cleared, so PropertyChanged handlers see the tracker
                // idle.
                UpdateCanUndo();
                UpdateCanRedo();
                this.IsBulkFormChangeInProgress = false;
            }
        }

        /// <summary>
        /// Performs a redo operation by reapplying the last undone change.
        /// </summary>
        [RequiresUnreferencedCode("The Redo method is not trim compatible")]
        internal void Redo()
        {
            if (this.CanRedo)
            {
                // Follows the same order as Undo and moves the command back onto UndoStack.
                UndoRedoOperationInProgress = true;
                IChangeCommand command = RedoStack.Pop();
                this.IsBulkFormChangeInProgress = command is FormFieldEditCommand fieldEditCommand && fieldEditCommand.IsBulkEdit;
                command.Redo();
                UndoStack.Push(command);
                UndoRedoOperationInProgress = false;
                UpdateCanRedo();
                UpdateCanUndo();
                this.IsBulkFormChangeInProgress = false;
            }
        }

        /// <summary>
        /// Updates the <see cref="CanUndo"/> property based on the undo stack.
        /// </summary>
        private void UpdateCanUndo()
        {
            CanUndo = UndoStack.Count > 0;
        }

        /// <summary>
        /// Updates the <see cref="CanRedo"/> property based on the redo stack.
        /// </summary>
        private void UpdateCanRedo()
        {
            CanRedo = RedoStack.Count > 0;
        }

        /// <summary>
        /// Registers a change command and updates the undo and redo stacks accordingly.
        /// </summary>
        /// <param name="command">The command to register.</param>
        internal void RegisterChange(IChangeCommand command)
        {
            // Changes raised while an undo or redo is running are not recorded.
            if (!UndoRedoOperationInProgress)
            {
                UndoStack.Push(command);
                // A new change invalidates everything that could have been redone.
                RedoStack.Clear();
                UpdateCanUndo();
                UpdateCanRedo();
            }
        }

        /// <summary>
        /// Clears the Undo and Redo stacks and updates undo/redo availability.
        /// </summary>
        internal void ClearStacks()
        {
            this.UndoStack.Clear();
            this.RedoStack.Clear();
            this.UpdateCanUndo();
            this.UpdateCanRedo();
        }

        #endregion
    }
}
