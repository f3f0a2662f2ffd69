/*
 * View models for a .NET MAUI app. One lists and prints yearly teaching plans for the chosen
 * subject, level, school year and stream. One runs SQL typed by the user against the app database
 * and shows the trace output. One merges educational resources stored in the local database with
 * those listed by a web API, and downloads a file on demand before opening it. All three read
 * shared static state: Tools for the current year, subjects and levels; App.Client for HTTP;
 * App.Database for SQL. Changing a filter on the plans view model sets IsBusy, and refresh clears
 * it once the list is reloaded. SelectableItem pairs any object with a selection flag.
 */
using Mopups.Services;
using CommunityToolkit.Maui.Core.Extensions;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Syncfusion.Maui.Popup;
using Obvolix;
using Obvolix.Models;
using Obvolix.Services;
using System.Net;


namespace Obvolix.ViewModels
{
    /// <summary>
    /// Pairs an item with a selection flag whose starting value comes from the constructor; the
    /// setter only stores the value when it differs from the current one.
    /// </summary>
    public class SelectableItem<T>
    {
        public T Item { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    
                }
            }
        }

        public SelectableItem(T item, bool isSelected = false)
        {
            Item = item;
            _isSelected = isSelected;
        }
    }
    /// <summary>
    /// Holds the yearly plans for one subject, level and, on the secondary cycle, one stream. It
    /// exposes commands that navigate to the generate, edit and print pages, and it reloads the
    /// list on appearing or through RefreshCommand.
    /// </summary>
    internal class PlanAnnuelViewModel : BaseViewModel
    {
        public ObservableCollection<Models.PlanAnnuel> PlansAnnuel { get; set; }
        /// <summary>
        /// Levels are one-based here, so NiveauIndex starts at 0.
        /// </summary>
        int _niveau = 1;
        private bool isLoading;
        /// <summary>
        /// The subject starts as Tools.FirstMatieres until the view assigns another.
        /// </summary>
        string matiere = Tools.FirstMatieres;
        public string Matiere
        {
            get => matiere;
            // The setter raises no PropertyChanged for Matiere; it only sets IsBusy, and refresh
            // reads the new subject on its next run.
            set
            {
                matiere = value;
                IsBusy = true;
            }
        }


        /// <summary>
        /// Returns true if the selected level uses filiere (primary vs secondary cycle)
        /// </summary>
        public bool IsFiliereVisible => Obvolix.Services.Tools.IsSecondaryCycle;

        /// <summary>
        /// List of available filieres for the current level
        /// </summary>
        public ObservableCollection<string> FilieresList { get; } = new ObservableCollection<string>();

        /// <summary>
        /// An empty stream means "no stream"; refresh treats it as no filter, so plans of every
        /// stream are listed.
        /// </summary>
        private string _selectedFiliere = "";

        /// <summary>
        /// The currently selected filiere (if applicable)
        /// </summary>
        public string SelectedFiliere
        {
            get => _selectedFiliere;
            set
            {
                _selectedFiliere = value;
                OnPropertyChanged(nameof(SelectedFiliere));
                IsBusy = true; // Trigger reload
            }
        }

        /// <summary>
        /// Updates the filieres list based on the current niveau
        /// </summary>
        public void UpdateFilieres()
        {
            // The list is rebuilt from scratch each call, so the streams of a previous level never
            // linger.
            FilieresList.Clear();
            
            // Visibility comes from the static Tools.IsSecondaryCycle, not from Niveau itself, so
            // Tools must already reflect the new level when this runs.
            if (IsFiliereVisible)
            {
                // Populate filieres for secondary cycle
                var filieres = Tools.GetFilieresForNiveau(Niveau);
                foreach (var filiere in filieres)
                {
                    FilieresList.Add(filiere);
                }

                // Select first filiere by default if none selected
                if (!FilieresList.Contains(SelectedFiliere))
                {
                    // Writing the backing field skips the SelectedFiliere setter, so IsBusy is not
                    // raised a second time while the level change already raises it.
                    _selectedFiliere = FilieresList.FirstOrDefault() ?? "";
                    OnPropertyChanged(nameof(SelectedFiliere));
                }
            }
            else
            {
                // Clear filiere for primary cycle
                _selectedFiliere = "";
                OnPropertyChanged(nameof(SelectedFiliere));
            }

            // Raised last because IsFiliereVisible has no setter and the static cycle flag it
            // reads may have changed.
            OnPropertyChanged(nameof(IsFiliereVisible));
        }

        /// <summary>
        /// Zero-based view of Niveau for index-based controls: index 0 maps to level 1, and index 2
        /// to level 3.
        /// </summary>
        public int NiveauIndex
        {
            get => Niveau - 1;
            set => Niveau = value + 1;
        }

        public int Niveau
        {
            get => _niveau;
            // Order matters here: the streams are adjusted before IsBusy is set, so a reload
            // triggered by IsBusy already sees a stream valid for the new level.
            set
            {
                _niveau = value;
                OnPropertyChanged(nameof(NiveauIndex));
                UpdateFilieres();
                IsBusy = true;
            }
        }

        public Command AddPlanAnnuelCommand { get; set; }
        public Command GeneratePlanAnnuelCommand { get; set; }
        public Command<Models.PlanAnnuel> EditPlanAnnuelCommand { get; set; }
        public Command<Models.PlanAnnuel> DeletePlanAnnuelCommand { get; set; }
        public Command RefreshCommand { get; set; }
        public Command PrintCommand { get; set; }

        /// <summary>
        /// The streams are filled before the commands exist, so a view binding to FilieresList or
        /// SelectedFiliere at construction finds them consistent with the default level 1.
        /// </summary>
        public PlanAnnuelViewModel()
        {
            // Initialize filieres and access commands early so the View can bind safely
            UpdateFilieres();
            RefreshCommand = new Command(async () => await refresh());
            DeletePlanAnnuelCommand = new Command<Models.PlanAnnuel>(delete);
            AddPlanAnnuelCommand = new Command(addPlan);
            GeneratePlanAnnuelCommand = new Command(generatePlan);
            EditPlanAnnuelCommand = new Command<Models.PlanAnnuel>(editPlan);
            PrintCommand = new Command(async () => await printAsync());
        }


        /// <summary>
        /// Opens the generation page with the subject, level and stream as query parameters. Only
        /// the stream is URI-escaped, and it is passed empty on the primary cycle.
        /// </summary>
        async void generatePlan()
        {
            string filiereParam = IsFiliereVisible ? (SelectedFiliere ?? "") : "";
            await Shell.Current.GoToAsync($"GeneratePlanAnnuelPage?" +
                        $"{nameof(Matiere)}={Matiere}&" +
                        $"{nameof(Niveau)}={Niveau}&" +
                        $"filiere={Uri.EscapeDataString(filiereParam)}");
        }

        /// <summary>
        /// Opens the edit page for a new plan. The level is sent under the key NiveauPlan, while
        /// generatePlan sends it under Niveau.
        /// </summary>
        async void addPlan()
        {
            string filiereParam = IsFiliereVisible ? (SelectedFiliere ?? "") : "";
            await Shell.Current.GoToAsync($"EditPlanAnnuelPage?" +
                        $"{nameof(Matiere)}={Matiere}&" +
                        $"NiveauPlan={Niveau}&" +
                        $"filiere={Uri.EscapeDataString(filiereParam)}");
        }
        

        /// <summary>
        /// For an existing plan only its Id is passed to the edit page.
        /// </summary>
        async void editPlan(Models.PlanAnnuel plan)
        {
            await Shell.Current.GoToAsync($"EditPlanAnnuelPage?" +
                        $"IdPlan={plan.Id}");
        }

        /// <summary>
        /// Builds an HTML document from a template and the loaded plans, then pushes PrintPage with
        /// it. Any exception along the way ends in an alert showing its message.
        /// </summary>
        async Task printAsync()
        {
            try
            {
                // With nothing loaded, the user gets an alert and no page is pushed.
                if (PlansAnnuel == null || PlansAnnuel.Count == 0)
                {
                    await Application.Current.MainPage.DisplayAlert("تنبيه", "لا توجد بيانات للتوزيع السنوي لطباعتها.", "موافق");
                    return;
                }

                // Load selected HTML Template from Preferences
                string templateHtml = Microsoft.Maui.Storage.Preferences.Get("SelectedPlanAnnuelTemplateHtml", string.Empty);
                // When no template was saved under the SelectedPlanAnnuelTemplateHtml preference,
                // a built-in right-to-left A4-style template is used. It holds the same
                // placeholders that are filled below.
                if (string.IsNullOrEmpty(templateHtml))
                {
                    templateHtml = @"<!DOCTYPE html>
<html lang=""ar"" dir=""rtl"">
<head>
    <meta charset=""utf-8"">
    <title>{{titre}}</title>
    <style>
        body { font-family: 'Segoe UI', Tahoma, Geneva, Verdana, sans-serif; margin: 25px; color: #111; }
        .header { text-align: center; border-bottom: 2px solid #2B579A; padding-bottom: 12px; margin-bottom: 20px; }
        .header-top { display: flex; justify-content: space-between; font-size: 13px; font-weight: bold; }
        .plan-title { font-size: 20px; font-weight: bold; color: #2B579A; margin: 10px 0; }
        .meta-info { font-size: 13px; color: #444; margin-bottom: 10px; }
        table { width: 100%; border-collapse: collapse; margin-top: 15px; font-size: 13px; }
        th, td { border: 1px solid #666; padding: 8px 10px; text-align: right; }
        th { background-color: #f2f5f9; font-weight: bold; text-align: center; }
        .week-col { width: 15%; text-align: center; font-weight: bold; background-color: #fafafa; }
        @media print { body { margin: 10mm; } }
    </style>
</head>
<body>
    <div class=""header"">
        <div class=""header-top"">
            <div>الجمهورية الجزائرية الديمقراطية الشعبية<br>وزارة التربية الوطنية</div>
            <div>المؤسسة: {{etab}}<br>السنة الدراسية: {{annee}}</div>
        </div>
        <div class=""plan-title"">التوزيع السنوي لمادة {{matiere}}</div>
        <div class=""meta-info"">الأستاذ: {{prof_name}} | المستوى: {{niveau}} {{filiere}}</div>
    </div>
    <table>
        <thead>
            <tr>
                <th class=""week-col"">الأسبوع</th>
                <th>المحاور / الأنشطة والمفاهيم المقررة</th>
            </tr>
        </thead>
        <tbody>
            {{plan_rows}}
        </tbody>
    </table>
</body>
</html>";
                }

                // Load professor info
                string nom = await Obvolix.Models.Settings.GetInfoAsync(Obvolix.Models.Settings.InfoType.NomProf, "");
                string prenom = await Obvolix.Models.Settings.GetInfoAsync(Obvolix.Models.Settings.InfoType.PrenomProf, "");
                string wilaya = await Obvolix.Models.Settings.GetInfoAsync(Obvolix.Models.Settings.InfoType.Wilaya, "");
                // The establishment name and year are read from Tools first, and the stored
                // settings or database are awaited only when those are null.
                string etab = Tools.Etablissement?.name ?? await Obvolix.Models.Settings.GetEtabNameAsync();
                var annee = Tools.AnneeEnCours ?? await Tools.GetAnneeAsync();

                // Organize rows sorted by week
                var rowsBuilder = new StringBuilder();
                // Rows are sorted by week again here, so the output is ordered even if the
                // collection was changed after refresh.
                foreach (var item in PlansAnnuel.OrderBy(x => x.semaine))
                {
                    string actStr = string.Empty;
                    // A structured activity list wins over the free text. Text is HTML-encoded
                    // before newlines become <br>, so "a<b\nc" turns into "a&lt;b<br>c" and only
                    // the inserted line breaks act as markup.
                    if (item.Activites != null && item.Activites.Count > 0)
                    {
                        actStr = string.Join("<br>", item.Activites.Select(a => "<b>" + WebUtility.HtmlEncode(a.name) + ":</b> " + WebUtility.HtmlEncode(a.value)));
                    }
                    else if (!string.IsNullOrWhiteSpace(item.ActiviteText))
                    {
                        actStr = WebUtility.HtmlEncode(item.ActiviteText).Replace("\n", "<br>");
                    }

                    rowsBuilder.AppendLine($@"
                    <tr>
                        <td class=""week-col"">الأسبوع {item.semaine}</td>
                        <td>{actStr}</td>
                    </tr>");
                }

                string titreDoc = "التوزيع السنوي - " + Matiere + " - " + Tools.StrNiveau(Niveau);
                // The printed stream is taken from the first plan that carries one, not from
                // SelectedFiliere.
                string fil = PlansAnnuel.FirstOrDefault(x => !string.IsNullOrEmpty(x.filiere))?.filiere ?? "";

                // Every header value is HTML-encoded, while the rows go in raw because they are
                // already built markup. The rows fill three alternative placeholder names, so a
                // saved template may use any one of them. A placeholder the template lacks, such
                // as wilaya in the built-in one, simply changes nothing.
                string fileContent = templateHtml
                    .Replace("{{wilaya}}", WebUtility.HtmlEncode(wilaya))
                    .Replace("{{etab}}", WebUtility.HtmlEncode(etab))
                    .Replace("{{annee}}", WebUtility.HtmlEncode(annee?.ToString() ?? ""))
                    .Replace("{{prof_name}}", WebUtility.HtmlEncode(nom + " " + prenom))
                    .Replace("{{matiere}}", WebUtility.HtmlEncode(Matiere ?? ""))
                    .Replace("{{niveau}}", WebUtility.HtmlEncode(Tools.StrNiveau(Niveau)))
                    .Replace("{{filiere}}", WebUtility.HtmlEncode(fil))
                    .Replace("{{titre}}", WebUtility.HtmlEncode(titreDoc))
                    .Replace("{{plan_title}}", WebUtility.HtmlEncode(titreDoc))
                    .Replace("{{plan_rows}}", rowsBuilder.ToString())
                    .Replace("{{rows}}", rowsBuilder.ToString())
                    .Replace("{{content}}", rowsBuilder.ToString());

                // Removes any placeholder left unfilled. The lazy match removes each one on its
                // own, so "{{a}} x {{b}}" becomes " x " rather than losing the text between them.
                fileContent = System.Text.RegularExpressions.Regex.Replace(fileContent, @"\{\{.*?\}\}", "");

                await Shell.Current.Navigation.PushAsync(new Obvolix.Views.PrintPage(fileContent, titreDoc));
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("خطأ", "حدث خطأ أثناء إعداد الطباعة: " + ex.Message, "موافق");
            }
        }

        /// <summary>
        /// Deletes only after the user confirms, then reloads so the list matches the database.
        /// </summary>
        async void delete(Models.PlanAnnuel plan)
        {
            if (plan == null)
                return;
            if (await Application.Current.MainPage.DisplayAlert("حذف",
                "هل تؤكدون حذف التوزيع السنوي المختار?", "حذف", "لا"))
            {
                await plan.DeleteItemAsync();
                await refresh();
            }
        }

        /// <summary>
        /// Reloads PlansAnnuel from the database. A call made while another is running returns at
        /// once without loading anything.
        /// </summary>
        async Task refresh()
        {
            if (isLoading)
                return;

            isLoading = true;
            try
            {
                var annee = Tools.AnneeEnCours ?? await Tools.GetAnneeAsync();
                // Without a current year the filter uses Guid.Empty, which matches only plans
                // stored with an empty year id.
                var anneeId = annee?.Id ?? Guid.Empty;

                // Filter by Matiere, Niveau, Annee, and Filiere (if secondary cycle)
                var plans = await Models.BaseModel<Models.PlanAnnuel>.WhereAsync(p =>
                    p.idannee == anneeId &&
                    p.matiere == Matiere &&
                    p.niveau == Niveau &&
                    (!IsFiliereVisible || string.IsNullOrEmpty(SelectedFiliere) || p.filiere == SelectedFiliere));

                var orderedPlans = plans.OrderBy(p => p.semaine);

                // The collection is created on the first load. The PropertyChanged raised below is
                // what makes a view that bound to the null value pick it up.
                if (PlansAnnuel == null)
                    PlansAnnuel = new ObservableCollection<Models.PlanAnnuel>();

                // Clearing and refilling the same collection keeps existing bindings to it alive.
                PlansAnnuel.Clear();
                foreach (var plan in orderedPlans)
                    PlansAnnuel.Add(plan);

                OnPropertyChanged(nameof(PlansAnnuel));
            }
            catch (Exception)
            {
                // Silently handle errors
            }
            finally
            {
                // The timestamp and flags are reset even when the query throws, so IsBusy never
                // stays set after a failed load.
                LastLoad = DateTime.Now;
                isLoading = IsBusy = false;
            }
        }

        /// <summary>
        /// The streams are recomputed before loading because the secondary-cycle flag in Tools may
        /// have changed while the page was hidden.
        /// </summary>
        public override async Task OnAppearing()
        {
            // Update filieres when appearing to ensure they're current
            UpdateFilieres();
            await refresh();
        }
    }
    /// <summary>
    /// Runs the text in Query as a SQL statement on the app database. The statement's own return
    /// value is discarded, so QueryResult only ever shows the latest traced statement or an
    /// exception message.
    /// </summary>
    public class QueryViewModel : BaseViewModel
    {
        public string Query { get; set; }
        public string QueryResult { get; set; }

        public Command ExecuteCommand { get; }

        public QueryViewModel()
        {
            ExecuteCommand = new Command(execute);

            // Tracing is switched on for the shared App.Database connection, so statements issued
            // elsewhere in the app also reach trace while it is set.
            App.Database._database.Trace = true;
            
            App.Database._database.Tracer = new Action<string>(trace);

        }

        async void execute() 
        { 
            try
            {
                await App.Database._database.ExecuteAsync(Query);
            }
            catch (Exception ex)
            {
                // On failure the error message replaces whatever trace text was showing.
                QueryResult = ex.Message;
                OnPropertyChanged(nameof(QueryResult));
            }
        }     

        void trace(string txt)
        {
            QueryResult = txt;
            OnPropertyChanged(nameof(QueryResult));
        }

        

    }
}

namespace Obvolix.ViewModels
{
    /// <summary>
    /// Lists educational resources from local storage and the remote API, and opens them,
    /// downloading to the documents folder first when needed.
    /// </summary>
    public class RessourcesViewModel : BaseViewModel
    {
        /// <summary>
        /// Guards OpenResourceAsync only, separately from IsBusy, so opening is not blocked while a
        /// list load runs.
        /// </summary>
        private bool _isProcessing = false;

        public Command LoadCommand { get; }
        public Command<Obvolix.Models.EducRessources> OpenResourceCommand { get; }
            
        public ObservableCollection<Obvolix.Models.EducRessources> Ressources { get; } = new ObservableCollection<Obvolix.Models.EducRessources>();

        public RessourcesViewModel()
        {
            LoadCommand = new Command(async () => await LoadResourcesAsync());
            OpenResourceCommand = new Command<Obvolix.Models.EducRessources>(async (r) => await OpenResourceAsync(r));
        }

        public string Matiere { get; set; }
        public string Niveau { get; set; }

        // Query payload for API
        private class MatiereNiveauQuery<TM, TN>
        {
            public TM matiere
            {
                get;
                set;
            }

            public TN niveau
            {
                get;
                set;
            }

            public MatiereNiveauQuery(TM matiere, TN niveau)
            {
                this.matiere = matiere;
                this.niveau = niveau;
            }
        }

        // Response models for /api/educ_ressources/by-matiere-niveau/
        private class ResourceListResponse
        {
            public string matiere { get; set; }
            public string niveau { get; set; }
            public int count { get; set; }
            public List<ResourceItem> resources { get; set; }
        }

        private class ResourceItem
        {
            public string id { get; set; }
            public string name { get; set; }
            public string matiere { get; set; }
            public string niveau { get; set; }
            public string filiere { get; set; }
            public string resource_type { get; set; }
            public string file { get; set; }
            public string file_url { get; set; }
            public string description { get; set; }
        }

    /// <summary>
    /// Clears the list and shows every resource saved in the database. When online, it asks the API
    /// once for each subject and level pair and adds, inserts or updates the resources not already
    /// seen. IsBusy blocks a second load while one runs and is cleared in finally on every path.
    /// </summary>
    public async Task LoadResourcesAsync()
        {
            if (IsBusy) return;

        try
        {
            IsBusy = true;

            // Clear existing collection so UI shows fresh results
            Ressources.Clear();

            // base directory for external resources
            string baseFolder = Path.Combine(Obvolix.Services.FileService.GetDocumentDirectory(), "ObvolixRessources");
            // The folder is created up front because local paths for API resources are built
            // inside it.
            if (!Directory.Exists(baseFolder))
                Directory.CreateDirectory(baseFolder);

            // Track paths we added (from DB or API) to avoid duplicates.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // 1) Load local saved resources from DB and show them immediately
            try
            {
                var localList = await Obvolix.Models.BaseModel<Obvolix.Models.EducRessources>.GetDataAsync();
                foreach (var r in localList)
                {
                    // A saved record counts as remote whenever its path is not an existing file; a
                    // null path is checked as "", so it is remote too.
                    r.isRemote = !File.Exists(r.filepath ?? string.Empty);
                    Ressources.Add(r);

                    if (!string.IsNullOrEmpty(r.filepath))
                    {
                        seen.Add(r.filepath);
                        try
                        {
                            string fname = Path.GetFileName(r.filepath);
                            if (!string.IsNullOrEmpty(fname)) seen.Add(fname);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception)
            {
                // ignore DB read errors
            }

            // If offline, don't call API
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet) return;

            // Query API for each combination
            var mats = Obvolix.Services.Tools.Matieres ?? new string[0];
            // Levels are sent as strings of their numeric values.
            var niveaus = Obvolix.Services.Tools.AllNiveau?.Select(n => n.Value.ToString()).ToArray() ?? new string[0];

            if (mats.Length == 0 || niveaus.Length == 0) return;

            // Requests are sent one after another: for example, 3 subjects and 4 levels give 12
            // POSTs. A failure in one pair only skips that pair.
            foreach (var mat in mats)
            {
                foreach (var n in niveaus)
                {
                    try
                    {
                        var payload = new MatiereNiveauQuery<string, string>(mat, n);
                        using var stringContent = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");
                        string requestUri = "api/educ_ressources/by-matiere-niveau/";
                        var resp = await App.Client.PostAsync(requestUri, stringContent);
                        
                        if (!resp.IsSuccessStatusCode) continue;

                        string jsContent = await resp.Content.ReadAsStringAsync();
                        var listResp = JsonSerializer.Deserialize<ResourceListResponse>(jsContent, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                        
                        if (listResp == null || listResp.resources == null) continue;

                        foreach (var detail in listResp.resources)
                        {
                            // Prefer explicit 'file' field, fall back to 'file_url' just in case
                            string fileUrl = detail.file ?? detail.file_url;
                            if (string.IsNullOrEmpty(fileUrl)) continue;

                            // Skip if we've already added this resource (by URL or filename)
                            if (seen.Contains(fileUrl)) continue;

                            string filename = null;
                            try
                            {
                                filename = Path.GetFileName(new Uri(fileUrl, UriKind.RelativeOrAbsolute).LocalPath);
                            }
                            catch { }

                            // Check if the corresponding local file already exists by name.
                            string localByName = null;
                            if (!string.IsNullOrEmpty(filename))
                            {
                                localByName = Path.Combine(baseFolder, filename);
                                // Skipped only when the local path was already listed from the
                                // database and the file is still on disk.
                                if (seen.Contains(localByName) && File.Exists(localByName)) continue; // already recorded locally
                            }

                            var model = new Obvolix.Models.EducRessources
                            {
                                name = detail.name,
                                matiere = detail.matiere,
                                niveau = detail.niveau,
                                filiere = detail.filiere ?? "",
                                resource_type = detail.resource_type,
                                description = detail.description
                            };

                            // Check if local file exists (by filename in app folder)
                            try
                            {
                                // A file with the same name already in the resource folder is used
                                // in place of the URL, so it is not downloaded again.
                                if (!string.IsNullOrEmpty(localByName) && File.Exists(localByName))
                                {
                                    model.filepath = localByName;
                                    model.isRemote = false;
                                    seen.Add(localByName);
                                }
                                else
                                {
                                    // keep remote URL as filepath so Open / Download uses it
                                    model.filepath = fileUrl;
                                    model.isRemote = true;
                                    seen.Add(fileUrl);
                                }
                            }
                            catch
                            {
                                model.filepath = fileUrl;
                                seen.Add(fileUrl);
                            }

                             // Save to DB: update existing or insert new
                             try
                             {
                                 // Looks up an existing record first by the chosen path and then
                                 // by the URL, so a record saved under either is updated rather
                                 // than duplicated.
                                 EducRessources existing = null;
                                 if (!string.IsNullOrEmpty(model.filepath))
                                     existing = await Obvolix.Models.BaseModel<Obvolix.Models.EducRessources>.GetAsync(x => x.filepath == model.filepath);
                                 if (existing == null && !string.IsNullOrEmpty(fileUrl))
                                     existing = await Obvolix.Models.BaseModel<Obvolix.Models.EducRessources>.GetAsync(x => x.filepath == fileUrl);
                                 // A listed record whose local file is gone takes the URL again.
                                 if (existing == null && localByName != null)
                                     existing = Ressources.FirstOrDefault(rm => rm.filepath == localByName);

                                 if (existing == null)
                                 {
                                     // New records are stored and then shown.
                                     await model.InsertAsync();
                                     Ressources.Add(model);
                                 }
                                 else
                                 {
                                     existing.name = model.name;
                                     existing.matiere = model.matiere;
                                     existing.niveau = model.niveau;
                                     existing.resource_type = model.resource_type;
                                     existing.description = model.description;
                                     if (existing.filepath != model.filepath)
                                         existing.filepath = model.filepath;
                                     existing.isRemote = model.isRemote;

                                     await existing.UpdateItemAsync();

                                     // Ensure the existing record is present in the ObservableCollection
                                     if (!Ressources.Any(rm => rm.Id == existing.Id))
                                         Ressources.Add(existing);
                                 }
                             }
                             catch (Exception)
                             {
                                 // ignore individual DB insert/update errors; still add to UI
                                 if (!Ressources.Any(rm => rm.name == model.name && rm.filepath == model.filepath))
                                     Ressources.Add(model);
                             }
                         }
                    }
                    catch (Exception) { /* fail silently for one combination */ }
                }
            }
        }
        catch (Exception)
        {
        }

        finally { IsBusy = false; }
    }

        /// <summary>
        /// Opens a resource, first streaming it from the server into the resource folder when it is
        /// not on the device. Reentry is blocked by _isProcessing, which is cleared on every exit
        /// path.
        /// </summary>
        public async Task OpenResourceAsync(Obvolix.Models.EducRessources res)
        {
            if (res == null) return;
            if (_isProcessing) return;

            _isProcessing = true;
            try
            {
                bool localExists = File.Exists(res.filepath ?? string.Empty);

                // If not on device, download first
                if (!localExists || res.isRemote)
                {
                    string remoteUrl = res.filepath;
                    if (string.IsNullOrEmpty(remoteUrl))
                    {
                        await Shell.Current.DisplayAlert("خطأ", "لا يوجد ملف للتحميل.", "حسناً");
                        return;
                    }

                    // Offline check
                    if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                    {
                        await Shell.Current.DisplayAlert("خطأ", "لا يوجد اتصال بالإنترنت", "حسناً");
                        return;
                    }

                    // Determine local filename
                    string baseFolder = Path.Combine(Obvolix.Services.FileService.GetDocumentDirectory(), "ObvolixRessources");
                    if (!Directory.Exists(baseFolder))
                        Directory.CreateDirectory(baseFolder);

                    string filename = null;
                    try
                    {
                        filename = Path.GetFileName(new Uri(remoteUrl, UriKind.RelativeOrAbsolute).LocalPath);
                    }
                    catch { }

                    // A URL with no usable file name gets a random GUID name with no extension.
                    if (string.IsNullOrEmpty(filename))
                        filename = Guid.NewGuid().ToString();

                    string localPath = Path.Combine(baseFolder, filename);

                    // Ensure unique local name
                    try
                    {
                        // Avoids overwriting another download: if "notes.pdf" exists it tries
                        // "notes(1).pdf", then "notes(2).pdf", and so on.
                        int i = 1;
                        string baseName = Path.GetFileNameWithoutExtension(localPath);
                        string ext = Path.GetExtension(localPath);
                        while (File.Exists(localPath))
                        {
                            localPath = Path.Combine(baseFolder, $"{baseName}({i}){ext}");
                            i++;
                        }
                    }
                    catch { }

                    // Download file from server
                     try
                     {
                         // Mark UI as downloading
                         try { res.isDownloading = true; } catch { }

                         // Stream download with the application's HTTP client, whose token goes only to
                         // the API's own scheme and host
                         var uri = new Uri(App.Client.BaseAddress, remoteUrl);
                         // plain is null when the URL is on the API's own scheme and host.
                         // Disposing a null using variable is allowed, and then App.Client is
                         // used.
                         using var plain = Uri.Compare(uri, App.Client.BaseAddress, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0 ? null : new HttpClient();
                         // Only headers are awaited before returning, so the body is copied to
                         // disk as a stream instead of being buffered in memory.
                         using var resp = await (plain ?? App.Client).GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
                         if (!resp.IsSuccessStatusCode)
                         {
                             await Shell.Current.DisplayAlert("خطأ", $"حدث خطأ أثناء التنزيل: {resp.ReasonPhrase}", "حسناً");
                             return;
                         }

                         using var input = await resp.Content.ReadAsStreamAsync();
                         using var fs = File.Create(localPath);
                         // copy content into local file
                         await input.CopyToAsync(fs);

                         // Update resource to point to local file
                         res.filepath = localPath;
                         res.isRemote = false;
                         res.isDownloading = false;

                         try
                         {
                             // Persist changes: insert new record or update existing one
                             // this is usefull to avoid the file to be downloaded twice
                             if (res.Id == Guid.Empty)
                             {
                                 await res.InsertAsync();
                             }
                             else
                             {
                                 await res.UpdateItemAsync();
                             }
                         }
                         catch { }
                         // Returns right after saving the record.
                         return;
                     }
                     catch (Exception ex)
                     {
                         // Mark downloading finished and cleanup on error
                         try { res.isDownloading = false; } catch { }
                         // A partly written file is deleted, so a later attempt does not mistake
                         // it for a complete download.
                         try { if (File.Exists(localPath)) File.Delete(localPath); } catch { }
                         await Shell.Current.DisplayAlert("خطأ", $"حدث خطأ أثناء التنزيل: {ex.Message}", "حسناً");
                         return;
                     }
                     finally
                     {
                         // In case not handled above, ensure flag is cleared
                         try { res.isDownloading = false; } catch { }
                     }
                }

                // Now open (file already on device)
                await res.OpenRessource();
            }
            catch (Exception)
            {
                await Shell.Current.DisplayAlert("خطأ", "حدث خطأ أثناء فتح المورد.", "حسناً");
            }
            finally
            {
                _isProcessing = false;
            }
        }
    }
}
