// Stands in for Syncfusion.Maui.Buttons' SfCheckBox, SfRadioButton and StateChangedEventArgs: MAUI's check box and
// radio button with a colour for each state; the check box reports each change of state.
namespace Syncfusion.Maui.Buttons
{
    /// <summary>
    /// The state a check box changed to.
    /// </summary>
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(bool? isChecked)
        {
            this.IsChecked = isChecked;
        }

        public bool? IsChecked { get; }
    }

    /// <summary>
    /// A check box drawn in <see cref="CheckedColor"/> while checked and <see cref="UncheckedColor"/> while not.
    /// </summary>
    public class SfCheckBox : CheckBox
    {
        private Color checkedColor = Color.FromRgba(103, 80, 164, 255);
        private Color uncheckedColor = Color.FromRgba(73, 69, 79, 255);

        public SfCheckBox()
        {
            this.UpdateColor();
            this.CheckedChanged += (s, e) =>
            {
                this.UpdateColor();
                this.StateChanged?.Invoke(this, new StateChangedEventArgs(e.Value));
            };
        }

        public event EventHandler<StateChangedEventArgs>? StateChanged;

        public Color CheckedColor
        {
            get => this.checkedColor;
            set
            {
                this.checkedColor = value;
                this.UpdateColor();
            }
        }

        public Color UncheckedColor
        {
            get => this.uncheckedColor;
            set
            {
                this.uncheckedColor = value;
                this.UpdateColor();
            }
        }

        private void UpdateColor() => this.Color = this.IsChecked ? this.checkedColor : this.uncheckedColor;
    }

    /// <summary>
    /// A radio button whose mark is drawn in <see cref="UncheckedColor"/> while not checked.
    /// </summary>
    public class SfRadioButton : RadioButton
    {
        private Color? uncheckedColor;

        public SfRadioButton()
        {
            this.CheckedChanged += (s, e) => this.UpdateColor();
        }

        public Color? UncheckedColor
        {
            get => this.uncheckedColor;
            set
            {
                this.uncheckedColor = value;
                this.UpdateColor();
            }
        }

        private void UpdateColor() => this.BorderColor = this.IsChecked ? null : this.uncheckedColor;
    }
}
