/*
 * Holds shared static default values for form field display: a background colour, an item height,
 * a checkbox check size and two combo box list heights.
 */
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    internal class FormConstants
    {
        internal static Color DefaultBackgroundColor = Color.FromRgba(204, 215, 255, 200);
        internal static double DefaultItemHeight = 14;
        internal static float DefaultCheckBoxCheckSize = 2;
        internal static int MaxComboBoxListViewHeight = 160;
        internal static int MiniComboBoxListViewHeight = 80;
    }
}
