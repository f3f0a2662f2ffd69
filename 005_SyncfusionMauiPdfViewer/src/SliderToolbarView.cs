/*
 * Keeps one mobile-toolbar slider in step with the PDF viewer's annotation properties. It loads
 * the current value into the slider and writes the user's final value back. The visibility flags
 * decide whether the slider edits border thickness, opacity or free-text font size.
 * SetSliderValues sets the range, step and tooltip format for that mode, and Slider_ValueChangeEnd
 * sends the result to the matching handler. Both sides work on the selected annotation when there
 * is one, and otherwise on the viewer's AnnotationSettings defaults for the current
 * AnnotationMode.
 */
using Syncfusion.Maui.Sliders;

using System.ComponentModel;

using Colors = Microsoft.Maui.Graphics.Colors;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Owns the slider and the grid that hosts it, and reads and writes annotation state through
    /// the SfPdfViewer passed to the constructor.
    /// </summary>
    internal class SliderToolbarView
    {
        #region Fields
        private SfPdfViewer? pdfViewer;
        /// <summary>
        /// Range for border thickness of shapes, ink and free text: 1 to 20, stepped by 1.
        /// </summary>
        private float minimumThickness = 1f;
        private float maximumThickness = 20f;
        /// <summary>
        /// The ink eraser gets its own wider range of 10 to 100, chosen in SetSliderValues when
        /// AnnotationMode is InkEraser.
        /// </summary>
        private float minimumEraserThickness = 10f;
        private float maximumEraserThickness = 100f;
        /// <summary>
        /// Left at the float default of 0, so every opacity mode runs from 0 to 1.
        /// </summary>
        private float minimumOpacity;
        private float maximumOpacity = 1f;
        private SfSlider? slider;
        #endregion

        #region Internal Properties
        /// <summary>
        /// These flags pick what the slider edits. SetSliderValues and Slider_ValueChangeEnd test
        /// them in a fixed order, so when several are true the first one checked wins, with
        /// thickness ahead of the opacity flags and text size.
        /// </summary>
        internal bool IsThicknessToolbarVisible { get; set; }
        internal bool IsFillOpacityToolbarVisible { get; set; }
        internal bool IsStrokeOpacityToolbarVisible { get; set; }
        /// <summary>
        /// Shares the fill-opacity branch in SetSliderValues, and in Slider_ValueChangeEnd it sends
        /// the value through OnOpacityChanges.
        /// </summary>
        internal bool IsFreetextFillColorChanging{ get; set; }
        /// <summary>
        /// Read only by Slider_ValueChangeEnd, where it sends the slider value to OnOpacityChanges.
        /// </summary>
        internal bool IsFreetextStrokeColorChanging { get; set; }
        internal bool IsFreeTextFontColorPalatteVisible { get; set; }
        internal bool IsTextSizeToolbarVisible { get; set; }
        internal bool IsAddedInView { get; set; }

        /// <summary>
        /// Grid that stacks the slider above a one-unit-high divider line, both aligned to the
        /// bottom. Its IsVisible changes trigger a reload of the slider values.
        /// </summary>
        internal CustomGrid? FixedToolbarView { get; set; }
        #endregion

        #region Constructor
        public SliderToolbarView(SfPdfViewer pdfviewer)
        {
            this.pdfViewer = pdfviewer;
            // The starting thickness settings are temporary: SetSliderValues replaces range,
            // interval, tooltip format and value each time the toolbar becomes visible with a flag
            // set.
            this.slider = new SfSlider();
            this.slider.VerticalOptions = LayoutOptions.End;
            this.slider.HorizontalOptions = LayoutOptions.End;
            this.slider.Minimum = minimumThickness;
            this.slider.Maximum = maximumThickness;
            this.slider.Interval = 1;
            // The thumb, track and tooltip colours are read once from the viewer's mobile-toolbar
            // colour properties at construction.
            this.slider.ThumbOverlayStyle.Radius = 24;
            this.slider.ThumbStyle.Fill = pdfViewer.MobileToolbarSliderThumbStyleColor;
            this.slider.TrackStyle.ActiveFill = pdfViewer.MobileToolbarSliderActiveFillColor;
            this.slider.TrackStyle.InactiveFill = pdfViewer.MobileToolbarSliderInActiveFillColor;
            // The tooltip stays visible so the exact number can be read while dragging.
            // SetSliderValues switches NumberFormat between "0" for whole-number modes and "0.0"
            // for opacity.
            this.slider.Tooltip = new SliderTooltip { ShowAlways = true, Position = SliderTooltipPosition.TopLeft, FontSize = 12, NumberFormat = "0.0", Fill = pdfViewer.MobileToolbarSliderThumbStyleColor };
            this.slider.Margin = new Thickness(0, 0, 0, 5);
            // Values are written back from ValueChangeEnd, the end-of-change event, not on every
            // intermediate value.
            this.slider.ValueChangeEnd += Slider_ValueChangeEnd;
            var boxView = new BoxView
            {
                HeightRequest = 1,
                Color = Microsoft.Maui.Graphics.Color.FromArgb("#CAC4D0"),
                VerticalOptions = LayoutOptions.End,
            };
            this.FixedToolbarView = new CustomGrid
            {
                BackgroundColor = pdfViewer.MobileToolbarBackgroundColor,
                Children = { slider, boxView }
            };

            // Listening on the grid lets the slider refresh each time the toolbar is shown,
            // instead of keeping values from an earlier selection or mode.
            this.FixedToolbarView.PropertyChanged += Toolbar_PropertyChanged;
        }
        #endregion

        /// <summary>
        /// Runs for any property change on the grid, but acts only when the changed property is
        /// IsVisible and the slider itself is visible.
        /// </summary>
        private void Toolbar_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible" && slider.IsVisible)
            {
                SetSliderValues();
            }
        }

        /// <summary>
        /// Loads the current value for the active flag in two phases. First it gathers candidate
        /// values from the selected annotation or the mode defaults. Then it sets range, step and
        /// tooltip format for the flag and assigns the value. If no flag is set, the slider is left
        /// unchanged.
        /// </summary>
        internal void SetSliderValues()
        {
            // Fallbacks of 12 for font size and 0.1 for the rest stay in place when the annotation
            // type or mode below supplies no value.
            float fontSize = 12;
            float opacity = 0.1f;
            float thickness = 0.1f;
            float fillOpacity = 0.1f;
            float freetextFillOpacity = 0.1f;
            if (pdfViewer.SelectedAnnotation != null)
            {
                // Taken from the base annotation first, so text markup, sticky note and stamp
                // selections, which set only fillOpacity below, still carry a stroke opacity.
                opacity = pdfViewer.SelectedAnnotation.Opacity;
                if (pdfViewer.SelectedAnnotation is ShapeAnnotation shape)
                {
                    // Fill and stroke opacity both come from the single Opacity property. Example:
                    // a shape with BorderWidth 4 and Opacity 0.5 shows 4 under the thickness flag
                    // and 0.5 under either opacity flag.
                    thickness = shape.BorderWidth;
                    fillOpacity = shape.Opacity;
                }
                else if (pdfViewer.SelectedAnnotation is InkAnnotation ink)
                {
                    opacity = ink.Opacity;
                    thickness = ink.BorderWidth;
                }
                else if (pdfViewer.SelectedAnnotation is FreeTextAnnotation freeText)
                {
                    opacity = freeText.Opacity;
                    thickness = freeText.BorderWidth;
                    fontSize = (float)freeText.FontSize;
                    fillOpacity = freeText.Opacity;
                    freetextFillOpacity = freeText.Opacity;
                }
                else if (pdfViewer.SelectedAnnotation is UnderlineAnnotation underline)
                {
                    fillOpacity = underline.Opacity;
                }
                else if (pdfViewer.SelectedAnnotation is StrikeOutAnnotation strikeOut)
                {
                    fillOpacity = strikeOut.Opacity;
                }
                else if (pdfViewer.SelectedAnnotation is HighlightAnnotation highlight)
                {
                    fillOpacity = highlight.Opacity;
                }
                else if (pdfViewer.SelectedAnnotation is SquigglyAnnotation squiggly)
                {
                    fillOpacity = squiggly.Opacity;
                }
                else if (pdfViewer.SelectedAnnotation is StickyNoteAnnotation stickyNote)
                {
                    fillOpacity = stickyNote.Opacity;
                }
                else if (pdfViewer.SelectedAnnotation is StampAnnotation stamp)
                {
                    fillOpacity = stamp.Opacity;
                }
            }
            else
            {
                // With nothing selected, the values come from the defaults of the mode about to
                // draw. Ink sets no fill opacity, InkEraser supplies only thickness, and modes
                // missing from this switch keep the fallbacks.
                switch (pdfViewer.AnnotationMode)
                {
                    case AnnotationMode.Square:
                        thickness = pdfViewer.AnnotationSettings.Square.BorderWidth;
                        opacity = pdfViewer.AnnotationSettings.Square.Opacity;
                        fillOpacity = pdfViewer.AnnotationSettings.Square.Opacity;
                        break;
                    case AnnotationMode.Circle:
                        thickness = pdfViewer.AnnotationSettings.Circle.BorderWidth;
                        opacity = pdfViewer.AnnotationSettings.Circle.Opacity;
                        fillOpacity = pdfViewer.AnnotationSettings.Circle.Opacity;
                        break;
                    case AnnotationMode.Line:
                        thickness = pdfViewer.AnnotationSettings.Line.BorderWidth;
                        opacity = pdfViewer.AnnotationSettings.Line.Opacity;
                        fillOpacity = pdfViewer.AnnotationSettings.Line.Opacity;
                        break;
                    case AnnotationMode.Polyline:
                        thickness = pdfViewer.AnnotationSettings.Polyline.BorderWidth;
                        opacity = pdfViewer.AnnotationSettings.Polyline.Opacity;
                        fillOpacity = pdfViewer.AnnotationSettings.Polyline.Opacity;
                        break;
                    case AnnotationMode.Polygon:
                        thickness = pdfViewer.AnnotationSettings.Polygon.BorderWidth;
                        opacity = pdfViewer.AnnotationSettings.Polygon.Opacity;
                        fillOpacity = pdfViewer.AnnotationSettings.Polygon.Opacity;
                        break;
                    case AnnotationMode.Arrow:
                        thickness = pdfViewer.AnnotationSettings.Arrow.BorderWidth;
                        opacity = pdfViewer.AnnotationSettings.Arrow.Opacity;
                        fillOpacity = pdfViewer.AnnotationSettings.Arrow.Opacity;
                        break;
                    case AnnotationMode.Ink:
                        thickness = pdfViewer.AnnotationSettings.Ink.BorderWidth;
                        opacity = pdfViewer.AnnotationSettings.Ink.Opacity;
                        break;
                    case AnnotationMode.InkEraser:
                        thickness = pdfViewer.AnnotationSettings.InkEraser.Thickness;
                        break;
                    case AnnotationMode.Highlight:
                        fillOpacity = pdfViewer.AnnotationSettings.Highlight.Opacity;
                        break;
                    case AnnotationMode.Underline:
                        fillOpacity = pdfViewer.AnnotationSettings.Underline.Opacity;
                        break;
                    case AnnotationMode.StrikeOut:
                        fillOpacity = pdfViewer.AnnotationSettings.StrikeOut.Opacity;
                        break;
                    case AnnotationMode.Squiggly:
                        fillOpacity = pdfViewer.AnnotationSettings.Squiggly.Opacity;
                        break;
                    case AnnotationMode.FreeText:
                        // For free text, opacity, fill opacity and font-colour opacity all read
                        // the same FreeText.Opacity setting.
                        freetextFillOpacity = pdfViewer.AnnotationSettings.FreeText.Opacity;
                        fillOpacity = pdfViewer.AnnotationSettings.FreeText.Opacity;
                        thickness = pdfViewer.AnnotationSettings.FreeText.BorderWidth;
                        fontSize = (float)pdfViewer.AnnotationSettings.FreeText.FontSize;
                        opacity = pdfViewer.AnnotationSettings.FreeText.Opacity;
                        break;
                    case AnnotationMode.StickyNote:
                        fillOpacity = pdfViewer.AnnotationSettings.StickyNote.Opacity;
                        break;
                    case AnnotationMode.Stamp:
                        fillOpacity = pdfViewer.AnnotationSettings.Stamp.Opacity;
                        break;
                }
            }

            // The range is set before Value so the value is placed against the range of the
            // current mode rather than the previous one. Example: in InkEraser mode with thickness
            // 30, the range becomes 10 to 100 and the value 30.
            if (IsThicknessToolbarVisible)
            {
                this.slider.Interval = 1;
                this.slider.Tooltip.NumberFormat = "0";
                if (pdfViewer.AnnotationMode == AnnotationMode.InkEraser)
                {
                    this.slider.Minimum = minimumEraserThickness;
                    this.slider.Maximum = maximumEraserThickness;
                }
                else
                {
                    this.slider.Minimum = minimumThickness;
                    this.slider.Maximum = maximumThickness;
                }
                this.slider.Value = thickness;
            }
            else if (IsFillOpacityToolbarVisible || IsFreetextFillColorChanging)
            {
                // Opacity uses steps of 0.1 between 0 and 1, with one decimal in the tooltip.
                this.slider.Interval = .1;
                this.slider.Tooltip.NumberFormat = "0.0";
                this.slider.Minimum = minimumOpacity;
                this.slider.Maximum = maximumOpacity;
                this.slider.Value = fillOpacity;
            }
            else if (IsStrokeOpacityToolbarVisible)
            {
                this.slider.Interval = .1;
                this.slider.Tooltip.NumberFormat = "0.0";
                this.slider.Minimum = minimumOpacity;
                this.slider.Maximum = maximumOpacity;
                this.slider.Value = opacity;
            }
            else if(IsFreeTextFontColorPalatteVisible)
            {
                this.slider.Interval = .1;
                this.slider.Tooltip.NumberFormat = "0.0";
                this.slider.Minimum = minimumOpacity;
                this.slider.Maximum = maximumOpacity;
                // The font-colour palette edits the free-text opacity, the same value that is
                // written back through OnOpacityChanges.
                this.slider.Value = freetextFillOpacity;
            }
            else if (IsTextSizeToolbarVisible)
            {
                this.slider.Interval = 1;
                this.slider.Tooltip.NumberFormat = "0";
                // Font size is limited to 2 to 16 in whole steps. The free-text default loaded
                // above uses the fallback of 12 only when neither a free-text selection nor
                // FreeText mode supplied one.
                this.slider.Minimum = 2;
                this.slider.Maximum = 16;
                this.slider.Value = fontSize;
            }
        }
        /// <summary>
        /// Sends the slider's final value to one handler, using the same flag priority as
        /// SetSliderValues. The opacity branch covers five flags, one of them the free-text
        /// stroke-colour flag.
        /// </summary>
        private void Slider_ValueChangeEnd(object? sender, EventArgs e)
        {
            if(IsThicknessToolbarVisible)
            {
                this.OnThicknessChanges(this.slider.Value);
            }
            else if(IsFillOpacityToolbarVisible || IsStrokeOpacityToolbarVisible || IsFreetextStrokeColorChanging ||  IsFreeTextFontColorPalatteVisible || IsFreetextFillColorChanging)
            {
                // Cast to float here because OnOpacityChanges only acts when its boxed parameter
                // is a float.
                this.OnOpacityChanges((float)this.slider.Value);
            }
            else if (IsTextSizeToolbarVisible)
            {
                this.OnTextSizeChanges(this.slider.Value);
            }
        }

        /// <summary>
        /// A selected annotation that is not free text leaves font size untouched. The settings
        /// default changes only when nothing is selected.
        /// </summary>
        private void OnTextSizeChanges(double newValue)
        {
            if (pdfViewer!.SelectedAnnotation != null)
            {
                if (pdfViewer.SelectedAnnotation is FreeTextAnnotation freeText)
                {
                    freeText.FontSize = (float)newValue;
                }
            }
            else
            {
                pdfViewer!.AnnotationSettings.FreeText.FontSize = (float)newValue;
            }
        }

        /// <summary>
        /// Acts only on a boxed double, which is what slider.Value gives. The value is narrowed to
        /// float because BorderWidth and Thickness are set as floats.
        /// </summary>
        private void OnThicknessChanges(object parameter)
        {
            if (parameter is double)
            {
                double strokeThickness = (double)parameter;
                float thickness = (float)strokeThickness;
                if (pdfViewer!.SelectedAnnotation != null)
                {
                    // Only shape, ink and free-text selections take a border width. Other selected
                    // types are left as they are.
                    if (pdfViewer.SelectedAnnotation is ShapeAnnotation shape)
                    {
                        shape.BorderWidth = thickness;
                    }
                    else if (pdfViewer.SelectedAnnotation is InkAnnotation ink)
                    {
                        ink.BorderWidth = thickness;
                    }
                else if (pdfViewer.SelectedAnnotation is FreeTextAnnotation freeText)
                {
                        freeText.BorderWidth = thickness;
                }
            }
                else
                {
                    // Without a selection, the new width becomes the default for the current mode.
                    // Text markup, sticky note and stamp modes have no case here, so nothing is
                    // stored for them.
                    switch (pdfViewer.AnnotationMode)
                    {
                        case AnnotationMode.Square:
                            pdfViewer.AnnotationSettings.Square.BorderWidth = thickness;
                            break;
                        case AnnotationMode.Circle:
                            pdfViewer.AnnotationSettings.Circle.BorderWidth = thickness;
                            break;
                        case AnnotationMode.Line:
                            pdfViewer.AnnotationSettings.Line.BorderWidth = thickness;
                            break;
                        case AnnotationMode.Arrow:
                            pdfViewer.AnnotationSettings.Arrow.BorderWidth = thickness;
                            break;
                        case AnnotationMode.Polyline:
                            pdfViewer.AnnotationSettings.Polyline.BorderWidth = thickness;
                            break;
                        case AnnotationMode.Polygon:
                            pdfViewer.AnnotationSettings.Polygon.BorderWidth = thickness;
                            break;
                        case AnnotationMode.Ink:
                            pdfViewer.AnnotationSettings.Ink.BorderWidth = thickness;
                            break;
                        case AnnotationMode.InkEraser:
                            pdfViewer.AnnotationSettings.InkEraser.Thickness = thickness;
                            break;
                        case AnnotationMode.FreeText:
                            pdfViewer.AnnotationSettings.FreeText.BorderWidth = thickness;
                            break;
                    }
                }
                // Writes the float-narrowed value back so the slider shows exactly what was
                // stored, for example 5.0 read as 5f and shown again as 5.
                this.slider.Value = thickness;
            }
        }

        /// <summary>
        /// Expects a boxed float; any other type is ignored. A selected annotation of any type gets
        /// the new Opacity directly, while the mode defaults are updated only for the modes listed,
        /// which leaves out Stamp.
        /// </summary>
        private void OnOpacityChanges(object parameter)
        {
            if (parameter is float)
            {
                var opacity = (float)parameter;
                if (pdfViewer!.SelectedAnnotation != null)
                {
                    pdfViewer.SelectedAnnotation.Opacity = opacity;
                }
                else
                {
                    switch (pdfViewer.AnnotationMode)
                    {
                        case AnnotationMode.Square:
                            pdfViewer.AnnotationSettings.Square.Opacity = opacity;
                            break;
                        case AnnotationMode.Circle:
                            pdfViewer.AnnotationSettings.Circle.Opacity = opacity;
                            break;
                        case AnnotationMode.Line:
                            pdfViewer.AnnotationSettings.Line.Opacity = opacity;
                            break;
                        case AnnotationMode.Arrow:
                            pdfViewer.AnnotationSettings.Arrow.Opacity = opacity;
                            break;
                        case AnnotationMode.Polygon:
                            pdfViewer.AnnotationSettings.Polygon.Opacity = opacity;
                            break;
                        case AnnotationMode.Polyline:
                            pdfViewer.AnnotationSettings.Polyline.Opacity = opacity;
                            break;
                        case AnnotationMode.Squiggly:
                            pdfViewer.AnnotationSettings.Squiggly.Opacity = opacity;
                            break;
                        case AnnotationMode.StrikeOut:
                            pdfViewer.AnnotationSettings.StrikeOut.Opacity = opacity;
                            break;
                        case AnnotationMode.Highlight:
                            pdfViewer.AnnotationSettings.Highlight.Opacity = opacity;
                            break;
                        case AnnotationMode.Underline:
                            pdfViewer.AnnotationSettings.Underline.Opacity = opacity;
                            break;
                        case AnnotationMode.Ink:
                            pdfViewer.AnnotationSettings.Ink.Opacity = opacity;
                            break;
                        case AnnotationMode.FreeText:
                            pdfViewer.AnnotationSettings.FreeText.Opacity = opacity;
                            break;
                        case AnnotationMode.StickyNote:
                            pdfViewer.AnnotationSettings.StickyNote.Opacity = opacity;
                            break;
                    }
                }
            }
        }

        internal void SetLiquidGlassEffect(bool enableLiquidGlassEffect)
        {
        }
    }
}
