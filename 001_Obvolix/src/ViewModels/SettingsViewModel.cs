/*
 * Backs the main settings page: the current year's three trimester start dates, the list of years,
 * and the choice of current year. It also holds a subject list that saves the whole selection on
 * every toggle. Its commands back up and restore the database file, closing the connection around
 * the file work and reopening it through App.Connect. Other commands import students from a picked
 * file and open the export and new-year pages. The trimester and year properties act directly on
 * Tools.AnneeEnCours, the year shared with the rest of the app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Obvolix.Models;
using Obvolix.Services;
using UraniumUI.Dialogs;

namespace Obvolix.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        private IDialogService _dialogService;
        public List<SelectedMatiere> Matieres { get; set; }
        /// <summary>
        /// Each trimester setter stores the date on the current year and waits synchronously for
        /// UpdateItemAsync. The calling thread blocks until the row is saved.
        /// </summary>
        public System.DateTime AnneeStartTrim1
        {
            get => Tools.AnneeEnCours.trim1;
            set
            {
                Tools.AnneeEnCours.trim1 = value;
                Tools.AnneeEnCours.UpdateItemAsync().Wait();
            }
        }
        public System.DateTime AnneeStartTrim2
        {
            get => Tools.AnneeEnCours.trim2;
            set
            {
                Tools.AnneeEnCours.trim2 = value;
                Tools.AnneeEnCours.UpdateItemAsync().Wait();
            }
        }
        public System.DateTime AnneeStartTrim3
        {
            get => Tools.AnneeEnCours.trim3;
            set
            {
                Tools.AnneeEnCours.trim3 = value;
                Tools.AnneeEnCours.UpdateItemAsync().Wait();
            }
        }

        public List<Annee> Annees { get; set; }
        private int selectedAnnee = -1;
        /// <summary>
        /// Starts at -1, meaning no year chosen. Setting it makes Annees[value] the app's current
        /// year, so refresh must have loaded Annees first.
        /// </summary>
        public int SelectedAnneeIndex
        {
            get => selectedAnnee;
            set
            {
                selectedAnnee = value;
                Tools.AnneeEnCours = Annees[selectedAnnee];
            }
        }
        public Command AddAnneeCommand { get; }
        public Command RefreshCommand { get; }
        public Command BackupCommand { get; }
        public Command RestoreCommand { get; }
        /// <summary>
        /// A new Command is created on every read of this property.
        /// </summary>
        public Command ImportElevesCommand
        {
            get => new Command(importEleves);
        }
        public Command ExportNoteCommand { get; }

        /// <summary>
        /// Builds the subject list from the comma-separated Matiere setting. The constructor sets
        /// each flag directly without invoking the callback, so building the list saves nothing.
        /// </summary>
        private async System.Threading.Tasks.Task init()
        {
            string allMats = await Settings.GetInfoAsync(Settings.InfoType.Matiere, "");
            string[] mats = allMats.Split(",");

            Matieres.Add(new SelectedMatiere("اللغة العربية", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("اللغة الأمازيغية", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("اللغة الفرنسية", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("اللغة الإنجليزية", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("التربية الإسلامية", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("التربية المدنية", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("التاريخ والجغرافيا", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("الرياضيات", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("ع الطبيعة و الحياة", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("ع الفيزيائية والتكنولوجيا", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("المعلوماتية", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("التربية التشكيلية", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("التربية الموسيقية", mats, selectionChanged));
            Matieres.Add(new SelectedMatiere("ت البدنية و الرياضية", mats, selectionChanged));
            // A binding reads the list again only when it is another list.
            Matieres = new List<SelectedMatiere>(Matieres);
            OnPropertyChanged(nameof(Matieres));
        }

        /// <summary>
        /// Matieres is created before init runs because init adds to it. init is not awaited, so
        /// the subjects appear once its setting read completes and the list is re-announced.
        /// </summary>
        public SettingsViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;
            Matieres = new List<SelectedMatiere>();
            AddAnneeCommand = new Command(addAnnee);
            RefreshCommand = new Command(refresh);
            BackupCommand = new Command(backup);
            RestoreCommand = new Command(restore);
            ExportNoteCommand = new Command(export);
            init();
        }

        /// <summary>
        /// Navigation failures are caught and ignored.
        /// </summary>
        async void export()
        {
            try  
            {
                await Shell.Current.GoToAsync("ExportNotePage");
            }
            catch (Exception)
            {}
        }
        async void backup ()
        {
            try
            {
                var currentPath = App.Database._database.DatabasePath;
                // The connection is closed before the file is read, and App.Connect reopens it
                // after the copy is saved.
                // CloseAsync also takes it out of the shared pool, which would hand it back closed.
                await App.Database._database.CloseAsync();

                // Let the user save a copy of the database file
                using (var fileStream = System.IO.File.OpenRead(currentPath))
                {
                    // The copy is offered under the name obvolix.save while the file stream is
                    // open. The using block closes the stream before the connection is reopened.
                    var result = await CommunityToolkit.Maui.Storage.FileSaver.Default.SaveAsync("obvolix.save", fileStream);

                    // The success alert is shown only when the save succeeds.
                    if (result.IsSuccessful)
                        await Application.Current.MainPage.DisplayAlert("حفظ المعلومات", "تم حفظ المعلومات بنجاح", "موافق");
                }

                // Reopening runs whether or not the user completed the save.
                await App.Connect();
            }
            catch (Exception)
            {
                // The error path also reconnects, so the database is reopened even when the
                // failure came after CloseAsync.
                await App.Connect();
                await Application.Current.MainPage.DisplayAlert("حفظ المعلومات", "حدث خطأ عند حفظ المعلومات", "موافق");
            }
        }
        async void restore ()
        {
            try
            {
                var result = await FilePicker.Default.PickAsync(
                    new PickOptions { PickerTitle = "يرجى اختيار الملف" }
                );

                // A cancelled pick returns before the connection is closed, so nothing changes.
                if (result == null)
                    return;

                // Get the current database path
                var currentPath = App.Database._database.DatabasePath;

                // The connection is closed before the database file is overwritten by the copy
                // below.
                await App.Database._database.CloseAsync();

                // Replace the current database file with the picked file
                System.IO.File.Copy(result.FullPath, currentPath, overwrite: true);

                // Reconnecting opens the restored file at the same path.
                await App.Connect();

                await Application.Current.MainPage.DisplayAlert("استرجاع المعلومات", "تم استرجاع المعلومات بنجاح", "موافق");
            }
            catch (Exception)
            {
                // Reconnects on every failure. If the copy never ran, the previous database file
                // is still in place.
                await App.Connect();
                await Application.Current.MainPage.DisplayAlert("استرجاع المعلومات", "حدث خطأ عند استرجاع المعلومات", "موافق");
            }
        }

        /// <summary>
        /// Nothing happens when the pick is cancelled. The progress dialog stays open until
        /// ImportEleves returns. A positive result is shown as the number of students loaded; zero
        /// or less gives a message that the file may not match the expected format.
        /// </summary>
        async void importEleves()
        {
            var pickerResult = await FilePicker.PickAsync();

            if(pickerResult != null)
            {
                // Show loading message
                var dlg = await _dialogService.DisplayProgressAsync("تحميل التلاميذ", "يرجى الانتضار جاري تحميل التلاميذ ...");

                // Load data
                var result = await ImportElevesServices.ImportEleves(pickerResult.FullPath);

                // Close loading message
                dlg.Dispose();
                
                if(result > 0) // show result
                    await Shell.Current.DisplayAlert("تحميل التلاميذ", $"تم تحميل {result} تلميذ", "موافق", Microsoft.Maui.FlowDirection.RightToLeft);
                else
                    await Shell.Current.DisplayAlert("تحميل التلاميذ", "لم يتم تحميل التلاميذ، قد يكون الملف المختار غير موافق للمواصفات", "موافق", Microsoft.Maui.FlowDirection.RightToLeft);
            }
        }

        /// <summary>
        /// Runs on every set of any subject's selected flag and rewrites the whole setting, e.g.
        /// "A,B" when two are selected. It then has Tools reload the subjects.
        /// </summary>
        async void selectionChanged()
        {
            var selectedMatieres = string.Join(",",
                Matieres.Where(m => m.selected).Select(m => m.matiere));

            await Settings.SetInfoAsync(Settings.InfoType.Matiere, selectedMatieres);

            await Tools.getMatieres();
        }

        /// <summary>
        /// Replaces the year list, announces it to the view, then clears IsBusy.
        /// </summary>
        async void refresh()
        {
            Annees = await Annee.GetDataAsync();
            OnPropertyChanged(nameof(Annees));

            IsBusy = false;
        }

        /// <summary>
        /// Opens the new-year page modally, through Shell when there is one and otherwise through
        /// the main page's navigation.
        /// </summary>
        async void addAnnee()
        {
            if (Shell.Current != null)
                await Shell.Current.Navigation.PushModalAsync(new Obvolix.Views.NewAnneePage());
            else
                await Application.Current.MainPage.Navigation.PushModalAsync(new Obvolix.Views.NewAnneePage());
        }

        /// <summary>
        /// Its selected setter calls SelectionChanged on every assignment, even an unchanged value,
        /// and raises no property-change event.
        /// </summary>
        public class SelectedMatiere
        {
            private bool _selected;

            public SelectedMatiere(string matiere, bool selected, Action selectionChanged)
            {
                this.matiere = matiere;
                _selected = selected;
                SelectionChanged = selectionChanged;
            }

            public SelectedMatiere(string matiere, string[] mats, Action selectionChanged)
            {
                this.matiere = matiere;
                _selected = mats.Contains(matiere);
                SelectionChanged = selectionChanged;
            }

            public string matiere { get; set; }

            public bool selected
            {
                get => _selected;
                set
                {
                    _selected = value;
                    SelectionChanged?.Invoke();
                }
            }

            /// <summary>
            /// Set by both constructors; the view model passes its selectionChanged method here.
            /// </summary>
            public Action SelectionChanged;
        }
    }
}
