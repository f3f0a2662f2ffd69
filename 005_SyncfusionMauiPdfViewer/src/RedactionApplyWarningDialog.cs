using System;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The colours of the dialog that warns before the redaction marks are applied; its Redact button is in the colour
    /// of an action that cannot be undone.
    /// </summary>
    internal class RedactionApplyWarningThemeSettings : MessageDialogThemeSettings
    {
        internal Color RedactButtonTextColor { get; set; } = Color.FromRgb(179, 38, 30);
    }

    /// <summary>
    /// The dialog that warns that applying the redaction marks removes the content under them for good: Cancel closes it,
    /// Redact asks for the marks to be applied and closes it.
    /// </summary>
    internal class RedactionApplyWarningDialog : MessageDialog
    {
        private MaterialButton? redactButton;

        /// <summary>
        /// Occurs when the user confirms that the marks are to be applied.
        /// </summary>
        internal event EventHandler? RedactRequested;

        /// <summary>
        /// Gets or sets the colours of the dialog; without them it has the message dialogs' colours.
        /// </summary>
        internal RedactionApplyWarningThemeSettings? WarningSettings { get; set; }

        protected override MessageDialogThemeSettings CurrentSettings => WarningSettings ?? MessageDialogSettings;

        /// <summary>
        /// Shows the title and the warning.
        /// </summary>
        internal void SetContent()
        {
            SetContent(SfPdfViewerResources.GetLocalizedString("Warning"), SfPdfViewerResources.GetLocalizedString("ApplyRedactionsConfirmation"));
            if (redactButton != null && WarningSettings != null)
            {
                redactButton.NormalTextColor = WarningSettings.RedactButtonTextColor;
                redactButton.HoverTextColor = WarningSettings.RedactButtonTextColor;
                redactButton.PressedTextColor = WarningSettings.RedactButtonTextColor;
            }
        }

        protected override List<MaterialButton> CreateButtons()
        {
            var cancel = AddTextButton("Cancel", "Cancel", (sender, e) => Close());
            redactButton = AddTextButton("Redact", "Redact", (sender, e) =>
            {
                ResetButtonStyleOnClose(sender);
                RedactRequested?.Invoke(this, EventArgs.Empty);
                Close();
            });
            return new List<MaterialButton> { cancel, redactButton };
        }
    }
}
