// Stands in for Syncfusion.Maui.Core's SfTextInputLayout (and ContainerType): a frame around an input view (an
// entry or editor) with an optional trailing view, whose stroke thickens while the input has focus and turns to the
// error colour while HasError is set.
using Microsoft.Maui.Controls.Shapes;

namespace Syncfusion.Maui.Core
{
    public enum ContainerType
    {
        /// <summary>A filled box with a line along its bottom.</summary>
        Filled,

        /// <summary>A transparent box with an outline all round.</summary>
        Outlined,
    }

    /// <summary>
    /// Hosts an input view in a filled or outlined frame, with the input's placeholder as a hint above it.
    /// </summary>
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(SfTextInputLayout), Color.FromRgba(121, 116, 126, 255), propertyChanged: (b, o, n) => ((SfTextInputLayout)b).UpdateFrame());

        private static readonly Color ErrorColor = Color.FromRgba(179, 38, 30, 255);

        private readonly Border frame = new() { StrokeShape = new RoundRectangle() };
        private readonly BoxView underline = new() { HeightRequest = 1, VerticalOptions = LayoutOptions.End };
        private readonly Grid inputGrid = new() { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
        private readonly Label hint = new() { FontSize = 12, IsVisible = false };
        private readonly Grid layout = new() { RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star), new RowDefinition(0) } };
        private View? content;
        private View? trailingView;
        private bool isInputFocused;

        public SfTextInputLayout()
        {
            this.frame.Content = this.inputGrid;
            this.layout.Add(this.hint, 0, 0);
            this.layout.Add(this.frame, 0, 1);
            this.layout.Add(this.underline, 0, 1);
            base.Content = this.layout;
            this.UpdateFrame();
        }

        /// <summary>
        /// Gets or sets the input view the layout hosts.
        /// </summary>
        public new View? Content
        {
            get => this.content;
            set
            {
                if (this.content != null)
                {
                    this.content.Focused -= this.OnInputFocusChanged;
                    this.content.Unfocused -= this.OnInputFocusChanged;
                    this.inputGrid.Remove(this.content);
                }

                this.content = value;
                if (value != null)
                {
                    value.Focused += this.OnInputFocusChanged;
                    value.Unfocused += this.OnInputFocusChanged;
                    this.inputGrid.Add(value, 0, 0);
                }

                this.UpdateHint();
            }
        }

        /// <summary>
        /// Gets or sets a view shown after the input, inside the frame.
        /// </summary>
        public View? TrailingView
        {
            get => this.trailingView;
            set
            {
                if (this.trailingView != null)
                {
                    this.inputGrid.Remove(this.trailingView);
                }

                this.trailingView = value;
                if (value != null)
                {
                    this.inputGrid.Add(value, 1, 0);
                }
            }
        }

        public Color Stroke
        {
            get => (Color)this.GetValue(StrokeProperty);
            set => this.SetValue(StrokeProperty, value);
        }

        public ContainerType ContainerType { get => this.Get<ContainerType>(); set => this.Set(value); }

        public Brush ContainerBackground { get => this.Get<Brush>() ?? Color.FromRgba(231, 224, 236, 255); set => this.Set(value); }

        public double FocusedStrokeThickness { get => this.Get<double?>() ?? 2; set => this.Set<double?>(value); }

        public double UnfocusedStrokeThickness { get => this.Get<double?>() ?? 1; set => this.Set<double?>(value); }

        public double OutlineCornerRadius { get => this.Get<double?>() ?? 4; set => this.Set<double?>(value); }

        public Thickness InputViewPadding { get => this.Get<Thickness?>() ?? new Thickness(12, 0); set => this.Set<Thickness?>(value); }

        /// <summary>
        /// Gets or sets whether the input's placeholder is shown as a hint above the frame.
        /// </summary>
        public bool ShowHint { get => this.Get<bool?>() ?? true; set => this.Set<bool?>(value); }

        /// <summary>
        /// Gets or sets whether room for a helper or error line is kept below the frame.
        /// </summary>
        public bool ReserveSpaceForAssistiveLabels { get => this.Get<bool?>() ?? true; set => this.Set<bool?>(value); }

        /// <summary>
        /// Gets or sets whether the input is in error: the stroke and hint then take the error colour.
        /// </summary>
        public bool HasError { get => this.Get<bool>(); set => this.Set(value); }

        private readonly Dictionary<string, object?> values = new();

        private T? Get<T>([System.Runtime.CompilerServices.CallerMemberName] string name = "") => this.values.TryGetValue(name, out var value) ? (T?)value : default;

        private void Set<T>(T value, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            this.values[name] = value;
            this.OnPropertyChanged(name);
            this.UpdateFrame();
        }

        private void OnInputFocusChanged(object? sender, FocusEventArgs e)
        {
            this.isInputFocused = e.IsFocused;
            VisualStateManager.GoToState(this, e.IsFocused ? VisualStateManager.CommonStates.Focused : VisualStateManager.CommonStates.Normal);
            this.UpdateFrame();
        }

        private void UpdateHint()
        {
            var placeholder = (this.content as InputView)?.Placeholder;
            this.hint.Text = placeholder;
            this.hint.IsVisible = this.ShowHint && !string.IsNullOrEmpty(placeholder);
        }

        /// <summary>
        /// Draws the frame for the container type, focus and error state.
        /// </summary>
        private void UpdateFrame()
        {
            var stroke = this.HasError ? ErrorColor : this.Stroke;
            var thickness = this.isInputFocused ? this.FocusedStrokeThickness : this.UnfocusedStrokeThickness;
            bool filled = this.ContainerType == ContainerType.Filled;
            this.frame.Stroke = filled ? Colors.Transparent : stroke;
            this.frame.StrokeThickness = filled ? 0 : thickness;
            ((RoundRectangle)this.frame.StrokeShape!).CornerRadius = filled ? new CornerRadius(this.OutlineCornerRadius, this.OutlineCornerRadius, 0, 0) : this.OutlineCornerRadius;
            this.frame.Background = filled ? this.ContainerBackground : Brush.Transparent;
            this.frame.Padding = this.InputViewPadding;
            this.underline.IsVisible = filled && thickness > 0;
            this.underline.HeightRequest = thickness;
            this.underline.Color = stroke;
            this.hint.TextColor = stroke;
            this.layout.RowDefinitions[2].Height = this.ReserveSpaceForAssistiveLabels ? 16 : 0;
            this.UpdateHint();
        }
    }
}
