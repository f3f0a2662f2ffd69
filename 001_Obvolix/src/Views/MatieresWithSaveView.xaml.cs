/*
 * Code-behind whose only work is building this view from XAML.
 */
using Microsoft.Maui.Controls;

namespace Obvolix.Views
{
    public partial class MatieresWithSaveView : ContentView
    {
        public MatieresWithSaveView()
        {
            InitializeComponent();
        }
    }
}
