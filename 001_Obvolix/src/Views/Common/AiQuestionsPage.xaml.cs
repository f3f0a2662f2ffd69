using Obvolix.ViewModels;

namespace Obvolix.Views.Common;

/// <summary>
/// The assistant's questions before a generation; answering or skipping completes the view model's task.
/// </summary>
public partial class AiQuestionsPage : ContentPage
{
    public AiQuestionsPage(AiQuestionsViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
