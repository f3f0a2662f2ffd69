/*
 * Kinds of timetable session, numbered from 0 in declaration order.
 */
namespace Obvolix.Models;

public enum EmploieType
{
    Normal,
    Guided,
    Pratique,
    Treatment,
    Theory,
    Ratrapage
}
