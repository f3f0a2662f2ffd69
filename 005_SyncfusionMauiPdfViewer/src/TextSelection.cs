using Syncfusion.Drawing;
using Color = Microsoft.Maui.Graphics.Color;
using ItemTappedEventArgs = Microsoft.Maui.Controls.ItemTappedEventArgs;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides the text selected in the PDF viewer and where it is.
    /// </summary>
    public class TextSelectionChangedEventArgs : EventArgs
    {
        internal TextSelectionChangedEventArgs(string selectedText, int pageNumber)
        {
            this.SelectedText = selectedText;
            this.PageNumber = pageNumber;
        }

        /// <summary>
        /// Gets the selected text.
        /// </summary>
        public string SelectedText { get; }

        /// <summary>
        /// Gets the one-based number of the page the text is on.
        /// </summary>
        public int PageNumber { get; }

        /// <summary>
        /// Gets the bounds of each selected line, in page units.
        /// </summary>
        public List<RectangleF> SelectedTextLineBounds { get; } = new List<RectangleF>();

        /// <summary>
        /// Gets or sets whether the handler dealt with the selection (the viewer then shows no context menu).
        /// </summary>
        public bool Handled { get; set; }
    }

    /// <summary>
    /// Settings of text selection.
    /// </summary>
    public class TextSelectionSettings : BindableObject
    {
        /// <summary>
        /// Identifies the <see cref="HighlightColor"/> bindable property.
        /// </summary>
        public static readonly BindableProperty HighlightColorProperty = BindableProperty.Create(nameof(HighlightColor), typeof(Color), typeof(TextSelectionSettings), Color.FromRgba(0, 118, 255, 64));

        /// <summary>
        /// Gets or sets the colour selected text is highlighted with.
        /// </summary>
        public Color HighlightColor
        {
            get => (Color)this.GetValue(HighlightColorProperty);
            set => this.SetValue(HighlightColorProperty, value);
        }
    }

    /// <summary>
    /// An option offered on selected text.
    /// </summary>
    internal class TextSelectionOptions
    {
    }

    /// <summary>
    /// The menu shown over selected text: one button per item; a tap on one raises <see cref="ItemTapped"/> with it.
    /// </summary>
    internal class TextSelectionContextMenu : ContentView
    {
        readonly HorizontalStackLayout m_items = new HorizontalStackLayout { Spacing = 0 };

        internal TextSelectionContextMenu()
        {
            this.Content = new Grid
            {
                BackgroundColor = Color.FromRgb(0x2B, 0x2B, 0x2B),
                Padding = new Thickness(4),
                Children = { this.m_items },
            };
        }

        internal event EventHandler<ItemTappedEventArgs>? ItemTapped;

        internal void AddItems(List<string> items)
        {
            foreach (var item in items)
            {
                int index = this.m_items.Children.Count;
                var button = new Button { Text = item, BackgroundColor = Colors.Transparent, TextColor = Colors.White, Padding = new Thickness(8, 4) };
                button.Clicked += (sender, e) => this.ItemTapped?.Invoke(this, new ItemTappedEventArgs(this.m_items, item, index));
                this.m_items.Children.Add(button);
            }
        }

        /// <summary>
        /// Puts every item back to its normal look (no hover or press left over) before the menu is hidden.
        /// </summary>
        internal void Clear()
        {
            foreach (var item in this.m_items.Children.OfType<VisualElement>())
            {
                VisualStateManager.GoToState(item, VisualStateManager.CommonStates.Normal);
            }
        }
    }
}
