/*
 * Displays supplied HTML with a page title and prints it by running the browser's print script
 * from a button handler.
 */
using System;
using Microsoft.Maui.Controls;

namespace Obvolix.Views;

public partial class PrintPage : ContentPage
{
	public PrintPage()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Chains to the parameterless constructor so that InitializeComponent creates webView before
    /// LoadHtml sets its source.
    /// </summary>
    public PrintPage(string htmlContent, string title) : this()
    {
        LoadHtml(htmlContent, title);
    }

    public void LoadHtml(string htmlContent, string title)
    {
        // تحميل صفحة HTML في WebView
        webView.Source = new HtmlWebViewSource
        {
            Html = htmlContent
        };

        this.Title = title;
    }

    /// <summary>
    /// Any exception from the script call is caught and discarded, so a failed print reports
    /// nothing.
    /// </summary>
    private async void OnPrintButtonClicked(object sender, EventArgs e)
    {
        try
        {
            // استدعاء دالة الطباعة في الصفحة
            await webView.EvaluateJavaScriptAsync("window.print();");
        }
        catch (Exception)
        {
        }
    }
}
