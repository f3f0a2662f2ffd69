using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// An annotation in the comments panel: its kind, author, date and text, its replies, and, while it is selected,
    /// a box to add a reply. Its more button opens a menu to edit its text or delete it; each reply's more button
    /// one to edit or delete that reply. Nothing can be changed on an annotation the settings do not let edit.
    /// </summary>
    internal class AnnotationItem : ContentView
    {
        private readonly CommentsPanel panel;

        private readonly Grid headerGrid;

        private readonly Label dateLabel;

        private readonly Label contentLabel;

        private readonly MaterialIconButton moreButton;

        private readonly VerticalStackLayout repliesLayout;

        private readonly Grid replyInput;

        private readonly Entry replyEntry;

        private readonly List<MaterialIconButton> replyMoreButtons = new List<MaterialIconButton>();

        internal AnnotationItem(Annotation annotation, CommentsPanel panel)
        {
            this.Annotation = annotation;
            this.panel = panel;
            this.AutomationId = "CommentItem" + annotation.GetType().Name;
            var kindLabel = new Label { Text = annotation.GetType().Name.Replace("Annotation", string.Empty), FontAttributes = FontAttributes.Bold, TextColor = panel.CommentsPanelTitleTextColor };
            var authorLabel = new Label { Text = string.IsNullOrEmpty(annotation.Author) ? SfPdfViewerResources.GetLocalizedString("GuestUser") : annotation.Author, TextColor = panel.CommentsPanelBodyTextColor };
            this.dateLabel = new Label { Text = panel.GetFormattedDateTimeByCulture(annotation.ModifiedDate), FontSize = 12, TextColor = panel.CommentsPanelBodyTextColor };
            this.contentLabel = new Label { Text = annotation.Text, TextColor = panel.CommentsPanelBodyTextColor, LineBreakMode = LineBreakMode.WordWrap };
            this.moreButton = new MaterialIconButton { Text = ToolbarMaterialFontName.MoreOption, IsVisible = false, AutomationId = "CommentMoreButton" };
            this.moreButton.Clicked += this.MoreButton_Clicked;

            // Rows: kind and author, date, text; the more button on the right. The comments panel finds the date
            // in row 1 and the text in row 2 of the second column.
            this.headerGrid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = 8 }, new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } },
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } },
            };
            this.headerGrid.Add(new HorizontalStackLayout { Spacing = 6, Children = { kindLabel, authorLabel } }, 1, 0);
            this.headerGrid.Add(this.dateLabel, 1, 1);
            this.headerGrid.Add(this.contentLabel, 1, 2);
            this.headerGrid.Add(this.moreButton, 2, 0);
            Grid.SetRowSpan(this.moreButton, 2);

            this.repliesLayout = new VerticalStackLayout { Spacing = 4, Padding = new Thickness(16, 4, 0, 0) };
            this.replyEntry = new Entry { Placeholder = SfPdfViewerResources.GetLocalizedString("AddReply"), AutomationId = "CommentReplyEntry" };
            this.replyEntry.Completed += this.PostReply;
            var postButton = new Button { Text = SfPdfViewerResources.GetLocalizedString("Reply"), AutomationId = "CommentPostButton", BackgroundColor = panel.GetCommentsPanelActionButtonBackgroundColor(), TextColor = panel.GetCommentsPanelActionButtonTextColor() };
            postButton.Clicked += this.PostReply;
            this.replyInput = new Grid
            {
                IsVisible = false,
                ColumnSpacing = 4,
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } },
            };
            this.replyInput.Add(this.replyEntry, 0);
            this.replyInput.Add(postButton, 1);

            this.MainBorder = new Border
            {
                Padding = new Thickness(8),
                StrokeThickness = 0,
                StrokeShape = new RoundRectangle { CornerRadius = 8 },
                BackgroundColor = panel.GetCommentsPanelContentBackgroundColor(),
                Content = new StackLayout { Spacing = 4, Children = { this.headerGrid, this.repliesLayout, this.replyInput } },
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += this.Item_Tapped;
            this.MainBorder.GestureRecognizers.Add(tap);
            this.Content = this.MainBorder;

            annotation.PropertyChanged += this.Annotation_PropertyChanged;
            this.ShowReplies();
        }

        /// <summary>
        /// Gets the annotation the item shows.
        /// </summary>
        internal Annotation Annotation { get; }

        /// <summary>
        /// Gets the frame of the item, holding its header, replies and reply box.
        /// </summary>
        internal Border MainBorder { get; }

        private bool CanEdit => this.panel.PdfViewer.AnnotationSettings.CanEdit(this.Annotation);

        /// <summary>
        /// Shows the item as selected: highlighted, its more button shown when asked, and its reply box open when
        /// the annotation has text or replies, or when it may be opened on an empty one.
        /// </summary>
        internal void Select(bool allowReplyInputOnEmpty, bool showMoreButton, bool notifyViewer)
        {
            this.MainBorder.BackgroundColor = this.panel.GetCommentsPanelItemHoverBackgroundColor();
            this.moreButton.IsVisible = showMoreButton && this.CanEdit;
            bool hasContent = !string.IsNullOrEmpty(this.Annotation.Text) || this.Annotation.Comments.Count > 0;
            this.replyInput.IsVisible = this.CanEdit && (allowReplyInputOnEmpty || hasContent);
            foreach (MaterialIconButton button in this.replyMoreButtons)
            {
                button.IsVisible = this.CanEdit;
            }

            if (notifyViewer)
            {
                this.panel.PdfViewer.SelectAnnotation(this.Annotation);
            }
        }

        /// <summary>
        /// Shows the item as not selected: no highlight, more buttons or reply box.
        /// </summary>
        internal void Deselect()
        {
            this.MainBorder.BackgroundColor = this.panel.GetCommentsPanelContentBackgroundColor();
            this.HideMoreButton();
            this.HideAllReplyMoreButtons();
            this.CloseReplyInput();
        }

        internal void HideMoreButton()
        {
            this.moreButton.IsVisible = false;
        }

        internal void HideAllReplyMoreButtons()
        {
            foreach (MaterialIconButton button in this.replyMoreButtons)
            {
                button.IsVisible = false;
            }
        }

        internal void CloseReplyInput()
        {
            this.replyInput.IsVisible = false;
            this.replyEntry.Text = string.Empty;
        }

        /// <summary>
        /// Stops following the annotation, once the item leaves the panel.
        /// </summary>
        internal void Detach()
        {
            this.Annotation.PropertyChanged -= this.Annotation_PropertyChanged;
        }

        private void Item_Tapped(object? sender, EventArgs e)
        {
            this.panel.SelectAnnotationItem(this, true);
        }

        /// <summary>
        /// Adds the typed reply to the annotation, by the panel's author, dated now.
        /// </summary>
        private void PostReply(object? sender, EventArgs e)
        {
            string text = this.replyEntry.Text?.Trim() ?? string.Empty;
            if (text.Length == 0 || !this.CanEdit)
            {
                return;
            }

            this.replyEntry.Text = string.Empty;
            this.Annotation.Comments.Add(new Comment(this.GetAuthor(), text, DateTime.Now));
        }

        private string GetAuthor()
        {
            string? author = !string.IsNullOrEmpty(this.panel.Author) ? this.panel.Author : this.panel.PdfViewer.AnnotationSettings.Author;
            return string.IsNullOrEmpty(author) ? SfPdfViewerResources.GetLocalizedString("GuestUser") : author;
        }

        private void MoreButton_Clicked(object? sender, EventArgs e)
        {
            this.panel.ShowAnnotationEditMenu(this.CreateMenu(
                () => this.EditText(this.contentLabel, this.Annotation.Text, text => this.Annotation.Text = text),
                () => this.panel.PdfViewer.RemoveAnnotation(this.Annotation)), this.moreButton);
        }

        /// <summary>
        /// Builds the menu of an edit and a delete button; each closes the menu and does its action.
        /// </summary>
        private Border CreateMenu(Action edit, Action delete)
        {
            var editButton = new Button { Text = SfPdfViewerResources.GetLocalizedString("Edit"), AutomationId = "CommentEditButton", BackgroundColor = Colors.Transparent, TextColor = this.panel.CommentsPanelBodyTextColor };
            var deleteButton = new Button { Text = SfPdfViewerResources.GetLocalizedString("Delete"), AutomationId = "CommentDeleteButton", BackgroundColor = Colors.Transparent, TextColor = this.panel.CommentsPanelBodyTextColor };
            editButton.Clicked += (sender, e) =>
            {
                this.panel.HideAnnotationEditMenus();
                edit();
            };
            deleteButton.Clicked += (sender, e) =>
            {
                this.panel.HideAnnotationEditMenus();
                delete();
            };
            return new Border
            {
                WidthRequest = 130,
                HeightRequest = 100,
                BackgroundColor = this.panel.GetCommentsPanelEditMenuBackgroundColor(),
                StrokeShape = new RoundRectangle { CornerRadius = 4 },
                Content = new VerticalStackLayout { Children = { editButton, deleteButton } },
            };
        }

        /// <summary>
        /// Puts an editor with the text in place of the label, with a save and a cancel button; saving applies the
        /// edited text.
        /// </summary>
        private void EditText(Label label, string? text, Action<string> apply)
        {
            if (label.Parent is not Layout layout)
            {
                return;
            }

            var editor = new Editor { Text = text, AutoSize = EditorAutoSizeOption.TextChanges, AutomationId = "CommentEditor" };
            var saveButton = new Button { Text = SfPdfViewerResources.GetLocalizedString("Save"), AutomationId = "CommentSaveButton" };
            var cancelButton = new Button { Text = SfPdfViewerResources.GetLocalizedString("Cancel"), AutomationId = "CommentCancelButton", BackgroundColor = Colors.Transparent, TextColor = this.panel.GetCommentsPanelCancelButtonColor() };
            var editLayout = new VerticalStackLayout { Children = { editor, new HorizontalStackLayout { Spacing = 4, Children = { saveButton, cancelButton } } } };
            int index = layout.Children.IndexOf(label);
            Grid.SetRow(editLayout, Grid.GetRow(label));
            Grid.SetColumn(editLayout, Grid.GetColumn(label));
            layout.Children.Remove(label);
            layout.Children.Insert(index, editLayout);
            void Close()
            {
                layout.Children.Remove(editLayout);
                layout.Children.Insert(index, label);
            }

            saveButton.Clicked += (sender, e) =>
            {
                Close();
                apply(editor.Text ?? string.Empty);
            };
            cancelButton.Clicked += (sender, e) => Close();
            editor.Focus();
        }

        /// <summary>
        /// Lists the replies: each with its author, date and text, and a more button to edit or delete it.
        /// </summary>
        private void ShowReplies()
        {
            this.repliesLayout.Children.Clear();
            this.replyMoreButtons.Clear();
            foreach (Comment comment in this.Annotation.Comments.ToList())
            {
                var textLabel = new Label { Text = comment.Text, TextColor = this.panel.CommentsPanelBodyTextColor, LineBreakMode = LineBreakMode.WordWrap };
                var more = new MaterialIconButton { Text = ToolbarMaterialFontName.MoreOption, IsVisible = false, AutomationId = "ReplyMoreButton" };
                more.Clicked += (sender, e) => this.panel.ShowAnnotationEditMenu(this.CreateMenu(
                    () => this.EditText(textLabel, comment.Text, text =>
                    {
                        comment.Text = text;
                        comment.ModifiedDate = DateTime.Now;
                    }),
                    () => this.Annotation.Comments.Remove(comment)), more);
                this.replyMoreButtons.Add(more);
                var reply = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } },
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } },
                };
                reply.Add(new Label { Text = (comment.Author ?? string.Empty) + "  " + this.panel.GetFormattedDateTimeByCulture(comment.ModifiedDate), FontSize = 12, TextColor = this.panel.CommentsPanelBodyTextColor }, 0, 0);
                reply.Add(textLabel, 0, 1);
                reply.Add(more, 1, 0);
                this.repliesLayout.Children.Add(reply);
            }
        }

        /// <summary>
        /// Follows the annotation's text and its replies: those added, removed or changed.
        /// </summary>
        private void Annotation_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Annotation.Text))
            {
                DispatcherUtils.Dispatch(this, () => this.contentLabel.Text = this.Annotation.Text);
            }
            else if (e.PropertyName == nameof(Annotation.Comments))
            {
                DispatcherUtils.Dispatch(this, this.ShowReplies);
            }
        }
    }
}
