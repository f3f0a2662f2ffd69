/*
 * Represents a region by code and name; GetCommunesAsync queries the Commune rows whose wilaya_id
 * equals this code.
 */
using Microsoft.Maui.Converters;
namespace Obvolix.Models
{
    public class Wilaya : BaseModel<Wilaya>
    {
        public string code { get; set; }
        public string name { get; set; }

        public async Task<List<Commune>> GetCommunesAsync()
        {
            return await BaseModel<Commune>.WhereAsync(c=>c.wilaya_id==code);
        }

    }
}
