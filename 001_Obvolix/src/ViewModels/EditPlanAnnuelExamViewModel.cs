/*
 * Backs the editor for a trimester exam schedule. PlanId arrives from the Shell query, and
 * LoadData copies either the fetched plan or a new PlanAnnuelExam into the Trim, Start and End
 * fields. Save is enabled only while Start is not after End. OnSave writes the fields back into
 * the plan, then inserts or updates it according to IsExistingPlan.
 */
using Microsoft.Maui.Controls;
using Obvolix.Models;
using System;
using System.Collections.Generic;

namespace Obvolix.ViewModels
{
    [QueryProperty(nameof(PlanId), nameof(PlanId))]
    public class EditPlanAnnuelExamViewModel : BaseViewModel
    {
        private PlanAnnuelExam? _plan;

        /// <summary>
        /// Working copies edited by the UI; _plan receives them only in OnSave, so leaving without
        /// saving leaves it unchanged.
        /// </summary>
        private int _trim;
        private DateTime _start;
        private DateTime _end;
        private bool _isExistingPlan;

        public string? PlanId
        {
            get; set;
        }

        public int Trim
        {
            get => _trim;
            set => SetProperty(ref _trim, value);
        }

        public DateTime Start
        {
            get => _start;
            set => SetProperty(ref _start, value);
        }

        public DateTime End
        {
            get => _end;
            set => SetProperty(ref _end, value);
        }

        public bool IsExistingPlan
        {
            get => _isExistingPlan;
            set => SetProperty(ref _isExistingPlan, value);
        }

        /// <summary>
        /// The trimester choices offered to the picker.
        /// </summary>
        public List<int> TrimesterOptions
        {
            get;
        } = new List<int> { 1, 2, 3 };

        public Command SaveCommand
        {
            get;
        }

        public Command DeleteCommand
        {
            get;
        }

        public EditPlanAnnuelExamViewModel()
        {
            SaveCommand = new Command(OnSave, ValidateSave);
            DeleteCommand = new Command(OnDelete);
            // Every property change re-evaluates ValidateSave, so the Save button follows the date
            // fields.
            PropertyChanged += (_, __) => SaveCommand.ChangeCanExecute();
        }

        public async void LoadData()
        {
            // A null or unparsable PlanId starts a new plan.
            if (Guid.TryParse(PlanId, out Guid id))
            {
                try
                {
                    _plan = await PlanAnnuelExam.GetAsync(id);

                    // If no plan matches the id, the fields keep their values and IsExistingPlan
                    // stays false.
                    if (_plan != null)
                    {
                        Trim = _plan.trim;
                        Start = _plan.start;
                        End = _plan.end;

                        Title = $"تعديل اختبار الفصل {Trim}";
                        IsExistingPlan = true;
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                Title = "إضافة جدولة اختبار جديدة";
                _plan = new PlanAnnuelExam();
                Trim = _plan.trim;
                Start = _plan.start;
                End = _plan.end;
                IsExistingPlan = false;
            }
        }

        private bool ValidateSave()
        {
            // Equal dates pass, so a schedule may start and end on the same day.
            return Start <= End;
        }

        private async void OnSave()
        {
            // The check is repeated here, so a save that bypasses the disabled button still shows
            // the alert.
            if (!ValidateSave())
            {
                await Shell.Current.DisplayAlert("خطأ في الإدخال", "يجب أن يكون تاريخ البداية قبل أو في نفس يوم تاريخ النهاية.", "موافق");
                return;
            }

            // Saving is skipped while _plan is null.
            if (_plan == null) return;
            _plan.trim = Trim;
            _plan.start = Start;
            _plan.end = End;

            // IsExistingPlan, not the plan's Id, chooses between insert and update.
            if (!_isExistingPlan)
            {
                await _plan.InsertAsync();
            }
            else
            {
                await _plan.UpdateItemAsync();
            }

            await Shell.Current.GoToAsync("..");
        }

        private async void OnDelete()
        {
            // Only a plan loaded from storage can be deleted.
            if (!_isExistingPlan) return;

            bool confirm = await Shell.Current.DisplayAlert("تأكيد الحذف", $"هل أنت متأكد من حذف جدولة اختبار الفصل {Trim}؟", "نعم", "لا");
            if (confirm)
            {
                await _plan.DeleteItemAsync();
                await Shell.Current.GoToAsync("..");
            }
        }
    }
}
