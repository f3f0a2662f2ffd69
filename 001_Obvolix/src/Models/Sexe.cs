/*
 * Two-valued sex enum. Male is 0, so it is the default.
 */
namespace Obvolix.Models;

public enum Sexe
{
    Male,
    Femelle
}
