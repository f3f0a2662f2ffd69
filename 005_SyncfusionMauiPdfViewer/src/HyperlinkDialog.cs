using System;
using System.Collections.Generic;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The dialog shown when a link of the document is tapped: it asks whether to open the web page, and
    /// opens it in the browser when the user agrees.
    /// </summary>
    internal class HyperlinkDialog : MessageDialog
    {
        /// <summary>
        /// Gets or sets the colours of the dialog; <see cref="MessageDialog.ApplyStyleForButtons"/> applies them.
        /// </summary>
        internal HyperlinkThemeSettings HyperlinkSettings { get; set; } = new HyperlinkThemeSettings();

        /// <summary>
        /// Gets or sets the address of the web page to open.
        /// </summary>
        internal string? Uri { get; set; }

        /// <inheritdoc/>
        protected override MessageDialogThemeSettings CurrentSettings => HyperlinkSettings;

        /// <summary>
        /// Shows the title and the question, made of the localized "Do you want to open" and the address.
        /// </summary>
        internal override void SetContent(string title, string description)
        {
            base.SetContent(title, SfPdfViewerResources.GetLocalizedString("CanOpenWebPage") + description);
        }

        /// <inheritdoc/>
        protected override List<MaterialButton> CreateButtons()
        {
            return new List<MaterialButton>
            {
                AddTextButton("Cancel", "Cancel", (s, e) => Close()),
                AddTextButton("Open", "Open", OpenButton_Clicked),
            };
        }

        private async void OpenButton_Clicked(object? sender, EventArgs e)
        {
            string? address = Uri;
            Close();
            if (System.Uri.TryCreate(address, UriKind.Absolute, out Uri? uri))
            {
                try
                {
                    await Launcher.Default.OpenAsync(uri);
                }
                catch (Exception exception) when (exception is InvalidOperationException || exception is NotSupportedException || exception is FeatureNotSupportedException)
                {
                    System.Diagnostics.Debug.WriteLine("The web page could not be opened: " + exception.Message);
                }
            }
        }
    }
}
