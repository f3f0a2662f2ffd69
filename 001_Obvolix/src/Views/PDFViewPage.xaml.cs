/*
 * Shows a PDF from a file path: the constructor opens the file and hands the read stream to the
 * page's viewer control.
 */
using System.IO;
using Indiko.Maui.Controls.Markdown;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Mopups.Pages;
using Mopups.Services;
using Obvolix.Models;
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class PDFViewPage : ContentPage
{
    private string filePath;

    /// <summary>
    /// File.OpenRead throws if the path is missing or unreadable, so the page cannot be built for a
    /// bad path.
    /// </summary>
    public PDFViewPage(string pdfPath)
    {
        InitializeComponent();
        // Load the PDF document
        Stream documentStream = File.OpenRead(pdfPath);
        pdfViewer.DocumentSource = documentStream;
    }
}
