namespace Obvolix.Models;

/// <summary>
/// wilaya_id holds the wilaya's code; schools refer to the commune by code (commune_id).
/// </summary>
public class Commune : BaseModel<Commune>
{
    public string code { get; set; }
    public string name { get; set; }
    public string wilaya_id { get; set; }

    public Task<Wilaya> GetWilayaAsync() => Wilaya.FindAsync(w => w.code == wilaya_id);

    /// <summary>
    /// The commune's schools of one cycle (1 primary, 2 middle, 3 secondary).
    /// </summary>
    public Task<List<Etablissement>> GetEtablissementAsync(int cycle) => Etablissement.WhereAsync(e => e.commune_id == code && e.cycle_code == cycle);

    public override string ToString() => name;
}
