/*
 * Edits the teacher's profile settings and picks a school through three cascading lists: a Wilaya,
 * a Commune in it, and an Etablissement in that commune for the current phase. Choosing a wilaya
 * reloads Communes, and choosing a commune or a phase reloads Etablissements; these setters start
 * the reloads without awaiting them. InitializeAsync starts from the constructor and loads the
 * wilaya list. It then reads every stored setting into the backing fields and rebuilds the saved
 * school choice, from the establishment up to its commune and wilaya, refilling each list in turn.
 * SaveAsync writes the fields back through Settings and returns to the previous page.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Obvolix.Models;
using Obvolix.Services;

namespace Obvolix.ViewModels
{
    public class SettingsInfoViewModel : BaseViewModel
    {
        /// <summary>
        /// Zero-based picker index, one less than Phase. With the default phase 2 the picker shows
        /// index 1, and picking index 0 sets Phase to 1.
        /// </summary>
        public int SelectedIndexPhase
        {
            get => _phase - 1;
            set => Phase = value + 1;
        }

        public int Phase
        {
            get => _phase;
            // Each assignment restarts the establishment load for the phase, even when SetProperty
            // finds the value unchanged. The returned task is not awaited.
            set
            {
                SetProperty(ref _phase, value);
                getEtabs();
            }
        }

        /// <summary>
        /// Phase number starting at 1, passed to GetEtablissementAsync as the filter.
        /// InitializeAsync overwrites it from the saved establishment's cycle_code.
        /// </summary>
        private int _phase = 2;
        public ObservableCollection<Wilaya> Wilayas { get; set; } = new();
        public ObservableCollection<Commune> Communes { get; set; } = new();
        public ObservableCollection<Etablissement> Etablissements { get; set; } = new();

        private Wilaya? selectedWilaya;
        private Commune? selectedCommune;

        public Wilaya? SelectedWilaya
        {
            get => selectedWilaya;
            // Assigning starts a fresh commune load for this wilaya without awaiting it. It raises
            // no change notification for the wilaya itself.
            set
            {
                selectedWilaya = value;
                getCommunes();
            }
        }

        public Commune? SelectedCommune
        {
            get => selectedCommune;
            // Assigning starts reloading Etablissements for this commune and the current phase,
            // without awaiting it.
            set
            {
                selectedCommune = value;
                getEtabs();
            }
        }
        public Etablissement? SelectedEtablissement { get; set; } = null;

        // BINDINGS
        public int SelectedIndexWilaya
        {
            // IndexOf gives -1 when the selection is null or not in the list, so the picker shows
            // nothing selected.
            get => Wilayas.IndexOf(selectedWilaya);
            set
            {
                SelectedWilaya = Wilayas[value];
            }
        }

        public int SelectedIndexCommune
        {
            get => Communes.IndexOf(selectedCommune);
            // -1 means the picker has no item. The field is then cleared directly, bypassing the
            // SelectedCommune setter, so the establishment list is not reloaded.
            set
            {
                if (value == -1)
                {
                    selectedCommune = null;
                    return;
                }

                SelectedCommune = Communes[value];
            }
        }

        public int SelectedIndexEtablissement
        {
            get => Etablissements.IndexOf(SelectedEtablissement);
            // -1 clears the chosen establishment. Any other value is used as an index into
            // Etablissements.
            set
            {
                if (value == -1)
                {
                    SelectedEtablissement = null;
                    return;
                }

                SelectedEtablissement = Etablissements[value];
            }
        }

        // Settings
        private string _nomProf = string.Empty;
        public string NomProf
        {
            get => _nomProf;
            set => SetProperty(ref _nomProf, value);
        }

        private string _prenomProf = string.Empty;
        public string PrenomProf
        {
            get => _prenomProf;
            set => SetProperty(ref _prenomProf, value);
        }

        private System.DateTime _dateNais = new System.DateTime(1990, 1, 1);
        public System.DateTime DateNais
        {
            get => _dateNais;
            set => SetProperty(ref _dateNais, value);
        }

        private string _lieuNais = string.Empty;
        public string LieuNais
        {
            get => _lieuNais;
            set => SetProperty(ref _lieuNais, value);
        }

        private string _sitFam = string.Empty;
        public string SitFam
        {
            get => _sitFam;
            set => SetProperty(ref _sitFam, value);
        }

        private int _nbEnfant = 0;
        public int NBEnfant
        {
            get => _nbEnfant;
            set => SetProperty(ref _nbEnfant, value);
        }

        private string _diplome = string.Empty;
        public string Diplome
        {
            get => _diplome;
            set => SetProperty(ref _diplome, value);
        }

        private string _poste = string.Empty;
        public string Poste
        {
            get => _poste;
            set => SetProperty(ref _poste, value);
        }

        private string _qualite = string.Empty;
        public string Qualite
        {
            get => _qualite;
            set => SetProperty(ref _qualite, value);
        }

        private System.DateTime _dateE = System.DateTime.Today;
        public System.DateTime DateE
        {
            get => _dateE;
            set => SetProperty(ref _dateE, value);
        }

        private string _etablissement = string.Empty;
        public string Etablissement
        {
            get => _etablissement;
            set => SetProperty(ref _etablissement, value);
        }


        /// <summary>
        /// Bound to the save action; it runs SaveAsync, which catches its own exceptions.
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand { get; }
        
        public SettingsInfoViewModel()
        {
            // Initialization is not awaited, so the lists and fields fill in after the constructor
            // returns. The notifications at the end of InitializeAsync then refresh the bound
            // view.
            _ = InitializeAsync();
            SaveCommand = new Microsoft.Maui.Controls.Command(async () => await SaveAsync());
        }

        /// <summary>
        /// Replaces the wilaya list with the full set from the model. InitializeAsync awaits it
        /// first because restoring the saved school looks the wilaya up in this list.
        /// </summary>
        private async System.Threading.Tasks.Task GetWilayas()
        {
            Wilayas.Clear();
            foreach (var item in await Wilaya.GetDataAsync())
            {
                Wilayas.Add(item);
            }
        }
        /// <summary>
        /// Clears the commune list and refills it with the communes of selectedWilaya. Callers that
        /// need the list filled before going on, such as InitializeAsync, must await it.
        /// </summary>
        public async System.Threading.Tasks.Task getCommunes()
        {
            Communes.Clear();
            foreach (var item in await selectedWilaya.GetCommunesAsync())
            {
                Communes.Add(item);
            }
        }
        /// <summary>
        /// Clears the establishment list first, so it stays empty when no commune is chosen.
        /// Otherwise it is refilled with the commune's establishments for the current _phase.
        /// </summary>
        public async System.Threading.Tasks.Task getEtabs()
        {
            Etablissements.Clear();
            if (selectedCommune == null)
                return;

            foreach (var item in await selectedCommune.GetEtablissementAsync(_phase))
            {
                Etablissements.Add(item);
            }
        }

        private async System.Threading.Tasks.Task InitializeAsync()
        {
            // Any exception ends initialization silently. The notifications at the end are then
            // skipped, and the view keeps its default values.
            try
            {
                await GetWilayas();
                // Values go into backing fields, not properties, so no notification or list reload
                // fires for each one. The view is told once at the end.
                _nomProf = await Settings.GetInfoAsync(Settings.InfoType.NomProf, "");
                _prenomProf = await Settings.GetInfoAsync(Settings.InfoType.PrenomProf, "");
                string strVal = "";
                System.DateTime parsedDate;
                
                strVal = await Settings.GetInfoAsync(Settings.InfoType.DateNais, "01/01/1990");
                // Dates are stored as short date strings. A string that does not parse keeps the
                // field's default, 1 January 1990.
                if (System.DateTime.TryParse(strVal, out parsedDate)) _dateNais = parsedDate;

                _lieuNais = await Settings.GetInfoAsync(Settings.InfoType.LieuNais, "");
                _sitFam = await Settings.GetInfoAsync(Settings.InfoType.SitFam, "");

                strVal = await Settings.GetInfoAsync(Settings.InfoType.NBEnfant, "0");
                // TryParse already writes 0 to the field when it fails, so any non-numeric entry
                // gives zero children.
                if (!int.TryParse(strVal, out _nbEnfant)) _nbEnfant = 0;

                _diplome = await Settings.GetInfoAsync(Settings.InfoType.Diplome, "");
                _poste = await Settings.GetInfoAsync(Settings.InfoType.Poste, "");
                _qualite = await Settings.GetInfoAsync(Settings.InfoType.Qualite, "");

                strVal = await Settings.GetInfoAsync(Settings.InfoType.DateE, System.DateTime.Today.ToShortDateString());
                // An entry date that does not parse leaves the field at today's date.
                if (System.DateTime.TryParse(strVal, out parsedDate)) _dateE = parsedDate;

                strVal = await Settings.GetInfoAsync(Settings.InfoType.Etablissement, "");
                

                // Restoring the saved school needs the wilaya list, so it is skipped when that
                // list is empty.
                if (Wilayas.Count > 0)
                {
                    string etabIdStr = await Settings.GetInfoAsync(Settings.InfoType.Etablissement, "");

                    if (!string.IsNullOrEmpty(etabIdStr))
                    {
                        // The stored value is the establishment Guid written by SaveAsync. A
                        // string that is not a Guid throws here, and the outer catch then ends
                        // initialization.
                        var etabId = System.Guid.Parse(etabIdStr);
                        var etabObj = await Obvolix.Models.Etablissement.FindAsync(e => e.Id == etabId);

                        if (etabObj != null)
                        {
                            // The phase comes from the establishment's cycle_code. It is written
                            // to the field so the Phase setter does not start an extra
                            // establishment load.
                            _phase = System.Convert.ToInt32(etabObj.cycle_code);
                            OnPropertyChanged(nameof(SelectedIndexPhase));

                            var communeObj = await etabObj.GetCommuneAsync();
                            var wilayaObj = await communeObj.GetWilayaAsync();

                            // Each level is set through its field, then its list is filled by an
                            // awaited load: wilaya, communes, commune, establishments. Each index
                            // lookup needs its list loaded first. The setters would instead start
                            // unawaited loads of the same lists.
                            selectedWilaya = Wilayas.FirstOrDefault(w => w.Id == wilayaObj.Id);
                            OnPropertyChanged(nameof(SelectedIndexWilaya));

                            await getCommunes();

                            selectedCommune = Communes.FirstOrDefault(c => c.Id == communeObj.Id);
                            OnPropertyChanged(nameof(SelectedIndexCommune));

                            await getEtabs();

                            // Looked up by Id among the reloaded establishments; it is null if the
                            // phase filter no longer includes it.
                            SelectedEtablissement = Etablissements.FirstOrDefault(e => e.Id == etabObj.Id);
                            OnPropertyChanged(nameof(SelectedIndexEtablissement));
                        }
                    }
                }

                // Notify all property changes just in case
                OnPropertyChanged(nameof(NomProf));
                OnPropertyChanged(nameof(PrenomProf));
                OnPropertyChanged(nameof(DateNais));
                OnPropertyChanged(nameof(LieuNais));
                OnPropertyChanged(nameof(SitFam));
                OnPropertyChanged(nameof(NBEnfant));
                OnPropertyChanged(nameof(Diplome));
                OnPropertyChanged(nameof(Poste));
                OnPropertyChanged(nameof(Qualite));
                OnPropertyChanged(nameof(DateE));
                OnPropertyChanged(nameof(Etablissement));
            }
            catch (System.Exception)
            { }
        }

        /// <summary>
        /// Saves the school choice first, only when one is picked, and then reloads the app's
        /// current establishment through Tools. The profile fields follow, then the page navigates
        /// back. An exception at any step ends the save silently: settings already written stay,
        /// and the page stays open.
        /// </summary>
        private async System.Threading.Tasks.Task SaveAsync()
        {
            try
            {
                if (SelectedEtablissement != null)
                {
                    // InitializeAsync parses this Guid string on the next load.
                    await Settings.SetInfoAsync(Settings.InfoType.Etablissement, SelectedEtablissement.Id.ToString());
                    await Obvolix.Services.Tools.LoadEtablissementAsync();
                }
                    

                await Settings.SetInfoAsync(Settings.InfoType.NomProf, NomProf ?? "");
                await Settings.SetInfoAsync(Settings.InfoType.PrenomProf, PrenomProf ?? "");
                // Short date strings follow the current culture, and so does the TryParse that
                // reads them back.
                await Settings.SetInfoAsync(Settings.InfoType.DateNais, DateNais.ToShortDateString());
                await Settings.SetInfoAsync(Settings.InfoType.LieuNais, LieuNais ?? "");
                await Settings.SetInfoAsync(Settings.InfoType.SitFam, SitFam ?? "");
                await Settings.SetInfoAsync(Settings.InfoType.NBEnfant, NBEnfant.ToString());
                await Settings.SetInfoAsync(Settings.InfoType.Diplome, Diplome ?? "");
                await Settings.SetInfoAsync(Settings.InfoType.Poste, Poste ?? "");
                await Settings.SetInfoAsync(Settings.InfoType.Qualite, Qualite ?? "");
                await Settings.SetInfoAsync(Settings.InfoType.DateE, DateE.ToShortDateString());

                // ".." pops this page off the Shell navigation stack.
                await Shell.Current.GoToAsync("..");
            }
            catch (System.Exception)
            { }
        }
    }
}
