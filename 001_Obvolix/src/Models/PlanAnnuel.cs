/*
 * Holds one week of a yearly teaching plan for a subject, level and stream. Its activity fields
 * are kept in two forms: the stored JSON string activite, and the list Activites, which SQLite and
 * JSON ignore. Setting activite parses the string into the list. InsertAsync and UpdateItemAsync
 * serialize the list back before saving and stamp LastUpdate. Setting matiere on a record with no
 * Id fills the list with empty entries whose names depend on the subject.
 */
using Obvolix.Services;
using static Obvolix.Services.Tools;

namespace Obvolix.Models
{
    public class PlanAnnuel : BaseModel<PlanAnnuel>
    {

        public Guid idannee { get; set; } = AnneeEnCours.Id;
        private string _matiere = FirstMatieres;
        /// <summary>
        /// On a new record this setter replaces Activites, so setting matiere after filling in
        /// activities discards them.
        /// </summary>
        public string matiere { get => _matiere; set { _matiere = value;  setMatiereActivite(); } }
        public int niveau { get; set; } = 1;
        public string filiere { get; set; } = String.Empty;
        public int semaine { get; set; } = 1;
        private string _activite;
        
        public string activite { get => _activite; set { 
                _activite = value;
                // The string must be JSON for a list of pairs; a null or malformed value makes
                // Deserialize throw.
                Activites = System.Text.Json.JsonSerializer.Deserialize<List<NameValuePair>>(_activite);
            } 
        }
        /// <summary>
        /// Each activity is written on its own line, with the lines joined by a newline followed by
        /// a space.
        /// </summary>
        public string ActiviteText => Activites==null? "" : string.Join("\n ",Activites.Select(a=>a.ToString()));
       [SQLite.Ignore][System.Text.Json.Serialization.JsonIgnore] public List<NameValuePair> Activites { get; set; }

        private void setMatiereActivite()
        {
            // Only unsaved records get the template, so changing the subject of a stored plan
            // keeps its activities.
            if (Id != Guid.Empty)
                return;

            List<NameValuePair> list = new List<NameValuePair>();
            
            List<string> listNames = new List<string>();
           
            // One subject gets its own four field names, and every other subject gets the same
            // three.
            switch (_matiere)
            {
                   
                case "اللغة العربية" : 
                    listNames.Add("المقطع التعليمي");
                    listNames.Add("فهم المنطوق");
                    listNames.Add("فهم المكتوب");
                    listNames.Add("التعبير");
                    break; 

                    default:
                        listNames.Add("الميدان");
                        
                       listNames.Add("المقطع");
                        listNames.Add("النشاط");
                        
                   break;

            }

                foreach (var names in listNames)
                {
                    list.Add(new NameValuePair(names, ""));
                    
                }
                
            Activites = list;
            // Raising the change notification lets bound views show the new list.
            OnPropertyChanged(nameof(Activites));

        }

        public new Task<int> InsertAsync()
        {
            // Serializing here makes the stored column match the current list; the activite setter
            // then parses it back into a fresh list.
            activite = System.Text.Json.JsonSerializer.Serialize(Activites);
            LastUpdate = DateTime.Now;
            return App.Database.InsertItemAsync(this);
        }
        public new Task<int> UpdateItemAsync()
        {
            activite = System.Text.Json.JsonSerializer.Serialize(Activites);
            LastUpdate = DateTime.Now;
            return App.Database.UpdateItemAsync(this);
        }
        
    }

    

}
