/*
 * Code-behind that only builds this view from its XAML markup.
 */
using Obvolix.ViewModels;

namespace Obvolix.Views
{
    public partial class MatieresView : ContentView
    {
        public MatieresView()
        {
            InitializeComponent();
        }
    }
}
