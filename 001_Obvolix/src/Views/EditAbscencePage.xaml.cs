/*
 * Page whose constructor just builds its compiled XAML layout.
 */
namespace Obvolix.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EditAbscencePage : ContentPage
{
    public EditAbscencePage()
    {
        // Creates the XAML-declared elements; named ones are null before this.
        InitializeComponent();
    }
}
