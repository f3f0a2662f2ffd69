using Microsoft.Maui.Controls;
using Syncfusion.Maui.ListView;
using ItemTappedEventArgs = Syncfusion.Maui.ListView.ItemTappedEventArgs;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The desktop list of custom stamps, opened from the stamp menu of the annotation toolbar: choosing a
    /// stamp starts the stamp mode with it; "Create" opens the dialog in which a new stamp is made.
    /// </summary>
    internal class CustomStampListView : ContentView
    {
        private readonly SfPdfViewer pdfViewer;
        private readonly SfListView listView;
        private readonly MaterialTextButton createButton;

        internal CustomStampListView(SfPdfViewer pdfViewer, StampsData stampsData)
        {
            this.pdfViewer = pdfViewer;
            StampsData = stampsData;
            AutomationId = "CustomStampListView";
            listView = StampListView.CreateStampList(stampsData.CustomStampItems, pdfViewer.StampContextMenuBackgroundColor);
            listView.ItemTapped += ListView_ItemTapped;
            createButton = new MaterialTextButton { Text = SfPdfViewerResources.GetLocalizedString("CreateStamps"), FontSize = 14, AutomationId = "CustomStampListViewCreate" };
            createButton.Clicked += CreateButton_Clicked;
            var layout = new VerticalStackLayout { BackgroundColor = pdfViewer.StampContextMenuBackgroundColor };
            layout.Children.Add(createButton);
            layout.Children.Add(listView);
            Content = layout;
        }

        /// <summary>
        /// Gets the stamps the list shows.
        /// </summary>
        internal StampsData? StampsData { get; private set; }

        /// <summary>
        /// Gets or sets whether the stamp to place is a custom one.
        /// </summary>
        internal bool CustomStamp { get; set; }

        /// <summary>
        /// Gets or sets the custom stamp chosen in the list, until it is placed.
        /// </summary>
        internal StandardStamps? CustomStampData { get; set; }

        /// <summary>
        /// Releases the list and its handlers.
        /// </summary>
        internal void DisposeItem()
        {
            listView.ItemTapped -= ListView_ItemTapped;
            createButton.Clicked -= CreateButton_Clicked;
            listView.ItemsSource = null;
            StampsData = null;
            Content = null;
        }

        private void ListView_ItemTapped(object? sender, ItemTappedEventArgs e)
        {
            if (e.DataItem is not StandardStamps stamp)
            {
                return;
            }

            CustomStampData = stamp;
            CustomStamp = true;
            IsVisible = false;
            pdfViewer.AnnotationMode = AnnotationMode.Stamp;
            pdfViewer.ShowToast(SfPdfViewerResources.GetLocalizedString("AddStampToastMessage"), LayoutOptions.Center);
        }

        /// <summary>
        /// Opens the custom stamp dialog, adding it to the viewer the first time.
        /// </summary>
        private void CreateButton_Clicked(object? sender, System.EventArgs e)
        {
            IsVisible = false;
            var args = new AnnotationModalViewAppearingEventArgs(null);
            pdfViewer.OnCustomStampModalViewAppearing(args);
            if (args.Cancel)
            {
                return;
            }

            pdfViewer.CreateCustomStampDialog();
            var dialog = pdfViewer.CustomStampViewDialog;
            if (dialog == null)
            {
                return;
            }

            if (!dialog.IsAddedInView)
            {
                dialog.IsAddedInView = true;
                pdfViewer.Children.Add(dialog);
            }

            dialog.IsVisible = true;
            dialog.SetLiquidGlassEffect(pdfViewer.EnableLiquidGlassEffect);
        }
    }
}
