/*
 * Links a filiere to a matiere by Guid, with a devoir count, a coefficient (default 1) and a TP
 * flag.
 */
namespace Obvolix.Models;

public class FiliereMatiere : BaseModel<FiliereMatiere>
{
    public Guid IdFiliere { get; set; }
    public Guid IdMatiere { get; set; }
    public int DevoirsCount { get; set; }
    public int Coefficient { get; set; } = 1;
    public bool HasTP { get; set; } = false;
}
