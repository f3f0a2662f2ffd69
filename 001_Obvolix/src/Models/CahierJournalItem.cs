namespace Obvolix.Models;

/// <summary>
/// An activity the teacher adds to the daily journal by hand.
/// </summary>
public class CahierJournalItem : BaseModel<CahierJournalItem>
{
    public Guid idannee { get; set; }
    public Guid idclasse { get; set; }
    public string classe { get; set; }
    public string title { get; set; }
    public string content { get; set; }
    public DateTime date { get; set; }
}
