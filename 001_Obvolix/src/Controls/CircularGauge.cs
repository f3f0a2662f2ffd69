/*
 * Draws a ring-shaped progress gauge with an optional icon in its middle. The constructor places a
 * GraphicsView and a 36 by 36 centred image in the same grid cell. The GraphicsView is painted by
 * a nested drawable that reads the gauge's bindable properties each time it draws, so it keeps no
 * copies of them. Changes to progress, stroke thickness or either color invalidate the
 * GraphicsView so the next draw picks them up, while the icon follows CenterIconSource through a
 * binding.
 */
using Microsoft.Maui.Graphics;
using System;

namespace Obvolix.Controls
{
    public class CircularGauge : ContentView
    {
        private readonly GraphicsView _graphicsView;
        private readonly CircularGaugeDrawable _drawable;

        /// <summary>
        /// Progress is read as a fraction: Draw clamps it to 0–1 and maps 1 to a full 360-degree
        /// sweep, and zero or a negative value draws only the track.
        /// </summary>
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(CircularGauge), 0.0, BindingMode.OneWay, propertyChanged: OnVisualPropertyChanged);

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        /// <summary>
        /// The thickness also reduces the radius in Draw, so a thicker stroke makes a smaller ring
        /// rather than one that spills past the drawing area.
        /// </summary>
        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(CircularGauge), 20.0, BindingMode.OneWay, propertyChanged: OnVisualPropertyChanged);

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        public static readonly BindableProperty TrackColorProperty =
            BindableProperty.Create(nameof(TrackColor), typeof(Color), typeof(CircularGauge), Color.FromArgb("#3E463E"), BindingMode.OneWay, propertyChanged: OnVisualPropertyChanged);

        public Color TrackColor
        {
            get => (Color)GetValue(TrackColorProperty);
            set => SetValue(TrackColorProperty, value);
        }

        public static readonly BindableProperty ProgressColorProperty =
            BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(CircularGauge), Color.FromArgb("#7DD47D"), BindingMode.OneWay, propertyChanged: OnVisualPropertyChanged);

        public Color ProgressColor
        {
            get => (Color)GetValue(ProgressColorProperty);
            set => SetValue(ProgressColorProperty, value);
        }

        /// <summary>
        /// This property has no propertyChanged callback because the icon is not painted on the
        /// canvas; it reaches the Image through the binding set up in the constructor.
        /// </summary>
        public static readonly BindableProperty CenterIconSourceProperty =
            BindableProperty.Create(nameof(CenterIconSource), typeof(ImageSource), typeof(CircularGauge), null, BindingMode.OneWay);

        public ImageSource CenterIconSource
        {
            get => (ImageSource)GetValue(CenterIconSourceProperty);
            set => SetValue(CenterIconSourceProperty, value);
        }

        public CircularGauge()
        {
            _drawable = new CircularGaugeDrawable(this);
            _graphicsView = new GraphicsView
            {
                Drawable = _drawable
            };

            var centerImage = new Image
            {
                WidthRequest = 36,
                HeightRequest = 36,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            centerImage.SetBinding(Image.SourceProperty, new Binding(nameof(CenterIconSource), source: this));

            var grid = new Grid();
            // The graphics view is added before the image, so the icon is rendered on top of the
            // ring.
            grid.Children.Add(_graphicsView);
            grid.Children.Add(centerImage);

            Content = grid;
        }

        /// <summary>
        /// This callback is shared by the four visual properties; invalidating asks the
        /// GraphicsView to call Draw again.
        /// </summary>
        private static void OnVisualPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is CircularGauge gauge)
            {
                gauge._graphicsView.Invalidate();
            }
        }

        private class CircularGaugeDrawable : IDrawable
        {
            private readonly CircularGauge _gauge;

            public CircularGaugeDrawable(CircularGauge gauge)
            {
                _gauge = gauge;
            }

            public void Draw(ICanvas canvas, RectF dirtyRect)
            {
                float strokeThickness = (float)_gauge.StrokeThickness;
                float displaySize = Math.Min(dirtyRect.Width, dirtyRect.Height);
                // Half the stroke is subtracted on each side so the ring fits the shorter side:
                // for a 200 by 150 area with thickness 20, displaySize is 150, radius is (150 -
                // 20) / 2 = 65, the outer edge of the stroke sits at 65 + 10 = 75 from the centre,
                // and the centre is (100, 75).
                float radius = (displaySize - strokeThickness) / 2;
                float cx = dirtyRect.Width / 2;
                float cy = dirtyRect.Height / 2;

                // Draw track
                canvas.StrokeSize = strokeThickness;
                // Square caps extend each end of the open progress arc by half the stroke width.
                canvas.StrokeLineCap = LineCap.Square;
                canvas.StrokeColor = _gauge.TrackColor;
                canvas.DrawCircle(cx, cy, radius);

                // Draw progress arc
                if (_gauge.Progress > 0)
                {
                    canvas.StrokeColor = _gauge.ProgressColor;
                    float startAngle = -90;
                    // Worked sweep: Progress 0.25 gives sweepAngle 90 and endAngle 0, and Progress
                    // 1.5 is clamped to 1, giving 360 and endAngle 270.
                    float sweepAngle = (float)Math.Clamp(_gauge.Progress, 0, 1) * 360;
                    float endAngle = startAngle + sweepAngle;

                    float x = cx - radius;
                    float y = cy - radius;
                    float width = radius * 2;

                    var path = new PathF();
                    // The arc's bounding box is passed as its two opposite corners, which form the
                    // square around the track circle, so the arc lies on the track; the call takes
                    // the end angle, not the sweep.
                    path.AddArc(x, y, x + width, y + width, startAngle, endAngle, false);
                    
                    canvas.DrawPath(path);
                }
            }
        }
    }
}
