/*
 * Wraps a level number whose display text comes from Tools.StrNiveau.
 */
using Obvolix.Services;

namespace Obvolix.Models;

public class Niveau
{
    public int Value { get; set; }

    public override string ToString()
    {
        return Tools.StrNiveau(Value);
    }
}
