/*
 * MAUI page code-behind whose XAML is compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Obvolix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewClassePage : ContentPage
	{
        public NewClassePage()
		{
            // Builds the XAML-defined controls, so named elements exist only after this.
            InitializeComponent();
        }
	}
}
