using System.Text.Json.Serialization;

namespace Obvolix.Models;

/// <summary>
/// A lesson done in a class (groupe 0: the whole class) on a date.
/// </summary>
public class CoursFini : BaseModel<CoursFini>
{
    public Guid idcours { get; set; }
    public Guid idclasse { get; set; }
    public int groupe { get; set; }
    public DateTime date { get; set; }
    public string obs { get; set; }

    public Task<Cours> GetCours() => Cours.GetAsync(idcours);

    [JsonIgnore]
    public Cours Cours => GetCours().Result;

    [JsonIgnore]
    public Classe Classe => Classe.GetAsync(idclasse).Result;
}
