/*
 * A timetable slot for a class, holding the day, slot number, subject, group and room. Its year
 * and subject defaults come from the current school year and the first subject. Slot numbers map
 * to clock hours. The slot finds the next unfinished Cours for its class with SQL over Cours and
 * CoursFini.
 */
using SQLite;
using System.Linq.Expressions;
using System.Text.Json.Serialization;

namespace Obvolix.Models;

public class Emploie : BaseModel<Emploie>
{
    public Guid idclace { get; set; }
    /// <summary>
    /// These defaults read Tools.AnneeEnCours when the object is built, so the current year must be
    /// set before a slot is created.
    /// </summary>
    public Guid idannee { get; set; } = Services.Tools.AnneeEnCours.Id;
    public int jour { get; set; }
    public int heure { get; set; }
    public string matiere { get; set; } = Services.Tools.FirstMatieres;
    public int groupe { get; set; } = 0;
    public string salle { get; set; } = string.Empty;
    public int emploieType { get; set; }

    [JsonIgnore]
    [Ignore]
    public EmploieType EmploieType
    {
        get => (EmploieType)emploieType;
        set => emploieType = (int)value;
    }

    [JsonIgnore]
    [Ignore]
    public string JoursDashHeure => $"{jour}-{heure}";

    /// <summary>
    /// Slots up to 4 map to 7 + slot and later slots to 8 + slot, so hour 12 never appears: slot 4
    /// gives 11 and slot 5 gives 13.
    /// </summary>
    [JsonIgnore]
    public int HeureJour
    {
        get
        {
            if (heure > 4)
            {
                return heure + 8;
            }
            else
            {
                return heure + 7;
            }
        }
    }

    /// <summary>
    /// Today at the slot's start hour. A start hour of 24 or more (slot 16 and up) makes the
    /// DateTime constructor throw.
    /// </summary>
    [JsonIgnore]
    public DateTime ActualDateTime
    {
        get
        {
            var now = DateTime.Today;
            var time = heure <= 4 ? heure + 7 : heure + 8;
            return new DateTime(now.Year, now.Month, now.Day, time, 0, 0);
        }
    }

    /// <summary>
    /// Blocks on the lookup and returns null if it fails. Setting null stores Guid.Empty.
    /// </summary>
    [Ignore]
    [JsonIgnore]
    public Classe? Classe
    {
        get
        {
            try
            {
                return BaseModel<Classe>.GetAsync(idclace).Result;
            }
            catch
            {
                return null;
            }
        }
        set
        {
            if (value == null)
            {
                idclace = Guid.Empty;
                return;
            }
            idclace = value.Id;
        }
    }

    /// <summary>
    /// Slot 2 gives "09:00 - 10:00".
    /// </summary>
    [JsonIgnore]
    public string Heure
    {
        get
        {
            var startHour = heure <= 4 ? heure + 7 : heure + 8;
            return startHour.ToString("00") + ":00" + " - " + (startHour + 1).ToString("00") + ":00";
        }
    }

    [JsonIgnore]
    public bool Grouped => groupe > 0;

    public Task<Annee> GetAnnee()
    {
        return Annee.GetAsync(idannee);
    }


    /// <summary>
    /// Returns the lowest-numbered Cours with num &gt; 0 at the class's level for which the class
    /// has no CoursFini row. It does not filter by subject or group.
    /// </summary>
    public async Task<Cours> GetNextCours()
    {
        var classe = await BaseModel<Classe>.GetAsync(idclace);
        var q = $"select Cours.* from cours where Cours.num>0 and" +
            $" Cours.niveau={classe.Niveau} and Cours.Id" +
            $" not in (select CoursFini.idcours from CoursFini" +
            $" where CoursFini.idclasse='{classe.Id}')" +
            $" order by Cours.num asc";
        var r = await Cours.QueryAsync(q);
        return r.FirstOrDefault();
    }

    /// <summary>
    /// Works like GetNextCours but limits the search to this slot's subject, with single quotes
    /// doubled for the SQL literal. A course counts as finished if it was finished for this group
    /// or for group 0. Any failure, including a missing class, yields null.
    /// </summary>
    [JsonIgnore]
    public Cours NextCours
    {
        get
        {
            var classe = Classe;
            try
            {
                var matiereSql = matiere?.Replace("'", "''");
                var q = $"select * from Cours where num>0 and" +
              $" niveau={classe.Niveau} and" +
              $" matiere='{matiereSql}' and Id" +
              $" not in (select CoursFini.idcours from CoursFini" +
              $" where CoursFini.idclasse='{classe.Id}'" +
              $" and (CoursFini.groupe={groupe} or CoursFini.groupe=0))" +
              $" order by Cours.num asc";
                var r = Cours.QueryAsync(q).Result;
                return r.FirstOrDefault();

            }
            catch
            {
            }
            return null;
        }
    }

}
