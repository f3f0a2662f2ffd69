using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.ListView;
using ItemTappedEventArgs = Syncfusion.Maui.ListView.ItemTappedEventArgs;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The desktop list of standard stamps, opened from the stamp menu of the annotation toolbar: choosing
    /// a stamp starts the stamp mode, and the next tap on a page places it there.
    /// </summary>
    internal class StampListView : ContentView
    {
        private readonly SfPdfViewer pdfViewer;
        private readonly SfListView listView;

        internal StampListView(SfPdfViewer pdfViewer, StampsData stampsData)
        {
            this.pdfViewer = pdfViewer;
            listView = CreateStampList(stampsData.StandardStampItems, pdfViewer.StampContextMenuBackgroundColor);
            listView.ItemTapped += ListView_ItemTapped;
            AutomationId = "StandardStampListView";
            Content = listView;
        }

        /// <summary>
        /// Gets the kind of the chosen standard stamp.
        /// </summary>
        internal StampType StampType { get; private set; }

        /// <summary>
        /// Makes a list of stamps, each drawn as its caption in its colours.
        /// </summary>
        internal static SfListView CreateStampList(System.Collections.IEnumerable items, Color background)
        {
            return new SfListView
            {
                ItemsSource = items,
                ItemSize = 48,
                WidthRequest = 260,
                BackgroundColor = background,
                ItemTemplate = new DataTemplate(() =>
                {
                    var label = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        LineBreakMode = LineBreakMode.TailTruncation,
                    };
                    label.SetBinding(Label.TextProperty, nameof(StandardStamps.LabelText));
                    label.SetBinding(Label.TextColorProperty, nameof(StandardStamps.LabelTextColor));
                    var border = new Border { StrokeThickness = 2, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(12, 6, 12, 6), Content = label };
                    border.SetBinding(Border.StrokeProperty, nameof(StandardStamps.BorderColor));
                    border.SetBinding(VisualElement.BackgroundProperty, nameof(StandardStamps.BorderBackground));
                    border.SetBinding(VisualElement.WidthRequestProperty, nameof(StandardStamps.BorderWidth));
                    return border;
                }),
            };
        }

        /// <summary>
        /// Releases the list and its handler.
        /// </summary>
        internal void DisposeItem()
        {
            listView.ItemTapped -= ListView_ItemTapped;
            listView.ItemsSource = null;
            Content = null;
        }

        private void ListView_ItemTapped(object? sender, ItemTappedEventArgs e)
        {
            if (e.DataItem is not StandardStamps stamp)
            {
                return;
            }

            StampType = stamp.GetStampType(stamp.LabelText);
            if (pdfViewer.CustomStampListView != null)
            {
                pdfViewer.CustomStampListView.CustomStamp = false;
            }

            IsVisible = false;
            pdfViewer.AnnotationMode = AnnotationMode.Stamp;
            pdfViewer.ShowToast(SfPdfViewerResources.GetLocalizedString("AddStampToastMessage"), LayoutOptions.Center);
        }
    }
}
