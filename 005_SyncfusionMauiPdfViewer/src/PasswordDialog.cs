using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The dialog shown when the document is protected by a password: it asks for the password and hands it
    /// to the viewer, which opens the document with it. A wrong password leaves the dialog open with an
    /// error message; cancelling closes it and the loading is cancelled.
    /// </summary>
    internal class PasswordDialog : MessageDialog
    {
        private readonly CustomizedEntry passwordEntry = new CustomizedEntry
        {
            IsPassword = true,
            FontSize = 16,
            Placeholder = SfPdfViewerResources.GetLocalizedString("EnterPassword"),
            AutomationId = "PasswordDialogEntry",
        };

        private readonly Label errorLabel = new Label
        {
            FontSize = 12,
            IsVisible = false,
            Text = SfPdfViewerResources.GetLocalizedString("PasswordErrorHint"),
        };

        internal PasswordDialog()
        {
            SetContent(SfPdfViewerResources.GetLocalizedString("EnterPassword"), SfPdfViewerResources.GetLocalizedString("RequestPassword"));
            passwordEntry.Completed += (s, e) => Submit();
            passwordEntry.TextChanged += (s, e) => errorLabel.IsVisible = false;
        }

        /// <summary>
        /// Raised when the user submits a password; <see cref="Password"/> holds it.
        /// </summary>
        internal event EventHandler<EventArgs>? PasswordSubmitted;

        /// <summary>
        /// Gets or sets the colours of the dialog; <see cref="MessageDialog.ApplyStyleForButtons"/> applies them.
        /// </summary>
        internal PasswordDialogThemeSettings PasswordDialogSettings { get; set; } = new PasswordDialogThemeSettings();

        /// <summary>
        /// Gets the password entered.
        /// </summary>
        internal string? Password => passwordEntry.Text;

        /// <inheritdoc/>
        protected override MessageDialogThemeSettings CurrentSettings => PasswordDialogSettings;

        /// <summary>
        /// Tells the user the password was wrong, and selects it so that it can be typed again.
        /// </summary>
        internal void NotifyInvalidPassword()
        {
            errorLabel.TextColor = PasswordDialogSettings.ErrorTextColor;
            errorLabel.IsVisible = true;
            passwordEntry.CursorPosition = 0;
            passwordEntry.SelectionLength = passwordEntry.Text?.Length ?? 0;
            passwordEntry.Focus();
        }

        /// <summary>
        /// Clears the password and the error, for the next document.
        /// </summary>
        internal void Reset()
        {
            passwordEntry.Text = string.Empty;
            errorLabel.IsVisible = false;
        }

        /// <inheritdoc/>
        protected override View CreateBody()
        {
            var body = new VerticalStackLayout { Spacing = 8 };
            body.Children.Add(MessageLabel);
            body.Children.Add(passwordEntry);
            body.Children.Add(errorLabel);
            return body;
        }

        /// <inheritdoc/>
        protected override List<MaterialButton> CreateButtons()
        {
            return new List<MaterialButton>
            {
                AddTextButton("Cancel", "Cancel", (s, e) => Close()),
                AddTextButton("Ok", "OK", (s, e) => Submit()),
            };
        }

        private void Submit()
        {
            if (!string.IsNullOrEmpty(passwordEntry.Text))
            {
                PasswordSubmitted?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
