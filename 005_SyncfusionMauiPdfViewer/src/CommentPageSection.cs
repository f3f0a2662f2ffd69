using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The part of the comments panel for one page: a header naming the page, which expands or collapses the
    /// section when tapped, over the items of the page's annotations.
    /// </summary>
    internal class CommentPageSection : ContentView
    {
        private readonly CommentsPanel panel;

        private readonly Label headerLabel;

        private readonly Label expandIcon;

        /// <summary>
        /// The items of the page's annotations, in the order they were added.
        /// </summary>
        internal readonly VerticalStackLayout annotationsContainer;

        internal CommentPageSection(int pageNumber, CommentsPanel panel)
        {
            this.PageNumber = pageNumber;
            this.panel = panel;
            this.headerLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
                TextColor = panel.CommentsPanelTitleTextColor,
                FontAutoScalingEnabled = false,
            };
            this.expandIcon = new Label
            {
                Text = "\u25BE",
                FontSize = 16,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                TextColor = panel.CommentsPanelBodyTextColor,
            };
            var header = new Grid
            {
                Padding = new Thickness(16, 8),
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } },
                AutomationId = "CommentPageSection" + pageNumber,
            };
            header.Add(this.headerLabel, 0);
            header.Add(this.expandIcon, 1);
            var tap = new TapGestureRecognizer();
            tap.Tapped += this.Header_Tapped;
            header.GestureRecognizers.Add(tap);
            this.annotationsContainer = new VerticalStackLayout { Spacing = 4, Padding = new Thickness(8, 0, 8, 8) };
            this.Content = new VerticalStackLayout { Children = { header, this.annotationsContainer } };
            this.UpdateHeader();
        }

        /// <summary>
        /// Gets the page (1 for the first) whose annotations the section lists.
        /// </summary>
        internal int PageNumber { get; }

        /// <summary>
        /// Gets the number of annotations listed.
        /// </summary>
        internal int AnnotationCount => this.annotationsContainer.Children.OfType<AnnotationItem>().Count();

        /// <summary>
        /// Lists the annotation in the section and gives its item.
        /// </summary>
        internal AnnotationItem AddAnnotation(Annotation annotation)
        {
            var item = new AnnotationItem(annotation, this.panel);
            this.annotationsContainer.Children.Add(item);
            this.UpdateHeader();
            return item;
        }

        /// <summary>
        /// Takes the annotation's item out of the section; false when the section does not list it.
        /// </summary>
        internal bool RemoveAnnotation(Annotation annotation)
        {
            AnnotationItem? item = this.annotationsContainer.Children.OfType<AnnotationItem>().FirstOrDefault(child => child.Annotation == annotation);
            if (item == null)
            {
                return false;
            }

            item.Detach();
            this.annotationsContainer.Children.Remove(item);
            this.UpdateHeader();
            return true;
        }

        /// <summary>
        /// Shows the items of the section.
        /// </summary>
        internal void ExpandSection()
        {
            this.annotationsContainer.IsVisible = true;
            this.expandIcon.Rotation = 0;
        }

        /// <summary>
        /// Hides the items of the section, leaving its header.
        /// </summary>
        internal void CollapseSection()
        {
            this.annotationsContainer.IsVisible = false;
            this.expandIcon.Rotation = -90;
        }

        private void Header_Tapped(object? sender, System.EventArgs e)
        {
            if (this.annotationsContainer.IsVisible)
            {
                this.CollapseSection();
            }
            else
            {
                this.ExpandSection();
            }
        }

        private void UpdateHeader()
        {
            this.headerLabel.Text = SfPdfViewerResources.GetLocalizedString("Page") + " " + this.PageNumber + " (" + this.AnnotationCount + ")";
        }
    }
}
