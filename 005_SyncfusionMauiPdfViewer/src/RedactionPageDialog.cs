using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The dialog that chooses whole pages to mark for redaction: the current page, the odd or the even pages, or pages
    /// given by number (single pages and ranges, e.g. "1, 3-5"). Save gives the chosen pages in <see cref="PagesList"/>.
    /// </summary>
    internal class RedactionPageDialog : ContentView
    {
        private readonly SfPdfViewer pdfViewer;

        private readonly RadioButton currentPageButton;

        private readonly RadioButton oddPagesButton;

        private readonly RadioButton evenPagesButton;

        private readonly RadioButton specificPagesButton;

        private readonly Entry pagesEntry = new Entry { Placeholder = "e.g. 1, 3-5", IsEnabled = false };

        private readonly Label errorLabel = new Label { TextColor = Color.FromRgb(179, 38, 30), FontSize = 12, IsVisible = false };

        private readonly VerticalStackLayout layout;

        /// <summary>
        /// The options of one dialog form one group.
        /// </summary>
        private readonly string groupName = Guid.NewGuid().ToString();

        internal RedactionPageDialog(SfPdfViewer pdfViewer)
        {
            this.pdfViewer = pdfViewer;
            currentPageButton = CreateOption("CurrentPage", "Current page", true);
            oddPagesButton = CreateOption("OddPagesOnly", "Odd pages only", false);
            evenPagesButton = CreateOption("EvenPagesOnly", "Even pages only", false);
            specificPagesButton = CreateOption("SpecificPages", "Specific pages", false);
            specificPagesButton.CheckedChanged += (sender, e) => pagesEntry.IsEnabled = e.Value;
            var cancel = CreateButton("Cancel", "Cancel", (sender, e) => CloseRequested?.Invoke(this, EventArgs.Empty));
            var save = CreateButton("Save", "Save", Save_Clicked);
            layout = new VerticalStackLayout
            {
                Padding = new Thickness(24),
                Spacing = 8,
                Children =
                {
                    new Label { Text = Localized("MarkPagesForRedaction", "Mark pages for redaction"), FontSize = 20, FontAutoScalingEnabled = false },
                    currentPageButton,
                    oddPagesButton,
                    evenPagesButton,
                    specificPagesButton,
                    pagesEntry,
                    errorLabel,
                    new HorizontalStackLayout { Spacing = 8, HorizontalOptions = LayoutOptions.End, Children = { cancel, save } },
                },
            };
            Content = layout;
        }

        /// <summary>
        /// Occurs when the dialog asks to be closed.
        /// </summary>
        internal event EventHandler? CloseRequested;

        /// <summary>
        /// Occurs when the chosen pages are to be marked.
        /// </summary>
        internal event EventHandler? SaveRequested;

        /// <summary>
        /// Gets the numbers (from 1) of the pages chosen when the dialog was saved.
        /// </summary>
        internal List<int>? PagesList { get; private set; }

        /// <summary>
        /// Gives the dialog the translucent background of the liquid glass look, or none.
        /// </summary>
        internal void ApplyLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
            layout.BackgroundColor = enableLiquidGlassEffect ? LiquidGlassConstants.GlassViewColor : Colors.Transparent;
        }

        internal void UpdateFlowDirection(FlowDirection flowDirection)
        {
            layout.FlowDirection = flowDirection;
        }

        /// <summary>
        /// The pages of a list of numbers and ranges ("1, 3-5"), in order and once each; null when a part is no page of
        /// the document.
        /// </summary>
        internal static List<int>? ParsePages(string? text, int pageCount)
        {
            var pages = new SortedSet<int>();
            foreach (string part in (text ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] range = part.Split('-', StringSplitOptions.TrimEntries);
                if (range.Length > 2 || !int.TryParse(range[0], out int first) || !int.TryParse(range[^1], out int last) || first < 1 || last > pageCount || first > last)
                {
                    return null;
                }

                for (int page = first; page <= last; page++)
                {
                    pages.Add(page);
                }
            }

            return pages.Count > 0 ? pages.ToList() : null;
        }

        private void Save_Clicked(object? sender, EventArgs e)
        {
            int pageCount = pdfViewer.PageCount;
            List<int>? pages = currentPageButton.IsChecked ? new List<int> { pdfViewer.PageNumber }
                : oddPagesButton.IsChecked ? Enumerable.Range(1, pageCount).Where(page => page % 2 == 1).ToList()
                : evenPagesButton.IsChecked ? Enumerable.Range(1, pageCount).Where(page => page % 2 == 0).ToList()
                : ParsePages(pagesEntry.Text, pageCount);
            errorLabel.IsVisible = pages == null;
            if (pages == null)
            {
                errorLabel.Text = string.Format(Localized("InvalidPageNumbers", "Enter page numbers from 1 to {0}, e.g. 1, 3-5."), pageCount);
                return;
            }

            PagesList = pages;
            SaveRequested?.Invoke(this, EventArgs.Empty);
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private RadioButton CreateOption(string key, string fallback, bool isChecked)
        {
            return new RadioButton { Content = Localized(key, fallback), GroupName = groupName, IsChecked = isChecked, AutomationId = "RedactionPage" + key };
        }

        private static Button CreateButton(string key, string fallback, EventHandler clicked)
        {
            var button = new Button { Text = Localized(key, fallback), BackgroundColor = Colors.Transparent, TextColor = Color.FromRgb(103, 80, 164), AutomationId = "RedactionPage" + key + "Button" };
            button.Clicked += clicked;
            return button;
        }

        private static string Localized(string key, string fallback)
        {
            string text = SfPdfViewerResources.GetLocalizedString(key);
            return string.IsNullOrEmpty(text) ? fallback : text;
        }
    }
}
