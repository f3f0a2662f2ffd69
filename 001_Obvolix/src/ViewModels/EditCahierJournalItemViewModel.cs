/*
 * Backs a page that creates or edits one daily-journal activity (CahierJournalItem). A new item is
 * seeded with the current date and the current annee. An ItemIdStr query parameter swaps in a
 * stored item, which is loaded on a background task. The class picker is filled from the annee's
 * classes, sorted by Niveau then Num, both at construction and on each appearance, and the picked
 * class is copied onto the item's idclasse and classe. Time is edited apart from the item's date
 * and merged into it on save. Save inserts or updates depending on whether the Id is empty, delete
 * acts only in edit mode, and both go back one page.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Obvolix.Models;
using Obvolix.Services;
using System.Collections.ObjectModel;

namespace Obvolix.ViewModels;

[QueryProperty(nameof(ItemIdStr), nameof(ItemIdStr))]
public class EditCahierJournalItemViewModel : BaseViewModel
{
    #region --------------------- Propiétés
    
    /// <summary>
    /// LoadClassesAsync writes this field directly so the picker shows the match without the setter
    /// rewriting the item's class fields.
    /// </summary>
    private Classe? _selectedClasse;
    public Classe? SelectedClasse
    {
        get => _selectedClasse;
        set
        {
            _selectedClasse = value;
            // The class label uses LongText and falls back to Text when LongText is null; a null
            // selection clears both item fields.
            if (value != null)
            {
                Item.idclasse = value.Id;
                Item.classe = value.LongText ?? value.Text;
            }
            else
            {
                Item.idclasse = Guid.Empty;
                Item.classe = string.Empty;
            }
            OnPropertyChanged(nameof(SelectedClasse));
        }
    }

    public ObservableCollection<Classe> ClassesList { get; } = new ObservableCollection<Classe>();

    private CahierJournalItem _item = new CahierJournalItem();
    public CahierJournalItem Item
    {
        get => _item;
        set
        {
            _item = value;
            OnPropertyChanged();
        }
    }

    private TimeSpan _time = DateTime.Now.TimeOfDay;
    public TimeSpan Time
    {
        get => _time;
        set
        {
            _time = value;
            OnPropertyChanged();
        }
    }

    public string ItemIdStr
    {
        get => Item?.Id.ToString() ?? string.Empty;
        set
        {
            if (Guid.TryParse(value, out Guid id))
            {
                // The lookup runs on a background task, so the setter returns before Item is
                // replaced; the page shows the new-item state until GetAsync finishes. An id with
                // no stored item leaves the new item as is.
                Task.Run(async () =>
                {
                    var item = await CahierJournalItem.GetAsync(id);
                    if (item != null)
                    {
                        Item = item;
                        // Time is taken from the loaded date so the separate time picker starts at
                        // the stored time.
                        Time = item.date.TimeOfDay;
                        Title = "تعديل نشاط في الدفتر اليومي";
                        // Classes are reloaded after the swap so SelectedClasse can be matched
                        // against the loaded item's idclasse.
                        await LoadClassesAsync();
                        OnPropertyChanged(nameof(IsEditMode));
                    }
                });
            }
        }
    }

    /// <summary>
    /// Edit mode means the item has a non-empty Id; IsEditMode is only re-announced after a load,
    /// since that is where Item is replaced.
    /// </summary>
    public bool IsEditMode => Item != null && Item.Id != Guid.Empty;

    public Command SaveCommand { get; }
    public Command DeleteCommand { get; }
    public Command CancelCommand { get; }

    #endregion

    #region ------------------------- Constructeur

    public EditCahierJournalItemViewModel()
    {
        Title = "إضافة نشاط للدفتر اليومي";
        // idannee is Guid.Empty when no current annee is set; SaveAsync tries to fill it again
        // just before writing.
        Item = new CahierJournalItem
        {
            date = DateTime.Now,
            idannee = Tools.AnneeEnCours != null ? Tools.AnneeEnCours.Id : Guid.Empty
        };
        Time = DateTime.Now.TimeOfDay;

        SaveCommand = new Command(async () => await SaveAsync());
        DeleteCommand = new Command(async () => await DeleteAsync());
        CancelCommand = new Command(async () => await Shell.Current.GoToAsync(".."));

        // Charger les classes
        _ = Task.Run(LoadClassesAsync);
    }

    public async Task LoadClassesAsync()
    {
        try
        {
            // Uses the cached current annee when set and otherwise fetches it; if neither yields
            // one, the list is left as it was.
            var annee = Tools.AnneeEnCours ?? await Tools.GetAnneeAsync();
            if (annee != null)
            {
                var classes = await annee.getClasses();
                // ClassesList is bound to the UI, so it is rebuilt on the main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Clearing the list makes the picker write null into SelectedClasse, which blanks
                    // the item's class, so it is taken back once the list is refilled.
                    var (idclasse, classe) = (Item.idclasse, Item.classe);
                    ClassesList.Clear();
                    foreach (var c in classes.OrderBy(c => c.Niveau).ThenBy(c => c.Num))
                    {
                        ClassesList.Add(c);
                    }
                    (Item.idclasse, Item.classe) = (idclasse, classe);

                    // Assigning the field rather than SelectedClasse keeps the item's idclasse and
                    // classe as stored; if no listed class matches, _selectedClasse becomes null
                    // while the item keeps its class.
                    if (Item != null && Item.idclasse != Guid.Empty)
                    {
                        _selectedClasse = ClassesList.FirstOrDefault(c => c.Id == Item.idclasse);
                        OnPropertyChanged(nameof(SelectedClasse));
                    }
                });
            }
        }
        catch { }
    }

    public override async Task OnAppearing()
    {
        await base.OnAppearing();
        // Reloads each time the page appears, so the list reflects the classes stored at that
        // moment.
        await LoadClassesAsync();
    }

    #endregion

    #region ------------------------- Methodes

    async Task SaveAsync()
    {
        // A blank or whitespace-only title stops the save before anything is written.
        if (string.IsNullOrWhiteSpace(Item.title))
        {
            await Application.Current.MainPage.DisplayAlert("تنبيه", "يرجى كتابة عنوان النشاط", "موافق");
            return;
        }

        // Item.date keeps only its date part and gains Time, e.g. a date at 09:00 with Time 14:30
        // becomes that same date at 14:30.
        try
        {
            // Combiner la date et l'heure
            Item.date = Item.date.Date + Time;

            // S'assurer que l'année en cours est définie
            if (Item.idannee == Guid.Empty && Tools.AnneeEnCours != null)
            {
                Item.idannee = Tools.AnneeEnCours.Id;
            }

            // An empty Id means the item is not stored yet, so it is inserted; otherwise it is
            // updated.
            if (Item.Id == Guid.Empty)
            {
                await Item.InsertAsync();
            }
            else
            {
                await Item.UpdateItemAsync();
            }

            // Display Toast for Edit/Create
            IAlert toast = Toast.Make("تم حفظ النشاط بنجاح", ToastDuration.Short);
            await toast.Show();

            await Shell.Current.GoToAsync("..");
        }
        catch (Exception ex)
        {
            // Any failure in the write or the toast shows the exception message, and the page
            // stays open.
            await Application.Current.MainPage.DisplayAlert("خطأ", "حدث خطأ أثناء الحفظ: " + ex.Message, "موافق");
        }
    }

    async Task DeleteAsync()
    {
        // An item that was never stored has nothing to delete.
        if (!IsEditMode) return;

        bool answer = await Shell.Current.DisplayAlert("تأكيد الحذف", "هل تريد بالتأكيد حذف هذا النشاط؟", "نعم", "إلغاء");
        if (answer)
        {
            await Item.DeleteItemAsync();

            // Display Toast for Deletion
            IAlert toast = Toast.Make("تم حذف النشاط", ToastDuration.Short);
            await toast.Show();

            await Shell.Current.GoToAsync("..");
        }
    }

    #endregion
}
