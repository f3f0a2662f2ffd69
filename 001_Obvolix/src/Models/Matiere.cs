/*
 * A stored subject with a name, an icon string and a phase that defaults to 2.
 */
namespace Obvolix.Models;

public class Matiere : BaseModel<Matiere>
{
    public string name { get; set; }
    public int phase { get; set; } = 2;
    public string faicon { get; set; }
}
