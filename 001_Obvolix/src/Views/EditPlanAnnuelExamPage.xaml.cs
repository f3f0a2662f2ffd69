/*
 * Code-behind for a MAUI page that asks its view model to load data when the page appears.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Obvolix.ViewModels;

namespace Obvolix.Views
{
    public partial class EditPlanAnnuelExamPage : ContentPage
    {
        public EditPlanAnnuelExamPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null BindingContext, or one of another type, turns the LoadData call into a no-op.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            (BindingContext as EditPlanAnnuelExamViewModel)?.LoadData();
        }
    }
}
