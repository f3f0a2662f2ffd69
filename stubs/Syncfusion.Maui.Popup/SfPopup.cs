// Stands in for Syncfusion.Maui.Popup's SfPopup (with PopupStyle, PopupRelativePosition, PopupAnimationMode): a popup
// that shows the view made from its content template beside another view.
namespace Syncfusion.Maui.Popup
{
    public enum PopupRelativePosition
    {
        AlignTop,
        AlignToLeftOf,
        AlignToRightOf,
        AlignBottom,
    }

    public enum PopupAnimationMode
    {
        Fade,
        None,
    }

    /// <summary>
    /// Colours and corners of a popup.
    /// </summary>
    public class PopupStyle
    {
        public double CornerRadius { get; set; } = 4;

        public Color PopupBackground { get; set; } = Colors.White;

        public Color MessageBackground { get; set; } = Colors.White;
    }

    /// <summary>
    /// A popup. Showing it creates its content from <see cref="ContentTemplate"/> inside
    /// <see cref="PopupOverlayContainer"/> and records where it goes; the platform puts the container on screen.
    /// </summary>
    public class SfPopup : View
    {
        public bool ShowOverlayAlways { get; set; } = true;

        public bool ShowHeader { get; set; } = true;

        public bool ShowFooter { get; set; }

        public PopupAnimationMode AnimationMode { get; set; }

        public PopupStyle PopupStyle { get; } = new PopupStyle();

        public DataTemplate? ContentTemplate { get; set; }

        /// <summary>
        /// Gets the container the content is shown in.
        /// </summary>
        public ContentView PopupOverlayContainer { get; } = new ContentView();

        public bool IsOpen { get; set; }

        /// <summary>
        /// Gets the view the popup was last shown beside, the side and the offsets.
        /// </summary>
        public View? RelativeView { get; private set; }

        public PopupRelativePosition RelativePosition { get; private set; }

        public Point Offset { get; private set; }

        /// <summary>
        /// Shows the popup on the given side of the view, shifted by the offsets.
        /// </summary>
        public void ShowRelativeToView(View view, PopupRelativePosition position, double absoluteX = 0, double absoluteY = 0)
        {
            this.RelativeView = view;
            this.RelativePosition = position;
            this.Offset = new Point(absoluteX, absoluteY);
            var content = this.ContentTemplate?.CreateContent() as View;
            if (content?.Parent is ContentView oldParent && oldParent != this.PopupOverlayContainer)
            {
                oldParent.Content = null;
            }

            this.PopupOverlayContainer.Content = content;
            this.PopupOverlayContainer.WidthRequest = this.WidthRequest;
            this.PopupOverlayContainer.HeightRequest = this.HeightRequest;
            this.IsOpen = true;
        }

        /// <summary>
        /// Lays the open popup out again at its current size.
        /// </summary>
        public void Refresh()
        {
            this.PopupOverlayContainer.WidthRequest = this.WidthRequest;
            this.PopupOverlayContainer.HeightRequest = this.HeightRequest;
            this.PopupOverlayContainer.InvalidateMeasure();
        }
    }
}
