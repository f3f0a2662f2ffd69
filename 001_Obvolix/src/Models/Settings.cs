/*
 * Keeps app settings as name/value rows in a Settings table whose name column is unique.
 * GetValueAsync and GetInfoAsync read one row by name, and the text of each InfoType member serves
 * as its name. SetInfoAsync updates the matching row or inserts a new one. GetEtabNameAsync reads
 * the Etablissement setting as a JSON object and returns its name field.
 */
using Obvolix.Services;

using Obvolix.Views.Common;


using static Obvolix.Services.Tools;

namespace Obvolix.Models
{
    public class Settings : BaseModel<Settings>
    {
        public enum InfoType
        {
            NomProf,
            PrenomProf,
            Phase,
            Matiere,
            Etablissement,
            Wilaya,
            DateNais,
            LieuNais,
            SitFam,
            NBEnfant,
            Diplome,
            Poste,
            Qualite,
            DateE,
        }

        [SQLite.Unique]
        public string name { get; set; }
        public string value { get; set; }

        public static async Task<Settings> GetValueAsync(string name)
        {
            var dbSettings = await App.Database._database.QueryAsync<Settings>(
       "select * from Settings where name = ?",name);

            // Returns null when no row has that name.
            return dbSettings.FirstOrDefault();
        }
        public static async Task<string> GetEtabNameAsync()
        {
            try
            {
                var etabJson = await GetInfoAsync(InfoType.Etablissement, "");
                var etab = System.Text.Json.Nodes.JsonNode.Parse(etabJson);
                // An empty stored value, invalid JSON or a missing name field all end in the catch
                // block, which returns an empty string.
                return etab["name"].ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
        public static async Task<string> GetInfoAsync(InfoType type, string defaultValue)
        {
            var key = type.ToString();
            var dbSettings = await App.Database._database.QueryAsync<Settings>(
       "select * from Settings where name = ?",key);
            if (dbSettings != null && dbSettings.Count>0)
            {
                // A row whose value is null also falls back to defaultValue.
                return dbSettings[0].value ?? defaultValue;
            }
            return defaultValue;
        }

        public static async Task SetInfoAsync(InfoType type, string value)
        {
            var key = type.ToString();

            var dbSettings = await App.Database._database.QueryAsync<Settings>(
       "select * from Settings where name = ?", key);


            if (dbSettings != null && dbSettings.Count > 0)
            {
                var item = dbSettings[0];
                // The row is written only when the value differs, and a null value is stored as an
                // empty string.
                if (item.value != value)
                {
                    item.value = value ?? string.Empty;
                    await item.UpdateItemAsync();
                }
            }
            else
            {
                var item = new Settings { name = key, value = value ?? string.Empty };
                await item.InsertAsync();
            }

        }
    }


}
