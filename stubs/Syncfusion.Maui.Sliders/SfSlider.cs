// Stands in for Syncfusion.Maui.Sliders' SfSlider (with its SliderTooltip, SliderTooltipPosition and thumb and track
// styles): MAUI's slider kept to the steps of its interval, with a tooltip label showing the value; a change the user
// makes ends with ValueChangeEnd.
using System.Globalization;

namespace Syncfusion.Maui.Sliders
{
    public enum SliderTooltipPosition
    {
        TopLeft,
    }

    /// <summary>
    /// How the value is shown beside the slider.
    /// </summary>
    public class SliderTooltip : BindableObject
    {
        public static readonly BindableProperty NumberFormatProperty = BindableProperty.Create(nameof(NumberFormat), typeof(string), typeof(SliderTooltip), "0.##");

        public bool ShowAlways { get; init; }

        public SliderTooltipPosition Position { get; init; }

        public double FontSize { get; init; } = 14;

        public Color? Fill { get; init; }

        public string NumberFormat
        {
            get => (string)this.GetValue(NumberFormatProperty);
            set => this.SetValue(NumberFormatProperty, value);
        }
    }

    public class SliderThumbStyle
    {
        public Color? Fill { get; set; }
    }

    public class SliderThumbOverlayStyle
    {
        public double Radius { get; set; }
    }

    public class SliderTrackStyle
    {
        public Color? ActiveFill { get; set; }

        public Color? InactiveFill { get; set; }
    }

    /// <summary>
    /// A slider between <see cref="Minimum"/> and <see cref="Maximum"/> whose value snaps to the steps of
    /// <see cref="Interval"/>. Setting <see cref="Value"/> in code raises no ValueChangeEnd; a drag the user ends, or
    /// a value the user sets on the slider directly, does.
    /// </summary>
    public class SfSlider : ContentView
    {
        private readonly Slider slider = new();
        private readonly Label tooltipLabel = new() { IsVisible = false, Padding = new Thickness(6, 2), HorizontalOptions = LayoutOptions.Start };
        private SliderTooltip? tooltip;
        private bool isDragging;
        private bool isSettingValue;
        private double interval;

        public SfSlider()
        {
            this.slider.DragStarted += (s, e) => this.isDragging = true;
            this.slider.DragCompleted += (s, e) =>
            {
                this.isDragging = false;
                this.OnUserChangeEnded();
            };
            this.slider.ValueChanged += this.OnSliderValueChanged;
            this.Content = new VerticalStackLayout { Children = { this.tooltipLabel, this.slider } };
        }

        public event EventHandler<EventArgs>? ValueChangeEnd;

        public SliderThumbStyle ThumbStyle { get; } = new();

        public SliderThumbOverlayStyle ThumbOverlayStyle { get; } = new();

        public SliderTrackStyle TrackStyle { get; } = new();

        public double Minimum
        {
            get => this.slider.Minimum;
            set => this.SetRange(value, Math.Max(value, this.slider.Maximum));
        }

        public double Maximum
        {
            get => this.slider.Maximum;
            set => this.SetRange(Math.Min(value, this.slider.Minimum), value);
        }

        /// <summary>
        /// Gets or sets the step the value snaps to, from the minimum; 0 lets it take any value.
        /// </summary>
        public double Interval
        {
            get => this.interval;
            set
            {
                this.interval = value;
                this.Value = this.Value;
            }
        }

        public double Value
        {
            get => this.slider.Value;
            set
            {
                this.isSettingValue = true;
                this.slider.Value = this.Snap(value);
                this.isSettingValue = false;
                this.UpdateTooltip();
            }
        }

        public SliderTooltip? Tooltip
        {
            get => this.tooltip;
            set
            {
                if (this.tooltip != null)
                {
                    this.tooltip.PropertyChanged -= this.OnTooltipChanged;
                }

                this.tooltip = value;
                if (value != null)
                {
                    value.PropertyChanged += this.OnTooltipChanged;
                }

                this.UpdateTooltip();
            }
        }

        private void SetRange(double minimum, double maximum)
        {
            // MAUI's slider keeps its minimum below its maximum, so the bound that moves away goes first.
            if (minimum > this.slider.Maximum)
            {
                this.slider.Maximum = maximum;
                this.slider.Minimum = minimum;
            }
            else
            {
                this.slider.Minimum = minimum;
                this.slider.Maximum = maximum;
            }

            this.Value = this.Value;
        }

        private double Snap(double value)
        {
            value = Math.Clamp(value, this.Minimum, this.Maximum);
            return this.interval > 0 ? Math.Min(this.Maximum, Math.Round(this.Minimum + (Math.Round((value - this.Minimum) / this.interval) * this.interval), 10)) : value;
        }

        private void OnSliderValueChanged(object? sender, ValueChangedEventArgs e)
        {
            var snapped = this.Snap(e.NewValue);
            if (snapped != e.NewValue)
            {
                this.slider.Value = snapped;
                return;
            }

            this.UpdateTooltip();
            this.OnPropertyChanged(nameof(this.Value));
            if (!this.isSettingValue && !this.isDragging)
            {
                this.OnUserChangeEnded();
            }
        }

        private void OnUserChangeEnded()
        {
            this.ValueChangeEnd?.Invoke(this, EventArgs.Empty);
        }

        private void OnTooltipChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) => this.UpdateTooltip();

        private void UpdateTooltip()
        {
            this.tooltipLabel.IsVisible = this.tooltip?.ShowAlways == true || (this.tooltip != null && this.isDragging);
            if (this.tooltip != null)
            {
                this.tooltipLabel.Text = this.Value.ToString(this.tooltip.NumberFormat, CultureInfo.CurrentCulture);
                this.tooltipLabel.FontSize = this.tooltip.FontSize;
                this.tooltipLabel.BackgroundColor = this.tooltip.Fill;
            }

            this.UpdateColors();
        }

        private void UpdateColors()
        {
            this.slider.ThumbColor = this.ThumbStyle.Fill;
            this.slider.MinimumTrackColor = this.TrackStyle.ActiveFill;
            this.slider.MaximumTrackColor = this.TrackStyle.InactiveFill;
        }
    }
}
