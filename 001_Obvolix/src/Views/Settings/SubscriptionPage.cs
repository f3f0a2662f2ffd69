using Microsoft.Maui.Controls;

namespace Obvolix.Views.Settings
{
    public partial class SubscriptionPage : ContentPage
    {
        /// <summary>
        /// Sets no BindingContext; bindings expect a SubscriptionViewModel set elsewhere.
        /// </summary>
        public SubscriptionPage()
        {
            InitializeComponent();
        }
    }
}
