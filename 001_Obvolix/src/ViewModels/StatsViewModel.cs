/*
 * Computes pass, zero, average and percentage figures for one class, one subject and one term,
 * from the notes of that class's students. The class comes from a navigation query parameter
 * parsed as a Guid. Changing Classe, Matiere or ActualTrim sets IsBusy to true, the same flag
 * OnAppearing sets, and refresh clears it when it finishes. refresh reloads the class list when
 * stored classes changed since LastLoad. It then joins students to notes for the selected subject
 * and reads each term's scores through properties whose names end in the term number. Finally it
 * notifies every bound property at once.
 */
using Microsoft.Maui.Graphics;
using Obvolix.Models;
using Obvolix.Services;
using System.Linq.Expressions;

namespace Obvolix.ViewModels
{
    [QueryProperty(nameof(idClaceStr), nameof(idClaceStr))]
    public class StatsViewModel : BaseViewModel
    {
        public StatsViewModel()
        {
            RefreshCommand = new Command(async () => await refresh());
            
        }

        #region Properties

        /// <summary>
        /// Text that does not parse as a Guid is ignored, so Classe keeps its previous value. The
        /// getter returns an empty string while no class is set.
        /// </summary>
        public string idClaceStr
        {
            get => Classe?.Id.ToString() ?? string.Empty;
            set
            {
                if (Guid.TryParse(value, out var id))
                {
                    Classe = BaseModel<Classe>.GetAsync(id).Result;
                }
            }
        }

        public Color ColorS { get; } = Color.FromRgb(255, 20, 147);
        public Color ColorD { get; } = Color.FromRgb(0, 191, 255);
        public Color ColorEx { get; } = Color.FromRgb(0, 206, 209);
        public Color ColorMoy { get; } = Color.FromRgb(255, 100, 100);

        /// <summary>
        /// trim is one-based and ActualTrim is zero-based. Setting ActualTrim to 1 stores trim 2,
        /// so refresh reads properties such as NoteST2.
        /// </summary>
        public int ActualTrim
        {
            get { return trim - 1; }
            set
            {
                trim = value + 1;
                IsBusy = true;
            }
        }

        public string Matiere
        {
            get { return matiere; }
            set
            {
                matiere = value;
                IsBusy = true;
            }
        }
        private string matiere = Tools.FirstMatieres;

        public Classe Classe
        {
            get => classe; set
            {
                classe = value;
                IsBusy = true;
            }
        }
        private Classe classe;

        public List<Classe> Classes { get; set; }

        /// <summary>
        /// This is the number refresh appends to property names like "MoyT".
        /// </summary>
        private int trim = Tools.AnneeEnCours.ActualTrim;

        public int NBEleve { get; set; }
        public int ObtS { get; set; }
        /// <summary>
        /// NBEleve is the number of matching notes, not of students, so each Fail value counts
        /// notes below 10.
        /// </summary>
        public int FailS => NBEleve - ObtS;
        public int ZerosS { get; set; }
        public float MoyS { get; set; }
        public float PoursS { get; set; }

        public int ObtD { get; set; }
        public int FailD => NBEleve - ObtD;
        public int ZerosD { get; set; }
        public float MoyD { get; set; }
        public float PoursD { get; set; }

        public int ObtEx { get; set; }
        public int FailEx => NBEleve - ObtEx;
        public int ZerosEx { get; set; }
        public float MoyEx { get; set; }
        public float PoursEx { get; set; }

        public int ObtM { get; set; }
        public int FailM => NBEleve - ObtM;
        public float MoyM { get; set; }
        public double PoursM { get; set; }

        public Command RefreshCommand { get; }

        #endregion

        #region Methods

        public override Task OnAppearing()
        {
            IsBusy = true;

            return base.OnAppearing();
        }

        private async Task refresh()
        {
            // LastLoad is only set at the end of refresh. The class list therefore reloads on the
            // first run and whenever stored classes changed since the last full refresh.
            if (LastLoad <= BaseModel<Classe>.LastUpdate)
            {
                Classes = await Tools.AnneeEnCours.getClasses();

                OnPropertyChanged(nameof(Classes));
            }

            // With no class selected, refresh only clears the busy flag, and the previous figures
            // stay on screen.
            if (Classe == null)
            {
                IsBusy = false;
                return;
            }

            var eleves = await Classe.GetElevesAsync();

            // This is an inner join on eleve.Id equal to note.ideleve. A student with no note for
            // the subject is left out, and a student with two notes counts twice.
            var notes = eleves.Join(await BaseModel<Note>.GetDataAsync(), eleve => eleve.Id, note => note.ideleve, (eleve, note) => new { eleve, note })
                .Where(a => a.note.matiere == Matiere).Select(a => a.note).ToList();

            NBEleve = notes.Count;
            if (notes.Count > 0)
            {
                // The property name is the prefix plus the term. For trim 3 this reads NoteST3,
                // casts the value to float, and counts a pass at 10 or more.
                ObtS = notes.Where(n => (float)n.GetType().GetProperty("NoteST" + trim).GetValue(n) >= 10).Count();
                ObtD = notes.Where(n => (float)n.GetType().GetProperty("NoteDT" + trim).GetValue(n) >= 10).Count();
                ObtEx = notes.Where(n => (float)n.GetType().GetProperty("NoteExT" + trim).GetValue(n) >= 10).Count();
                ObtM = notes.Where(n => (float)n.GetType().GetProperty("MoyT" + trim).GetValue(n) >= 10).Count();

                MoyS = notes.Average(n => (float)n.GetType().GetProperty("NoteST" + trim).GetValue(n));
                MoyD = notes.Average(n => (float)n.GetType().GetProperty("NoteDT" + trim).GetValue(n));
                MoyEx = notes.Average(n => (float)n.GetType().GetProperty("NoteExT" + trim).GetValue(n));
                MoyM = notes.Average(n => (float)n.GetType().GetProperty("MoyT" + trim).GetValue(n));

                // Zero counts use exact equality with 0, so a score such as 0.5 is not counted.
                ZerosS = notes.Where(n => (float)n.GetType().GetProperty("NoteST" + trim).GetValue(n) == 0).Count();
                ZerosD = notes.Where(n => (float)n.GetType().GetProperty("NoteDT" + trim).GetValue(n) == 0).Count();
                ZerosEx = notes.Where(n => (float)n.GetType().GetProperty("NoteExT" + trim).GetValue(n) == 0).Count();

                // The cast happens before dividing, which avoids integer division. For example, 12
                // passes out of 30 notes gives 40.
                PoursS = (float)ObtS / NBEleve * 100;
                PoursD = (float)ObtD / NBEleve * 100;
                PoursEx = (float)ObtEx / NBEleve * 100;

                PoursM = (float)ObtM / NBEleve * 100;
            }
            else
            {
                // With no notes, every figure is reset to zero. This avoids dividing by NBEleve
                // and calling Average, which throws on an empty sequence.
                ObtS = 0;
                ObtD = 0;
                ObtEx = 0;
                ObtM = 0;

                MoyS = 0;
                MoyD = 0;
                MoyEx = 0;
                MoyM = 0;

                ZerosS = 0;
                ZerosD = 0;
                ZerosEx = 0;

                PoursS = 0;
                PoursD = 0;
                PoursEx = 0;
                PoursM = 0;
            }

            // An empty property name tells bindings that all properties changed, including the
            // computed Fail values.
            OnPropertyChanged(string.Empty);
            LastLoad = DateTime.Now;
            IsBusy = false;
        }

        #endregion
    }
}
