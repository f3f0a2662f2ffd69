/*
 * Replays recorded form field changes in either direction: Undo writes each record's old value
 * back and Redo writes its new value, both through one loop that picks the field property from the
 * field's type, the record's property name and the value's runtime type. A command built from a
 * list is flagged as a bulk edit, which ChangeTracker reads while it undoes or redoes that
 * command.
 */
using Microsoft.VisualBasic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.Maui.PdfViewer
{
    internal class FormFieldEditCommand : IChangeCommand
    {
        private List<FormFieldChangeRecord>? formFieldChanges;

        internal FormFieldEditCommand(List<FormFieldChangeRecord> formFieldChanges)
        {
            this.formFieldChanges = formFieldChanges;
            // Only the list constructor sets this, so single-record commands keep IsBulkEdit
            // false.
            this.IsBulkEdit = true;
        }

        internal FormFieldEditCommand(FormFieldChangeRecord formFieldChange)
        {
            // Wraps the one record in a one-element list so SetPropertyValues runs the same loop
            // for both constructors.
            this.formFieldChanges = [formFieldChange];
        }

        internal bool IsBulkEdit { get; }

        #region IChangeCommand

        /// <inheritdoc />
        [RequiresUnreferencedCode("The Redo method is not trim compatible")]
        public void Redo()
        {
            this.SetPropertyValues(false);
        }

        /// <inheritdoc />
        [RequiresUnreferencedCode("The Undo method is not trim compatible")]
        public void Undo()
        {
            this.SetPropertyValues(true);
        }

        #endregion

        internal void SetPropertyValues(bool sholdUseOldValue)
        {
            foreach (FormFieldChangeRecord change in this.formFieldChanges!)
            {
                object? valueToSet = sholdUseOldValue ? change.OldValue : change.NewValue;
                if (valueToSet is bool boolValue)
                {
                    // A bool named "IsHidden" sets visibility without a continue, so the checkbox
                    // branch below must exclude that name itself.
                    if (change.PropertyName == "IsHidden")
                    {
                        change.FormField.IsHidden = boolValue;
                    }
                }

                if (change.FormField is TextFormField textField)
                {
                    if (valueToSet is string textValue)
                    {
                        textField.Text = textValue;
                        // After a match, continue skips the remaining type checks for this record.
                        continue;
                    }
                }

                if (change.FormField is CheckboxFormField checkBox)
                {
                    // Bool values recorded for "IsHidden" or "ReadOnly" are excluded so they do
                    // not toggle the check state.
                    if (valueToSet is bool checkedValue && change.PropertyName != "IsHidden" && change.PropertyName != "ReadOnly")
                    {
                        checkBox.IsChecked = checkedValue;
                        continue;
                    }
                    else if (valueToSet is not bool && Information.IsNumeric(valueToSet))
                    {
                        // A numeric non-bool value, for example 2, becomes CheckedIndex through
                        // Convert.ToInt32.
                        checkBox.CheckedIndex = Convert.ToInt32(valueToSet);
                    }
                }
                else if (change.FormField is RadioButtonFormField radioButton)
                {
                    if (valueToSet is string selectedValue)
                    {
                        radioButton.SelectedItem = selectedValue;
                        continue;
                    }
                }
                else if (change.FormField is ComboBoxFormField comboBox)
                {
                    if (valueToSet is string selectedValue)
                    {
                        comboBox.SelectedItem = selectedValue;
                        continue;
                    }
                }
                else if (change.FormField is ListBoxFormField listBox)
                {
                    if (valueToSet is ObservableCollection<string> selectedValue)
                    {
                        listBox.SelectedItems = selectedValue;
                    }
                }
            }
        }
    }
}
