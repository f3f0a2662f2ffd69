using System.Text.Json.Serialization;
using Obvolix.Services;
using static Obvolix.Services.Tools;
using CommunityToolkit.Maui.Core.Extensions;

namespace Obvolix.Models
{
    public class ObsNote : BaseModel<ObsNote>
    {
        /// <summary>
        /// Shared by every instance, so a new ObsNote starts with the observation text most
        /// recently set on any ObsNote.
        /// </summary>
        private static string lastobs { get;set; }  = "";
        public Guid idEleve { get; set; }
        public DateTime Date { get; set; } = DateTime.Now;
        public string matiere { get; set; }= FirstMatieres;
        public int Note { get; set; }= -1;
        /// <summary>
        /// Magnitude of the signed mark, e.g. Note -3 gives AbsoluteNote 3 with IsNegative true.
        /// </summary>
        public int AbsoluteNote => Note >= 0? Note : -Note;
        public bool IsNegative => Note < 0;
        private string obs =  lastobs;
        public string Observation
        {
            get { return obs; }
            set
            {
                obs = value;
                lastobs = obs;
            }
        }

        public Task<Eleve> GetEleve() { return BaseModel<Eleve>.GetAsync(idEleve); }

        /// <summary>
        /// Recomputes the stored total for this student and subject as the sum of their signed
        /// observation marks of the trimester of Date, e.g. 3 + 2 + (-1) = 4. The total is written
        /// to the property named "NoteST" plus that trimester, so trimester 2 writes NoteST2.
        /// </summary>
        async Task updateNoteSS()
        {
            var trim = AnneeEnCours.TrimestreOfDate(Date);
            // take the observations of eleve and matiere
            var obsnotes = await BaseModel<ObsNote>.WhereAsync(o => o.idEleve == idEleve && o.matiere == matiere);
            obsnotes = obsnotes.Where(o => o.Trim == trim).ToList();
            // check if note exist 
            Note? note = await BaseModel<Note>.FindAsync(n => n.ideleve == idEleve && n.matiere == matiere);
            // if exist just update it else insert a new one
            if(note==null)
            {
                var note_to_add = new Note { ideleve = idEleve, matiere = matiere };
                note_to_add.GetType()
                    .GetProperty("NoteST"+trim)
                    .SetValue(note_to_add, obsnotes.Sum(o => o.Note));
                 await note_to_add.InsertAsync();
            }
            if (note != null)
            {
                note.GetType()
                   .GetProperty("NoteST" + trim)
                      .SetValue(note, obsnotes.Sum(o => o.Note));
                await note.UpdateItemAsync();
            }
        }
        [JsonIgnore]
        public int Trim => AnneeEnCours.TrimestreOfDate(Date);
        /// <summary>
        /// Hides the base method, so the total is refreshed only when the call is made through an
        /// ObsNote reference. The row is saved first so the recount includes it.
        /// </summary>
        public new async Task<int> InsertAsync()
        {
            var res = await base.InsertAsync();
            await updateNoteSS();
            return res;
        }
        public new async Task<int> UpdateItemAsync()
        {
            var res = await base.UpdateItemAsync();
            await updateNoteSS();
            return res;
        }
    }

    public class ObsNoteStatic : BaseModel<ObsNoteStatic>
    {
        public string observation { get; set; }

        public float maxnote { get; set; } = 5;

        public override string ToString()
        {
            return $"{observation} ({maxnote})";
        }

    }
}
