using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A button of the viewer's dialogs and panels whose look follows its state: normal, hovered by the
    /// pointer, pressed, or disabled. Each state has its text, background and border colours, border
    /// thickness and, for the normal state, font size and corner radius; the current state's values are
    /// applied to the button.
    /// </summary>
    internal class MaterialButton : Button
    {
        private Color? normalTextColor;
        private Color? hoverTextColor;
        private Color? pressedTextColor;
        private Color? disabledTextColor;
        private Color? normalBackgroundColor;
        private Color? hoverBackgroundColor;
        private Color? pressedBackgroundColor;
        private Color? disabledBackgroundColor;
        private Color? normalBorderColor;
        private Color? hoverBorderColor;
        private Color? pressedBorderColor;
        private Color? disabledBorderColor;
        private double normalBorderThickness = -1;
        private double hoverBorderThickness = -1;
        private double pressedBorderThickness = -1;
        private double disabledBorderThickness = -1;
        private bool isHovered;
        private bool isPressed;

        internal MaterialButton()
        {
            BackgroundColor = Colors.Transparent;
            var pointer = new PointerGestureRecognizer();
            pointer.PointerEntered += (s, e) => { isHovered = true; ApplyState(); };
            pointer.PointerExited += (s, e) => { isHovered = false; isPressed = false; ApplyState(); };
            GestureRecognizers.Add(pointer);
            Pressed += (s, e) => { isPressed = true; ApplyState(); };
            Released += (s, e) => { isPressed = false; ApplyState(); };
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IsEnabled))
                {
                    ApplyState();
                }
            };
        }

        internal Color? NormalTextColor { get => normalTextColor; set { normalTextColor = value; ApplyState(); } }

        internal Color? HoverTextColor { get => hoverTextColor; set { hoverTextColor = value; ApplyState(); } }

        internal Color? PressedTextColor { get => pressedTextColor; set { pressedTextColor = value; ApplyState(); } }

        internal Color? DisabledTextColor { get => disabledTextColor; set { disabledTextColor = value; ApplyState(); } }

        internal Color? NormalBackgroundColor { get => normalBackgroundColor; set { normalBackgroundColor = value; ApplyState(); } }

        internal Color? HoverBackgroundColor { get => hoverBackgroundColor; set { hoverBackgroundColor = value; ApplyState(); } }

        internal Color? PressedBackgroundColor { get => pressedBackgroundColor; set { pressedBackgroundColor = value; ApplyState(); } }

        internal Color? DisabledBackgroundColor { get => disabledBackgroundColor; set { disabledBackgroundColor = value; ApplyState(); } }

        internal Color? NormalBorderColor { get => normalBorderColor; set { normalBorderColor = value; ApplyState(); } }

        internal Color? HoverBorderColor { get => hoverBorderColor; set { hoverBorderColor = value; ApplyState(); } }

        internal Color? PressedBorderColor { get => pressedBorderColor; set { pressedBorderColor = value; ApplyState(); } }

        internal Color? DisabledBorderColor { get => disabledBorderColor; set { disabledBorderColor = value; ApplyState(); } }

        internal double NormalBorderThickness { get => normalBorderThickness; set { normalBorderThickness = value; ApplyState(); } }

        internal double HoverBorderThickness { get => hoverBorderThickness; set { hoverBorderThickness = value; ApplyState(); } }

        internal double PressedBorderThickness { get => pressedBorderThickness; set { pressedBorderThickness = value; ApplyState(); } }

        internal double DisabledBorderThickness { get => disabledBorderThickness; set { disabledBorderThickness = value; ApplyState(); } }

        /// <summary>
        /// Gets or sets the font size of the button's text.
        /// </summary>
        internal double NormalFontSize { get => FontSize; set => FontSize = value; }

        /// <summary>
        /// Gets or sets the corner radius of the button.
        /// </summary>
        internal double NormalCornerRadius { get => CornerRadius; set => CornerRadius = (int)value; }

        /// <summary>
        /// Returns the button to its normal look, as when the pointer has left it; used when its view is hidden.
        /// </summary>
        internal void ResetStyleOnDisappearing()
        {
            isHovered = false;
            isPressed = false;
            ApplyState();
        }

        /// <summary>
        /// Applies the values of the current state; a state without a value of its own falls back to the normal one.
        /// </summary>
        private void ApplyState()
        {
            Color? text = normalTextColor, background = normalBackgroundColor, border = normalBorderColor;
            double thickness = normalBorderThickness;
            if (!IsEnabled)
            {
                text = disabledTextColor ?? text;
                background = disabledBackgroundColor ?? background;
                border = disabledBorderColor ?? border;
                thickness = disabledBorderThickness >= 0 ? disabledBorderThickness : thickness;
            }
            else if (isPressed)
            {
                text = pressedTextColor ?? text;
                background = pressedBackgroundColor ?? background;
                border = pressedBorderColor ?? border;
                thickness = pressedBorderThickness >= 0 ? pressedBorderThickness : thickness;
            }
            else if (isHovered)
            {
                text = hoverTextColor ?? text;
                background = hoverBackgroundColor ?? background;
                border = hoverBorderColor ?? border;
                thickness = hoverBorderThickness >= 0 ? hoverBorderThickness : thickness;
            }

            if (text != null)
            {
                TextColor = text;
            }

            if (background != null)
            {
                BackgroundColor = background;
            }

            if (border != null)
            {
                BorderColor = border;
            }

            if (thickness >= 0)
            {
                BorderWidth = thickness;
            }
        }
    }
}
