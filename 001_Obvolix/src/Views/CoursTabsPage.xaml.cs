/*
 * Code-behind for a MAUI page whose constructor only loads the layout declared in its paired XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Obvolix.Models.Pedagogy;
using UraniumUI.Icons.FontAwesome;
using UraniumUI.Material.Controls;

namespace Obvolix.Views
{
    public partial class CoursTabsPage : ContentPage
    {

        public CoursTabsPage()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
