namespace Obvolix.Views;

/// <summary>
/// Built only while Views/PDFViewPage.xaml(.cs) is left out of the build (its viewer is part 005,
/// not built yet): the page names the file it was asked to show, so the resource list still opens.
/// Remove this file from the build when PDFViewPage comes in.
/// </summary>
public partial class PDFViewPage : ContentPage
{
    public PDFViewPage(string pdfPath)
    {
        Title = Path.GetFileName(pdfPath);
        Content = new Label { Text = pdfPath, Margin = 20 };
    }
}
