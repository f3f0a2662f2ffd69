/*
 * Stores an exam window for a trimester of a school year, defaulting to trimester 1, 21 to 15 days
 * before trim2.
 */
namespace Obvolix.Models
{
    public class PlanAnnuelExam : BaseModel<PlanAnnuelExam>
    {
        public Guid idannee { get; set; } = Services.Tools.AnneeEnCours.Id;
        public int trim { get; set; } = 1;
        public DateTime start { get; set; } = Services.Tools.AnneeEnCours.trim2.AddDays(-21);
        public DateTime end {  get; set; } = Services.Tools.AnneeEnCours.trim2.AddDays(-15);
    }
}
