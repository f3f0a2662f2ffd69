using Microsoft.Maui.Controls;

namespace Obvolix.Views
{
    public partial class AbscencesPage : ContentView
    {
        public AbscencesPage()
        {
            // Loads the markup layout; collectionView stays null until this runs.
            InitializeComponent();
        }
    }
}
