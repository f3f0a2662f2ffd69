/*
 * Stored course-detail row tied to a Cours by idcours, with a title, a duration and text.
 */
using SQLite;
using System.Text.Json.Serialization;

namespace Obvolix.Models;

public class DetailCours : BaseModel<DetailCours>
{

    public Guid idcours { get; set; }


    public string titre { get; set; }

    public string stategie { get; set; }

    public int duree { get; set; }


    public string detail { get; set; }

    /// <summary>
    /// Looks up the parent Cours by idcours.
    /// </summary>
    public Task<Cours> GetCours() => Cours.GetAsync(idcours);
}
