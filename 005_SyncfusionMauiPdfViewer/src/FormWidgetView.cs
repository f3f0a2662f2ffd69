/*
 * Draws one form field widget as a view placed above page content, and keeps its background,
 * visibility and border in step with the widget and its field. The constructor subscribes to
 * PropertyChanged on both the widget and its field. Field changes go through the virtual
 * OnFieldPropertyChanged so subclasses can react, and widget changes trigger a redraw. OnDraw
 * strokes a rectangular border for every widget except radio buttons. GetSemanticsNodesCore builds
 * a single accessibility node, cached until the size or zoom changes, using the zoom from the
 * manager passed to AssignViewportManager. Dispose removes both subscriptions.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Graphics.Internals;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Base view that renders a single form field widget on a page.
    /// </summary>
    internal class FormWidgetView : SfView
    {
        /// <summary>
        /// Zoom and size used for the cached semantics nodes; a change in either rebuilds them.
        /// </summary>
        private double previousZoomFactor;
        private List<SemanticsNode> semanticsNodes;
        private Size semanticsSize;
        private ViewportManager viewportManager;

        internal Widget Widget { get; }

        private double ZoomFactor
        {
            // Falls back to AnnotationConstants.ZoomFactor until AssignViewportManager is called,
            // and again after Dispose clears the manager.
            get
            {
                if (viewportManager == null)
                    return AnnotationConstants.ZoomFactor;
                return viewportManager.ZoomFactor;
            }
        }

        internal void AssignViewportManager(ViewportManager manager)
        {
            viewportManager = manager;
        }

        internal FormWidgetView(Widget widget)
        {
            semanticsNodes = new List<SemanticsNode>();
            semanticsSize = Size.Zero;
            Widget = widget;
            Widget.Field.PropertyChanged += Field_PropertyChanged;
            Widget.PropertyChanged += Widget_PropertyChanged;
            // A background that IsBackColorWhiteOrTransparent accepts is replaced by
            // FormConstants.DefaultBackgroundColor; the next lines restore the widget color for
            // read-only non-button fields and signed signatures.
            BackgroundColor = IsBackColorWhiteOrTransparent() ? FormConstants.DefaultBackgroundColor : Widget.BackgroundColor;

            // Read-only fields (other than buttons) and signed signatures keep their own background.
            bool isReadOnlyField = Widget.Field is not ButtonFormField && Widget.Field.ReadOnly;
            if (isReadOnlyField || (Widget.Field is SignatureFormField signatureField && signatureField.IsSigned))
                BackgroundColor = widget.BackgroundColor;

            DrawingOrder = DrawingOrder.AboveContent;
            IsVisible = !Widget.Field.IsHidden;
            AutomationId = Widget.Field.Name;
        }

        protected override List<SemanticsNode> GetSemanticsNodesCore(double width, double height)
        {
            Size size = new Size(width, height);
            double zoomFactor = ZoomFactor;
            // The cache is reused only when it is non-empty and both the size and zoom match the
            // last build, so a zoom change from 1 to 2 rebuilds it.
            if (semanticsNodes.Count != 0 && semanticsSize == size && previousZoomFactor == zoomFactor)
                return semanticsNodes;

            semanticsSize = size;
            previousZoomFactor = zoomFactor;
            semanticsNodes = new List<SemanticsNode>();
            // Bounds scale with zoom: a 100 x 20 request at zoom 1.5 gives a 150 x 30 node.
            SemanticsNode node = new SemanticsNode()
            {
                Bounds = new Rect(0d, 0d, width * zoomFactor, height * zoomFactor)
            };

            // Strips the namespace and the FormField suffix from the runtime type name, so
            // Syncfusion.Maui.PdfViewer.ListBoxFormField becomes ListBox.
            string fieldType = Widget.Field.GetType().ToString().Replace("Syncfusion.Maui.PdfViewer.", "").Replace("FormField", "");
            // A radio button widget is announced by its option value, and any other widget by its
            // field name, each followed by the type.
            if (Widget is RadioButtonWidget radioButtonWidget)
                node.Text = radioButtonWidget.Value + " " + fieldType;
            else
                node.Text = Widget.Field.Name + " " + fieldType;

            semanticsNodes.Add(node);
            return semanticsNodes;
        }

        internal bool IsBackColorWhiteOrTransparent()
        {
            // A text-less button whose back brush is not a PdfSolidBrush yields false and keeps
            // its own color; otherwise only a zero alpha yields true, so opaque white yields
            // false.
            if (Widget.Field is ButtonFormField buttonField && string.IsNullOrEmpty(buttonField.Text) && buttonField.BackBrush is not Syncfusion.Pdf.Graphics.PdfSolidBrush)
                return false;
            return Widget.BackgroundColor.Alpha == 0f;
        }

        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.PropertyName))
                OnFieldPropertyChanged(e.PropertyName);

            // Radio buttons and buttons are left out, so toggling ReadOnly never changes their
            // background; other fields switch between the widget color and the constructor's
            // default-color choice.
            if (e.PropertyName == "ReadOnly" && Widget.Field is not RadioButtonFormField && Widget.Field is not ButtonFormField)
            {
                if (Widget.Field.ReadOnly)
                {
                    BackgroundColor = Widget.BackgroundColor;
                    return;
                }
                BackgroundColor = IsBackColorWhiteOrTransparent() ? FormConstants.DefaultBackgroundColor : Widget.BackgroundColor;
            }
        }

        private void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvalidateDrawable();
            // Every widget property change copies the widget background onto non-radio, non-button
            // views, including a transparent one.
            if (Widget.Field is not RadioButtonFormField && Widget.Field is not ButtonFormField)
                BackgroundColor = Widget.BackgroundColor;

            if (e.PropertyName == "IsHidden")
                IsVisible = !Widget.Field.IsHidden;
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            base.OnDraw(canvas, dirtyRect);
            if (Widget is not RadioButtonWidget)
            {
                // Border width scales with the page: width 2 at multiplier 1.5 gives 3.
                float borderWidth = (float)(Widget.BorderWidth * Widget.Field.PageSizeMultiplier);
                // A required field with zero border width still gets a 1-unit outline, drawn in
                // red by the next step.
                borderWidth = borderWidth == 0f && Widget.Field.IsRequired ? 1f : borderWidth;
                canvas.StrokeSize = borderWidth;
                canvas.StrokeColor = Widget.Field.IsRequired ? Colors.Red : Widget.BorderColor;
                // The stroke is centered on the path, so insetting by half its width keeps it
                // inside the view: stroke 3 on a 100 x 40 view draws at (1.5, 1.5) with size 97 x
                // 37.
                canvas.DrawRectangle(borderWidth / 2f, borderWidth / 2f, (float)Width - borderWidth, (float)Height - borderWidth);
            }
        }

        internal virtual void OnFieldPropertyChanged(string propertyName)
        {
            if (propertyName == "IsHidden")
                IsVisible = !Widget.Field.IsHidden;
        }

        /// <summary>
        /// Does nothing here; subclasses override it to handle taps.
        /// </summary>
        internal virtual void OnTap(Point tapPoint)
        {
        }

        /// <summary>
        /// Undoes both constructor subscriptions and drops the manager, after which ZoomFactor
        /// falls back to the constant.
        /// </summary>
        internal void Dispose()
        {
            viewportManager = null;
            semanticsNodes.Clear();
            Widget.Field.PropertyChanged -= Field_PropertyChanged;
            Widget.PropertyChanged -= Widget_PropertyChanged;
        }
    }
}
