/*
 * Lays out the views for one PDF page's annotations, form field widgets and redaction marks inside
 * an absolute layout, converting page coordinates to view units with PageSizeMultiplier and
 * counter-scaling most views by the zoom. Annotations enter through AddAnnotation, called directly
 * or from the ink, shape and redaction drawing canvases that SetAnnotationMode and
 * StartDrawingRedaction place as children. They are refreshed through UpdateAnnotationView and
 * UpdateAnnotationBounds, which repeat the geometry of the add path. Taps, double taps and pointer
 * events go first to hyperlinks on the parent page view, then to annotation selection in the base
 * container, then to the topmost form field under the point, while free text editing swaps a label
 * for an editor and back; the current mode, drawing canvas, active free text view and hover flags
 * are shared by all of these handlers.
 */
using Syncfusion.Maui.Core.Annotations;
using Syncfusion.Maui.Core.Internals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Graphics.Internals;
using Point = Microsoft.Maui.Graphics.Point;
using Rect = Microsoft.Maui.Graphics.Rect;
using SystemFonts = Microsoft.Maui.Font;
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;
using DialogBase = Syncfusion.Maui.Core.Dialogs.DialogBase;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the container that hosts the annotations, form fields and redaction marks of a PDF page.
    /// </summary>
    internal class AnnotationContainerExt : AnnotationContainer, ILongPressGestureListener, IGestureListener, IDoubleTapGestureListener
    {
        /// <summary>
        /// The page number
        /// </summary>
        /// <value>
        /// The page number.
        /// </value>
        internal int PageNumber { get; set; } = 0;

        /// <summary>
        /// The allow edit form fields
        /// </summary>
        /// <value>
        /// The allow edit form fields.
        /// </value>
        internal bool AllowEditFormFields { get; private set; } = true;

        /// <summary>
        /// The settings
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        internal AnnotationSettings? Settings { get; private set; }

        /// <summary>
        /// Gets or sets the redaction settings.
        /// </summary>
        /// <value>
        /// The redaction settings.
        /// </value>
        internal RedactionSettings? RedactionSettings { get; set; }

        /// <summary>
        /// Occurs when a text form field is tapped.
        /// </summary>
        internal event EventHandler<TapEventArgs>? TextFormFieldTapped;

        /// <summary>
        /// Gets or sets a value indicating whether drawing is in progress.
        /// </summary>
        /// <value>
        /// <c>true</c> if drawing is in progress; otherwise, <c>false</c>.
        /// </value>
        internal bool IsDrawingInProgress { get; set; }

        /// <summary>
        /// Occurs when the container is tapped.
        /// </summary>
        internal event EventHandler<TapEventArgs>? Tapped;

        /// <summary>
        /// Occurs when a tap should add the current signature.
        /// </summary>
        internal event EventHandler<TapEventArgs>? OnTapToAddSignature;

        /// <summary>
        /// Occurs when the container is touched.
        /// </summary>
        internal event EventHandler<PointerEventArgs>? Touched;

        /// <summary>
        /// Occurs when a redaction mark is added.
        /// </summary>
        internal event EventHandler<RedactionEventArgs>? RedactionMarkAdded;

        /// <summary>
        /// Occurs when a redaction mark is removed.
        /// </summary>
        internal event EventHandler<RedactionEventArgs>? RedactionMarkRemoved;

        /// <summary>
        /// Occurs when a signed signature field is tapped.
        /// </summary>
        internal event EventHandler<SignatureFormField>? SignedSignatureFieldTapped;

        /// <summary>
        /// Holds the annotation mode
        /// </summary>
        private AnnotationMode annotationMode;

        /// <summary>
        /// Holds the annotation canvas
        /// </summary>
        private AnnotationCanvas? annotationCanvas;

        /// <summary>
        /// Holds the page layout mode.
        /// </summary>
        private PageLayoutMode pageLayoutMode;

        /// <summary>
        /// Holds the boolean value whether is mouse hovered in sticky note or not
        /// </summary>
        private bool stickyNoteHovered = false;

        /// <summary>
        /// Holds the boolean value whether the pointer is pressed or not
        /// </summary>
        private bool isPressed = false;

        /// <summary>
        /// Holds the currently hovered redaction mark view
        /// </summary>
        private RedactionMarkView? currentHoveredRedaction;

        /// <summary>
        /// Holds the reference to signature selection border
        /// </summary>
        Border? m_signatureSelectionBorder; 

        /// <summary>
        /// Gets or sets the long pressed point.
        /// </summary>
        private Point longPressedPoint = Point.Zero;

        /// <summary>
        /// Gets or sets the selected AnnotationView
        /// </summary>   
        internal InteractiveGraphicsView? ActiveFreeText;

        /// <summary>
        /// Holds the reference to viewport manager
        /// </summary>
        private ViewportManager? viewportManager;

        /// <summary>
        /// Holds the selected signature form field
        /// </summary>
        private SignatureFormField? m_selectedSignatureFormField;

        /// <summary>
        /// Gets a value indicating whether the page is being zoomed.
        /// </summary>
        internal override bool IsZooming
        {
            get
            {
                // Zooming is reported only while the parent is a PdfPageView whose zoom has
                // started; a container without such a parent is never zooming.
                return Parent is PdfPageView pageView && pageView.IsZoomStarted;
            }
        }

        /// <summary>
        /// Gets the multiplier used to convert page units to view units.
        /// </summary>
        internal override double PageSizeMultiplier
        {
            get
            {
                // Until AssignViewportManager is called, the default multiplier from
                // AnnotationConstants is used, so views created earlier are positioned with that
                // default.
                if (viewportManager == null)
                {
                    return AnnotationConstants.PageSizeMultiplier;
                }

                return viewportManager.PageSizeMultiplier;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the selected annotation can be moved.
        /// </summary>
        internal override bool CanMoveSelectedAnnotation
        {
            get
            {
                // Redaction marks can be selected but are never dragged, whatever the settings
                // say.
                if (SelectedAnnotationView is RedactionMarkView)
                {
                    return false;
                }

                // Without a selected annotation view, an annotation or settings, none of the
                // checks below run and the result falls through to true.
                if (SelectedAnnotationView is IAnnotationView view && view.Annotation != null && Settings != null)
                {
                    var annotation = view.Annotation;
                    // Text markup is tied to the page text it covers, so it stays in place even
                    // when editing is allowed.
                    if (annotation is HighlightAnnotation || annotation is StrikeOutAnnotation || annotation is UnderlineAnnotation || annotation is SquigglyAnnotation)
                    {
                        return false;
                    }

                    // Annotations that the settings do not allow editing cannot be moved.
                    if (Settings.CanEdit(annotation))
                    {
                        // A signature placed in a signature form field moves only when that field
                        // is not read-only; stamps below follow the same rule.
                        if (annotation is InkAnnotation ink && ink.IsSignature && ink.IsFormFieldSignature)
                        {
                            return !ink.IsOnReadOnlySignatureField;
                        }

                        if (annotation is StampAnnotation stamp && stamp.IsSignature && stamp.IsFormFieldSignature)
                        {
                            return !stamp.IsOnReadOnlySignatureField;
                        }

                        return Settings.CanEdit(annotation);
                    }

                    return false;
                }

                // Any other selected view counts as movable.
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the selected annotation can be resized.
        /// </summary>
        internal override bool CanResizeSelectedAnnotation
        {
            get
            {
                // Redaction marks keep the size they were drawn with.
                if (SelectedAnnotationView is RedactionMarkView)
                {
                    return false;
                }

                if (SelectedAnnotationView is IAnnotationView view && view.Annotation != null)
                {
                    // Sticky notes cannot be resized; every other annotation type can.
                    return !(view.Annotation is StickyNoteAnnotation);
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the current zoom factor.
        /// </summary>
        internal override float ZoomFactor
        {
            get
            {
                // Falls back to the base container's zoom until a viewport manager is assigned.
                if (viewportManager == null)
                {
                    return (float)base.ZoomFactor;
                }

                return (float)viewportManager.ZoomFactor;
            }
        }

        /// <summary>
        /// Gets the maximum size of an annotation.
        /// </summary>
        internal override Size AnnotationMaxSize
        {
            get
            {
                // Every annotation type shares the same upper size limit.
                return AnnotationConstants.DefaultMaximumSize;
            }
        }

        /// <summary>
        /// Gets the minimum size of the selected annotation.
        /// </summary>
        internal override Size AnnotationMinimumSize
        {
            get
            {
                // The minimum comes from the tool settings of the matching type in
                // AnnotationSettings.
                if (SelectedAnnotationView is IAnnotationView view && view.Annotation != null && Settings != null)
                {
                    var annotation = view.Annotation;
                    if (annotation is SquareAnnotation)
                    {
                        return Settings.Square.MinimumSize;
                    }

                    if (annotation is LineAnnotation line)
                    {
                        // A line with the default ending style counts as a plain line and any
                        // other ending makes it an arrow, the same rule AddAnnotation uses to pick
                        // ShapeType.Line or ShapeType.Arrow.
                        if (line.LineEndingStyle == default)
                        {
                            return Settings.Line.MinimumSize;
                        }

                        return Settings.Arrow.MinimumSize;
                    }

                    if (annotation is CircleAnnotation)
                    {
                        return Settings.Circle.MinimumSize;
                    }

                    if (annotation is InkAnnotation)
                    {
                        return Settings.Ink.MinimumSize;
                    }

                    if (annotation is StampAnnotation)
                    {
                        return Settings.Stamp.MinimumSize;
                    }
                }

                // Types without their own setting, no selection and missing settings all use the
                // shared default minimum.
                return AnnotationConstants.DefaultMinimumSize;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ink input is in stylus mode.
        /// </summary>
        internal override bool IsStylusMode
        {
            get
            {
                // With null settings the comparison is false, so the container is not in stylus
                // mode.
                return Settings?.Ink.TouchScreenInputMode == TouchScreenInputMode.Stylus;
            }
        }

        /// <summary>
        /// Gets the aspect ratio of the selected annotation.
        /// </summary>
        internal override float SelectedAnnotationAspectRatio
        {
            get
            {
                // Stamps and signature inks report the aspect ratio stored when their view was
                // laid out, so resizing can keep their proportions.
                if (SelectedAnnotationView is IAnnotationView view && view.Annotation != null && Settings != null)
                {
                    var annotation = view.Annotation;
                    if (annotation is StampAnnotation stamp)
                    {
                        return stamp.AspectRatio;
                    }

                    if (annotation is InkAnnotation ink && ink.IsSignature)
                    {
                        return ink.AspectRatio;
                    }
                }

                // Every other case reports a ratio of 1.
                return 1f;
            }
        }

        /// <summary>
        /// Gets or sets the page layout mode.
        /// </summary>
        internal PageLayoutMode PageLayoutMode
        {
            get
            {
                return pageLayoutMode;
            }
            set
            {
                if (pageLayoutMode != value)
                {
                    pageLayoutMode = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether a hyperlink tap is being handled.
        /// </summary>
        internal bool IsHyperlinkClickHandled { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnnotationContainerExt"/> class.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="settings">Annotation settings.</param>
        internal AnnotationContainerExt(int pageNumber, AnnotationSettings settings)
        {
            // The page number is later stamped onto annotations finished on the drawing canvases
            // and passed to the redaction canvas.
            PageNumber = pageNumber;
            Settings = settings;
        }

        /// <summary>
        /// Sets whether the form fields can be edited.
        /// </summary>
        /// <param name="value">The value to set.</param>
        internal void SetAllowEditFormFields(bool value)
        {
            // Only text box widgets are updated directly; other widget types are blocked by the
            // AllowEditFormFields check in OnTapToSelect, and widgets added later pick up the
            // value in AddFormWidget.
            AllowEditFormFields = value;
            foreach (IView child in Children)
            {
                if (child is TextBoxWidgetView textBoxWidget)
                {
                    textBoxWidget.UpdateInteractionEnabled(value);
                }
            }
        }

        /// <summary>
        /// Assigns the viewport manager.
        /// </summary>
        /// <param name="manager">The viewport manager.</param>
        internal void AssignViewportManager(ViewportManager manager)
        {
            viewportManager = manager;
        }

        /// <summary>
        /// Creates the view for the given form field widget.
        /// </summary>
        /// <param name="fieldItem">The widget.</param>
        /// <returns>The created view, or null if the field type is not supported.</returns>
        private FormWidgetView? GetFormWidgetView(Widget fieldItem)
        {
            // Maps the widget's field type to a view; a radio button field whose widget is not a
            // RadioButtonWidget, or an unlisted field type, yields null and AddFormWidget then
            // adds nothing.
            FormWidgetView? view = null;
            if (fieldItem.Field is TextFormField)
            {
                view = new TextBoxWidgetView(fieldItem);
            }
            else if (fieldItem.Field is ComboBoxFormField)
            {
                view = new ComboBoxWidgetView(fieldItem);
            }
            else if (fieldItem.Field is RadioButtonFormField)
            {
                if (fieldItem is RadioButtonWidget radioButtonWidget)
                {
                    view = new RadioButtonWidgetView(radioButtonWidget);
                }
            }
            else if (fieldItem.Field is CheckboxFormField)
            {
                view = new CheckboxWidgetView(fieldItem);
            }
            else if (fieldItem.Field is ListBoxFormField)
            {
                view = new ListBoxWidgetView(fieldItem);
            }
            else if (fieldItem.Field is SignatureFormField)
            {
                view = new SignatureWidgetView(fieldItem);
            }
            else if (fieldItem.Field is ButtonFormField)
            {
                view = new ButtonItemView(fieldItem);
            }

            // The viewport manager is passed on only if it has already been assigned.
            if (view != null && viewportManager != null)
            {
                view.AssignViewportManager(viewportManager);
            }

            return view;
        }

        /// <summary>
        /// Creates the drop-down list view of a combo box.
        /// </summary>
        /// <param name="comboBoxWidgetView">The combo box view.</param>
        /// <param name="uiBounds">The bounds of the combo box view.</param>
        /// <returns>The list view.</returns>
        private ComboBoxListView AddComboBoxListView(ComboBoxWidgetView comboBoxWidgetView, Rect uiBounds)
        {
            // The list is placed by GetComboBoxListViewBounds, the same calculation the tap
            // handlers use later to find and test it.
            var listView = new ComboBoxListView(comboBoxWidgetView);
            Rect listViewBounds = GetComboBoxListViewBounds(comboBoxWidgetView.Widget.Field, uiBounds);
            AbsoluteLayout.SetLayoutBounds(listView, listViewBounds);
            return listView;
        }

        /// <summary>
        /// Gets the height of the drop-down list of a combo box.
        /// </summary>
        /// <param name="comboBoxField">The combo box field.</param>
        /// <returns>The height.</returns>
        private float GetComboBoxListViewHeight(ComboBoxFormField comboBoxField)
        {
            // Each item gets 25 units of height, so 4 items give 100 before the value is clamped
            // to FormConstants.MaxComboBoxListViewHeight; an empty list gives 0.
            float height = comboBoxField.Items.Count() * 25;
            if (height > FormConstants.MaxComboBoxListViewHeight)
            {
                height = FormConstants.MaxComboBoxListViewHeight;
            }

            return height;
        }

        /// <summary>
        /// Gets the bounds of the drop-down list of a combo box.
        /// </summary>
        /// <param name="field">The form field.</param>
        /// <param name="uiBounds">The bounds of the combo box view.</param>
        /// <returns>The bounds of the list view.</returns>
        private Rect GetComboBoxListViewBounds(FormField field, Rect uiBounds)
        {
            // A field that is not a combo box gets an empty rectangle.
            Rect bounds = Rect.Zero;
            if (field is ComboBoxFormField comboBoxField)
            {
                float height = GetComboBoxListViewHeight(comboBoxField);
                // By default the list opens directly below the field, with the field's X and
                // width.
                bounds = new Rect(uiBounds.X, uiBounds.Y + uiBounds.Height, uiBounds.Width, height);

                // Open the list above the field when there is not enough room below it.
                if (Parent is PdfPageView pageView && pageView.Height - (uiBounds.Y + uiBounds.Height) < FormConstants.MiniComboBoxListViewHeight && height >= FormConstants.MiniComboBoxListViewHeight)
                {
                    // For a field at Y 700 with height 20 on a page 730 high, 10 units remain
                    // below; if that is under the minimum and the list is at least that tall, its
                    // top moves to 700 minus the list height.
                    bounds = new Rect(uiBounds.X, uiBounds.Y - height, uiBounds.Width, height);
                }
            }

            return bounds;
        }

        /// <summary>
        /// Raises the text form field tapped event.
        /// </summary>
        /// <param name="e">The tap event arguments.</param>
        internal void OnTextFormFieldTapped(TapEventArgs e)
        {
            // Lets widget views raise TextFormFieldTapped through the container.
            TextFormFieldTapped?.Invoke(this, e);
        }

        /// <summary>
        /// Adds the view of a form field widget.
        /// </summary>
        /// <param name="fieldWidget">The widget.</param>
        internal void AddFormWidget(Widget fieldWidget)
        {
            // A null view means the field type is not supported, and nothing is added.
            FormWidgetView? formItemView = GetFormWidgetView(fieldWidget);
            if (formItemView != null)
            {
                // A widget already shown by a view is skipped, so repeated calls for one widget
                // still add one view.
                if (Children.OfType<FormWidgetView>().Any(child => child.Widget == formItemView.Widget))
                {
                    return;
                }

                // Widget bounds are in page units and are multiplied by PageSizeMultiplier to get
                // view units; with a multiplier of 1.5, bounds (100, 40, 80, 20) become (150, 60,
                // 120, 30).
                double factor = PageSizeMultiplier;
                double x = fieldWidget.Bounds.X * factor;
                double y = fieldWidget.Bounds.Y * factor;
                double width = fieldWidget.Bounds.Width * factor;
                double height = fieldWidget.Bounds.Height * factor;
                Rect uiBounds = new Rect(x, y, width, height);

                // The child list is changed through DispatcherUtils.Dispatch, with the bounds
                // already computed and captured by the closure.
                DispatcherUtils.Dispatch(this, () =>
                {
                    Children.Add(formItemView);
                    AbsoluteLayout.SetLayoutBounds(formItemView, uiBounds);
                    if (formItemView is TextBoxWidgetView textBoxWidget)
                    {
                        // New text boxes take the current edit permission, because
                        // SetAllowEditFormFields only reaches views that already exist.
                        textBoxWidget.UpdateInteractionEnabled(AllowEditFormFields);
                    }

                    if (formItemView is ComboBoxWidgetView comboBoxWidget)
                    {
                        // The drop-down list is added after its combo box, so it comes later in
                        // the child order and sits above it.
                        ComboBoxListView listView = AddComboBoxListView(comboBoxWidget, uiBounds);
                        Children.Add(listView);
                    }
                });
            }
        }

        /// <summary>
        /// Raises the redaction mark added event.
        /// </summary>
        /// <param name="mark">The redaction mark.</param>
        private void OnRedactionMarkAdded(RedactionMark mark)
        {
            RedactionMarkAdded?.Invoke(this, new RedactionEventArgs(mark));
        }

        /// <summary>
        /// Raises the redaction mark removed event.
        /// </summary>
        /// <param name="mark">The redaction mark.</param>
        private void OnRedactionMarkRemoved(RedactionMark mark)
        {
            RedactionMarkRemoved?.Invoke(this, new RedactionEventArgs(mark));
        }

        /// <summary>
        /// Adds the view of a redaction mark.
        /// </summary>
        /// <param name="redactionMark">The redaction mark.</param>
        internal void AddRedactionMark(RedactionMark redactionMark)
        {
            // Marks are shown only when redaction settings exist; without them the call does
            // nothing.
            if (redactionMark == null || this.RedactionSettings == null)
            {
                return;
            }

            var redactionMarkView = new RedactionMarkView(redactionMark, Settings);
            if (viewportManager != null)
            {
                redactionMarkView.AssignViewportManager(viewportManager);
            }

            // Trace with factor 1, stroke 4 and selection margin m: offset is 2 - m, so the view
            // starts m - 2 units left of and above the mark and is 2m - 4 units wider and taller,
            // trimming half the stroke and adding the margin on each side.
            RectF bounds = redactionMark.Bounds;
            double factor = PageSizeMultiplier;
            // Zoom below 1 is treated as 1, so marks are only counter-scaled when zoomed in.
            double zoomFactor = ZoomFactor > 1f ? ZoomFactor : 1d;
            double selectionMargin = AnnotationConstants.SelectionBorderMargin;
            double offset = redactionMark.StrokeThickness / 2f * factor - selectionMargin;
            double x = bounds.X * factor + offset;
            double y = bounds.Y * factor + offset;
            // At zoom 2 the layout size is doubled while Scale becomes 0.5, so the on-screen size
            // matches the unzoomed layout.
            double width = (bounds.Width * factor - 2d * offset) * zoomFactor;
            double height = (bounds.Height * factor - 2d * offset) * zoomFactor;
            redactionMarkView.Scale = 1d / zoomFactor;
            Rect uiBounds = new Rect(x, y, width, height);

            DispatcherUtils.Dispatch(this, () =>
            {
                // While a drawing canvas is a child, the mark is inserted at the canvas's index,
                // which pushes the canvas up so it stays above the mark.
                if (annotationCanvas != null && Children.Contains(annotationCanvas))
                {
                    redactionMark.ZOrder = Children.IndexOf(annotationCanvas);
                }
                else if (redactionMark.ZOrder == -1)
                {
                    // A mark without a stored order (-1) takes the current child count and so goes
                    // on top.
                    redactionMark.ZOrder = Children.Count;
                }

                // A stored ZOrder is used as the insert index. One beyond the number of children
                // at this point appends the mark on top.
                Children.Insert(Math.Min(redactionMark.ZOrder, Children.Count), redactionMarkView);
                AbsoluteLayout.SetLayoutBounds(redactionMarkView, uiBounds);
                ViewUtils.PreserveQualityOnZoom(redactionMarkView, ZoomFactor);
            });
        }

        /// <summary>
        /// Adds the view of an annotation.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        internal void AddAnnotation(Annotation annotation)
        {
            // Each supported annotation type gets its own view type; an unsupported type, or an
            // ink, text markup or free text annotation before a viewport manager exists, leaves
            // annotationView null and nothing is added.
            InteractiveGraphicsView? annotationView = null;
            if (annotation is SquareAnnotation square)
            {
                var squareView = new SquareAnnotationView(square, Settings);
                if (viewportManager != null)
                {
                    squareView.AssignViewportManager(viewportManager);
                }

                annotationView = squareView;
            }
            else if (annotation is CircleAnnotation circle)
            {
                var circleView = new CircleAnnotationView(circle, Settings);
                if (viewportManager != null)
                {
                    circleView.AssignViewportManager(viewportManager);
                }

                annotationView = circleView;
            }
            else if (annotation is LineAnnotation line)
            {
                // The default-ending rule used by AnnotationMinimumSize decides between a line
                // view and an arrow view.
                ShapeType shapeType = line.LineEndingStyle == default ? ShapeType.Line : ShapeType.Arrow;
                var lineView = new LineAnnotationView(line, shapeType, Settings);
                if (viewportManager != null)
                {
                    lineView.AssignViewportManager(viewportManager);
                }

                annotationView = lineView;
            }
            else if (annotation is PolylineAnnotation polyline)
            {
                var polylineView = new PolylineAnnotationView(polyline, Settings);
                if (viewportManager != null)
                {
                    polylineView.AssignViewportManager(viewportManager);
                }

                annotationView = polylineView;
            }
            else if (annotation is PolygonAnnotation polygon)
            {
                var polygonView = new PolygonAnnotationView(polygon, Settings);
                if (viewportManager != null)
                {
                    polygonView.AssignViewportManager(viewportManager);
                }

                annotationView = polygonView;
            }
            else if (annotation is InkAnnotation ink)
            {
                if (viewportManager != null)
                {
                    annotationView = new InkAnnotationView(ink, Settings, viewportManager);
                }
            }
            else if (annotation is StampAnnotation stampAnnotation)
            {
                var stampView = new StampAnnotationView(stampAnnotation, Settings);
                if (viewportManager != null)
                {
                    stampView.AssignViewportManager(viewportManager);
                }

                annotationView = stampView;
            }
            else if (annotation is HighlightAnnotation || annotation is StrikeOutAnnotation || annotation is UnderlineAnnotation || annotation is SquigglyAnnotation)
            {
                if (viewportManager != null)
                {
                    annotationView = new TextMarkupAnnotationView(annotation, Settings, viewportManager);
                }
            }
            else if (annotation is StickyNoteAnnotation stickyNote)
            {
                var stickyNoteView = new StickyNoteAnnotationView(stickyNote, Settings);
                if (viewportManager != null)
                {
                    stickyNoteView.AssignViewportManager(viewportManager);
                    // The sticky note annotation itself also receives the viewport manager, which
                    // no other annotation type here does.
                    stickyNote.AssignViewportManager(viewportManager);
                }

                annotationView = stickyNoteView;
                // The sticky note view is shrunk by the full zoom, without the clamp to 1 that the
                // other views use.
                annotationView.Scale = 1f / ZoomFactor;
            }
            else if (annotation is FreeTextAnnotation freeText)
            {
                // An editor still open on the previous free text view is closed before the new
                // view is created, so only one free text is edited at a time.
                if (ActiveFreeText is FreeTextView activeFreeTextView)
                {
                    DisableEditingMode(activeFreeTextView);
                }

                if (viewportManager != null && Settings != null)
                {
                    annotationView = new FreeTextAnnotationView(freeText, Settings, viewportManager);
                }

                // The new view becomes the active free text, even when it is null because no
                // viewport manager or settings exist.
                ActiveFreeText = annotationView;
            }

            if (annotationView != null)
            {
                double factor = PageSizeMultiplier;
                int selectionMargin = AnnotationConstants.SelectionBorderMargin;
                if (annotation != null)
                {
                    // An empty bounding box skips the layout below; only signature stamps then get
                    // a second path that sizes them from the measured view.
                    Rect boundingBox = (Rect)annotation.BoundingBox;
                    if (!boundingBox.IsEmpty)
                    {
                        double x, y, width, height;
                        if (annotation is HighlightAnnotation || annotation is StrikeOutAnnotation || annotation is UnderlineAnnotation || annotation is SquigglyAnnotation)
                        {
                            // Text markup has no border; its margin is divided by the clamped zoom
                            // and truncated to an integer, so a margin of 5 at zoom 2 becomes 2.
                            double zoomFactor = ZoomFactor > 1f ? ZoomFactor : 1d;
                            selectionMargin = (int)(selectionMargin / zoomFactor);
                            x = boundingBox.X * factor - selectionMargin;
                            y = boundingBox.Y * factor - selectionMargin;
                            annotationView.Scale = 1d / zoomFactor;
                            // Markup grows by the margin on each side and is laid out at the
                            // zoomed size with Scale 1/zoom, the same as in
                            // UpdateAnnotationBounds.
                            width = (boundingBox.Width * factor + 2 * selectionMargin) * zoomFactor;
                            height = (boundingBox.Height * factor + 2 * selectionMargin) * zoomFactor;
                        }
                        else
                        {
                            double zoomFactor = ZoomFactor > 1f ? ZoomFactor : 1d;
                            // Types without a border use only the negative margin, so their view
                            // extends the margin beyond every side of the bounding box.
                            double offset = -selectionMargin;
                            if (annotation is InkAnnotation inkAnnotation)
                            {
                                // For bordered types half the border width, in view units, is set
                                // against the margin; a border of 4 at factor 1 with margin m
                                // gives an offset of 2 - m.
                                offset = inkAnnotation.BorderWidth / 2f * factor - selectionMargin;
                            }
                            else if (annotation is ShapeAnnotation shapeAnnotation)
                            {
                                offset = shapeAnnotation.BorderWidth / 2f * factor - selectionMargin;
                            }
                            else if (annotation is FreeTextAnnotation freeTextAnnotation)
                            {
                                offset = freeTextAnnotation.BorderWidth / 2f * factor - selectionMargin;
                            }

                            x = boundingBox.X * factor + offset;
                            y = boundingBox.Y * factor + offset;
                            // Ink, shapes and free text are counter-scaled like redaction marks;
                            // other types such as stamps and sticky notes keep a layout size that
                            // is not multiplied by the zoom.
                            if (annotation is InkAnnotation || annotation is ShapeAnnotation || annotation is FreeTextAnnotation)
                            {
                                annotationView.Scale = 1d / zoomFactor;
                                width = (boundingBox.Width * factor - 2d * offset) * zoomFactor;
                                height = (boundingBox.Height * factor - 2d * offset) * zoomFactor;
                                if (annotation is InkAnnotation signatureInk && signatureInk.IsSignature)
                                {
                                    // Signature ink stores its width-to-height ratio, which
                                    // SelectedAnnotationAspectRatio returns while resizing; a box
                                    // 200 by 50 gives 4.
                                    signatureInk.SetAspectRatio((float)(boundingBox.Width / boundingBox.Height));
                                }
                            }
                            else
                            {
                                width = boundingBox.Width * factor - 2d * offset;
                                height = boundingBox.Height * factor - 2d * offset;
                                if (annotation is StampAnnotation stamp)
                                {
                                    // Stamps store the same ratio so resizing can keep their
                                    // proportions.
                                    stamp.SetAspectRatio((float)(boundingBox.Width / boundingBox.Height));
                                }
                            }
                        }

                        // The rectangle is computed before dispatching, so the closure lays out
                        // with the zoom and multiplier read at this point.
                        Rect uiBounds = new Rect(x, y, width, height);
                        DispatcherUtils.Dispatch(this, () =>
                        {
                            // With a drawing canvas present the view goes in at the canvas's
                            // index, and that index is written back as the annotation's ZOrder;
                            // otherwise the stored ZOrder decides the position.
                            if (annotationCanvas != null && Children.Contains(annotationCanvas))
                            {
                                int index = Children.IndexOf(annotationCanvas);
                                annotation.ZOrder = index;
                                AddAnnotationView(annotationView, (RectF)uiBounds, index);
                                ViewUtils.PreserveQualityOnZoom(annotationView, ZoomFactor);
                            }
                            else
                            {
                                AddAnnotationView(annotationView, (RectF)uiBounds, annotation.ZOrder);
                            }

                            // Annotations flagged as selected are selected once their view has
                            // been added.
                            if (annotation.IsSelected)
                            {
                                Select(annotationView, true);
                            }
                        });
                    }
                    else if (annotation is StampAnnotation signatureStamp && signatureStamp.IsSignature)
                    {
                        // A signature stamp without bounds is sized from its content: the view is
                        // inserted, measured without constraints and centred on Position.
                        DispatcherUtils.Dispatch(this, () =>
                        {
                            int index = GetChildIndex(annotation.ZOrder);
                            Children.Insert(index, annotationView);
                            Size size = annotationView.Measure(double.PositiveInfinity, double.PositiveInfinity);
                            // Position is in page units and the measured size in view units; with
                            // Position (100, 200), factor 1.5 and a measured size of 60 by 30, the
                            // view is placed at (120, 285, 60, 30).
                            double x = signatureStamp.Position.X * factor;
                            double y = signatureStamp.Position.Y * factor;
                            double width = size.Width;
                            double height = size.Height;
                            AbsoluteLayout.SetLayoutBounds(annotationView, new Rect(x - width / 2d, y - height / 2d, width, height));

                            // The measured size is converted back to page units after removing the
                            // margin from both sides; 60 wide at factor 1.5 with margin m gives
                            // (60 - 2m) / 1.5.
                            width = (size.Width - 2 * selectionMargin) / factor;
                            height = (size.Height - 2 * selectionMargin) / factor;
                            // A free-standing signature gets bounds centred on Position; a form
                            // field signature gets bounds starting at 0, 0.
                            if (!signatureStamp.IsFormFieldSignature)
                            {
                                x = signatureStamp.Position.X - width / 2d;
                                y = signatureStamp.Position.Y - height / 2d;
                            }
                            else
                            {
                                x = y = 0d;
                            }

                            signatureStamp.SetBounds(new RectF((float)x, (float)y, (float)width, (float)height));
                            // The ratio of these derived bounds is stored so that later resizes
                            // keep the signature's proportions.
                            signatureStamp.SetAspectRatio((float)(width / height));
                            if (annotation.IsSelected)
                            {
                                Select(annotationView, true);
                            }
                        });
                    }

                    // Hidden annotations still get a view, only an invisible one, so a later
                    // change of Hidden just toggles IsVisible in UpdateAnnotationView.
                    if (annotation.Hidden)
                    {
                        annotationView.IsVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Selects the view of the given annotation.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        internal void SelectAnnotation(Annotation annotation)
        {
            // Annotations without a view on this page are ignored.
            if (GetAnnotationView(annotation) is InteractiveGraphicsView view)
            {
                Select(view, false);
            }
        }

        /// <summary>
        /// Deselects the view of the given annotation.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        internal void DeselectAnnotation(Annotation annotation)
        {
            if (GetAnnotationView(annotation) is InteractiveGraphicsView view)
            {
                Deselect(view);
            }
        }

        /// <summary>
        /// Shows the selection border around the given signature field.
        /// </summary>
        /// <param name="field">The signature field.</param>
        internal void SelectFormField(SignatureFormField field)
        {
            // Hidden fields, fields without widgets and widgets with no area get no border; only
            // the first widget of the field is outlined.
            if (field == null || field.IsHidden || field.Widgets == null || field.Widgets.Count == 0 || field.Widgets[0].Bounds.Width <= 0f || field.Widgets[0].Bounds.Height <= 0f)
            {
                return;
            }

            // Any previous selection is hidden first, so at most one signature field shows the
            // border.
            DeselectFormField(m_selectedSignatureFormField);
            Widget widget = field.Widgets[0];
            double factor = PageSizeMultiplier;
            double x = widget.Bounds.X * factor;
            double y = widget.Bounds.Y * factor;
            double width = widget.Bounds.Width * factor;
            double height = widget.Bounds.Height * factor;

            // A single border is created on first use and reused for every later selection; being
            // input-transparent, it does not take taps from the widget beneath it.
            if (m_signatureSelectionBorder == null)
            {
                m_signatureSelectionBorder = new Border
                {
                    Stroke = Colors.Black,
                    StrokeThickness = 2d,
                    BackgroundColor = Colors.Transparent,
                    InputTransparent = true
                };
                Children.Add(m_signatureSelectionBorder);
            }

            AbsoluteLayout.SetLayoutBounds(m_signatureSelectionBorder, new Rect(x, y, width, height));
            m_signatureSelectionBorder.IsVisible = true;
            m_selectedSignatureFormField = field;
        }

        /// <summary>
        /// Hides the signature field selection border.
        /// </summary>
        /// <param name="field">The signature field.</param>
        internal void DeselectFormField(SignatureFormField? field)
        {
            // The border stays a child and is only hidden, ready for the next SelectFormField.
            if (m_signatureSelectionBorder != null)
            {
                m_signatureSelectionBorder.IsVisible = false;
            }

            m_selectedSignatureFormField = null;
        }

        /// <summary>
        /// Deselects the view of the given redaction mark.
        /// </summary>
        /// <param name="redactionMark">The redaction mark.</param>
        internal void DeselectRedactionMark(RedactionMark redactionMark)
        {
            // Marks without a view on this page are ignored.
            InteractiveGraphicsView? view = GetRedactionMarkView(redactionMark);
            if (view != null)
            {
                Deselect(view);
            }
        }

        /// <summary>
        /// Removes the view of the given redaction mark.
        /// </summary>
        /// <param name="redactionMark">The redaction mark.</param>
        internal void RemoveRedactionMark(RedactionMark redactionMark)
        {
            View? view = GetRedactionMarkView(redactionMark);
            if (view != null)
            {
                // A selected mark is deselected before its view is detached, so the selection does
                // not point at a removed view.
                if (SelectedAnnotationView == view)
                {
                    Deselect(SelectedAnnotationView);
                }

                Children.Remove(view);
                // RedactionMarkRemoved is raised only when a view existed and was removed.
                OnRedactionMarkRemoved(redactionMark);
                this.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Removes the view of the given form field widget.
        /// </summary>
        /// <param name="formWidget">The widget.</param>
        internal void RemoveFormWidget(Widget formWidget)
        {
            FormWidgetView? view = GetFormFieldWidgetView(formWidget);
            if (view != null)
            {
                Children.Remove(view);
            }
        }

        /// <summary>
        /// Removes the view of the given annotation.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        public void RemoveAnnotation(Annotation annotation)
        {
            // Only the first view bound to the annotation is removed.
            if (GetAnnotationView(annotation) is View view)
            {
                Children.Remove(view);
            }
        }

        /// <summary>
        /// Gets the view of the given form field widget.
        /// </summary>
        /// <param name="formWidget">The widget.</param>
        /// <returns>The view, or null if none.</returns>
        internal FormWidgetView? GetFormFieldWidgetView(Widget formWidget)
        {
            // Linear search that returns the first child bound to this widget, or null.
            var view = Children.FirstOrDefault(x => x is FormWidgetView widgetView && widgetView.Widget == formWidget);
            return view as FormWidgetView;
        }

        /// <summary>
        /// Gets the view of the given redaction mark.
        /// </summary>
        /// <param name="redactionMark">The redaction mark.</param>
        /// <returns>The view, or null if none.</returns>
        internal RedactionMarkView? GetRedactionMarkView(RedactionMark redactionMark)
        {
            var view = Children.FirstOrDefault(x => x is RedactionMarkView markView && markView.RedactionMark == redactionMark);
            return view as RedactionMarkView;
        }

        /// <summary>
        /// Gets the view of the given annotation.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        /// <returns>The view, or null if none.</returns>
        internal IAnnotationView? GetAnnotationView(Annotation annotation)
        {
            // Matching is by reference to the annotation object and the first matching child wins;
            // ChangeHighlightProperty and UpdateAnnotationView depend on this lookup.
            var view = Children.FirstOrDefault(x => x is IAnnotationView annotationView && annotationView.Annotation == annotation);
            return view as IAnnotationView;
        }

        /// <summary>
        /// Updates the ink eraser view when its thickness changes.
        /// </summary>
        internal void InkEraserThicknessChanged()
        {
            // Keeps the eraser's top-left corner and makes it a square as wide as the configured
            // thickness; nothing happens without an eraser view or settings.
            if (InkEraserView != null && Settings != null)
            {
                float x = (float)InkEraserView.Bounds.X;
                float y = (float)InkEraserView.Bounds.Y;
                float width = Settings.InkEraser.Thickness;
                float height = Settings.InkEraser.Thickness;
                AbsoluteLayout.SetLayoutBounds(InkEraserView, (Rect)new RectF(x, y, width, height));
                ViewUtils.PreserveQualityOnZoom(InkEraserView, ZoomFactor);
                InkEraserView.Thickness = Settings.InkEraser.Thickness;
                InkEraserView.InvalidateDrawable();
            }
        }

        /// <summary>
        /// Sets the annotation mode and starts or ends the drawing accordingly.
        /// </summary>
        /// <param name="annotationMode">The annotation mode.</param>
        /// <param name="unconfirmedInk">The ink that is not yet confirmed.</param>
        internal void SetAnnotationMode(AnnotationMode annotationMode, InkAnnotation? unconfirmedInk = null)
        {
            // Setting the current mode again does nothing, so the drawing canvas is not rebuilt.
            if (this.annotationMode != annotationMode)
            {
                // An open combo box leaves edit mode on any mode change.
                var editingComboBox = Children.FirstOrDefault(child => child is ComboBoxWidgetView comboBox && comboBox.IsInEditMode);
                if (editingComboBox is ComboBoxWidgetView comboBoxWidgetView)
                {
                    comboBoxWidgetView.IsInEditMode = false;
                }

                this.annotationMode = annotationMode;

                // Modes outside this list, such as Ink and the shape modes, draw on a canvas;
                // None, the text markup modes, the eraser, free text, stamp, sticky note and
                // signature do not, so any canvas is removed.
                bool isDrawingMode = annotationMode != AnnotationMode.None && annotationMode != AnnotationMode.Highlight
                    && annotationMode != AnnotationMode.Underline && annotationMode != AnnotationMode.StrikeOut
                    && annotationMode != AnnotationMode.Squiggly && annotationMode != AnnotationMode.InkEraser
                    && annotationMode != AnnotationMode.FreeText && annotationMode != AnnotationMode.Stamp
                    && annotationMode != AnnotationMode.StickyNote && annotationMode != AnnotationMode.Signature;

                if (isDrawingMode)
                {
                    IsDrawingModeOn = true;
                    StartDrawingAnnotation(annotationMode, unconfirmedInk);
                }
                else
                {
                    IsDrawingModeOn = false;
                    EndDrawingAnnotation();
                }
            }
        }

        /// <summary>
        /// Starts drawing a redaction area.
        /// </summary>
        internal void StartDrawingRedaction()
        {
            // A redaction canvas is added only once: when one is already current, or no redaction
            // settings exist, the call does nothing.
            if (this.RedactionSettings != null && !(annotationCanvas is RedactionAreaSelectionCanvas))
            {
                var redactionCanvas = new RedactionAreaSelectionCanvas(this.RedactionSettings, PageNumber);
                // OnRedactionDrawingCompleted turns each finished rectangle into a mark on this
                // page.
                redactionCanvas.RedactionDrawingCompleted += OnRedactionDrawingCompleted;
                annotationCanvas = redactionCanvas;
                Children.Add(annotationCanvas);
            }
        }

        /// <summary>
        /// Starts drawing an annotation of the given mode.
        /// </summary>
        /// <param name="annotationMode">The annotation mode.</param>
        /// <param name="unconfirmedInk">The ink that is not yet confirmed.</param>
        internal void StartDrawingAnnotation(AnnotationMode annotationMode, InkAnnotation? unconfirmedInk = null)
        {
            // Only one canvas is kept: the previous one is removed before the new one becomes
            // annotationCanvas.
            if (annotationCanvas != null && Children.Contains(annotationCanvas))
            {
                Children.Remove(annotationCanvas);
            }

            if (annotationMode == AnnotationMode.Ink && Settings != null)
            {
                // Ink gets its own canvas, seeded with ink that was drawn but not yet confirmed,
                // and returns before the shape handling.
                var inkCanvas = new InkCanvasExt(Settings, unconfirmedInk);
                inkCanvas.AnnotationDrawingCompleted += InkCanvas_AnnotationDrawingCompleted;
                annotationCanvas = inkCanvas;
                Children.Add(annotationCanvas);
                return;
            }

            // Modes not listed below fall back to a square canvas.
            ShapeType shapeType = ShapeType.Square;
            switch (annotationMode)
            {
                case AnnotationMode.Square:
                    shapeType = ShapeType.Square;
                    break;
                case AnnotationMode.Circle:
                    shapeType = ShapeType.Circle;
                    break;
                case AnnotationMode.Line:
                    shapeType = ShapeType.Line;
                    break;
                case AnnotationMode.Arrow:
                    shapeType = ShapeType.Arrow;
                    break;
                case AnnotationMode.Polyline:
                    shapeType = ShapeType.Polyline;
                    break;
                case AnnotationMode.Polygon:
                    shapeType = ShapeType.Polygon;
                    break;
            }

            if (Settings != null)
            {
                // Without settings no shape canvas is created, and since the old canvas was
                // already removed, the container is left without one.
                var shapeCanvas = new ShapeCanvasExt(Settings, shapeType);
                shapeCanvas.AnnotationDrawingCompleted += ShapeCanvas_AnnotationDrawingCompleted;
                annotationCanvas = shapeCanvas;
                Children.Add(annotationCanvas);
            }
        }

        /// <summary>
        /// Adds the drawn ink annotation.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void InkCanvas_AnnotationDrawingCompleted(object? sender, AnnotationEventArgs e)
        {
            // The finished ink is tagged with this page, added, and its new view looked up and
            // handed to OnAnnotationViewAdded; a null annotation matches no type in AddAnnotation
            // and adds nothing.
            if (e.Annotation != null)
            {
                e.Annotation.PageNumber = PageNumber;
            }

            AddAnnotation(e.Annotation);
            OnAnnotationViewAdded(GetAnnotationView(e.Annotation) as InteractiveGraphicsView);
        }

        /// <summary>
        /// Resets the ink canvas.
        /// </summary>
        internal void ResetInkCanvas()
        {
            // Acts only while the ink canvas is current and the mode is Ink; otherwise nothing
            // changes.
            if (annotationCanvas != null)
            {
                if (annotationCanvas is InkCanvasExt inkCanvas && annotationMode == AnnotationMode.Ink)
                {
                    inkCanvas.Reset();
                }
            }
        }

        /// <summary>
        /// Clears the ink that is not yet confirmed.
        /// </summary>
        internal void ClearUnConfirmedInk()
        {
            // Same condition as ResetInkCanvas: only the current ink canvas in Ink mode drops its
            // unconfirmed strokes.
            if (annotationCanvas != null)
            {
                if (annotationCanvas is InkCanvasExt inkCanvas && annotationMode == AnnotationMode.Ink)
                {
                    inkCanvas.ClearUnConfirmedInk();
                }
            }
        }

        /// <summary>
        /// Recreates the view of a highlight annotation.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        internal void ChangeHighlightProperty(Annotation annotation)
        {
            // Removing first matters because GetAnnotationView returns the first match, so an old
            // view left in place would be the one found later.
            RemoveAnnotation(annotation);
            AddAnnotation(annotation);
        }

        /// <summary>
        /// Updates the view of an annotation after one of its properties changed.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        /// <param name="propertyToUpdate">The name of the changed property.</param>
        internal void UpdateAnnotationView(Annotation annotation, string propertyToUpdate)
        {
            // The property name string selects what is refreshed; for several types a name that no
            // branch handles leaves the view unchanged.
            var annotationView = GetAnnotationView(annotation) as InteractiveGraphicsView;
            float factor = (float)PageSizeMultiplier;

            // Hiding a selected annotation deselects it first, so no selection remains on an
            // invisible view.
            if (propertyToUpdate == "Hidden" && annotationView != null && annotation != null)
            {
                if (annotation.IsSelected)
                {
                    DeselectAnnotation(annotation);
                }

                annotationView.IsVisible = !annotation.Hidden;
            }

            // A signature stamp is only re-laid out when its signature bounds change.
            if (annotation is StampAnnotation signatureStamp && signatureStamp.IsSignature && propertyToUpdate == "SignatureBounds")
            {
                UpdateAnnotationBounds(annotation);
            }

            // A bounding box change first re-lays out the view; lines, polylines and polygons then
            // move their points along with the box.
            if (propertyToUpdate == "BoundingBox")
            {
                if (annotation != null)
                {
                    UpdateAnnotationBounds(annotation);
                }

                if (annotationView is ShapeDrawableView shapeView)
                {
                    if (annotation is LineAnnotation line)
                    {
                        // ChangingBounds and ChangingPoints are the snapshot taken at the last
                        // Points update, and the offset is how far the box has moved since then;
                        // with the snapshot box at X 10 and the box now at X 25, offsetX is 15 and
                        // a snapshot point at x 12 becomes 27.
                        if (line.ChangingBounds.HasValue)
                        {
                            float offsetX = (float)(line.BoundingBox.X - line.ChangingBounds.Value.X);
                            float offsetY = (float)(line.BoundingBox.Y - line.ChangingBounds.Value.Y);
                            // The four snapshot values are copied before Points is written, and
                            // the copy is stored back as the snapshot, so the snapshot keeps its
                            // values even when ChangingPoints and Points refer to the same array.
                            float[] changingPoints = new float[4];
                            changingPoints[0] = line.ChangingPoints[0];
                            changingPoints[1] = line.ChangingPoints[1];
                            changingPoints[2] = line.ChangingPoints[2];
                            changingPoints[3] = line.ChangingPoints[3];
                            line.Points[0] = line.ChangingPoints[0] + offsetX;
                            line.Points[1] = line.ChangingPoints[1] + offsetY;
                            line.Points[2] = line.ChangingPoints[2] + offsetX;
                            line.Points[3] = line.ChangingPoints[3] + offsetY;
                            line.ChangingPoints = changingPoints;
                            // The view draws in view units, so the moved points are multiplied by
                            // the page size multiplier.
                            shapeView.LinePoints = new float[] { line.Points[0] * factor, line.Points[1] * factor, line.Points[2] * factor, line.Points[3] * factor };
                        }
                    }
                    else if (annotation is PolylineAnnotation polyline)
                    {
                        if (polyline.ChangingBounds.HasValue)
                        {
                            float offsetX = (float)(polyline.BoundingBox.X - polyline.ChangingBounds.Value.X);
                            float offsetY = (float)(polyline.BoundingBox.Y - polyline.ChangingBounds.Value.Y);
                            var changingPoints = new List<PointF>();
                            changingPoints.AddRange(polyline.ChangingPoints);
                            // Every vertex is moved by the same offset; Points must hold at least
                            // as many vertices as the snapshot.
                            for (int i = 0; i < changingPoints.Count; i++)
                            {
                                polyline.Points[i] = new PointF(changingPoints[i].X + offsetX, changingPoints[i].Y + offsetY);
                            }

                            // The copied list is stored as the snapshot, separate from Points, so
                            // the next move is measured from the same snapshot again.
                            polyline.ChangingPoints = changingPoints;
                            var scaledPoints = new List<PointF>();
                            for (int i = 0; i < changingPoints.Count; i++)
                            {
                                scaledPoints.Add(new PointF(polyline.Points[i].X * factor, polyline.Points[i].Y * factor));
                            }

                            shapeView.PolylinePoints = scaledPoints;
                        }
                    }
                    else if (annotation is PolygonAnnotation polygon)
                    {
                        if (polygon.ChangingBounds.HasValue)
                        {
                            // Polygons follow the same snapshot-and-offset scheme as polylines.
                            float offsetX = (float)(polygon.BoundingBox.X - polygon.ChangingBounds.Value.X);
                            float offsetY = (float)(polygon.BoundingBox.Y - polygon.ChangingBounds.Value.Y);
                            var changingPoints = new List<PointF>();
                            changingPoints.AddRange(polygon.ChangingPoints);
                            for (int i = 0; i < changingPoints.Count; i++)
                            {
                                polygon.Points[i] = new PointF(changingPoints[i].X + offsetX, changingPoints[i].Y + offsetY);
                            }

                            polygon.ChangingPoints = changingPoints;
                            var scaledPoints = new List<PointF>();
                            for (int i = 0; i < changingPoints.Count; i++)
                            {
                                scaledPoints.Add(new PointF(polygon.Points[i].X * factor, polygon.Points[i].Y * factor));
                            }

                            shapeView.PolylinePoints = scaledPoints;
                        }
                    }
                }
            }
            else if (annotationView != null)
            {
                // New ink strokes are rescaled to view units before the view redraws; each stroke
                // is a flat list, so every value, x or y alike, is multiplied.
                if (annotation is InkAnnotation ink && propertyToUpdate == "PointsCollection")
                {
                    var scaledPointsCollection = new List<List<float>>();
                    foreach (var points in ink.PointsCollection)
                    {
                        var scaledPoints = new List<float>();
                        for (int i = 0; i < points.Count; i++)
                        {
                            scaledPoints.Add((float)(points[i] * PageSizeMultiplier));
                        }

                        scaledPointsCollection.Add(scaledPoints);
                    }

                    (annotationView as InkDrawableView)?.SetPointsCollection(scaledPointsCollection);
                    annotationView.InvalidateDrawable();

                    // InitialBounds is recomputed with the offset used in AddAnnotation; when
                    // zoomed in, dividing by the view's Scale of 1/zoom multiplies by the zoom, so
                    // at zoom 2 a width of 100 becomes 200.
                    int selectionMargin = AnnotationConstants.SelectionBorderMargin;
                    Rect boundingBox = (Rect)annotation.BoundingBox;
                    double offset = ink.BorderWidth / 2f * factor - selectionMargin;
                    double x = boundingBox.X * factor + offset;
                    double y = boundingBox.Y * factor + offset;
                    double width, height;
                    if (ZoomFactor >= 1f)
                    {
                        width = (boundingBox.Width * factor - 2d * offset) / annotationView.Scale;
                        height = (boundingBox.Height * factor - 2d * offset) / annotationView.Scale;
                    }
                    else
                    {
                        width = boundingBox.Width * factor - 2d * offset;
                        height = boundingBox.Height * factor - 2d * offset;
                    }

                    if (annotationView is InkAnnotationView inkView)
                    {
                        inkView.InitialBounds = new Rect(x, y, width, height);
                    }
                }
                else if (annotation is LineAnnotation line && propertyToUpdate == "Points")
                {
                    // After new points the bounds are recalculated and laid out, then the snapshot
                    // used by the BoundingBox branch is reset to the current points and box, so a
                    // later move starts from here.
                    line.UpdateBounds();
                    UpdateAnnotationBounds(annotation);
                    line.ChangingPoints = line.Points;
                    line.ChangingBounds = line.BoundingBox;
                    if (annotationView is ShapeDrawableView shapeView)
                    {
                        shapeView.LinePoints = new float[] { line.Points[0] * factor, line.Points[1] * factor, line.Points[2] * factor, line.Points[3] * factor };
                    }
                }
                else if (annotation is PolylineAnnotation polyline && propertyToUpdate == "Points")
                {
                    // Polylines recalculate their bounds and reset the move snapshot in the same
                    // way.
                    polyline.UpdateBounds();
                    UpdateAnnotationBounds(annotation);
                    polyline.ChangingBounds = polyline.BoundingBox;
                    polyline.ChangingPoints = polyline.Points;
                    var scaledPoints = new List<PointF>();
                    if (annotationView is ShapeDrawableView shapeView && shapeView.PolylinePoints != null)
                    {
                        for (int i = 0; i < polyline.Points.Count; i++)
                        {
                            // Every point is rescaled, so the view follows any change in the
                            // number of vertices.
                            scaledPoints.Add(new PointF(polyline.Points[i].X * factor, polyline.Points[i].Y * factor));
                        }

                        shapeView.PolylinePoints = scaledPoints;
                    }

                    annotationView.InvalidateDrawable();
                }
                else if (annotation is PolygonAnnotation polygon && propertyToUpdate != "MarkAnnotationViewDirty")
                {
                    // A Points update follows the polyline handling, including the new snapshot.
                    if (propertyToUpdate == "Points")
                    {
                        polygon.UpdateBounds();
                        UpdateAnnotationBounds(annotation);
                        polygon.ChangingBounds = polygon.BoundingBox;
                        polygon.ChangingPoints = polygon.Points;
                        var scaledPoints = new List<PointF>();
                        if (annotationView is ShapeDrawableView shapeView && shapeView.PolylinePoints != null)
                        {
                            for (int i = 0; i < polygon.Points.Count; i++)
                            {
                                scaledPoints.Add(new PointF(polygon.Points[i].X * factor, polygon.Points[i].Y * factor));
                            }

                            shapeView.PolylinePoints = scaledPoints;
                        }

                        annotationView.InvalidateDrawable();
                    }
                    else if (propertyToUpdate == "BorderStyle")
                    {
                        // The annotation's border style is converted into the view's own
                        // representation before the redraw.
                        if (annotationView is ShapeAnnotationView shapeView)
                        {
                            shapeView.BorderStyle = shapeView.ConvertBorderStyle(polygon.BorderStyle);
                        }

                        annotationView.InvalidateDrawable();
                    }
                    else if (propertyToUpdate == "BorderWidth")
                    {
                        // A wider border changes the bounding box, so the bounds are recalculated
                        // and the view re-laid out.
                        polygon.UpdateBounds();
                        UpdateAnnotationBounds(annotation);
                    }
                    else
                    {
                        // Other polygon properties only need a redraw.
                        annotationView.InvalidateDrawable();
                    }
                }
                else if (annotation is LineAnnotation borderLine && propertyToUpdate == "BorderWidth")
                {
                    borderLine.UpdateBounds();
                    UpdateAnnotationBounds(annotation);
                }
                else if (annotation is PolylineAnnotation borderPolyline && propertyToUpdate == "BorderWidth")
                {
                    borderPolyline.UpdateBounds();
                    UpdateAnnotationBounds(annotation);
                }
                else if (annotation is SquareAnnotation square && propertyToUpdate == "BorderStyle")
                {
                    if (annotationView is ShapeAnnotationView shapeView)
                    {
                        shapeView.BorderStyle = shapeView.ConvertBorderStyle(square.BorderStyle);
                    }

                    annotationView.InvalidateDrawable();
                }
                else if (annotation is HighlightAnnotation)
                {
                    // Highlight colour is drawn as the background of each Path child at 30 percent
                    // of the opacity; an opacity of 0.5 gives an alpha multiplier of 0.15.
                    var markupView = annotationView as TextMarkupAnnotationView;
                    if (propertyToUpdate == "Opacity" || propertyToUpdate == "Color")
                    {
                        for (int i = 0; i < markupView?.Children.Count; i++)
                        {
                            if (markupView!.Children[i] is Microsoft.Maui.Controls.Shapes.Path path)
                            {
                                path.BackgroundColor = annotation.Color.MultiplyAlpha(annotation.Opacity * 0.3f);
                            }
                        }
                    }
                    else if (propertyToUpdate == "IsLocked")
                    {
                        annotationView.InvalidateDrawable();
                    }
                    else if (propertyToUpdate == "MarkAnnotationViewDirty" && annotation.MarkAnnotationViewDirty)
                    {
                        // A dirty view is rebuilt: old Path children are removed from the end
                        // backwards so that removals do not shift indexes still to be visited,
                        // then the markup is drawn again.
                        if (markupView != null)
                        {
                            for (int i = markupView.Children.Count - 1; i >= 0; i--)
                            {
                                if (markupView.Children[i] is Microsoft.Maui.Controls.Shapes.Path)
                                {
                                    markupView.Children.RemoveAt(i);
                                }
                            }

                            markupView.DrawMarkupAnnotations(annotation);
                        }

                        // Below zoom 1 the view is not counter-scaled, so Scale returns to 1
                        // before UpdateAnnotationBounds lays it out.
                        if (ZoomFactor < 1f)
                        {
                            annotationView.Scale = 1d;
                        }

                        UpdateAnnotationBounds(annotation);
                        annotationView.InvalidateDrawable();
                        ViewUtils.PreserveQualityOnZoom(annotationView, ZoomFactor);
                        // Clearing the flag marks the rebuild as done; UpdateAnnotationBounds has
                        // already read it.
                        annotation.SetMarkAnnotationViewDirty(false);
                    }
                }
                else if (annotation is UnderlineAnnotation || annotation is StrikeOutAnnotation)
                {
                    // Underline and strike-out draw Line shapes, whose background and stroke both
                    // take the colour scaled by the full opacity.
                    var markupView = annotationView as TextMarkupAnnotationView;
                    if (propertyToUpdate == "Opacity" || propertyToUpdate == "Color")
                    {
                        for (int i = 0; i < markupView?.Children.Count; i++)
                        {
                            if (markupView!.Children[i] is Microsoft.Maui.Controls.Shapes.Line markupLine)
                            {
                                markupLine.BackgroundColor = annotation.Color.MultiplyAlpha(annotation.Opacity);
                                markupLine.Stroke = annotation.Color.MultiplyAlpha(annotation.Opacity);
                            }
                        }
                    }
                    else if (propertyToUpdate == "IsLocked")
                    {
                        annotationView.InvalidateDrawable();
                    }
                    else if (propertyToUpdate == "MarkAnnotationViewDirty" && annotation.MarkAnnotationViewDirty)
                    {
                        if (markupView != null)
                        {
                            for (int i = markupView.Children.Count - 1; i >= 0; i--)
                            {
                                if (markupView.Children[i] is Microsoft.Maui.Controls.Shapes.Line)
                                {
                                    markupView.Children.RemoveAt(i);
                                }
                            }

                            markupView.DrawMarkupAnnotations(annotation);
                        }

                        if (ZoomFactor < 1f)
                        {
                            annotationView.Scale = 1d;
                        }

                        UpdateAnnotationBounds(annotation);
                        annotationView.InvalidateDrawable();
                        ViewUtils.PreserveQualityOnZoom(annotationView, ZoomFactor);
                        annotation.SetMarkAnnotationViewDirty(false);
                    }
                }
                else if (annotation is SquigglyAnnotation)
                {
                    // Squiggly markup is drawn as Paths whose stroke carries the colour; a dirty
                    // view is rebuilt as for highlights.
                    var markupView = annotationView as TextMarkupAnnotationView;
                    if (propertyToUpdate == "Opacity" || propertyToUpdate == "Color")
                    {
                        for (int i = 0; i < markupView?.Children.Count; i++)
                        {
                            if (markupView!.Children[i] is Microsoft.Maui.Controls.Shapes.Path path)
                            {
                                path.Stroke = annotation.Color.MultiplyAlpha(annotation.Opacity);
                            }
                        }
                    }
                    else if (propertyToUpdate == "IsLocked")
                    {
                        annotationView.InvalidateDrawable();
                    }
                    else if (propertyToUpdate == "MarkAnnotationViewDirty" && annotation.MarkAnnotationViewDirty)
                    {
                        if (markupView != null)
                        {
                            for (int i = markupView.Children.Count - 1; i >= 0; i--)
                            {
                                if (markupView.Children[i] is Microsoft.Maui.Controls.Shapes.Path)
                                {
                                    markupView.Children.RemoveAt(i);
                                }
                            }

                            markupView.DrawMarkupAnnotations(annotation);
                        }

                        if (ZoomFactor < 1f)
                        {
                            annotationView.Scale = 1d;
                        }

                        UpdateAnnotationBounds(annotation);
                        annotationView.InvalidateDrawable();
                        ViewUtils.PreserveQualityOnZoom(annotationView, ZoomFactor);
                        annotation.SetMarkAnnotationViewDirty(false);
                    }
                }
                else if (annotation is StickyNoteAnnotation stickyNote)
                {
                    // The sticky note's first child is a Grid holding the icon; opacity applies to
                    // the whole grid while colour fills only the grid's first Path.
                    var stickyNoteView = annotationView as StickyNoteAnnotationView;
                    if (propertyToUpdate == "Opacity")
                    {
                        if (stickyNoteView?.Children.Count > 0 && stickyNoteView.Children[0] is Grid grid)
                        {
                            grid.Opacity = annotation.Opacity;
                        }
                    }
                    else if (propertyToUpdate == "Color")
                    {
                        if (stickyNoteView?.Children.Count > 0 && stickyNoteView.Children[0] is Grid grid && grid.Children[0] is Microsoft.Maui.Controls.Shapes.Path path)
                        {
                            path.Fill = annotation.Color;
                        }
                    }
                    else if (propertyToUpdate == "Icon")
                    {
                        // A new icon rebuilds the grid and resets the note's bounds to the default
                        // sticky note size.
                        if (stickyNoteView?.Children.Count > 0 && stickyNoteView.Children[0] is Grid grid)
                        {
                            stickyNoteView.Children.Remove(grid);
                            stickyNote.Bounds = stickyNote.GetDefualtStickyNoteSize();
                            stickyNoteView.Children.Add(stickyNoteView.GetStickyNoteView(stickyNote));
                        }
                    }
                    else if (propertyToUpdate == "Position")
                    {
                        if (stickyNoteView?.Children.Count > 0)
                        {
                            UpdateAnnotationBounds(stickyNote);
                        }
                    }
                    else if (propertyToUpdate == "IsLocked")
                    {
                        annotationView.InvalidateDrawable();
                    }
                }
                else if (annotation is FreeTextAnnotation freeText)
                {
                    // Free text updates, except dirty and lock changes, first make sure the
                    // editable content has been set up.
                    var freeTextView = annotationView as FreeTextAnnotationView;
                    if (freeTextView != null && !freeTextView.IsEditViewAdded && propertyToUpdate != "MarkAnnotationViewDirty" && propertyToUpdate != "IsLocked")
                    {
                        freeTextView.SetFreeTextEditView();
                    }

                    // The content is an outer Border carrying the border stroke around an inner
                    // Border carrying the fill, which holds a Label or, while editing, a
                    // CustomizedEditor; each change below targets whichever is present.
                    if (freeTextView?.Children.Count > 0)
                    {
                        if (freeTextView.Children[0] is Border outerBorder)
                        {
                            if (outerBorder.Content is Border innerBorder)
                            {
                                if (propertyToUpdate == "Color")
                                {
                                    if (innerBorder.Content is Label label)
                                    {
                                        label.TextColor = freeText.Color;
                                    }
                                    else if (innerBorder.Content is CustomizedEditor editor)
                                    {
                                        editor.TextColor = freeText.Color;
                                    }
                                }
                                else if (propertyToUpdate == "Text")
                                {
                                    if (innerBorder.Content is Label label)
                                    {
                                        label.Text = freeText.Text;
                                        // New text resizes the view to fit it through
                                        // SetBoundsSilently, then the layout bounds are recomputed
                                        // from the annotation's box.
                                        freeTextView.SetBoundsSilently(freeTextView.GetConstraintTextBounds(label));
                                        UpdateAnnotationBounds(annotation);
                                    }
                                    else if (innerBorder.Content is CustomizedEditor editor)
                                    {
                                        editor.Text = freeText.Text;
                                        freeTextView.SetBoundsSilently(freeTextView.GetConstraintTextBounds(editor));
                                        UpdateAnnotationBounds(annotation);
                                    }
                                }
                                else if (propertyToUpdate == "FontSize")
                                {
                                    // Font size is scaled to view units and, when zoomed in, by
                                    // the zoom too: font 12 at factor 1.5 gives 18, and 36 at zoom
                                    // 2.
                                    double scale = ZoomFactor > 1f ? PageSizeMultiplier * ZoomFactor : PageSizeMultiplier;
                                    if (innerBorder.Content is Label label)
                                    {
                                        label.FontSize = freeText.FontSize * scale;
                                    }
                                    else if (innerBorder.Content is CustomizedEditor editor)
                                    {
                                        editor.FontSize = freeText.FontSize * scale;
                                    }

                                    UpdateAnnotationBounds(annotation);
                                }
                                else if (propertyToUpdate == "BorderWidth")
                                {
                                    // The outer border is detached and re-added around the
                                    // thickness change; the thickness is the border width in view
                                    // units.
                                    freeTextView.Children.Remove(outerBorder);
                                    outerBorder.StrokeThickness = freeText.BorderWidth * PageSizeMultiplier;
                                    freeTextView.Children.Add(outerBorder);
                                    annotationView.InvalidateDrawable();
                                    ViewUtils.PreserveQualityOnZoom(annotationView, ZoomFactor);
                                }
                                else if (propertyToUpdate == "BorderColor")
                                {
                                    outerBorder.Stroke = freeText.BorderColor;
                                }
                                else if (propertyToUpdate == "FillColor")
                                {
                                    innerBorder.BackgroundColor = freeText.FillColor;
                                    innerBorder.Stroke = freeText.FillColor;
                                }
                                else if (propertyToUpdate == "Opacity")
                                {
                                    outerBorder.Opacity = freeText.Opacity;
                                }
                                else if (propertyToUpdate == "IsLocked")
                                {
                                    annotationView.InvalidateDrawable();
                                }
                                else if (propertyToUpdate == "MarkAnnotationViewDirty" && annotation.MarkAnnotationViewDirty)
                                {
                                    // A dirty free text view is rebuilt for the current zoom, with
                                    // the border thickness scaled by the zoom in every case.
                                    freeTextView.Children.Remove(outerBorder);
                                    outerBorder.StrokeThickness = freeText.BorderWidth * PageSizeMultiplier * ZoomFactor;
                                    freeTextView.Children.Add(outerBorder);
                                    if (ZoomFactor >= 1f)
                                    {
                                        // When zoomed in, the margin, font and text are enlarged
                                        // by the zoom, matching the 1/zoom Scale that
                                        // UpdateAnnotationBounds gives the view.
                                        outerBorder.Margin = new Thickness((AnnotationConstants.SelectionBorderMargin - AnnotationConstants.SelectionBorderThickness) * PageSizeMultiplier * ZoomFactor);
                                        if (innerBorder.Content is Label label)
                                        {
                                            label.Text = freeText.Text;
                                            label.FontSize = freeText.FontSize * PageSizeMultiplier * ZoomFactor;
                                            UpdateAnnotationBounds(annotation);
                                        }
                                        else if (innerBorder.Content is CustomizedEditor editor)
                                        {
                                            editor.Text = freeText.Text;
                                            editor.FontSize = freeText.FontSize * PageSizeMultiplier * ZoomFactor;
                                            UpdateAnnotationBounds(annotation);
                                        }
                                    }
                                    else
                                    {
                                        // Below zoom 1 nothing is counter-scaled: margin and font
                                        // stay in unzoomed view units and Scale is reset to 1
                                        // before the final re-layout.
                                        outerBorder.Margin = new Thickness(AnnotationConstants.SelectionBorderMargin);
                                        if (innerBorder.Content is Label label)
                                        {
                                            label.Text = freeText.Text;
                                            label.FontSize = freeText.FontSize * PageSizeMultiplier;
                                            UpdateAnnotationBounds(annotation);
                                        }
                                        else if (innerBorder.Content is CustomizedEditor editor)
                                        {
                                            editor.Text = freeText.Text;
                                            editor.FontSize = freeText.FontSize * PageSizeMultiplier;
                                            UpdateAnnotationBounds(annotation);
                                        }

                                        annotationView.Scale = 1d;
                                        UpdateAnnotationBounds(annotation);
                                    }

                                    annotationView.InvalidateDrawable();
                                    ViewUtils.PreserveQualityOnZoom(annotationView, ZoomFactor);
                                    annotation.SetMarkAnnotationViewDirty(false);
                                }
                            }
                        }
                        else if (propertyToUpdate == "MarkAnnotationViewDirty" && annotation.MarkAnnotationViewDirty)
                        {
                            // When the expected border structure is absent, the dirty view is
                            // still re-laid out and its flag cleared.
                            UpdateAnnotationBounds(freeText);
                            annotationView.InvalidateDrawable();
                            ViewUtils.PreserveQualityOnZoom(annotationView, ZoomFactor);
                            annotation.SetMarkAnnotationViewDirty(false);
                        }
                    }
                }
                else
                {
                    // Remaining types such as stamps, shapes and ink; a stamp's custom view
                    // follows the annotation's opacity on every update.
                    if (annotation is StampAnnotation stamp && stamp.View != null)
                    {
                        stamp.View.Opacity = stamp.Opacity;
                    }

                    if (annotation is StampAnnotation customStamp && customStamp.IsCustomStamp)
                    {
                        // Replacing a custom stamp view swaps the content, re-lays out the view
                        // and recaptures its images before the redraw.
                        if (propertyToUpdate == "CustomStampView" || propertyToUpdate == "View")
                        {
                            if (annotationView is StampAnnotationView stampView && customStamp.View != null)
                            {
                                stampView.UpdateCustomView(customStamp.View);
                                if (ZoomFactor < 1f)
                                {
                                    annotationView.Scale = 1d;
                                }

                                UpdateAnnotationBounds(annotation);
                                stampView.CaptureImages();
                                annotationView.InvalidateDrawable();
                                ViewUtils.PreserveQualityOnZoom(annotationView, ZoomFactor);
                            }
                        }
                    }

                    // Shapes and ink are re-laid out and counter-scaled on any other property
                    // change, with Scale reset to 1 first when zoomed out.
                    if ((annotation is ShapeAnnotation && annotationView is ShapeAnnotationView) || (annotation is InkAnnotation && annotationView is InkAnnotationView))
                    {
                        if (ZoomFactor < 1f)
                        {
                            annotationView.Scale = 1d;
                        }

                        UpdateAnnotationBounds(annotation);
                        ViewUtils.PreserveQualityOnZoom(annotationView, ZoomFactor);
                    }

                    annotationView.InvalidateDrawable();
                    if (propertyToUpdate == "MarkAnnotationViewDirty" && annotation != null && annotation.MarkAnnotationViewDirty)
                    {
                        annotation.SetMarkAnnotationViewDirty(false);
                    }
                }
            }
            else if (propertyToUpdate == "MarkAnnotationViewDirty" && annotation != null && annotation.MarkAnnotationViewDirty)
            {
                annotation.SetMarkAnnotationViewDirty(false);
            }
        }

        /// <summary>
        /// Resets the border scaling of a newly added free text view.
        /// </summary>
        /// <param name="freetextView">The free text view.</param>
        /// <returns>The free text view.</returns>
        internal IAnnotationView ResetScaling(FreeTextAnnotationView freetextView)
        {
            // Only a newly added free text is adjusted: its border thickness, and its margin when
            // zoomed in, are scaled by the zoom as in the dirty rebuild, and the same view is
            // returned.
            if (freetextView != null && freetextView.Annotation != null)
            {
                if (freetextView.Annotation is FreeTextAnnotation freeText && freeText.IsNewlyAdded && freetextView.Children.Count > 0)
                {
                    if (freetextView.Children[0] is Border border && border.Content is Border)
                    {
                        freetextView.Children.Remove(border);
                        border.StrokeThickness = freeText.BorderWidth * PageSizeMultiplier * ZoomFactor;
                        freetextView.Children.Add(border);
                        if (ZoomFactor >= 1f)
                        {
                            border.Margin = new Thickness((AnnotationConstants.SelectionBorderMargin - AnnotationConstants.SelectionBorderThickness) * PageSizeMultiplier * ZoomFactor);
                        }
                    }
                }
            }

            return freetextView;
        }

        /// <summary>
        /// Updates the layout bounds of the view of an annotation.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        internal void UpdateAnnotationBounds(Annotation annotation)
        {
            // Recomputes the layout bounds with the geometry of AddAnnotation and sets each view
            // type's Scale; annotations without a view are ignored.
            IAnnotationView? annotationView = GetAnnotationView(annotation);
            if (annotationView is View view)
            {
                double factor = PageSizeMultiplier;
                int selectionMargin = AnnotationConstants.SelectionBorderMargin;
                Rect boundingBox = (Rect)annotation.BoundingBox;
                double zoomFactor = ZoomFactor;
                double offset = -selectionMargin;

                if (annotation is InkAnnotation ink)
                {
                    offset = ink.BorderWidth / 2f * factor - selectionMargin;
                    if (annotationView is InkAnnotationView inkView && annotation.MarkAnnotationViewDirty)
                    {
                        // Ink Scale is only reset on a dirty rebuild; otherwise the Scale set when
                        // the view was added stays.
                        inkView.Scale = ZoomFactor >= 1f ? 1d / zoomFactor : 1d;
                    }
                }
                else if (annotation is FreeTextAnnotation freeText && (annotation.MarkAnnotationViewDirty || freeText.IsNewlyAdded))
                {
                    // Free text is counter-scaled only when dirty or newly added; any other free
                    // text keeps the offset of minus the margin.
                    if (freeText.IsNewlyAdded && annotationView is FreeTextAnnotationView newFreeTextView)
                    {
                        annotationView = ResetScaling(newFreeTextView);
                    }

                    if (annotationView is FreeTextAnnotationView freeTextView)
                    {
                        offset = freeText.BorderWidth / 2f * factor - selectionMargin;
                        freeTextView.Scale = ZoomFactor >= 1f ? 1d / zoomFactor : 1d;
                    }
                }
                else if (annotation is SquigglyAnnotation || annotation is HighlightAnnotation || annotation is UnderlineAnnotation || annotation is StrikeOutAnnotation)
                {
                    if (annotationView is TextMarkupAnnotationView markupView)
                    {
                        if (ZoomFactor >= 1f)
                        {
                            // When zoomed in, markup's negative margin is divided by the zoom
                            // here, without the integer truncation used in AddAnnotation.
                            offset /= zoomFactor;
                            markupView.Scale = 1d / zoomFactor;
                        }
                        else
                        {
                            offset = -selectionMargin;
                            markupView.Scale = 1d;
                        }
                    }
                }
                else if (annotation is ShapeAnnotation shape)
                {
                    // Shapes set half their border against the margin and are counter-scaled
                    // whenever zoomed in.
                    offset = shape.BorderWidth / 2f * factor - selectionMargin;
                    if (annotationView is ShapeAnnotationView shapeView)
                    {
                        shapeView.Scale = ZoomFactor >= 1f ? 1d / zoomFactor : 1d;
                    }
                }

                double x = boundingBox.X * factor + offset;
                double y = boundingBox.Y * factor + offset;
                double width, height;
                // Counter-scaled views are laid out at the zoomed size, the inverse of their
                // Scale; a shape with border 2, factor 1, margin m, zoom 2 and box (10, 20, 100,
                // 50) gets offset 1 - m, x 11 - m, width (98 + 2m) times 2 and Scale 0.5.
                bool isScaledView = annotation is ShapeAnnotation || annotation is InkAnnotation || annotation is FreeTextAnnotation || annotation is SquigglyAnnotation || annotation is HighlightAnnotation || annotation is UnderlineAnnotation || annotation is StrikeOutAnnotation;
                if (isScaledView && zoomFactor >= 1d)
                {
                    width = (boundingBox.Width * factor - 2d * offset) * zoomFactor;
                    height = (boundingBox.Height * factor - 2d * offset) * zoomFactor;
                }
                else
                {
                    width = boundingBox.Width * factor - 2d * offset;
                    height = boundingBox.Height * factor - 2d * offset;
                }

                AbsoluteLayout.SetLayoutBounds(view, new Rect(x, y, width, height));
            }
        }

        /// <summary>
        /// Updates the layout bounds of the view of a redaction mark.
        /// </summary>
        /// <param name="redactionMark">The redaction mark.</param>
        internal void UpdateRedactionBounds(RedactionMark redactionMark)
        {
            RedactionMarkView? view = GetRedactionMarkView(redactionMark);
            if (view != null)
            {
                double factor = PageSizeMultiplier;
                int selectionMargin = AnnotationConstants.SelectionBorderMargin;
                RectF bounds = redactionMark.Bounds;
                double zoomFactor = ZoomFactor;
                // Same geometry as AddRedactionMark, except that below zoom 1 Scale is reset to 1
                // and the size is left unzoomed.
                double offset = redactionMark.StrokeThickness / 2f * factor - selectionMargin;
                double x = bounds.X * factor + offset;
                double y = bounds.Y * factor + offset;
                double width = bounds.Width * factor - 2d * offset;
                double height = bounds.Height * factor - 2d * offset;
                if (zoomFactor >= 1d)
                {
                    view.Scale = 1d / zoomFactor;
                    width *= zoomFactor;
                    height *= zoomFactor;
                }
                else
                {
                    view.Scale = 1d;
                }

                AbsoluteLayout.SetLayoutBounds(view, new Rect(x, y, width, height));
                view.InvalidateDrawable();
                ViewUtils.PreserveQualityOnZoom(view, ZoomFactor);
            }
        }

        /// <summary>
        /// Adds the drawn redaction mark.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnRedactionDrawingCompleted(object? sender, RedactionEventArgs e)
        {
            // Only a completed rectangle becomes a mark: it is added, the page view is told the
            // area redaction finished, then RedactionMarkAdded is raised, and the redaction canvas
            // stays in place for more marks.
            if (e.RedactionMark == null)
            {
                return;
            }

            AddRedactionMark(e.RedactionMark);
            if (Parent is PdfPageView pageView)
            {
                pageView.AreaRedactionCompleted();
            }

            OnRedactionMarkAdded(e.RedactionMark);
        }

        /// <summary>
        /// Adds the drawn shape annotation.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ShapeCanvas_AnnotationDrawingCompleted(object? sender, AnnotationEventArgs e)
        {
            // Same as the ink path: the shape is tagged with this page, added, and its view handed
            // to OnAnnotationViewAdded.
            if (e.Annotation != null)
            {
                e.Annotation.PageNumber = PageNumber;
            }

            AddAnnotation(e.Annotation);
            OnAnnotationViewAdded(GetAnnotationView(e.Annotation) as InteractiveGraphicsView);
        }

        /// <summary>
        /// Ends drawing by removing the drawing canvas.
        /// </summary>
        internal void EndDrawingAnnotation()
        {
            // Removing the canvas ends drawing of any kind, redaction included, since
            // annotationCanvas holds whichever canvas is current.
            if (annotationCanvas != null)
            {
                Children.Remove(annotationCanvas);
            }

            annotationCanvas = null;
        }

        /// <summary>
        /// Called when a single tap is detected on an annotation container.
        /// </summary>
        /// <param name="e">This parameter contains event information of a pointer if a pointer performs a tap action on the screen area.</param>
        /// <returns>Returns a <see cref="System.Boolean"/> value.</returns>
        /// <remarks> This function will return true, if a pointer performs a tap action on the screen that might trigger an action; otherwise, it will return false.</remarks>
        /// <remarks>Handles single tap gestures on annotations within the container, managing annotation selection, form field interactions, and hyperlink navigation while coordinating with the PDF viewer's event system for annotation editing and form filling operations</remarks>
        internal override bool OnTapToSelect(TapEventArgs e)
        {
            // The zoom is copied into AnnotationConstants.ZoomFactor, a value shared by every
            // container, before any early return.
            if (viewportManager != null)
            {
                AnnotationConstants.ZoomFactor = viewportManager.ZoomFactor;
            }

            // Prevent annotation selection when dialogs are open to avoid race conditions
            if (DialogBase.IsAnyDialogOpen)
            {
                return false;
            }

            // We need to return here because we might perform any editing on annotation while performing tap.
            if (annotationMode == AnnotationMode.FreeText)
            {
                return false;
            }

            // Tapped is raised before any of the free text, hyperlink or selection handling below.
            Tapped?.Invoke(this, e);
            var point = e.TapPoint;

            if (ActiveFreeText is FreeTextView freeTextView)
            {
                // The editable area excludes the selection margin minus the border thickness on
                // every side, so a tap on the selection border counts as outside.
                var bounds = freeTextView.Bounds;
                var borderThickness = AnnotationConstants.SelectionBorderThickness;
                var borderMargin = AnnotationConstants.SelectionBorderMargin;
                var effectiveX = (float)bounds.X + (borderMargin - borderThickness);
                var effectiveY = (float)bounds.Y + (borderMargin - borderThickness);
                var effectiveWidth = (float)(bounds.Width - 2 * (borderMargin - borderThickness));
                var effectiveHeight = (float)(bounds.Height - 2 * (borderMargin - borderThickness));
                var effectiveBounds = new RectF(effectiveX, effectiveY, effectiveWidth, effectiveHeight);

                if (ActiveFreeText.Children[0] is Border border)
                {
                    if (border.Content is Border innerFrame && innerFrame.Content is CustomizedEditor editor)
                    {
                        // A tap outside the editor ends editing and clears the active view; a tap
                        // inside keeps editing, moves the caret to the end when focused and stops
                        // further handling.
                        if (!effectiveBounds.Contains(point))
                        {
                            DisableEditingMode(freeTextView);
                            ActiveFreeText = null;
                        }
                        else
                        {
                            if (editor.IsFocused)
                            {
                                editor.CursorPosition = editor.Text.Length;
                            }

                            return false;
                        }
                    }
                }
            }

            if (Parent is PdfPageView pageView)
            {
                // IsHyperlinkClickHandled is true only while the page view handles the tap, so
                // code reached from that call can tell a hyperlink tap is being processed.
                IsHyperlinkClickHandled = true;
                bool isHyperlinkTapped = pageView.OnTapped(e);
                IsHyperlinkClickHandled = false;

                // We need to return PdfViewer_Tapped method if triggered on hyperlink in Page view
                // Returns `true` if any of the hyperlink is tapped to prevent annotation interactions when clicking on hyperlinks in Graphics view
                if (!isHyperlinkTapped)
                {
                    // An open drop-down list under the point receives the tap in its own
                    // coordinates, and nothing beneath it is selected.
                    var comboBoxListChildren = this.Children.Where(child => child is ComboBoxListView && ((ComboBoxListView)child).Bounds.Contains(point) && ((ComboBoxListView)child).IsInEditMode);

                    // Handle tap on ComboBoxListView if in edit mode
                    if (comboBoxListChildren != null && comboBoxListChildren.Any())
                    {
                        if (this.Children.Where(child => child is ComboBoxListView && ((ComboBoxListView)child).Bounds.Contains(point) && ((ComboBoxListView)child).IsInEditMode).FirstOrDefault() is ComboBoxListView listview)
                        {
                            listview.OnTap(new Point(point.X - listview.Bounds.X, point.Y - listview.Bounds.Y));
                        }

                        return false;
                    }

                    // Annotation selection is done by the base container, which hit-tests through
                    // CanSelectAnnotationOnTap.
                    var isSelected = base.OnTapToSelect(e);

                    // If no annotation was selected, and signature is in pointer mode, then sign the widget if it has any 
                    if (!isSelected && SignatureHelper.CurrentSignatureItem != null)
                    {
                        OnTapToAddSignature?.Invoke(this, e);
                    }

                    // Check if the selected annotation is hidden, if it is hidden then deselect it.
                    if (isSelected)
                    {
                        if (SelectedAnnotationView is IAnnotationView view && view.Annotation.Hidden == true)
                        {
                            Deselect(SelectedAnnotationView!);
                            isSelected = false;
                        }
                    }

                    // In PDF, annotation and form field are treated differently. Every form field also an annotation but other annotation is not considered as form field.
                    // When tapping on any annotation, we must not allow to tap on whose form field is at below the annotation tapped by the user.
                    if (SelectedAnnotationView is FreeTextAnnotationView selectedAnnotationView && !selectedAnnotationView.IsEditViewAdded && Settings != null && Settings.CanEdit(selectedAnnotationView.Annotation))
                    {
                        // A selected, editable free text gets its edit view and is re-laid out, as
                        // UpdateAnnotationView does on property changes.
                        selectedAnnotationView.SetFreeTextEditView();
                        UpdateAnnotationBounds(selectedAnnotationView.Annotation);
                    }

                    // If an annotation was selected, we can't tap on any form field beneath it - so we need to skip that step.
                    // So, the first check is annotation mode is none or not. If it is none, there is a chance that user click on form field and annotation is empty. 
                    if (!isSelected && annotationMode == AnnotationMode.None)
                    {
                        // Only when nothing was selected and no mode is active can the tap reach a
                        // form field.
                        IView? viewToSelect = null;

                        // Currently tapping show many AnnotationViews/FormWidgetView as annotation exist. So needs to select only one.
                        var childrenToSelect = this.Children.Where(child => child is FormWidgetView && ((FormWidgetView)child).Bounds.Contains(point));
                        // Of all widgets under the point, the last child, the one added latest and
                        // drawn on top, is chosen.
                        if (childrenToSelect != null)
                        {
                            if (childrenToSelect.Count() > 0)
                            {
                                if (childrenToSelect.Count() == 1)
                                {
                                    viewToSelect = childrenToSelect.FirstOrDefault();
                                }
                                else
                                {
                                    viewToSelect = childrenToSelect.LastOrDefault();
                                }

                                if (viewToSelect != null)
                                {
                                    if (viewToSelect is FormWidgetView formWidgetView)
                                    {
                                        // A signed signature field is not edited;
                                        // SignedSignatureFieldTapped is raised instead.
                                        if (formWidgetView.Widget.Field is SignatureFormField signatureFormField && signatureFormField.IsSigned)
                                        {
                                            this.SignedSignatureFieldTapped?.Invoke(this, signatureFormField);
                                            return false;
                                        }

                                        // Read-only or hidden fields, or a container with form
                                        // editing turned off, ignore the tap.
                                        if (formWidgetView.Widget.Field.ReadOnly || !AllowEditFormFields || formWidgetView.Widget.Field.IsHidden)
                                        {
                                            return false;
                                        }

                                        // If the tapped view is a PDF FormWidgetView, then set it to edit mode
                                        if (Parent is PdfPageView pageView1)
                                        {
                                            pageView1.OnFormFieldTapped(formWidgetView.Widget);
                                        }

                                        // The widget gets the tap in its own coordinates, so a tap
                                        // at (130, 60) on a widget at (100, 50) arrives as (30,
                                        // 10), and then takes focus.
                                        var newPoint = new Point(point.X - formWidgetView.Bounds.X, point.Y - formWidgetView.Bounds.Y);
                                        formWidgetView.OnTap(newPoint);

                                        formWidgetView.Focus();

                                        // If the tapped view is a ComboBoxWidgetView, then ensure that the ListView above gets placed before the widget
                                        SetComboBoxListViewZIndex(formWidgetView);

                                        // List boxes and combo boxes not under the point leave
                                        // edit mode.
                                        ResetListBoxFormFieldState(point);
                                        ResetComboBoxFormFieldState(point);
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached after a hyperlink tap, an annotation selection or a tap on no widget;
                // open list boxes and combo boxes elsewhere are closed, and like every other path
                // the method returns false.
                ResetListBoxFormFieldState(point);
                ResetComboBoxFormFieldState(point);
            }

            return false;
        }

        /// <summary>
        /// Resets the state of the list box form field if tapped outside, for the given effective tap point.
        /// </summary>
        /// <param name="scaledPoint"> The scaled point to check against the list box form field's bounds.</param>
        private void ResetListBoxFormFieldState(Point scaledPoint)
        {
            // Every list box whose bounds do not contain the point leaves edit mode; one
            // containing it keeps its state.
            var formFields = this.Children.Where(child => child is ListBoxWidgetView listBox && !listBox.Bounds.Contains(scaledPoint));

            if (formFields != null)
            {
                if (formFields.Count() > 0)
                {
                    foreach (var view in formFields)
                    {
                        ((ListBoxWidgetView)view).IsInEditMode = false;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the state of the combo box form field if tapped outside, for the given effective tap point.
        /// </summary>
        /// <param name="scaledPoint">The scaled point to check against the combo box form field's bounds.</param>
        private void ResetComboBoxFormFieldState(Point scaledPoint)
        {
            // A combo box stays open if the point is on the field or on its drop-down list, whose
            // bounds are recomputed with GetComboBoxListViewBounds, the calculation used when the
            // list was placed.
            var formFields = this.Children.Where(child => child is ComboBoxWidgetView comboBox && !comboBox.Bounds.Contains(scaledPoint));

            if (formFields != null)
            {
                if (formFields.Count() > 0)
                {
                    foreach (ComboBoxWidgetView view in formFields)
                    {
                        if (view.Widget.Field is ComboBoxFormField comboBoxFormField)
                        {
                            var listViewBounds = GetComboBoxListViewBounds(comboBoxFormField, view.Bounds);

                            if (view.IsInEditMode && !listViewBounds.Contains(scaledPoint))
                            {
                                view.IsInEditMode = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the z-index of the combo box list view, so that it will not overlap with the combo box item.
        /// </summary>
        /// <param name="tappedView"></param>
        private void SetComboBoxListViewZIndex(FormWidgetView tappedView)
        {
            // The last index is captured before the list is removed; after removal it equals the
            // new count, so the insert appends the list as the last child. With 10 children the
            // index is 9, removal leaves 9, and the list goes in at 9.
            int numberOfChildren = this.Children.Count - 1;

            if (tappedView.Widget.Field is ComboBoxFormField comboBoxFormField)
            {
                Rect listViewBounds = GetComboBoxListViewBounds(comboBoxFormField, tappedView.Bounds);
                // The list view is found by exact equality with the recomputed drop-down
                // rectangle; the last match is used, and if none matches nothing moves.
                var listViews = this.Children.Where(child => child is ComboBoxListView && ((ComboBoxListView)child).Bounds == listViewBounds);
                ComboBoxListView? comboBoxListView = null;

                foreach (var view in listViews)
                {
                    comboBoxListView = (ComboBoxListView)view;
                }

                if (comboBoxListView != null)
                {
                    // To get the specified ComboBoxWidgetView above the ComboBoxListView, we are removing and then inserting the specified ListView at the end.
                    this.Children.Remove(comboBoxListView);
                    this.Children.Insert(numberOfChildren, comboBoxListView);
                }
            }
        }

        /// <summary>
        /// Closes all combo box list views within the annotation container.
        /// </summary>
        internal void CloseAllComboBoxListView()
        {
            // Runs through the dispatcher and closes every combo box still in edit mode.
            DispatcherUtils.Dispatch(this, () =>
            {
                var comboboxes = this.Children.Where(child => child is FormWidgetView widget && widget is ComboBoxWidgetView);

                if (comboboxes != null)
                {
                    if (comboboxes.Count() > 0)
                    {
                        foreach (ComboBoxWidgetView comboBoxWidgetView in comboboxes)
                        {
                            if (comboBoxWidgetView.IsInEditMode)
                            {
                                comboBoxWidgetView.IsInEditMode = false;
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Unloads the annotation container and releases resources.
        /// </summary>
        internal void Unload()
        {
            // Drops the viewport manager, settings and the tap, signature and touch handlers, then
            // clears all children, including any drawing canvas and widget views.
            if (viewportManager != null) 
            {
                viewportManager = null;
            }

            if (Settings != null)
            {
                Settings = null;
            }

            Tapped = null;
            OnTapToAddSignature = null;
            Touched = null;
            Children.Clear();
            this.Clear();
        }

        /// <summary>
        /// Removes focus from all form widgets within the container by setting their edit mode to false.
        /// </summary>
        internal void UnfocusFormFields()
        {
            // Text boxes lose focus while list boxes and combo boxes leave edit mode; other widget
            // views are untouched.
            var children = this.Children.Where(child => child is FormWidgetView);

            foreach (var child in children)
            {
                if (child is TextBoxWidgetView textBoxWidget)
                {
                    textBoxWidget.RemoveFocus();
                }
                else if (child is ListBoxWidgetView listBoxWidget)
                {
                    listBoxWidget.IsInEditMode = false;
                }
                else if (child is ComboBoxWidgetView comboBoxWidget)
                {
                    comboBoxWidget.IsInEditMode = false;
                }
            }
        }

        /// <summary>
        /// Called when a double tap is detected on the container.
        /// </summary>
        /// <param name="e">The event arguments containing tap point information.</param>
        /// <remarks> Opens sticky notes and enables text editing mode on FreeText annotations if they are currently selected and at the tapped location.</remarks>
        public void OnDoubleTap(TapEventArgs e)
        {
            // Children are checked from first to last and the first qualifying hit handles the
            // double tap: a sticky note opens, or a selected, editable free text enters editing.
            double zoomFactor = ZoomFactor;
            var point = e.TapPoint;

            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is StickyNoteAnnotationView stickyNoteAnnotationView)
                {
                    // Sticky note views are shrunk by the zoom, so their unscaled bounds are used
                    // and the margin and border thickness are divided by the zoom; at zoom 2 both
                    // are halved.
                    var bounds = GetUnscalableStickyAnnotationBounds(stickyNoteAnnotationView.Bounds);
                    var borderThickness = (float)(AnnotationConstants.SelectionBorderThickness / zoomFactor);
                    var borderMargin = (float)(AnnotationConstants.SelectionBorderMargin / zoomFactor);
                    var effectiveX = (float)bounds.X + (borderMargin - borderThickness);
                    var effectiveY = (float)bounds.Y + (borderMargin - borderThickness);
                    var effectiveWidth = (float)(bounds.Width - 2 * (borderMargin - borderThickness));
                    var effectiveHeight = (float)(bounds.Height - 2 * (borderMargin - borderThickness));
                    var effectiveBounds = new RectF(effectiveX, effectiveY, effectiveWidth, effectiveHeight);

                    if (effectiveBounds.Contains(point))
                    {
                        (Parent as PdfPageView)?.OnStickyNoteDoubleTapped(stickyNoteAnnotationView.Annotation);
                        return;
                    }
                }
                else if (Children[i] is FreeTextAnnotationView view)
                {
                    // Calculate the tapped location
                    var borderThickness = AnnotationConstants.SelectionBorderThickness;
                    // Free text uses the same inset as the single-tap check in OnTapToSelect, with
                    // no zoom correction.
                    var borderMargin = AnnotationConstants.SelectionBorderMargin;
                    var effectiveX = (float)view.Bounds.X + (borderMargin - borderThickness);
                    var effectiveY = (float)view.Bounds.Y + (borderMargin - borderThickness);
                    var effectiveWidth = (float)(view.Bounds.Width - 2 * (borderMargin - borderThickness));
                    var effectiveHeight = (float)(view.Bounds.Height - 2 * (borderMargin - borderThickness));
                    var effectiveBounds = new RectF(effectiveX, effectiveY, effectiveWidth, effectiveHeight);

                    if (effectiveBounds.Contains(point) && view.Annotation.IsSelected)
                    {
                        if (view.Annotation is FreeTextAnnotation freeTextAnnotation && Settings != null && Settings.CanEdit(freeTextAnnotation))
                        {
                            ActiveFreeText = view;
                            EnableEditingMode(view);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables editing mode for FreeText annotation if it is currently selected and perform double tap on annotation and the tapped point.
        /// </summary>
        /// <param name="freeTextView">The freeTextview.</param>
        private void EnableEditingMode(FreeTextAnnotationView freeTextView)
        {
            // Editing swaps the inner label for a CustomizedEditor in a new frame; nothing happens
            // unless the view has the outer border, inner border and label structure.
            if (freeTextView?.Children[0] is Border frame)
            {
                if (frame.Content is Border innerFrame)
                {
                    if (innerFrame.Content is Label label)
                    {
                        var editor = CreateCustomizedEditor(label);
                        // Unfocused refocuses the editor, ParentChanged selects the text and
                        // focuses once the editor is attached, and Completed ends editing;
                        // CreateLabelFrame removes these same three handlers.
                        editor.Unfocused += Editor_Unfocused;
                        editor.ParentChanged += Editor_ParentChanged;
                        editor.Completed += OnTextEntered;
                        editor.SelectAllOnFocus = false;
                        Border editorFrame = CreateEditorFrame(innerFrame, editor);
                        frame.Padding = 0;
                        frame.Content = editorFrame;
                    }
                }
            }
        }

        private async void Editor_ParentChanged(object? sender, EventArgs e)
        {
            // Once the editor has a parent, after a short delay all of its text is selected and it
            // takes focus.
            if (sender is Editor editor && editor.Parent != null)
            {
                await Task.Delay(10);
                editor.SelectionLength = editor.Text.Length;
                editor.Focus();
            }
        }

        /// <summary>
        /// Creates a customized editor based on the provided label.
        /// </summary>
        /// <param name="label">The label used to set editor properties.</param>
        /// <returns>A new <see cref="Editor"/> with properties derived from the label.</returns>
        private CustomizedEditor CreateCustomizedEditor(Label label)
        {
            // The editor copies the label's text, font, alignment and colour so switching does not
            // change how the text looks, and it grows as the text changes.
            return new CustomizedEditor
            {
                Background = Colors.Transparent,
                Text = label.Text,
                FontFamily = label.FontFamily,
                FontSize = label.FontSize,
                AutoSize = EditorAutoSizeOption.TextChanges,
                VerticalTextAlignment = label.VerticalTextAlignment,
                TextColor = label.TextColor
            };
        }

        /// <summary>
        /// Creates an editor frame for the specified border and editor.
        /// </summary>
        /// <param name="frame">The border representing the inner frame.</param>
        /// <param name="editor">The associated editor.</param>
        /// <returns>A <see cref="Border"/> configured with the provided parameters.</returns>
        private Border CreateEditorFrame(Border frame, CustomizedEditor editor)
        {
            // The frame's fill and stroke both take the inner frame's background, so no separate
            // outline shows, and its corners are square.
            var border = new Border
            {
                Padding = new Thickness(-2, -2, -2, -4), // To have the padding inside the border itself
                BackgroundColor = frame.BackgroundColor,
                Stroke = frame.BackgroundColor,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                {
                    CornerRadius = new CornerRadius(0),
                },
                Content = editor
            };

            return border;
        }

        /// <summary>
        /// Handles the event when text is entered in an editor within a FreeText annotation.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event arguments.</param>
        /// <remarks> Applies text changes to the FreeText annotation and exits editing mode when editing is completed.</remarks>
        private void OnTextEntered(object? sender, EventArgs e)
        {
            // Completing the editor ends editing for the active free text view and clears
            // ActiveFreeText.
            if (ActiveFreeText is IAnnotationView view && view.Annotation is FreeTextAnnotation && sender is CustomizedEditor)
            {
                if (ActiveFreeText is FreeTextView freeTextView)
                {
                    DisableEditingMode(freeTextView);
                    ActiveFreeText = null;
                }
            }
        }

        /// <summary>
        /// Handles the event when the user finishes editing text in an editor.
        /// </summary>
        /// <param name="view">The <see cref="FreeTextView"/> containing the editor.</param>
        internal void DisableEditingMode(FreeTextView view)
        {
            // Does nothing unless an editor is currently in the frame.
            if (view.Children[0] is Border frame)
            {
                if (frame.Content is Border innerFrame)
                {
                    if (innerFrame.Content is Editor editor)
                    {
                        frame.Padding = 0;
                        if (view is FreeTextAnnotationView annotationView)
                        {
                            // The editor is replaced by a label frame, and the annotation is no
                            // longer marked as newly added.
                            frame.Content = CreateLabelFrame(annotationView, editor, innerFrame);
                            if (annotationView.Annotation is FreeTextAnnotation freeTextAnnotation)
                            {
                                freeTextAnnotation.IsNewlyAdded = false;

                                // An unconfirmed annotation is refreshed through
                                // UpdateAnnotationView with Text, which rewrites the label and
                                // fits the bounds; a confirmed one only stores changed text.
                                if (!freeTextAnnotation.IsConfirmed)
                                {
                                    if (freeTextAnnotation.Text != editor.Text)
                                    {
                                        freeTextAnnotation.SetText(editor.Text);
                                    }

                                    UpdateAnnotationView(freeTextAnnotation, "Text");
                                }
                                else
                                {
                                    if (freeTextAnnotation.Text != editor.Text)
                                    {
                                        freeTextAnnotation.SetText(editor.Text);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a label frame for the specified view, editor, and frame.
        /// </summary>
        /// <param name="view">The <see cref="FreeTextAnnotationView"/>.</param>
        /// <param name="editor">The editor.</param>
        /// <param name="frame">The frame.</param>
        /// <returns>A <see cref="Border"/> configured with the provided parameters.</returns>
        private Border CreateLabelFrame(FreeTextAnnotationView view, Editor editor, Border frame)
        {
            // The handlers are detached before Unfocus; otherwise Editor_Unfocused would refocus
            // the editor after the frame had already switched to a label.
            editor.Unfocused -= Editor_Unfocused;
            editor.ParentChanged -= Editor_ParentChanged;
            editor.Completed -= OnTextEntered;
            editor.Unfocus();

            // The label keeps the editor's text, font size, font family and colour.
            var label = view.GetLabel(editor.Text, editor.FontSize, editor.FontFamily, editor.TextColor);
            var outerFrame = new Border
            {
                Content = label
            };

            outerFrame.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
            {
                CornerRadius = new CornerRadius(0),
            };

            outerFrame.Padding = 0;
            outerFrame.HorizontalOptions = LayoutOptions.Fill;
            outerFrame.BackgroundColor = frame.BackgroundColor;
            outerFrame.Stroke = frame.BackgroundColor;
            return outerFrame;
        }

        /// <summary>
        /// Handles the Unfocus event of the Editor control.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        /// <remarks> To maintain the focus in the Editor control, we have used this event. </remarks>
        private async void Editor_Unfocused(object? sender, FocusEventArgs e)
        {
            // While editing, lost focus is restored after a 10 ms delay, which keeps the editor
            // focused until CreateLabelFrame detaches this handler.
            if (sender is CustomizedEditor editor)
            {
                await Task.Delay(10);
                editor.Focus();
            }
        }

        /// <summary>
        /// Processes long press gestures by storing the long press location.
        /// </summary>
        /// <param name="e">The event arguments containing the long press location coordinates.</param>
        public void OnLongPress(LongPressEventArgs e)
        {
            // Only the location is recorded; the long press triggers nothing else here.
            longPressedPoint = e.TouchPoint;
        }

        /// <summary>
        /// Determines the set of annotations the pointer in on.
        /// </summary>
        /// <param name="annotationView">The annotation view.</param>
        /// <param name="scaledPoint">The page point to hit test.</param>
        /// <returns><c>true</c> if the pointer scaledPoint is on the page annotation; otherwise, <c>false</c>.</returns>
        internal override bool CanSelectAnnotationOnTap(IView annotationView, Point scaledPoint)
        {
            // In ink eraser mode no annotation can be selected by tapping.
            if (Parent is PdfPageView pageView && pageView.GetAnnotationMode() == AnnotationMode.InkEraser)
            {
                return false;
            }

            if (annotationView is RedactionMarkView redactionView)
            {
                // Use the actual child view's bounds in local coordinates
                // since the child view was drawn scaled. 
                // The ChildPlacedPageBounds encapsulate the redaction mark view's scale
                // which results in incorrect hit test results.
                foreach (var child in redactionView.ChildPlacedPageBounds)
                {
                    // The point is converted into the mark view's unscaled coordinates before each
                    // child rectangle is tested.
                    var localPoint = GetLocalPoint(redactionView, scaledPoint);
                    if (child.Contains(localPoint))
                    {
                        return true;
                    }
                }

                return false;
            }
            else if (annotationView is TextMarkupAnnotationView view)
            {
                // Markup is hit only on its drawn pieces, not on the gaps inside its bounding box.
                if (view.Children != null && view.Children.Count > 0)
                {
                    for (int i = 0; i < view.ChildPlacedPageBounds.Count; i++)
                    {
                        var child = view.ChildPlacedPageBounds[i];
                        if (child.Contains(scaledPoint))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            else if (annotationView is FreeTextAnnotationView freeTextView)
            {
                // Free text and sticky notes are hit anywhere inside their view bounds.
                var childBound = freeTextView.Bounds;

                if (childBound.Contains(scaledPoint))
                {
                    return true;
                }

                return false;
            }
            else if (annotationView is StickyNoteView stickyNoteView)
            {
                var childBound = stickyNoteView.Bounds;

                if (childBound.Contains(scaledPoint))
                {
                    return true;
                }

                return false;
            }

            // Other views use the base container's hit test.
            return base.CanSelectAnnotationOnTap(annotationView, scaledPoint);
        }

        /// <summary>
        /// Transforms a point from the parent coordinate system to the local coordinate system of a view.
        /// </summary>
        /// <param name="view">The view whose coordinate system will be used for the transformation.</param>
        /// <param name="point">The point in the parent coordinate system to be transformed.</param>
        /// <returns>The transformed point in the view's local coordinate system.</returns>

        private Point GetLocalPoint(View view, Point point)
        {
            // Subtracts the view's origin, then divides by its Scale; with X 100, Scale 0.5 and a
            // point at 130, the local X is 60. A Scale of 0 skips the division.
            double x = point.X - view.Bounds.X;
            double y = point.Y - view.Bounds.Y;

            if (view.Scale != 0)
            {
                x /= view.Scale;
                y /= view.Scale;
            }

            return new Point(x, y);
        }

        /// <summary>
        /// Called when a touch event on the surface of annotation container is raised.
        /// </summary>
        /// <param name="e">This parameter contains event information of a pointer that occurs when a pointer interacts with annotation container to manipulate the annotations.</param>
        public override void OnTouch(PointerEventArgs e)
        {
            // When the ink eraser is selected, then update the stylus touch status for the current system generated touch pointer type.
            if (annotationMode == AnnotationMode.InkEraser)
            {
                // The status is refreshed before base.OnTouch processes this event.
                UpdateStylusTouchStatus(e);
            }

            base.OnTouch(e);

            // Touched is raised after the base handling, for every pointer action.
            this.Touched?.Invoke(this, e);
            
            if (e.Action == PointerActions.Entered || e.Action == PointerActions.Pressed)
            {
                if (Parent != null && Parent is PdfPageView)
                {
                    // While a search runs, a press or entry refreshes the page's text information
                    // between lifting and restoring the search restriction.
                    if ((Parent as PdfPageView)!.IsSearchInProgress())
                    {
                        (Parent as PdfPageView)!.RestrictSearchProcess(false);
                        (Parent as PdfPageView)!.SetTextInfoManager();
                        (Parent as PdfPageView)!.RestrictSearchProcess(true);
                    }
                }
            }

            if (e.Action == PointerActions.Pressed)
            {
                // A press on the hovered redaction mark keeps its hover highlight.
                if (currentHoveredRedaction != null)
                {
                    var redactionMarkView = currentHoveredRedaction;
                    if (redactionMarkView != null)
                    {
                        redactionMarkView.IsMouseHover = true;
                        redactionMarkView.InvalidateDrawable();
                    }
                }
            }

            if (e.Action == PointerActions.Exited || e.Action == PointerActions.Cancelled)
            {
                // Leaving or cancelling removes the hover highlight and forgets the hovered mark.
                if (currentHoveredRedaction != null)
                {
                    var redactionMarkView = currentHoveredRedaction;
                    if (redactionMarkView != null)
                    {
                        redactionMarkView.IsMouseHover = false;
                        redactionMarkView.InvalidateDrawable();
                    }
                }

                currentHoveredRedaction = null;
            }

            if (!IsDrawingInProgress && e.Action == PointerActions.Moved)
            {
                // Hover is tracked only while no drawing is in progress; children are scanned from
                // last to first so the topmost mark under the pointer wins.
                RedactionMarkView? hoveredRedaction = null;

                for (int i = this.Children.Count - 1; i >= 0; i--)
                {
                    if (this.Children[i] is RedactionMarkView redactionMarkView)
                    {
                        var scaledPoint = e.TouchPoint;
                        // The mark view is scaled, so the pointer is converted into its local
                        // coordinates as in CanSelectAnnotationOnTap.
                        var localPoint = GetLocalPoint(redactionMarkView, scaledPoint);

                        if (redactionMarkView.ChildPlacedPageBounds != null && redactionMarkView.ChildPlacedPageBounds.Count > 0)
                        {
                            foreach (var boundingBox in redactionMarkView.ChildPlacedPageBounds)
                            {
                                RectF bounds = (RectF)boundingBox;
                                if (!bounds.IsEmpty && bounds.Contains((PointF)localPoint))
                                {
                                    hoveredRedaction = redactionMarkView;
                                    break;
                                }
                            }
                        }
                    }

                    if (hoveredRedaction != null)
                    {
                        break;
                    }
                }

                // Only a change of hovered mark triggers redraws: the old mark loses its highlight
                // and the new one gains it.
                if (hoveredRedaction != currentHoveredRedaction)
                {
                    if (currentHoveredRedaction != null)
                    {
                        currentHoveredRedaction.IsMouseHover = false;
                        currentHoveredRedaction.InvalidateDrawable();
                    }

                    currentHoveredRedaction = hoveredRedaction;

                    if (currentHoveredRedaction != null)
                    {
                        currentHoveredRedaction.IsMouseHover = true;
                        currentHoveredRedaction.InvalidateDrawable();
                    }
                }
            }

            if (e.Action == PointerActions.Pressed)
            {
                // isPressed suppresses sticky note hover while the pointer is down, until Released
                // or Cancelled.
                isPressed = true;
                if (Parent is PdfPageView pageView)
                {
                    pageView.OnAnnotationContainerTapped();
                }
            }

            if (e.Action == PointerActions.Moved)
            {
                // Sticky note hover reports pointer-entered once when the pointer first moves over
                // a note while not pressed, and pointer-exited once when it moves off every note.
                for (int i = 0; i < Children.Count; i++)
                {
                    if (Children[i] is StickyNoteAnnotationView)
                    {
                        // The query looks at all sticky notes, not only the current child, and
                        // takes the first one under the pointer.
                        var view = Children.Where(v =>
                        v is StickyNoteAnnotationView sticky &&
                        GetAnnotationBounds(sticky).Contains(e.TouchPoint));

                        if (view != null)
                        {
                            if (view.FirstOrDefault() is StickyNoteAnnotationView stickyNoteAnnotationView)
                            {
                                if (!stickyNoteHovered && !isPressed)
                                {
                                    stickyNoteHovered = true;
                                    if (Parent is PdfPageView pageView)
                                    {
                                        pageView.OnStickyNotePointerEntered(stickyNoteAnnotationView.Annotation);
                                    }
                                }
                            }
                            else
                            {
                                if (stickyNoteHovered)
                                {
                                    stickyNoteHovered = false;
                                    if (Parent is PdfPageView pageView)
                                    {
                                        pageView.OnStickyNotePointerExited();
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (stickyNoteHovered)
                            {
                                stickyNoteHovered = false;
                                if (Parent is PdfPageView pageView)
                                {
                                    pageView.OnStickyNotePointerExited();
                                }
                            }
                        }
                    }
                }
            }

            if (e.Action == PointerActions.Released || e.Action == PointerActions.Cancelled)
            {
                isPressed = false;
            }
        }

        /// <summary>
        /// Updates the stylus touch status based on the pointer type and the stylus mode.
        /// </summary>
        /// <param name="e"> The pointer event arguments.</param>
        private void UpdateStylusTouchStatus(PointerEventArgs e)
        {
            if (Settings != null)
            {
                // Stylus touch is flagged only when a stylus device is used and the ink input mode
                // is Stylus; any other pointer or mode clears it.
                if (e.PointerDeviceType == PointerDeviceType.Stylus && Settings.Ink.TouchScreenInputMode == TouchScreenInputMode.Stylus)
                {
                    Settings.Ink.IsStylusModeWithStylusTouch = true;
                }
                else
                {
                    Settings.Ink.IsStylusModeWithStylusTouch = false;
                }
            }
        }

        /// <summary>
        /// Indicates whether the inkview can be erased or not.
        /// </summary>
        /// <param name="inkView">The inkannotationview to check for erase.</param>
        /// <returns> Returns <c>true</c> if the inkview can be erased; otherwise, <c>false</c>.</returns>
        internal override bool CanEraseInkView(InteractiveGraphicsView inkView)
        {
            // Erasing follows the edit permission of the ink's annotation; with no annotation or
            // no settings it is allowed.
            if (inkView is IAnnotationView annotationView && annotationView.Annotation != null && Settings != null)
            {
                var annotation = annotationView.Annotation;
                return Settings.CanEdit(annotation);
            }

            return true;
        }

        /// <summary>
        /// Erases the ink at the specified touch point within the given annotation for the given views underlying component.
        /// </summary> 
        /// <param name="annotation">The annotation containing ink content to be erased.</param>
        /// <param name="touchPoint">The coordinates where the eraser interacted with the ink.</param>
        /// <param name="eraserThickness">The thickness of the eraser tool.</param>
        internal void EraseInk(Annotation annotation, PointF touchPoint, float eraserThickness)
        {
            // The view bound to the annotation is found by comparing BoundingBox and
            // PointsCollection with ==.
            foreach (var child in Children)
            {
                if (child is InkDrawableView view && view as IAnnotationView != null && view is InkDrawableView inkView)
                {
                    if (CanEraseInkView(inkView) && ((IAnnotationView)view).Annotation.BoundingBox == annotation.BoundingBox)
                    {
                        // The touch point is converted from page units to view units before the
                        // erase.
                        var scaledX = (float)(touchPoint.X * PageSizeMultiplier);
                        var scaledY = (float)(touchPoint.Y * PageSizeMultiplier);
                        PointF scaledTouchPoint = new PointF(scaledX, scaledY);

                        if (annotation is InkAnnotation inkAnnotation && ((IAnnotationView)view).Annotation is InkAnnotation inkOfView)
                        {
                            if (inkAnnotation.PointsCollection == inkOfView.PointsCollection)
                            {
                                var points = EraseInkPoints(scaledTouchPoint, inkView, eraserThickness);
                                // The points left after erasing replace the annotation's
                                // PointsCollection.
                                inkAnnotation.PointsCollection = points;
                            }
                        }
                    }
                }
            }
        }
    }
}
