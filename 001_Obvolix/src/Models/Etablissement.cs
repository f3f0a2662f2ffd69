/*
 * A school record that resolves to its commune by matching commune_id to a commune code, then to
 * its wilaya through the commune's wilaya_id.
 */
using SQLite;
using System.Linq.Expressions;

namespace Obvolix.Models;

public class Etablissement : BaseModel<Etablissement>
{
    public string matricule { get; set; }
    public string name { get; set; }
    public int cycle_code { get; set; }
    public string cycle_name { get; set; }
    public string commune_id { get; set; }

    public async Task<Commune> GetCommuneAsync()
    {
        return await Commune.FindAsync(c => c.code == commune_id);
    }

    /// <summary>
    /// Returns null without querying wilayas when no commune is found.
    /// </summary>
    public async Task<Wilaya> GetWilayaAsync()
    {
        var c = await GetCommuneAsync();
        if (c != null)
        {
            return await Wilaya.FindAsync(w => w.code == c.wilaya_id);
        }

        return null;

    }
}
