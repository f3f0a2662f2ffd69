/*
 * Assessment kinds. Devoir is 0 and therefore the default value.
 */
namespace Obvolix.Models
{
    public enum ExamType
    {
        Devoir,
        Examin,
        HomeWord,
    }
}
