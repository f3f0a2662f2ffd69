/*
 * Drives the page that creates or edits a course sheet (Cours) and its list of DetailCours rows,
 * and can rewrite the sheet through an AI service. The idCoursStr query parameter picks the Cours.
 * Its niveau is mirrored as a zero-based picker index, and the filiere list is rebuilt from that
 * niveau when the secondary cycle is active. Detail rows are loaded into DetailsCours on
 * appearing; removals are only recorded in deletedDetails and reach the database in OnSave, which
 * writes the course, then the deletions, then inserts or updates each row. For a new course,
 * refreshNum numbers it after the last course with the same matiere, niveau and annee.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.Views;
using System.Net.Http.Headers;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Collections.ObjectModel;
using UraniumUI.Controls;
using UraniumUI.Validations;
using UraniumUI;
using SQLite;

namespace Obvolix.ViewModels;

using System.Collections.Generic;

/// <summary>
/// Shape the AI reply is read into; its field names match the keys the prompt asks for, and every
/// value, duree included, arrives as a string that is parsed when applied.
/// </summary>
public class UpdatedCourseResponse
{
    public string titre { get; set; }
    public string objectif { get; set; }
    public string materiel { get; set; }
    public string duree { get; set; }
    public List<UpdatedDetailDto> details { get; set; }
}

/// <summary>
/// One detail row of the AI reply; stategie is spelled the same as in the prompt and in
/// DetailCours.
/// </summary>
public class UpdatedDetailDto
{
    public string titre { get; set; }
    public string stategie { get; set; }
    public string duree { get; set; }
    public string detail { get; set; }
}

/// <summary>
/// The filiere query key arrives percent-encoded and is decoded in FiliereParam.
/// </summary>
[QueryProperty(nameof(idCoursStr), nameof(idCoursStr))]
[QueryProperty(nameof(FiliereParam), "filiere")]
public class EditCoursViewModel : BaseViewModel
{
    public Cours ActualCours { get; set; }

    /// <summary>
    /// Stored detail rows removed from the page wait here until OnSave deletes them; rows never
    /// saved (empty Id) are simply dropped from the list.
    /// </summary>
    private List<DetailCours> deletedDetails = new List<DetailCours>();

    public string idCoursStr
    {
        get
        {
            return ActualCours?.Id.ToString() ?? string.Empty;
        }
        set
        {
            // Text that is not a Guid keeps the current course; a valid id with no match sets
            // ActualCours to null.
            if (Guid.TryParse(value, out Guid Id))
            {
                ActualCours = Cours.WhereAsync(c=>c.Id == Id).Result.FirstOrDefault();

                if (ActualCours != null)
                {
                    // niveau is 1-based and the picker index 0-based, e.g. niveau 3 shows as index
                    // 2. Assigning the field skips the NiveauIndex setter, which would write
                    // niveau back and run refreshNum.
                    _niveauIndex = ActualCours.niveau - 1;
                    UpdateFilieres();
                    SelectedFiliere = ActualCours.filiere ?? "";

                    ActualCours.OnPropertyChanged(nameof(idCoursStr));

                    // An empty property name tells bindings that every property of the view model
                    // changed.
                    OnPropertyChanged(string.Empty);
                }
            }
        }
    }
    /// <summary>
    /// Same lookup as idCoursStr, but the filiere list is not rebuilt here.
    /// </summary>
    public Guid idcours
    {
        get
        {
            return ActualCours?.Id ?? Guid.Empty;
        }
        set
        {
            ActualCours = Cours.WhereAsync(c=>c.Id == value).Result.FirstOrDefault();

            if (ActualCours != null)
            {
                _niveauIndex = ActualCours.niveau - 1;
                OnPropertyChanged(string.Empty);
                ActualCours.OnPropertyChanged(nameof(idcours));
            }
        }
    }

    public bool IsFiliereVisible => Tools.IsSecondaryCycle;

    /// <summary>
    /// Reads and writes go straight to ActualCours.filiere; with no course the value reads as an
    /// empty string and writes are ignored.
    /// </summary>
    public string SelectedFiliere
    {
        get => ActualCours?.filiere ?? "";
        set
        {
            if (ActualCours != null)
            {
                ActualCours.filiere = value ?? "";
                OnPropertyChanged();
            }
        }
    }

    public string FiliereParam
    {
        set
        {
            // Ignored while no course is loaded; the value is percent-decoded before being stored.
            if (!string.IsNullOrEmpty(value) && ActualCours != null)
            {
                ActualCours.filiere = Uri.UnescapeDataString(value);
                SelectedFiliere = ActualCours.filiere;
            }
        }
    }

    /// <summary>
    /// Rebuilds FilieresList from the course's niveau and keeps SelectedFiliere within it: a
    /// filiere not in the new list is replaced by the first entry, or by an empty string if the
    /// list is empty. Outside the secondary cycle the list stays empty and filiere is cleared.
    /// </summary>
    public void UpdateFilieres()
    {
        FilieresList.Clear();
        if (IsFiliereVisible && ActualCours != null)
        {
            var filieres = Tools.GetFilieresForNiveau(ActualCours.niveau);
            foreach (var f in filieres)
            {
                FilieresList.Add(f);
            }
            
            // Si la filière actuelle n'est pas dans la liste, sélectionner la première disponible
            if (!FilieresList.Contains(SelectedFiliere))
            {
                SelectedFiliere = FilieresList.FirstOrDefault() ?? "";
            }
        }
        else
        {
            if (ActualCours != null)
            {
                SelectedFiliere = "";
            }
        }

        OnPropertyChanged(nameof(SelectedFiliere));
        OnPropertyChanged(nameof(IsFiliereVisible));
    }

    private int _niveauIndex;
    /// <summary>
    /// Writing the index sets niveau to index + 1, rebuilds the filiere list for that niveau and
    /// recomputes the number of a new course.
    /// </summary>
    public int NiveauIndex
    {
        get => _niveauIndex;
        set
        {
            SetProperty(ref _niveauIndex, value);
            if (ActualCours != null)
            {
                ActualCours.niveau = value+1; // Synchronisation avec l'index
                UpdateFilieres();
            }
            refreshNum();
        }
    }

    private string _busyMessage = "جاري تحديث المذكرة بالذكاء الاصطناعي...";
    public string BusyMessage
    {
        get => _busyMessage;
        set => SetProperty(ref _busyMessage, value);
    }

    public string AiPrompt { get; set; } = string.Empty;

    public Command UpdateWithAiCommand => new Command(async () => await ExecuteUpdateWithAiAsync());
    public Command SaveCommand => new Command(OnSave);
    public Command CancelCommand => new Command(cancel);
    public Command AddDetailCommand => new Command(addDetail);
    public Command<DetailCours> DeleteDetailCommand => new Command<DetailCours>(deleteDetail);

    public ObservableCollection<DetailCours> DetailsCours { get; set; } = new();
    public ObservableCollection<string> FilieresList { get; } = new ObservableCollection<string>();

    public EditCoursViewModel()
    {
        // Initialisation par défaut
        Title = "إضافة/تعديل مذكرة";
        // Starts from an empty course on Tools.FirstMatieres; a later idCoursStr replaces it.
        ActualCours = new Cours();
        ActualCours.matiere = Tools.FirstMatieres;
        ActualCours.OnPropertyChanged(nameof(ActualCours.Divisions));

        UpdateFilieres();
    }

    async void deleteDetail(DetailCours detail)
    {
        if (detail.Id != Guid.Empty)
        {
            deletedDetails.Add(detail);
        }
        DetailsCours.Remove(detail);
    }

    public override async Task OnAppearing()
    {
        var tache = base.OnAppearing();
        // refreshNum is async void and is not awaited here, so the number can arrive after the
        // details have loaded.
        refreshNum();

        if (ActualCours != null)
        {
            var listeDetail = await DetailCours.WhereAsync(d => d.idcours == ActualCours.Id);
            // The collection is replaced rather than refilled, so DetailsCours must be announced
            // for the list to rebind, and edits held in the previous collection are dropped.
            DetailsCours = new ObservableCollection<DetailCours>(listeDetail);
            OnPropertyChanged(nameof(DetailsCours));
        }
    }

    #region --------------- Métodes IA ---------------

    async Task ExecuteUpdateWithAiAsync()
    {
        // The user must be signed in first; the busy check then stops a second request while one
        // is running.
        bool isLoced = await Tools.EnsureUserLoggedInAsync();
        if (!isLoced)
        {
            return;
        }

        if (IsBusy) return;

        if (string.IsNullOrWhiteSpace(AiPrompt))
        {
            await Application.Current.MainPage.DisplayAlert("تنبيه", "يرجى كتابة تعليمات التعديل أولاً", "موافق");
            return;
        }

        BusyMessage = "جاري التواصل مع الذكاء الاصطناعي وتعديل محتوى المذكرة...";
        IsBusy = true;
        try
        {
            // The current sheet, including unsaved detail rows, is sent as context together with
            // the instructions.
            var coursContext = new
            {
                matiere = ActualCours.matiere,
                niveau = ActualCours.niveau,
                filiere = ActualCours.filiere ?? "",
                titre = ActualCours.titre,
                duree = ActualCours.duree,
                materiel = ActualCours.materiel,
                objectif = ActualCours.objectif,
                details = DetailsCours.Select(d => new {
                    titre = d.titre,
                    stategie = d.stategie,
                    duree = d.duree,
                    detail = d.detail
                }).ToList(),
                instructions = AiPrompt
            };

            // Récupération des questions (si nécessaires)
            BusyMessage = "جاري مراجعة خيارات التعديل مع النموذج...";
            // Whatever this returns is passed on to the main query as qaList.
            var qaList = await ApiRouterService.Instance.PromptForQuestionsIfNeededAsync("course_update", coursContext, AiPrompt);

            BusyMessage = "جاري صياغة عناصر الدرس والأهداف بالذكاء الاصطناعي...";
            var wrapper = await ApiRouterService.Instance.MakeAuthenticatedQueryAsync<UpdatedCourseResponse>("course_update", coursContext, "قم بتعديل وتحديث هذه المذكرة البيداغوجية وفق التعليمات التالية: " + AiPrompt + ". أعد كائن JSON فقط يحتوي على الحقول: titre, objectif, materiel, duree, details (قائمة كائنات: titre, stategie, duree, detail).", qaList);

            // Changes are applied only on success with a response. Each text field is overwritten
            // only by a non-blank value, and duree only by a positive integer, e.g. "45" sets 45
            // while "45 min" or "0" keeps the old value.
            if (wrapper != null && wrapper.IsSuccess && wrapper.Response != null)
            {
                var updated = wrapper.Response;
                if (!string.IsNullOrWhiteSpace(updated.titre)) ActualCours.titre = updated.titre;
                if (!string.IsNullOrWhiteSpace(updated.objectif)) ActualCours.objectif = updated.objectif;
                if (!string.IsNullOrWhiteSpace(updated.materiel)) ActualCours.materiel = updated.materiel;
                if (int.TryParse(updated.duree, out int num) && num > 0) ActualCours.duree = num;

                // A non-empty details list replaces every current row: stored rows go to
                // deletedDetails so OnSave deletes them, and the new rows have empty Ids so they
                // are inserted. An empty or missing list keeps the existing rows.
                if (updated.details != null && updated.details.Count > 0)
                {
                    // Sauvegarder les anciens ID avant l'effacement visuel
                    foreach (var d in DetailsCours.ToList())
                    {
                        if (d.Id != Guid.Empty) deletedDetails.Add(d);
                    }
                    DetailsCours.Clear();
                    foreach (var d in updated.details)
                    {
                        int duree = 0;
                        // A duree that does not parse becomes 0.
                        int.TryParse(d.duree, out duree);
                        DetailsCours.Add(new DetailCours
                        {
                            idcours = ActualCours.Id,
                            titre = d.titre ?? string.Empty,
                            stategie = d.stategie ?? string.Empty,
                            duree = duree,
                            detail = d.detail ?? string.Empty
                        });
                    }
                }

                // The course fields were assigned directly, so change is raised for all of its
                // properties to refresh the bound fields.
                ActualCours.OnPropertyChanged(string.Empty);
                OnPropertyChanged(nameof(ActualCours));
                OnPropertyChanged(nameof(DetailsCours));

                // A failing toast is swallowed so it cannot turn a successful update into an error
                // alert.
                try
                {
                    IAlert toast = Toast.Make("تم تحديث المذكرة في الحقول بنجاح، يمكنك مراجعتها قبل الحفظ", ToastDuration.Short);
                    await toast.Show();
                }
                catch { }
            }
            else
            {
                // The service's own error message is shown when present; otherwise a generic hint
                // asks for more detailed instructions.
                string err = !string.IsNullOrWhiteSpace(wrapper?.ErrorMessage) ? wrapper.ErrorMessage : "لم يرجع النموذج تعديلاً صالحاً، يرجى إعادة المحاولة بتفصيل أكثر.";
                await Application.Current.MainPage.DisplayAlert("تنبيه", err, "موافق");
            }
        }
        catch (Exception ex)
        {
            await Application.Current.MainPage.DisplayAlert("خطأ", "حدث خطأ: " + ex.Message, "موافق");
        }
        finally
        {
            // Cleared in finally, so the busy state ends on success, failure or exception.
            IsBusy = false;
        }
    }

    #endregion

    private async void OnSave()
    {
        // Tout enregistrer dans la base de données

        if (!IsFiliereVisible)
        {
            // Outside the secondary cycle, filiere is stored as an empty string.
            ActualCours.filiere = "";
        }

        // The course is written before its rows, and new rows then take ActualCours.Id as it
        // stands after this write.
        if (ActualCours.Id == Guid.Empty)
        {
            await ActualCours.InsertAsync();
        }
        else
        {
            await ActualCours.UpdateItemAsync();
        }
        // Pending deletions run before the inserts and updates.
        foreach (var d in deletedDetails)
        {
            await d.DeleteItemAsync();
        }
        foreach (var d in DetailsCours)
        {
            if (d.Id == Guid.Empty)
            {
                d.idcours = ActualCours.Id;
                await d.InsertAsync();
            }
            else
            {
                await d.UpdateItemAsync();
            }
        }
        await Shell.Current.GoToAsync("..");
    }

    public void addDetail()
    {
        // A blank row has an empty Id, so OnSave inserts it.
        DetailsCours.Add(new DetailCours());
        OnPropertyChanged(nameof(DetailsCours));
    }

    /// <summary>
    /// For a new course (empty idcours), sets num to one more than the highest num among courses
    /// with the same matiere, niveau and current annee, e.g. existing 1 to 4 gives 5 and none gives
    /// 1. It also copies materiel and objectif from that last course. A stored course keeps its
    /// num.
    /// </summary>
    private async void refreshNum()
    {
        // Creates an empty course when none is loaded, e.g. after an id that matched nothing.
        if (ActualCours == null)
        {
            ActualCours = new Cours();
        }
        var lastCours = (await Cours.WhereAsync(
            c => c.matiere == ActualCours.matiere && c.niveau == ActualCours.niveau && c.idannee == Tools.AnneeEnCours.Id))
            .OrderByDescending(c => c.num).FirstOrDefault();

        if (idcours == Guid.Empty)
        {
            if (lastCours == null)
            {
                ActualCours.num = 1;
            }
            else
            {
                ActualCours.num = lastCours.num + 1;
                ActualCours.materiel = lastCours.materiel;
                ActualCours.objectif = lastCours.objectif;
            }
            ActualCours.OnPropertyChanged(string.Empty);
        }
    }

    private async void cancel()
    {
        await Shell.Current.GoToAsync("..");
    }
}
