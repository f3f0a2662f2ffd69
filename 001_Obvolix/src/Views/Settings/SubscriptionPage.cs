/*
 * Loads the page's XAML layout, then binds it to a new subscription view model on each
 * construction.
 */
using Microsoft.Maui.Controls;

namespace Obvolix.Views.Settings
{
    public partial class SubscriptionPage : ContentPage
    {
        public SubscriptionPage()
        {
            InitializeComponent();
            BindingContext = new ViewModels.SubscriptionViewModel();
        }
    }
}
