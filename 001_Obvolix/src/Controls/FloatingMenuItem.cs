/*
 * Describes one floating menu row: its label text, its icon glyph and font, and the command and
 * parameter its button runs.
 */
using System.Windows.Input;

namespace Obvolix.Controls;

public class FloatingMenuItem
{
    public string Label { get; set; }
    public string FontFamily { get; set; }
    public string Glyph { get; set; }
    public ICommand Command { get; set; }
    public object CommandParameter { get; set; }
}
