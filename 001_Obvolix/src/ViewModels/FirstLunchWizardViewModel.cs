/*
 * Runs the first-launch setup wizard. It moves from local data seeding to an account question,
 * then to login or to personal info, and finally to subject selection. The CurrentStep setter
 * raises change notifications for every step flag, title and back-button state bound to the view.
 * DownloadInfo seeds the data and advances the wizard on its own. The view passes its page view
 * models to SaveInfoAndProceedAsync and SaveMatieresAndFinishAsync, which store settings. The last
 * of these marks first launch as done and replaces the main page with AppShell.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Obvolix.Models;
using Obvolix.Services;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Obvolix.ViewModels
{
    public class FirstLunchWizardViewModel : BaseViewModel
    {
        private WizardStep _currentStep = WizardStep.WelcomeDownload;

        /// <summary>
        /// SetProperty returns true only when the value actually changes, so notifications and the
        /// callback fire only on real transitions. OnDownloadCompletedAction runs on every change
        /// to any step other than the welcome step, not just the first one.
        /// </summary>
        public WizardStep CurrentStep
        {
            get => _currentStep;
            set
            {
                if (SetProperty(ref _currentStep, value))
                {
                    OnPropertyChanged(nameof(IsStepWelcome));
                    OnPropertyChanged(nameof(IsStepAccountQuestion));
                    OnPropertyChanged(nameof(IsStepLogin));
                    OnPropertyChanged(nameof(IsStepInfo));
                    OnPropertyChanged(nameof(IsStepMatieres));
                    OnPropertyChanged(nameof(CanGoBack));
                    OnPropertyChanged(nameof(CurrentStepTitle));
                    OnPropertyChanged(nameof(StepNumberDisplay));
                    GoBackCommand?.ChangeCanExecute();

                    if (_currentStep != WizardStep.WelcomeDownload)
                    {
                        OnDownloadCompletedAction?.Invoke();
                    }
                }
            }
        }

        public bool IsStepWelcome => CurrentStep == WizardStep.WelcomeDownload;
        public bool IsStepAccountQuestion => CurrentStep == WizardStep.AccountQuestion;
        public bool IsStepLogin => CurrentStep == WizardStep.Login;
        public bool IsStepInfo => CurrentStep == WizardStep.Info;
        public bool IsStepMatieres => CurrentStep == WizardStep.Matieres;
        /// <summary>
        /// The welcome and account-question steps are entry points, so they have no back
        /// navigation.
        /// </summary>
        public bool CanGoBack => CurrentStep == WizardStep.Login || CurrentStep == WizardStep.Info || CurrentStep == WizardStep.Matieres;

        public string CurrentStepTitle =>
            CurrentStep switch
            {
                WizardStep.WelcomeDownload => "مرحبا بكم في دليل الأستاذ",
                WizardStep.AccountQuestion => "حساب المستخدم",
                WizardStep.Login => "تسجيل الدخول",
                WizardStep.Info => "المعلومات الشخصية والمهنية",
                WizardStep.Matieres => "المواد المدرسة",
                _ => "دليل الأستاذ"
            };

        /// <summary>
        /// Login and Info are alternative third steps, so only four steps are counted, and Login
        /// shows its title instead of a number.
        /// </summary>
        public string StepNumberDisplay =>
            CurrentStep switch
            {
                WizardStep.WelcomeDownload => "الخطوة 1 من 4",
                WizardStep.AccountQuestion => "الخطوة 2 من 4",
                WizardStep.Login => "تسجيل الدخول",
                WizardStep.Info => "الخطوة 3 من 4",
                WizardStep.Matieres => "الخطوة 4 من 4",
                _ => ""
            };

        private bool _isDownloading;
        /// <summary>
        /// The value is mirrored into IsBusy, and the download command's can-execute check is
        /// re-run. Because that check is !IsDownloading, the command is disabled while a download
        /// is running.
        /// </summary>
        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                SetProperty(ref _isDownloading, value);
                IsBusy = value; // Reuses BaseViewModel.IsBusy
                DownloadInfoCommand?.ChangeCanExecute();
            }
        }

        private string _statusMessage = string.Empty;
        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        private double _progress;
        public double Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        private bool _isDownloadCompleted;
        public bool IsDownloadCompleted
        {
            get => _isDownloadCompleted;
            set => SetProperty(ref _isDownloadCompleted, value);
        }

        /// <summary>
        /// Called at the end of a successful download and again on each later step change, so a
        /// handler may run more than once.
        /// </summary>
        public Action OnDownloadCompletedAction { get; set; }


        public Command DownloadInfoCommand { get; }
        /// <summary>
        /// Returns the same Command instance as DownloadInfoCommand, so bindings using either name
        /// share its can-execute state.
        /// </summary>
        public Command DonwloadInfoCommand => DownloadInfoCommand;
        public Command ChooseHasAccountCommand { get; }
        public Command ChooseNewUserCommand { get; }
        public Command GoBackCommand { get; }
        public Command ProceedAfterDownloadCommand { get; }

        #region Helper DTO classes

        /// <summary>
        /// ToString returns name, so any control that shows items through ToString displays the
        /// name.
        /// </summary>
        public class WilayaCommuneDto
        {
            public string code { get; set; }
            public string name { get; set; }
            public override string ToString() => name;
        }

        public class CommuneDto
        {
            public string code { get; set; }
            public string name { get; set; }
            public string wilaya_id { get; set; }
            public override string ToString() => name;
        }

        public class EtablissementDto
        {
            public string matricule { get; set; }
            public string name { get; set; }
            public int cycle_code { get; set; }
            public string cycle_name { get; set; }
            public string commune { get; set; }
            public string commune_id { get; set; }
            public string commune_name { get; set; }
            public string wilaya_code { get; set; }
            public string wilaya_name { get; set; }
            public override string ToString() => name;
        }

        #endregion

        /// <summary>
        /// ChooseHasAccountCommand leads to Login and ChooseNewUserCommand leads to Info, and both
        /// branches can go back to the account question.
        /// </summary>
        public FirstLunchWizardViewModel()
        {
            DownloadInfoCommand = new Command(async () => await DownloadInfo(), () => !IsDownloading);
            ChooseHasAccountCommand = new Command(() => CurrentStep = WizardStep.Login);
            ChooseNewUserCommand = new Command(() => CurrentStep = WizardStep.Info);
            GoBackCommand = new Command(GoBack, () => CanGoBack);
            ProceedAfterDownloadCommand = new Command(() => CurrentStep = WizardStep.AccountQuestion);


            // Check if data already exists
            CheckLocalDataAsync();
        }

        /// <summary>
        /// Async void and not awaited, so the completion flags may be set after the constructor
        /// returns. Any failure is swallowed and leaves the download marked as not done. This
        /// method never changes the step itself.
        /// </summary>
        private async void CheckLocalDataAsync()
        {
            try
            {
                var wilayas = await BaseModel<Wilaya>.GetDataAsync();
                if (wilayas != null && wilayas.Count > 0)
                {
                    IsDownloadCompleted = true;
                    Progress = 1.0;
                    StatusMessage = "البيانات متوفرة محلياً، يمكنك المتابعة.";
                }
            }
            catch { }
        }

        /// <summary>
        /// Login and Info both return to the account question, and Matieres returns to Info.
        /// </summary>
        private void GoBack()
        {
            if (CurrentStep == WizardStep.Login)
            {
                CurrentStep = WizardStep.AccountQuestion;
            }
            else if (CurrentStep == WizardStep.Info)
            {
                CurrentStep = WizardStep.AccountQuestion;
            }
            else if (CurrentStep == WizardStep.Matieres)
            {
                CurrentStep = WizardStep.Info;
            }
        }

        /// <summary>
        /// Settings are written one at a time in the order shown, and the establishment is stored
        /// as its Id text and then reloaded. An exception stops the remaining writes but still
        /// moves to Matieres, and a null view model moves on without saving anything.
        /// </summary>
        public async System.Threading.Tasks.Task SaveInfoAndProceedAsync(SettingsInfoViewModel infoVm)
        {
            if (infoVm != null)
            {
                try
                {
                    // 1. Save data first to ensure it's persisted
                    if (infoVm.SelectedEtablissement != null)
                    {
                        await Settings.SetInfoAsync(Settings.InfoType.Etablissement, infoVm.SelectedEtablissement.Id.ToString());
                        await Tools.LoadEtablissementAsync();
                    }

                    await Settings.SetInfoAsync(Settings.InfoType.NomProf, infoVm.NomProf ?? "");
                    await Settings.SetInfoAsync(Settings.InfoType.PrenomProf, infoVm.PrenomProf ?? "");
                    // Dates are stored with ToShortDateString, so their text format follows the
                    // current culture.
                    await Settings.SetInfoAsync(Settings.InfoType.DateNais, infoVm.DateNais.ToShortDateString());
                    await Settings.SetInfoAsync(Settings.InfoType.LieuNais, infoVm.LieuNais ?? "");
                    await Settings.SetInfoAsync(Settings.InfoType.SitFam, infoVm.SitFam ?? "");
                    await Settings.SetInfoAsync(Settings.InfoType.NBEnfant, infoVm.NBEnfant.ToString());
                    await Settings.SetInfoAsync(Settings.InfoType.Diplome, infoVm.Diplome ?? "");
                    await Settings.SetInfoAsync(Settings.InfoType.Poste, infoVm.Poste ?? "");
                    await Settings.SetInfoAsync(Settings.InfoType.Qualite, infoVm.Qualite ?? "");
                    await Settings.SetInfoAsync(Settings.InfoType.DateE, infoVm.DateE.ToShortDateString());
                }
                catch (Exception) { } // swallow secondary save exceptions
            }

            // 2. Transition to materials step safely outside try block
            CurrentStep = WizardStep.Matieres;
        }

        public async System.Threading.Tasks.Task SaveMatieresAndFinishAsync(SettingsMatieresViewModel matieresVm)
        {
            if (matieresVm != null)
            {
                // Subjects are stored as their matiere values joined with commas. If none are
                // selected, a warning is shown and the method returns without finishing setup. A
                // null view model skips saving but still finishes.
                var selectedList = matieresVm.Matieres?.Where(m => m.selected)?.ToList();
                if (selectedList == null || selectedList.Count == 0)
                {
                    await ShowMessageDialog("تنبيه", "يرجى اختيار مادة واحدة على الأقل قبل إنهاء الإعداد.", "حسنا");
                    return;
                }

                var selectedMats = string.Join(",", selectedList.Select(m => m.matiere));
                await Settings.SetInfoAsync(Settings.InfoType.Matiere, selectedMats);
                await Tools.getMatieres();
            }

            // Initial setup is now complete!
            try
            {
                await Services.Tools.EnsureAnneeAsync();
                await Tools.LoadEtablissementAsync();
                // The first-launch flag is set only if both preceding loads succeed. Otherwise the
                // exception is swallowed and the wizard would run again on the next launch.
                Preferences.Set("IsFirstLaunchDone", true);
            }
            catch (Exception) { }

            // The root page is replaced on the main thread after a 100 ms delay.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    await Task.Delay(100);
                    Application.Current.MainPage = new AppShell();
                }
                catch (Exception) { }
            });
        }

        /// <summary>
        /// The early return blocks a second run while one is in progress. Progress moves 0.2, 0.5,
        /// 0.85, 1.0, and seeding is skipped when App.Database is null. On success the method waits
        /// 400 ms and moves to the account question. On failure it shows the error and stays on the
        /// welcome step. The finally block always clears IsDownloading, which re-enables the
        /// command.
        /// </summary>
        public async Task DownloadInfo()
        {
            if (IsDownloading) return;

            IsDownloading = true;
            IsDownloadCompleted = false;
            StatusMessage = "جاري تهيئة البيانات المحلية...";
            Progress = 0.2;

            try
            {
                // Run the local seeder
                StatusMessage = "جاري استيراد الولايات والبلديات والمؤسسات التعليمية...";
                Progress = 0.5;

                if (App.Database != null)
                {
                    await App.Database.SeedEducationDataAsync();
                }

                StatusMessage = "جاري تهيئة السنة الدراسية...";
                Progress = 0.85;
                await Services.Tools.EnsureAnneeAsync();

                StatusMessage = "تم تجهيز جميع البيانات بنجاح!";
                Progress = 1.0;
                IsDownloadCompleted = true;
                OnDownloadCompletedAction?.Invoke();

                // Small delay to allow user to see "Completion"
                await Task.Delay(400);

                // Transition to section 2 automatically!
                CurrentStep = WizardStep.AccountQuestion;
            }
            catch (Exception ex)
            {
                StatusMessage = "فشلت تهيئة البيانات.";
                await ShowMessageDialog("خطأ", $"حدث خطأ أثناء تجهيز البيانات: {ex.Message}", "موافق");
            }
            finally
            {
                IsDownloading = false;
            }
        }

        /// <summary>
        /// Falls back to the first window's page when MainPage is null. With no cancel text it
        /// shows a one-button alert and returns true; otherwise it returns the user's choice. It
        /// returns false when no page exists.
        /// </summary>
        private static async Task<bool> ShowMessageDialog(string title, string message, string accept, string cancel = null)
        {
            var page = Application.Current?.MainPage;
            if (page == null && Application.Current?.Windows.Count > 0)
                page = Application.Current.Windows[0].Page;

            if (page != null)
            {
                if (string.IsNullOrEmpty(cancel))
                {
                    await page.DisplayAlert(title, message, accept);
                    return true;
                }
                else
                {
                    return await page.DisplayAlert(title, message, accept, cancel);
                }
            }
            return false;
        }
    }
}
