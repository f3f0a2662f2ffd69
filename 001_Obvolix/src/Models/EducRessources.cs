/*
 * An educational resource record that is stored, serialized and bound to views. Changes to the
 * file path and the download flags raise change notifications. Opening the resource pushes a PDF
 * viewer page for the stored path.
 */
using Obvolix.Attributes;
using Obvolix.Services;
using Obvolix.Views;
using SQLite;
using System.Text.Json.Serialization;

namespace Obvolix.Models;

public class EducRessources : BaseModel<EducRessources>
{
    public string name { get; set; }
    public string matiere { get; set; }
    public string niveau { get; set; }
    public string resource_type { get; set; }

    /// <summary>
    /// Neither stored nor serialized, and rebuilt from niveau on each read. int.TryParse writes 0
    /// to n when parsing fails, so a non-numeric niveau asks for the filieres of level 0, not level
    /// 1.
    /// </summary>
    [Ignore]
    [JsonIgnore]
    public List<string> FilieresList
    {
        get
        {
            int n = 1;
            int.TryParse(niveau, out n);
            return Tools.GetFilieresForNiveau(n);
        }
    }

    private string filepathBacking;
    /// <summary>
    /// The setter raises a property change, so bound views refresh when the path is assigned.
    /// </summary>
    public string filepath
    {
        get
        {
            return filepathBacking;
        }
        set
        {
            filepathBacking = value;
            OnPropertyChanged();
        }
    }

    public string description { get; set; }
    public string filiere { get; set; } = string.Empty;

    [JsonIgnore]
    bool isRemoteBacking;
    /// <summary>
    /// Runtime-only flag that is neither stored nor serialized; its setter notifies bound views,
    /// like isDownloading below.
    /// </summary>
    [JsonIgnore]
    [Ignore]
    public bool isRemote
    {
        get
        {
            return isRemoteBacking;
        }
        set
        {
            isRemoteBacking = value;
            OnPropertyChanged();
        }
    }

    bool isDownloadingBacking;
    [JsonIgnore]
    [Ignore]
    public bool isDownloading
    {
        get
        {
            return isDownloadingBacking;
        }
        set
        {
            isDownloadingBacking = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Passes filepath as it is, with no check that it is set.
    /// </summary>
    public async Task OpenRessource()
    {
        await Shell.Current.Navigation.PushAsync(new PDFViewPage(filepath));
    }
}
