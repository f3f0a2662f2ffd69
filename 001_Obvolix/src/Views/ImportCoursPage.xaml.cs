using Obvolix.ViewModels;

namespace Obvolix.Views;

public partial class ImportCoursPage : ContentPage
{
    public ImportCoursPage()
    {
        InitializeComponent();
        BindingContext = new ImportCoursViewModel();
    }
}
