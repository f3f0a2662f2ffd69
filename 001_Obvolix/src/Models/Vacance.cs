/*
 * Stores a named holiday period of a school year, defaulting to the current year; Annee loads that
 * year by blocking on the lookup.
 */
using Obvolix.Services;
using System.Text.Json.Serialization;

namespace Obvolix.Models
{
    public class Vacance : BaseModel<Vacance>
    {
        public Guid idannee { get; set; } = Obvolix.Services.Tools.AnneeEnCours.Id;
        public string nom { get; set; }
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        [JsonIgnore][SQLite.Ignore]
        public Annee Annee => BaseModel<Annee>.GetAsync(idannee).Result;
    }
}
