/*
 * Shows the current school year's annual exam plans, highest term first, and opens the editor page
 * to add or edit one. OnAppearing sets IsBusy when plans changed at or after LastLoad.
 * LoadPlansAsync queries the plans for Tools.AnneeEnCours, sorts them, stamps LastLoad and clears
 * IsBusy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.Views;

namespace Obvolix.ViewModels
{
    public class PlanAnnuelExamViewModel : BaseViewModel
    {
        private List<PlanAnnuelExam> _planAnnuelExams = new List<PlanAnnuelExam>();
        public List<PlanAnnuelExam> PlanAnnuelExams
        {
            get => _planAnnuelExams;
            set => SetProperty(ref _planAnnuelExams, value);
        }

        public Command AddPlanCommand { get; }
        public Command<PlanAnnuelExam> EditPlanCommand { get; }
        public Command RefreshCommand { get; }

        public PlanAnnuelExamViewModel()
        {
            Title = "رزنامة الاختبارات السنوية";
            AddPlanCommand = new Command(OnAddPlan);
            EditPlanCommand = new Command<PlanAnnuelExam>(OnEditPlan);
            RefreshCommand = new Command(async () => await LoadPlansAsync());
        }

        private async Task LoadPlansAsync()
        {
            // With no current year, nothing can be queried: the existing list stays and the busy
            // state is cleared.
            if (Tools.AnneeEnCours == null) { IsBusy = false; return; }

            var plans = await PlanAnnuelExam.WhereAsync(p => p.idannee == Tools.AnneeEnCours.Id);
            // Sorted by trim descending, so term 3 plans appear before term 1 plans.
            PlanAnnuelExams = plans.OrderByDescending(p => p.trim).ToList();
            OnPropertyChanged(nameof(PlanAnnuelExams));
            LastLoad = DateTime.Now;
            IsBusy = false;
        }



        private async void OnAddPlan()
        {
          


            await Shell.Current.GoToAsync(nameof(EditPlanAnnuelExamPage));
        }

        private async void OnEditPlan(PlanAnnuelExam plan)
        {
            // A null plan is ignored, so nothing is navigated.
            if (plan == null) return;
            // The editor receives the plan's id through the PlanId query key.
            await Shell.Current.GoToAsync($"{nameof(EditPlanAnnuelExamPage)}?{nameof(EditPlanAnnuelExamViewModel.PlanId)}={plan.Id}");
        }

        public override async Task OnAppearing()
        {
            // Reloads whenever stored plans changed at or after the last load, including an update
            // at the same instant.
            if (LastLoad <= PlanAnnuelExam.LastUpdate)
            {
                IsBusy = true;
            }
        }
    }
}
