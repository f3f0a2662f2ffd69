/*
 * Edits a single absence record for a Shell page. A query-string id is parsed and used to load the
 * stored record. Four date and time properties split the record's start (dated) and end (datef)
 * into separate date and time parts for pickers. Save inserts the record when its Id is still
 * empty and updates it otherwise, delete asks for confirmation first, and both then navigate back
 * one level.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Obvolix.Models;
using Obvolix.Services;
using Obvolix.Views;
using SkiaSharp;
using System.Net.Http.Headers;
using System.Reflection.Emit;
using System.Text.Encodings.Web;
using System.Text.Json;
using SQLite;
using UraniumUI;
using UraniumUI.Controls;
using UraniumUI.Validations;

namespace Obvolix.ViewModels;

/// <summary>
/// Shell sets idAbscenceStr from the query parameter of the same name, and its setter forwards to
/// idabscence, which does the lookup.
/// </summary>
[QueryProperty(nameof(idAbscenceStr), nameof(idAbscenceStr))]
public class EditAbscenceViewModel : BaseViewModel
{
    public string idAbscenceStr
    {
        set
        {
            // Text that does not parse becomes Guid.Empty and is looked up like any other value;
            // if no record matches, the current Abscence is left unchanged.
            if (Guid.TryParse(value, out Guid result))
            {
                idabscence = result;
            }
            else
            {
                idabscence = Guid.Empty;
            }
        }
        get
        {
            // A record with an empty Id reads back as an empty string.
            if (idabscence != Guid.Empty)
            {
                return idabscence.ToString();
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// True once Abscence carries a non-empty Id; save uses the same test to tell a stored record
    /// from one not yet inserted.
    /// </summary>
    public bool CanDelete
    {
        get
        {
            return idabscence != Guid.Empty;
        }
    }

    public Abscence Abscence { get; set; } = new();

    /// <summary>
    /// Reading returns the loaded record's Id; writing does not set the Id but replaces Abscence
    /// with the stored record that has that Id.
    /// </summary>
    public Guid idabscence
    {
        get
        {
            return Abscence.Id;
        }
        set
        {
            // Waits synchronously on the query and takes the first match; with no match nothing is
            // replaced and no change is announced.
            var abscence = Abscence.WhereAsync(a => a.Id == value).Result.FirstOrDefault();

            if (abscence != null)
            {
                this.Abscence = abscence;
                // The date, time and CanDelete properties are all computed from Abscence, so each
                // must be announced after the swap or bound controls keep the old values.
                this.OnPropertyChanged(nameof(Abscence));
                this.OnPropertyChanged(nameof(DateD));
                this.OnPropertyChanged(nameof(DateF));
                this.OnPropertyChanged(nameof(TimeD));
                this.OnPropertyChanged(nameof(TimeF));
                this.OnPropertyChanged(nameof(CanDelete));
            }
        }
    }

    public DateTime DateD
    {
        get
        {
            return Abscence.dated.Date;
        }
        set
        {
            // Keeps the current time of day so picking a new date does not reset it, e.g. a start
            // at 14:30 moved to another day is still at 14:30.
            var time = TimeD;
            Abscence.dated = new DateTime(value.Year, value.Month, value.Day, time.Hours, time.Minutes, time.Seconds);
        }
    }

    public TimeSpan TimeD
    {
        get
        {
            return Abscence.dated.TimeOfDay;
        }
        set
        {
            // Keeps the date part and replaces only hours, minutes and seconds; the DateTime
            // constructor used here sets milliseconds to zero.
            var date = DateD;
            Abscence.dated = new DateTime(date.Year, date.Month, date.Day, value.Hours, value.Minutes, value.Seconds);
        }
    }

    public DateTime DateF
    {
        get
        {
            return Abscence.datef.Date;
        }
        set
        {
            // Same date-and-time split as DateD and TimeD, applied to the end value datef.
            var time = TimeF;
            Abscence.datef = new DateTime(value.Year, value.Month, value.Day, time.Hours, time.Minutes, time.Seconds);
        }
    }

    public TimeSpan TimeF
    {
        get
        {
            return Abscence.datef.TimeOfDay;
        }
        set
        {
            var date = DateF;
            Abscence.datef = new DateTime(date.Year, date.Month, date.Day, value.Hours, value.Minutes, value.Seconds);
        }
    }

    public Command SaveCommand { get; }
    public Command DeleteCommand { get; }

    public EditAbscenceViewModel()
    {
        SaveCommand = new Command(save);
        DeleteCommand = new Command(delete);
    }

    async void delete()
    {
        var yes = await Application.Current.MainPage.DisplayAlert("حذف غياب", "هل تؤكدون حذف الغياب؟", "حذف", "إلغاء", flowDirection: FlowDirection.RightToLeft);

        // Choosing cancel leaves both the record and the page untouched.
        if (yes)
        {
            await this.Abscence.DeleteItemAsync();

            await Shell.Current.GoToAsync("..");
        }
    }

    public async void save()
    {
        // An empty Id is taken to mean the record was never stored, so it is inserted; any other
        // Id is updated in place.
        if (this.Abscence.Id != Guid.Empty)
        {
            await Abscence.UpdateItemAsync();
        }
        else {
            await this.Abscence.InsertAsync();
        }
        
        // Goes back one level in the Shell stack after either write.
        await Shell.Current.GoToAsync("..");
    }
}
