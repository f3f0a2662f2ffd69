using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.PdfViewer
{
    using System.Threading.Tasks;
#if WINDOWS
    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Media;
    using Microsoft.UI.Xaml.Media.Imaging;
#endif
    using Syncfusion.Maui.Core.Annotations;
#if WINDOWS
    using Windows.Graphics.Imaging;
    using Windows.Storage.Streams;
#endif
    using Color = Microsoft.Maui.Graphics.Color;

    internal class StampAnnotationView : StampView, IAnnotationView
    {
        #region Fields

        private AnnotationSettings annotationSettings;

        private Grid contentGrid;

        private ViewportManager? viewportManager;
        private int rotationAngle;

        // The custom view whose changes are listened to, so that it alone is unhooked when replaced.
        private View? listenedView;

        #endregion

        #region Properties

        public Annotation Annotation { get; set; }

        internal override float PageMultiplier => (float)(annotationSettings?.PageSizeMultiplier ?? AnnotationConstants.PageSizeMultiplier);

        /// <summary>
        /// Editable annotations use the selector color and locked ones use the locked color.
        /// Without settings the selector is transparent.
        /// </summary>
        internal override Color SelectorColor => annotationSettings is not null ? (annotationSettings.CanEdit(Annotation) ? annotationSettings.Selector.Color : annotationSettings.Selector.LockedColor): Colors.Transparent;

        /// <summary>
        /// Falls back to the default zoom until a viewport manager is assigned.
        /// </summary>
        internal override float OriginalScale => viewportManager is null ? (float)AnnotationConstants.ZoomFactor : (float)viewportManager.ZoomFactor;

        internal override float Opacity => Annotation.Opacity;

        internal override int OriginalZIndex => Annotation.ZOrder;

        #endregion

        #region Methods

        internal void AssignViewportManager(ViewportManager? manager)
        {
            viewportManager = manager;
        }

        internal StampAnnotationView(StampAnnotation stampAnnotation, AnnotationSettings annotationSettings) : base(stampAnnotation.Opacity)
        {
            if (stampAnnotation.View != null)
            {
                stampAnnotation.View.Opacity = stampAnnotation.Opacity;
            }
            this.Annotation = stampAnnotation;
            this.annotationSettings = annotationSettings;
            // This must run after Annotation is assigned, because the id is derived from its type.
            SetAutomationId();
            Grid mainGrid = new();
            contentGrid = new()
            {
                Padding = AnnotationConstants.SelectionBorderMargin + AnnotationConstants.SelectionBorderThickness
            };

            if (stampAnnotation.View != null)
            {
                // A view can have only one parent, so it is taken out of any earlier Grid before
                // it is hosted here.
                RemoveParent(stampAnnotation);
                contentGrid.Children.Add(stampAnnotation.View);
            }

            mainGrid.Background = Colors.Transparent;
            contentGrid.Background = Colors.Transparent;

            // Example: page rotation 90 and annotation rotation 180 give -90, which becomes 270.
            rotationAngle = ComputeViewRotation(stampAnnotation.LoadedPageRotation, stampAnnotation.AnnotationRotation);
            contentGrid.Rotation = rotationAngle;

            mainGrid.Children.Add(contentGrid);
            Children.Add(mainGrid);

            if (stampAnnotation.CustomStampView is not null)
            {
                listenedView = stampAnnotation.CustomStampView;
                listenedView.PropertyChanged += CustomStampView_PropertyChanged;
            }
        }

        private static int ComputeViewRotation(int pageRotation, int annotationRotation)
        {
            // Normalize to [0,360) and rotate opposite to annotation
            // to counteract both page rotation and annotation rotation simultaneously.
            return NormalizeTo360(pageRotation - annotationRotation);
        }

        private static int NormalizeTo360(int deg)
        {
            // C# % keeps the sign of the dividend, so the extra +360 and second % fold negatives
            // into [0,360). Example: -90 gives 270, and 450 gives 90.
            return ((deg % 360) + 360) % 360;
        }

        private async void CustomStampView_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Layout, position, parent and loading changes return here without re-rendering. Every
            // other property change recaptures the image and marks the stamp as changed.
            if (e.PropertyName == "IsLoading" || e.PropertyName == "Width" || e.PropertyName == "Height" || e.PropertyName == "X" || e.PropertyName == "Y" || e.PropertyName == "Parent")
                return;

            // Both the capture and the changed flag need the view to be loaded. Changes raised
            // before loading are dropped.
            if (sender is View view && view.IsLoaded)
            {
                Dispatcher.Dispatch(() => CaptureImages());

                if (Annotation is StampAnnotation stampAnnotation)
                {
                    stampAnnotation.IsCustomStampViewChanged = true;
                }
            }
        }

        internal void UpdateCustomView(View newView)
        {
            if (Annotation is StampAnnotation stampAnnotation)
            {
                RemoveParent(stampAnnotation);

                if (contentGrid is not null)
                {
                    // Clearing first means the grid only ever hosts the newest view.
                    contentGrid.Children.Clear();
                    contentGrid.Children.Add(newView);
                }

                newView.Opacity = stampAnnotation.Opacity;
                if (listenedView is not null)
                {
                    listenedView.PropertyChanged -= CustomStampView_PropertyChanged;
                }
                listenedView = newView;
                newView.PropertyChanged += CustomStampView_PropertyChanged;
                stampAnnotation.CustomStampView = newView;
                this.InvalidateMeasure();
                base.Dispatcher.Dispatch(CaptureImages);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Swap dimensions for 90/270 rotated views so the rotation fills the allocated space
            if ((rotationAngle == 90 || rotationAngle == 270) && contentGrid is not null && width > 0 && height > 0)
            {
                contentGrid.HeightRequest = width;
                contentGrid.WidthRequest = height;
            }

            CaptureImage();

            if (Annotation is StampAnnotation stampAnnotation && stampAnnotation.CustomStampView is not null)
            {
                Dispatcher.Dispatch(() => CaptureImages());
            }
        }

        public void SetAutomationId()
        {
            if (string.IsNullOrEmpty(this.AutomationId))
            {
                // The id is the type name without the namespace. Example: "StampAnnotation". It is
                // only set when empty, so an assigned id is kept.
                this.AutomationId = (Annotation.GetType()).ToString().Replace("Syncfusion.Maui.PdfViewer.", string.Empty);
            }
        }

        private void RemoveParent(StampAnnotation stampAnnotation)
        {
            // Only a Grid parent is detached. Views under any other parent are left where they
            // are.
            if(stampAnnotation.View != null && stampAnnotation.View?.Parent != null)
            {
                if (stampAnnotation.View.Parent is Grid parentGrid)
                {
                    parentGrid.Children.Remove(stampAnnotation.View);
                }
            }
        }

        internal void RemoveChildren()
        {
            // The loops run backwards so that removals do not shift children that have not been
            // visited yet.
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                if (this.Children[i] is Grid grid)
                {
                    for (int j = grid.Children.Count - 1; j >= 0; j--)
                    {
                        if (grid.Children[j] is Grid innerGrid)
                        {
                            innerGrid.Children.Clear();
                            grid.Children.Remove(innerGrid);
                        }
                    }

                    this.Children.Remove(grid);
                }
            }
        }

        internal async void CaptureImages()
        {
            await Task.Delay(200);
            Annotation annotation = this.Annotation;

#if WINDOWS
            // Capture needs a loaded view with positive size and a WinUI element. Otherwise the
            // stamp keeps its previous Stream.
            if (annotation is StampAnnotation stamp && stamp.View is not null && stamp.View.IsLoaded && stamp.View.Width > 0 && stamp.View.Height > 0 && (stamp.View.Handler?.PlatformView is UIElement element))
            {
                int width = (int)stamp.View.Width;
                int height = (int)stamp.View.Height;
                var renderTargetBitmap = new RenderTargetBitmap();
                await renderTargetBitmap.RenderAsync(element, width, height);

                // An empty render leaves Stream unchanged instead of encoding a zero-sized image.
                if (renderTargetBitmap.PixelWidth == 0 || renderTargetBitmap.PixelHeight == 0)
                {
                    return;
                }

                IBuffer pixelBuffer = await renderTargetBitmap.GetPixelsAsync();

                var reader = DataReader.FromBuffer(pixelBuffer);
                byte[] pixels = new byte[pixelBuffer.Length];
                reader.ReadBytes(pixels);

                using var memoryStream = new InMemoryRandomAccessStream();
                var encoder = await BitmapEncoder.CreateAsync(
                    BitmapEncoder.PngEncoderId,
                    memoryStream);

                // The size comes from the rendered bitmap so that it matches the length of the
                // pixel buffer.
                encoder.SetPixelData(
                    BitmapPixelFormat.Bgra8,
                    BitmapAlphaMode.Straight,
                    (uint)renderTargetBitmap.PixelWidth,
                    (uint)renderTargetBitmap.PixelHeight,
                    96, 96,
                    pixels);

                await encoder.FlushAsync();

                // The PNG is scaled back to fit the view's size before it becomes the stamp's
                // stream.
                stamp.Stream = (await Resize(memoryStream, width, height, 0)).AsStream();
            }
#else
            // Capture needs a loaded view with positive size; the platform's screenshot of the view
            // gives the image. Otherwise the stamp keeps its previous Stream.
            if (annotation is StampAnnotation stamp && stamp.View is not null && stamp.View.IsLoaded && stamp.View.Width > 0 && stamp.View.Height > 0)
            {
                stamp.Stream = await CaptureStream(stamp.View) ?? stamp.Stream;
            }
#endif
        }

        internal async void CaptureImage()
        {
            Annotation annotation = this.Annotation;

            if (annotation is StampAnnotation stamp && stamp.View is not null)
            {
                // Only a Border whose content is a Label is captured here. Custom views go through
                // CaptureImages.
                if (stamp.View is Border border && border.Content is Label label)
                {
                    await Task.Delay(200);
#if WINDOWS
                    int width = (int)label.Width;
                    int height = (int)label.Height;

                    if (stamp.View.Handler?.PlatformView is not UIElement element)
                    {
                        return;
                    }

                    var renderTargetBitmap = new RenderTargetBitmap();
                    await renderTargetBitmap.RenderAsync(element, width, height);

                    if (renderTargetBitmap.PixelWidth == 0 || renderTargetBitmap.PixelHeight == 0)
                    {
                        return;
                    }

                    IBuffer pixelBuffer = await renderTargetBitmap.GetPixelsAsync();

                    var reader = DataReader.FromBuffer(pixelBuffer);
                    byte[] pixels = new byte[pixelBuffer.Length];
                    reader.ReadBytes(pixels);

                    using var memoryStream = new InMemoryRandomAccessStream();
                    var encoder = await BitmapEncoder.CreateAsync(
                        BitmapEncoder.PngEncoderId,
                        memoryStream);

                    encoder.SetPixelData(
                        BitmapPixelFormat.Bgra8,
                        BitmapAlphaMode.Straight,
                        (uint)renderTargetBitmap.PixelWidth,
                        (uint)renderTargetBitmap.PixelHeight,
                        96, 96,
                        pixels);

                    await encoder.FlushAsync();

                    stamp.Stream = (await Resize(memoryStream, width, height, 0)).AsStream();
#else
                    stamp.Stream = await CaptureStream(border) ?? stamp.Stream;
#endif
                }
            }
        }

#if !WINDOWS
        /// <summary>
        /// Renders a view to a PNG stream through the platform's screenshot of the view; null where the
        /// platform gives none.
        /// </summary>
        private static async Task<System.IO.Stream?> CaptureStream(View view)
        {
            var screenshot = await view.CaptureAsync();
            if (screenshot == null)
            {
                return null;
            }

            var stream = new System.IO.MemoryStream();
            await screenshot.CopyToAsync(stream, ScreenshotFormat.Png);
            stream.Position = 0;
            return stream;
        }
#endif

#if WINDOWS
        /// <summary>
        /// Scales the image to fit inside reqWidth x reqHeight and keeps the aspect ratio. A zero
        /// request on one side scales by the other side alone. Example: 300x150 into 100x100 gives
        /// ratios 0.333 and 0.667, so the result is 100x50.
        /// </summary>
        internal static async Task<IRandomAccessStream> Resize(IRandomAccessStream imageData, int reqWidth, int reqHeight, int quality)
        {
            var decoder = await BitmapDecoder.CreateAsync(imageData);
            // The method disposes imageData when it ends, so callers must not read it afterwards.
            using var oldStream = imageData;

            var newStream = new InMemoryRandomAccessStream();

            var encoder = await BitmapEncoder.CreateForTranscodingAsync(newStream, decoder);

            double widthRatio = (double)reqWidth / decoder.PixelWidth;
            double heightRatio = (double)reqHeight / decoder.PixelHeight;
            double scaleRatio = Math.Min(widthRatio, heightRatio);

            if (reqWidth == 0)
            {
                scaleRatio = heightRatio;
            }
            if (reqHeight == 0)
            {
                scaleRatio = widthRatio;
            }


            uint aspectHeight = (uint)Math.Floor(decoder.PixelHeight * scaleRatio);
            uint aspectWidth = (uint)Math.Floor(decoder.PixelWidth * scaleRatio);

            encoder.BitmapTransform.InterpolationMode = BitmapInterpolationMode.Linear;
            encoder.BitmapTransform.ScaledHeight = aspectHeight;
            encoder.BitmapTransform.ScaledWidth = aspectWidth;

            await encoder.FlushAsync();

            // Encoding leaves the position at the end. Rewinding lets readers start at the first
            // byte.
            newStream.Seek(0);

            return newStream;
        }
#endif

        #endregion
    }
}
