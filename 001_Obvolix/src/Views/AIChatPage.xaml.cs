using Obvolix.ViewModels;

namespace Obvolix.Views;

/// <summary>
/// Chat-style page for the AI Chat tool.
/// Displays a message thread with chat bubbles, action links
/// on assistant messages, and attached HTML documents.
/// </summary>
public partial class AIChatPage : ContentPage
{
    public AIChatPage()
    {
        InitializeComponent();
        BindingContext = new AIChatViewModel();
    }
}
