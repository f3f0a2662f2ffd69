/*
 * Page bound to a fresh EditExamViewModel created per instance.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class EditExamPage : ContentPage
{
    public EditExamPage()
    {
        InitializeComponent();
        BindingContext = new EditExamViewModel();
    }
}
