/*
 * Code-behind for a content page whose layout is declared in XAML.
 */
namespace Obvolix.Views
{
    public partial class DashBoard : ContentPage
    {
        public DashBoard()
        {
            // Builds the XAML-declared controls, so they exist only after this call.
            InitializeComponent();
        }
    }
}
