/*
 * Page bound to a new GenerateExamAIViewModel, whose Appearing runs on every navigation to this
 * page, not only the first.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class GenerateExamPage : ContentPage
{
    public GenerateExamPage()
    {
        InitializeComponent();
        BindingContext = new GenerateExamAIViewModel();
    }
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        ((GenerateExamAIViewModel)BindingContext).Appearing();
    }
}
