/*
 * Declares three subclasses of Grid, Border and StackLayout that add no members, plus a static
 * table of theme values: colors, gradient brushes, corner radii, paddings, widths and a font size.
 * Each gradient brush runs left to right, from (0,0) to (1,0), going from a faint stop at both
 * ends to a stronger stop at 0.52. Every value comes from a static field initializer. These
 * initializers run once, in declaration order, before the class is first used. The theme-dependent
 * values read isDarkTheme at that moment and keep that result afterwards.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Custom Grid.
    /// </summary>
    internal class CustomGrid : Grid
    {
    }

    /// <summary>
    /// Custom Border.
    /// </summary>
    internal class CustomBorder : Border
    {
    }

    /// <summary>
    /// Custom StackLayout.
    /// </summary>
    internal class CustomStackLayout : StackLayout
    {
    }

    /// <summary>
    /// Liquid Glass theme constants, named after the Liquid Glass resource keys.
    /// </summary>
    internal static class LiquidGlassConstants
    {
        /// <summary>
        /// Captured once, when the class is initialized. It is true only if an application exists
        /// and its UserAppTheme is explicitly Dark. A null Application.Current, or a theme left
        /// Unspecified or set to Light, gives false, so GlassViewColor, TabViewNormalColor and
        /// SecondaryFlatButtonTextColor take their light values. This field must stay above those
        /// initializers, because static initializers run in textual order: a field moved above it
        /// would read the default false whatever the theme is. The fields are not readonly, but
        /// assigning this one later does not recompute any value already derived from it.
        /// </summary>
        internal static bool isDarkTheme = Application.Current != null && Application.Current.UserAppTheme == AppTheme.Dark;

        // ── LG_GlassView_Color ────────────────────────────────────────
        internal static Color GlassViewColor = isDarkTheme ? Colors.Transparent : Color.FromArgb("4DFFFFFF"); 

        // ── LG_TabView_SelectionColor ─────────────────────────────────
        internal static Color TabViewSelectionColor = Color.FromArgb("#0088FF");

        // ── LG_TabView_NormalColor ────────────────────────────────────
        internal static Color TabViewNormalColor = isDarkTheme ? Color.FromArgb("#FFFFFF") : Color.FromArgb("#000000");

        // ── LG_DropDown_Pressed_Color (Brush — gradient) ──────────────
        internal static Brush DropDownPressedColor = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 0),
            GradientStops = new GradientStopCollection
            {
                new GradientStop(Color.FromArgb("#00167680"), 0.0f),
                new GradientStop(Color.FromArgb("#3D767680"), 0.52f),
                new GradientStop(Color.FromArgb("#00167680"), 1.0f)
            }
        };

        // ── LG_DropDown_Hover_Color ───────────────────────────────────
        internal static Color DropDownHoverColor = Color.FromArgb("#14747480");

        // ── LG_DropDown_SelectedBackground_Color ──────────────────────
        internal static Color DropDownSelectedBackgroundColor = Color.FromArgb("#1F767680");

        // ── LG_DropDown_SelectionText_Color ───────────────────────────
        internal static Color DropDownSelectionTextColor = Color.FromArgb("#0088FF");

        // ── LG_DropDown_ItemCornerRadius ──────────────────────────────
        internal static int DropDownItemCornerRadius = 20;

        // ── BorderPadding (LiquidGlass.BorderPadding = 12) ───────
        internal static Thickness DropDownLiquidGlassPadding = new Thickness(12, 8, 12, 8);
        /// <summary>
        /// Keeps the same 8-unit top and bottom padding as DropDownLiquidGlassPadding, but sets the
        /// left and right padding to 0 instead of 12.
        /// </summary>
        internal static Thickness DropDownNormalPadding = new Thickness(0, 8, 0, 8);
        /// <summary>
        /// At 190, this is slightly narrower than DesktopDropDownWidth at 200.
        /// </summary>
        internal static double DesktopTextMarkupDropDownWidth = 190;
        /// <summary>
        /// Unlike several of the colors above, these widths do not depend on isDarkTheme and are
        /// the same in both themes.
        /// </summary>
        internal static double DesktopDropDownWidth = 200;
        /// <summary>
        /// The smallest of the three widths, at 112. Like every field here it is static and not
        /// readonly, so assigning it changes the value for every later reader.
        /// </summary>
        internal static double DesktopFontSizeDropDownWidth = 112;

        // ── LG_PrimaryButton_BackgroundColor ──────────────────────────
        internal static Color PrimaryButtonBackgroundColor = Color.FromArgb("#0088FF");

        // ── LG_PrimaryButton_Hover_Color ──────────────────────────────
        internal static Color PrimaryButtonHoverColor = Color.FromArgb("#0088FF");

        // ── LG_PrimaryButton_TextColor ─────────────────────────────────
        internal static Color PrimaryButtonTextColor = Color.FromArgb("#FFFFFF");

        // ── LG_PrimaryButton_Pressed_Color (Brush — gradient) ─────────
        internal static Brush PrimaryButtonPressedColor = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 0),
            GradientStops = new GradientStopCollection
            {
                new GradientStop(Color.FromArgb("#0037E0CD"), 0.0f),
                new GradientStop(Color.FromArgb("#9437E0CD"), 0.52f),
                new GradientStop(Color.FromArgb("#0037E0CD"), 1.0f)
            }
        };

        // ── LG_PrimaryFlatButton_Hover_Color ──────────────────────────
        internal static Color PrimaryFlatButtonHoverColor = Color.FromArgb("#1F767680");

        // ── LG_PrimaryFlatButton_BackgroundColor ──────────────────────
        internal static Color PrimaryFlatButtonBackgroundColor = Colors.Transparent;

        // ── LG_PrimaryFlatButton_TextColor ─────────────────────────────
        internal static Color PrimaryFlatButtonTextColor = Color.FromArgb("#0088FF");

        // ── LG_PrimaryFlatButton_Pressed_Color (Brush — gradient) ─────
        internal static Brush PrimaryFlatButtonPressedColor = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(1, 0),
            GradientStops = new GradientStopCollection
            {
                new GradientStop(Color.FromArgb("#00167680"), 0.0f),
                new GradientStop(Color.FromArgb("#3D767680"), 0.52f),
                new GradientStop(Color.FromArgb("#00167680"), 1.0f)
            }
        };

        // ── LG_SecondaryFlatButton_Hover_Color ────────────────────────
        internal static Color SecondaryFlatButtonHoverColor = Color.FromArgb("#1F767680");

        // ── LG_SecondaryFlatButton_Pressed_Color ──────────────────────
        internal static Brush SecondaryFlatButtonPressedColor = Color.FromArgb("#1F767680");
        // ── LG_SecondaryFlatButton_Disabled_Color ─────────────────────
        internal static Color SecondaryFlatButtonDisabledColor = Color.FromArgb("#1F767680");
        // ── LG_SecondaryFlatButton_BackgroundColor ────────────────────
        internal static Color SecondaryFlatButtonBackgroundColor = Color.FromArgb("#14747480");

        // ── LG_SecondaryFlatButton_TextColor ──────────────────────────
        internal static Color SecondaryFlatButtonTextColor = isDarkTheme ? Colors.White : Color.FromArgb("#000000");

        // ── LG_Button_StrokeThickness ──────────────────────────────────
        internal static double ButtonStrokeThickness = 0;

        // ── LG_Button_StrokeColor ──────────────────────────────────────
        internal static Color ButtonStrokeColor = Colors.Transparent;

        // ── LG_Button_FontSize ─────────────────────────────────────────
        internal static double ButtonFontSize = 16;

        // ── LG_CheckBox_CheckedColor ────────────────────────────────────
        internal static Color CheckBoxCheckedColor = Color.FromArgb("#0088FF");

        // ── LG_RadioButton_CheckedColor ─────────────────────────────────
        internal static Color RadioButtonCheckedColor = Color.FromArgb("#0088FF");

        // ── LG_InputBox_BackgroundColor ─────────────────────────────────
        internal static Color InputBoxBackgroundColor = Color.FromArgb("#14747480");
        
        // ── LG_Slider_TrackColor ──────────────────────────────────────
        internal static Color SliderTrackColor = Color.FromArgb("#0088FF");

        // ── LG_Slider_ThumbColor ──────────────────────────────────────
        internal static Color SliderThumbColor = Color.FromArgb("#FFFFFF");

        // ── LG_Dialog_CornerRadius ────────────────────────────────────
        internal static double DialogCornerRadius = 34;

        // ── LG_SignatureDialog_StrokeColor ────────────────────────────
        internal static Color SignatureDialogStrokeColor = Color.FromArgb("#C6C6C8");
    }
}
