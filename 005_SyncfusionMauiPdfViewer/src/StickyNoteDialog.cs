using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The pop-up of a sticky note, shown beside it: its text, which can be edited and saved when the
    /// settings allow the note to be edited, and buttons to edit, save and close. The viewer places it over
    /// the pages and shows or hides its buttons for a hover preview or a selection.
    /// </summary>
    internal class StickyNoteDialog : Border
    {
        private readonly AnnotationSettings annotationSettings;

        internal StickyNoteDialog(AnnotationSettings annotationSettings)
        {
            this.annotationSettings = annotationSettings;
            AutomationId = "StickyNoteDialog";
            Background = Color.FromArgb("#FFF8E1");
            Stroke = Color.FromArgb("#CAC4D0");
            StrokeThickness = 1;
            StrokeShape = new RoundRectangle { CornerRadius = 8 };
            Padding = new Thickness(12, 8, 8, 8);
            Shadow = new Shadow { Brush = Colors.Black, Offset = new Point(2, 2), Radius = 12, Opacity = 0.3f };
            ZIndex = 2;

            StickyNoteEditor = new CustomizedEditor
            {
                Placeholder = SfPdfViewerResources.GetLocalizedString("StickyNoteEditorPlaceholder"),
                FontSize = 14,
                AutomationId = "StickyNoteDialogEditor",
            };
            EditButton = CreateButton(ToolbarMaterialFontName.Edit, "Edit");
            SaveButton = CreateButton("\uE70C", "Save");
            CloseButton = CreateButton(ToolbarMaterialFontName.Close, "Close");
            EditButton.Clicked += EditButton_Clicked;
            SaveButton.Clicked += SaveButton_Clicked;
            CloseButton.Clicked += (s, e) => CloseRequested?.Invoke(this, EventArgs.Empty);

            var buttons = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.End };
            buttons.Children.Add(EditButton);
            buttons.Children.Add(SaveButton);
            buttons.Children.Add(CloseButton);
            var layout = new Grid { RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) } };
            layout.Add(buttons, 0, 0);
            layout.Add(StickyNoteEditor, 0, 1);
            Content = layout;
        }

        /// <summary>
        /// Raised when the text has been saved to the sticky note.
        /// </summary>
        internal event EventHandler<EventArgs>? StickNoteTextSubmitted;

        /// <summary>
        /// Raised when the close button is clicked.
        /// </summary>
        internal event EventHandler<EventArgs>? CloseRequested;

        /// <summary>
        /// Gets whether the pop-up is shown (placed in the viewer).
        /// </summary>
        internal bool IsOpen => Parent != null;

        /// <summary>
        /// Gets the sticky note the pop-up shows.
        /// </summary>
        internal StickyNoteAnnotation? StickyAnnotation { get; private set; }

        /// <summary>
        /// Gets the editor of the note's text.
        /// </summary>
        internal CustomizedEditor StickyNoteEditor { get; }

        internal MaterialIconButton EditButton { get; }

        internal MaterialIconButton SaveButton { get; }

        internal MaterialIconButton CloseButton { get; }

        /// <summary>
        /// Shows the given sticky note and its text.
        /// </summary>
        internal void SetAnnotationAndStickyText(StickyNoteAnnotation stickyNoteAnnotation)
        {
            StickyAnnotation = stickyNoteAnnotation;
            StickyNoteEditor.Text = stickyNoteAnnotation.Text;
        }

        /// <summary>
        /// Forgets the sticky note and clears the text.
        /// </summary>
        internal void Reset()
        {
            StickyAnnotation = null;
            StickyNoteEditor.Text = string.Empty;
        }

        private MaterialIconButton CreateButton(string glyph, string key)
        {
            var button = new MaterialIconButton
            {
                Text = glyph,
                FontSize = 18,
                FontAutoScalingEnabled = false,
                HeightRequest = 32,
                WidthRequest = 32,
                AutomationId = "StickyNoteDialog" + key,
            };
            SemanticProperties.SetDescription(button, SfPdfViewerResources.GetLocalizedString(key));
            return button;
        }

        /// <summary>
        /// Makes the text editable when the settings allow the note to be edited.
        /// </summary>
        private void EditButton_Clicked(object? sender, EventArgs e)
        {
            if (StickyAnnotation == null || !annotationSettings.CanEdit(StickyAnnotation))
            {
                return;
            }

            StickyNoteEditor.IsReadOnly = false;
            StickyNoteEditor.IsEnabled = true;
            EditButton.IsVisible = false;
            SaveButton.IsVisible = true;
            StickyNoteEditor.Focus();
        }

        /// <summary>
        /// Writes the typed text to the sticky note.
        /// </summary>
        private void SaveButton_Clicked(object? sender, EventArgs e)
        {
            if (StickyAnnotation != null && StickyAnnotation.Text != StickyNoteEditor.Text)
            {
                StickyAnnotation.Text = StickyNoteEditor.Text ?? string.Empty;
            }

            StickNoteTextSubmitted?.Invoke(this, EventArgs.Empty);
        }
    }
}
