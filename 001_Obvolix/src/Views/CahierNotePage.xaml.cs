using System;
using System.Collections.Generic;
using Microsoft.Maui.Dispatching;
using System.Web;

namespace Obvolix.Views;

public partial class CahierNotePage : ContentPage
{
    ViewModels.CahierNoteViewModel ViewModel;

    public CahierNotePage(ViewModels.CahierNoteViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        ViewModel = vm;
    }

    private async void ContentPage_Appearing(object sender, EventArgs e)
    {
    }
    private async void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
    {
        if (e.Url.StartsWith("mauicall://click"))
        {
            // Cancelling keeps the web view from trying to load the custom scheme.
            e.Cancel = true;

            try
            {
                var uri = new Uri(e.Url);
                var query = uri.Query ?? string.Empty;
                // Uri.Query keeps the leading '?', so it is removed before the first key is split
                // out.
                if (query.StartsWith("?"))
                    query = query.Substring(1);

                // Keys match case-insensitively, so "Student=3" still answers the "student"
                // lookup, and a repeated key keeps its last value.
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (!string.IsNullOrEmpty(query))
                {
                    var pairs = query.Split('&', StringSplitOptions.RemoveEmptyEntries);
                    foreach (var pair in pairs)
                    {
                        // Splits at the first '=' only, so "column=a=b" yields the value "a=b"; a
                        // pair with no '=' maps to an empty string.
                        var idx = pair.IndexOf('=');
                        if (idx >= 0)
                        {
                            var key = Uri.UnescapeDataString(pair.Substring(0, idx));
                            var value = Uri.UnescapeDataString(pair.Substring(idx + 1));
                            values[key] = value;
                        }
                        else
                        {
                            var key = Uri.UnescapeDataString(pair);
                            values[key] = string.Empty;
                        }
                    }
                }

                // A missing key leaves its variable null, and the command still gets both, in the
                // order student then column.
                values.TryGetValue("student", out var student);
                values.TryGetValue("column", out var col);

                ViewModel.UpdateNoteCommand.Execute(new object[] { student, col });
            }
            catch (Exception)
            {
            }
        }
    }
    void printClicked(object sender, EventArgs e)
    {
        // print() runs inside the loaded page's JavaScript context.
        webview.EvaluateJavaScriptAsync("print()");
    }
}
