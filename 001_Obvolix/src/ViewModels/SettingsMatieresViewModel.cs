/*
 * Shows a fixed list of fourteen subjects with icon names and marks those named in the
 * comma-separated Matiere setting. The selection is held to one subject, except that two
 * particular subjects may be chosen together. Each SelectedMatiere reports a toggle through its
 * OnSelectedChanged callback, which is attached only after the saved state is applied. The save
 * command writes the selected names back and has Tools reload the subjects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Obvolix.Models;
using Obvolix.Services;

namespace Obvolix.ViewModels
{
    public class SettingsMatieresViewModel : BaseViewModel
    {
        public List<SelectedMatiere> Matieres { get; set; }
        public Command SaveCommand { get; }

        public SettingsMatieresViewModel()
        {
            SaveCommand = new Command(save);
            // Init runs synchronously up to its first await, so Matieres is already filled with
            // unselected subjects when the constructor returns. The saved selection is applied
            // later.
            _ = Init();
        }
        private async System.Threading.Tasks.Task Init()
        {
            Matieres = new List<SelectedMatiere>();
            // An empty array makes every subject start unselected until the stored choice is read.
            string[] mats = Array.Empty<string>();

            Matieres.Add(new SelectedMatiere("اللغة العربية", mats, "Language"));
            Matieres.Add(new SelectedMatiere("اللغة الأمازيغية", mats, "Language"));
            Matieres.Add(new SelectedMatiere("اللغة الفرنسية", mats, "EuroSign"));
            Matieres.Add(new SelectedMatiere("اللغة الإنجليزية", mats, "Globe"));
            Matieres.Add(new SelectedMatiere("التربية الإسلامية", mats, "Mosque"));
            Matieres.Add(new SelectedMatiere("التربية المدنية", mats, "Users"));
            Matieres.Add(new SelectedMatiere("التاريخ والجغرافيا", mats, "Map"));
            Matieres.Add(new SelectedMatiere("الرياضيات", mats, "Calculator"));
            Matieres.Add(new SelectedMatiere("ع الطبيعة و الحياة", mats, "Tree"));
            Matieres.Add(new SelectedMatiere("ع الفيزيائية والتكنولوجيا", mats, "Microscope"));
            Matieres.Add(new SelectedMatiere("المعلوماتية", mats, "Computer"));
            Matieres.Add(new SelectedMatiere("التربية التشكيلية", mats, "Palette"));
            Matieres.Add(new SelectedMatiere("التربية الموسيقية", mats, "Music"));
            Matieres.Add(new SelectedMatiere("ت البدنية و الرياضية", mats, "Football"));

            string allMats = await Settings.GetInfoAsync(Settings.InfoType.Matiere, "");
            // An empty setting splits into one empty string, which matches no subject.
            mats = allMats.Split(",");

            foreach (var m in Matieres)
            {
                // The callback is attached only after selected is set, so applying the saved state
                // does not run the one-subject rule.
                m.selected = mats.Contains(m.matiere);
                m.OnPropertyChanged(nameof(m.selected));
                m.OnSelectedChanged = OnMatiereSelected;
            }
        }

        private async void save()
        {
            // Names are joined in list order, so two selected subjects give "A,B", which Init
            // later splits on the comma.
            var selectedMatieres = string.Join(",",
                Matieres.Where(m => m.selected).Select(m => m.matiere));
            
            await Settings.SetInfoAsync(Settings.InfoType.Matiere, selectedMatieres);
            await Tools.getMatieres();
        }

        /// <summary>
        /// Runs after a subject's selected flag changes, and a deselection is ignored. If exactly
        /// the two named subjects are now selected, both stay; otherwise every other selected
        /// subject is cleared. For example, picking one of the pair and then the other keeps both.
        /// Picking a third then gives three, so the other two are cleared. Each clear sets selected
        /// to false, which calls back here and returns at the false check.
        /// </summary>
        private void OnMatiereSelected(SelectedMatiere? changed)
        {
            if (changed == null) return;
            if(changed.selected == false) return;

            var selectedItems = Matieres.Where(m => m.selected).ToList();
            if (selectedItems.Count == 2 &&
                selectedItems.Any(m => m.matiere == "التاريخ والجغرافيا") &&
                selectedItems.Any(m => m.matiere == "التربية المدنية"))
            {
                return; // allow both
            }

            foreach (var m in Matieres)
            {
                if (m != changed && m.selected)
                {
                    m.selected = false;
                    m.OnPropertyChanged(nameof(m.selected));
                }
            }
        }

        /// <summary>
        /// The selected setter invokes OnSelectedChanged only when the value really changes, and
        /// raises no PropertyChanged. Code that changes selected raises that event itself.
        /// </summary>
        public class SelectedMatiere : INotifyPropertyChanged
        {
            private bool _selected;

            public SelectedMatiere(string matiere, bool selected)
            {
                this.matiere = matiere;
                _selected = selected;
            }

            public SelectedMatiere(string matiere, string[] mats, string faicon)
            {
                this.matiere = matiere;
                this.faicon = faicon;
                _selected = mats.Contains(matiere);
            }

            public string matiere { get; set; }
            public string faicon { get; set; } = string.Empty;

            public void OnPropertyChanged(string propertyName = "")
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

            public Action<SelectedMatiere?>? OnSelectedChanged { get; set; }

            public bool selected
            {
                get => _selected;
                set
                {
                    if (_selected == value) return;
                    _selected = value;
                    OnSelectedChanged?.Invoke(this);
                }
            }
        }
    }
}
