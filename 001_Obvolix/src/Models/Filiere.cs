/*
 * A stored branch with a name, an abbreviation and a niveaux count.
 */
using SQLite;

namespace Obvolix.Models;

public class Filiere : BaseModel<Filiere>
{
    public string name { get; set; }
    public string abv { get; set; }
    public int niveaux { get; set; }
}
