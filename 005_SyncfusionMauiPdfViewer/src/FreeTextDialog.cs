using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Core.Dialogs;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The dialog in which the text of a free text annotation is typed: OK hands the text to the viewer,
    /// which sets it on the annotation; cancelling (or closing) leaves the annotation as it was.
    /// </summary>
    internal class FreeTextDialog : DialogBase
    {
        internal FreeTextDialog(FreeTextAnnotation freeTextAnnotation)
        {
            Title = SfPdfViewerResources.GetLocalizedString("FreeText");
            FreeTextEditor = new CustomizedEditor
            {
                Text = freeTextAnnotation.Text,
                Placeholder = SfPdfViewerResources.GetLocalizedString("FreeTextEditorPlaceHolder"),
                AutoSize = EditorAutoSizeOption.TextChanges,
                MinimumHeightRequest = 80,
                FontSize = 16,
                AutomationId = "FreeTextDialogEditor",
            };
            AddBody(FreeTextEditor);
            var cancelButton = CreateButton("Cancel", "Cancel");
            cancelButton.Clicked += (s, e) => Close();
            var okButton = CreateButton("Ok", "OK");
            okButton.Clicked += (s, e) => OkClicked?.Invoke(this, FreeTextEditor.Text ?? string.Empty);
            AddFooterOptions(new List<MaterialButton> { cancelButton, okButton });
            CloseRequested += (s, e) => CancelClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised with the typed text when OK is clicked.
        /// </summary>
        internal event EventHandler<string>? OkClicked;

        /// <summary>
        /// Raised when the dialog is cancelled or closed.
        /// </summary>
        internal event EventHandler<EventArgs>? CancelClicked;

        /// <summary>
        /// Gets the editor of the text.
        /// </summary>
        internal CustomizedEditor FreeTextEditor { get; }

        private static MaterialButton CreateButton(string key, string fallback)
        {
            string text = SfPdfViewerResources.GetLocalizedString(key);
            return new MaterialTextButton
            {
                Text = string.IsNullOrEmpty(text) ? fallback : text,
                FontSize = 14,
                FontAutoScalingEnabled = false,
                AutomationId = "FreeTextDialog" + key,
            };
        }
    }
}
