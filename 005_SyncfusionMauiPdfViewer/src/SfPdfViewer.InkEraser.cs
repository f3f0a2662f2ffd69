/*
 * Implements the ink eraser's touch handling. A round eraser pointer follows the finger or stylus,
 * and while the pointer is pressed it erases points from non-signature ink annotations under it.
 * On press, the ink annotations of the touched page are backed up into BackUpAnnotations and the
 * touch point is stored in LastTouchPoint. On release, M_panZoomListener_OnTouch compares the
 * page's ink annotations with those backups to find the changed ones. It raises edit or removal
 * handling for each changed annotation and registers a single InkErasedCommand with the change
 * tracker. The release step depends on the press step having filled the backups and
 * LastTouchPoint.
 */
#pragma warning disable CS0618
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Themes;
using static Microsoft.Maui.Controls.AbsoluteLayout;
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Represents the SfPdfViewer.
    /// </summary>
    public partial class SfPdfViewer : SfView, IThemeElement, ITouchListener
    {
        /// <summary>
        /// Handles touch events for the SfPdfViewer.
        /// </summary>
        void ITouchListener.OnTouch(PointerEventArgs e)

        {
            // Set to false when the viewer accepts only stylus ink and the pointer is not a
            // stylus. The erase block below is then skipped, and only the pointer position is
            // updated.
            bool isDrawable = true;
            Point point = Point.Zero;
            // Without a toolbar grid, point stays at Point.Zero, so every later conversion works
            // on the origin.
            if (ToolbarGridView != null)
            {
                // Moves the touch into the content area by subtracting the heights of the first
                // two toolbar rows. For example, a touch at Y 300 with rows of 56 and 48 gives a Y
                // of 196.
                point = new Point(e.TouchPoint.X, e.TouchPoint.Y - ToolbarGridView.RowDefinitions[0].Height.Value - ToolbarGridView.RowDefinitions[1].Height.Value);
            }
            // In stylus-only mode a finger or mouse can still move the eraser pointer, but it
            // never erases, and it clears any pressed state left over from a stylus.
            if (AnnotationSettings.Ink.TouchScreenInputMode == TouchScreenInputMode.Stylus && e.PointerDeviceType != PointerDeviceType.Stylus)
            {
                isDrawable = false;
                switch (e.Action)
                {
                    case PointerActions.Moved:
                        if (eraserPointer != null)
                        {
                            // Hides the pointer when it is within a quarter of its own height from
                            // the top of the content area. With a pointer 20 high, it is hidden
                            // for Y below 5.
                            if (point.Y < eraserPointer.Bounds.Height / 4)
                            {
                                eraserPointer.IsVisible = false;
                            }
                            else
                            {
                                eraserPointer.IsVisible = true;
                            }
                            // Centers a square with the eraser thickness on the touch. With
                            // thickness 20 at (100, 200), the bounds are x 90, y 190, 20 by 20.
                            float x = (float)point.X - (float)AnnotationSettings.InkEraser.Thickness / 2;
                            float y = (float)point.Y - (float)AnnotationSettings.InkEraser.Thickness / 2;
                            float width = AnnotationSettings.InkEraser.Thickness;
                            float height = AnnotationSettings.InkEraser.Thickness;
                            SetLayoutBounds(eraserPointer, new RectF(x, y, width, height));
                            // A non-stylus move always cancels erasing, so a later stylus move
                            // does not erase unless it is pressed again.
                            eraserPressed = false;
                        }
                        break;
                    case PointerActions.Released:
                        eraserPressed = false;
                        break;
                }
            }
            if (eraserPointer != null && isDrawable == true)
            {
                switch (e.Action)
                {
                    // Pressed starts an erase stroke: it backs up the ink on the touched page and
                    // then erases at the first point.
                    case PointerActions.Pressed:
                        eraserPressed = true;
                        if (eraserPointer != null)
                        {
                            if (ScrollView != null)
                            {
                                // The scroll view stays marked as scrolling until the release
                                // handler in M_panZoomListener_OnTouch sets it back to false.
                                ScrollView.IsScrolling = true;
                            }
                            if (m_viewportManager != null)
                            {
                                int pageNumber = ConversionUtil.GetPageNumberFromClientPoint(point, m_viewportManager, PageLayoutMode);
                                // The release finalizes the page whose inks are backed up here.
                                LastTouchPoint = point;

                                // Collects every ink annotation on the page, in Annotations order.
                                // The release handler pairs each current annotation with its
                                // backup by this same filter and order.
                                List<Annotation> annotation = Annotations!.Where(x => x is InkAnnotation && x.PageNumber == pageNumber).ToList();

                                foreach (var item in annotation)
                                {
                                    // The backup holds the current PointsCollection reference. The
                                    // release handler detects a change when an annotation's
                                    // PointsCollection is no longer the same reference as its
                                    // backup's.
                                    var backupInkAnnotation = ((InkAnnotation)item).PointsCollection;
                                    InkAnnotation backUpAnnotation = new InkAnnotation(backupInkAnnotation!, pageNumber);
                                    BackUpAnnotations!.Add(backUpAnnotation);
                                }
                                PointF pagePoint = new PointF();

                                if (ScrollView != null && DocumentView != null && m_viewportManager != null && m_documentManager != null)
                                {
                                    // Converts the client point into page coordinates, which are
                                    // the coordinates annotation bounds use. If any manager or
                                    // view is null, pagePoint stays at the origin.
                                    pagePoint = ConversionUtil.ConvertClientPointToPagePoint(point, pageNumber, ScrollView.ContentSize, DocumentView.Height, m_viewportManager, m_documentManager.PageSizeMultiplier, PageLayoutMode);
                                }
                                // In single page layout the point is converted again against the
                                // current page's own scroll view, using PageNumber rather than the
                                // page found from the point.
                                if (PageLayoutMode == PageLayoutMode.Single)
                                {
                                    SinglePageScrollView? singlePageScrollView = GetCurrentSinglePageView(PageNumber);
                                    if (singlePageScrollView != null && singlePageScrollView.Content != null && m_viewportManager != null && m_documentManager != null)
                                    {
                                        pagePoint = ConversionUtil.ConvertClientPointToPagePoint(point, PageNumber, singlePageScrollView.ContentSize, singlePageScrollView.Content.Height, m_viewportManager, m_documentManager.PageSizeMultiplier, PageLayoutMode);
                                    }
                                }
                                // Hit-tests by bounding box only. Whether any ink points lie under
                                // the eraser is left to EraseInkPoints, which also receives the
                                // eraser thickness.
                                List<Annotation>? annotations = Annotations!.Where(x => x.PageNumber == pageNumber && x.Bounds.Contains(pagePoint)).ToList();
                                if (annotations.Count > 0)
                                {
                                    foreach (var item in annotations)
                                    {
                                        // Signature ink is never erased. Other annotation types
                                        // inside the bounds are ignored.
                                        if (item is InkAnnotation && !((InkAnnotation)item).IsSignature)
                                        {
                                            // Continuous layout erases through DocumentView, while
                                            // single layout erases through
                                            // SinglePageViewContainer.
                                            if (PageLayoutMode == PageLayoutMode.Continuous)
                                            {
                                                DocumentView?.EraseInkPoints(item, pagePoint, eraserPointer.Thickness);
                                            }
                                            else
                                            {
                                                SinglePageViewContainer?.EraseInkPoints(item, pagePoint, eraserPointer.Thickness);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case PointerActions.Moved:
                        // Here the pointer is repositioned the same way as in the stylus-only
                        // branch, but eraserPressed is left unchanged.
                        if (point.Y < eraserPointer.Bounds.Height / 4)
                        {
                            eraserPointer.IsVisible = false;
                        }
                        else
                        {
                            eraserPointer.IsVisible = true;
                        }
                        float x1 = (float)point.X - (float)AnnotationSettings.InkEraser.Thickness / 2;
                        float y1 = (float)point.Y - (float)AnnotationSettings.InkEraser.Thickness / 2;
                        float width1 = AnnotationSettings.InkEraser.Thickness;
                        float height1 = AnnotationSettings.InkEraser.Thickness;
                        SetLayoutBounds(eraserPointer, new RectF(x1, y1, width1, height1));
                        // Moves erase only after a press in this same handler, and only when all
                        // views and managers exist.
                        if (eraserPressed && DocumentView != null && ScrollView != null && m_viewportManager != null && m_documentManager != null)
                        {
                            int pageNumber = ConversionUtil.GetPageNumberFromClientPoint(point, m_viewportManager, PageLayoutMode);
                            PointF pagePoint = ConversionUtil.ConvertClientPointToPagePoint(point, pageNumber, ScrollView.ContentSize, DocumentView.Height, m_viewportManager, m_documentManager.PageSizeMultiplier, PageLayoutMode);
                            if (this.PageLayoutMode == PageLayoutMode.Single)
                            {
                                // In single page layout, both the page filter and the conversion
                                // use the current PageNumber instead of the page computed from the
                                // point.
                                pageNumber = PageNumber;
                                SinglePageScrollView? singlePageScrollView = GetCurrentSinglePageView(PageNumber);
                                if (singlePageScrollView != null && singlePageScrollView.Content != null && m_viewportManager != null)
                                {
                                    pagePoint = ConversionUtil.ConvertClientPointToPagePoint((PointF)point, pageNumber, singlePageScrollView.ContentSize, singlePageScrollView.Content.Height, m_viewportManager, m_documentManager.PageSizeMultiplier, PageLayoutMode);
                                }
                            }
                            List<Annotation> annotations = Annotations.Where(x => x.PageNumber == pageNumber && x.Bounds.Contains(pagePoint)).ToList();
                            if (annotations.Count > 0)
                            {
                                foreach (var annotation in annotations)
                                {
                                    if (annotation is InkAnnotation && !((InkAnnotation)annotation).IsSignature)
                                    {
                                        if (PageLayoutMode == PageLayoutMode.Continuous)
                                        {
                                            DocumentView?.EraseInkPoints(annotation, pagePoint, eraserPointer.Thickness);
                                        }
                                        else
                                        {
                                            SinglePageViewContainer?.EraseInkPoints(annotation, pagePoint, eraserPointer.Thickness);
                                        }
                                        // LastTouchPoint is updated only when a non-signature ink
                                        // annotation was hit, so the release handler uses the last
                                        // point that actually erased.
                                        LastTouchPoint = point;
                                    }
                                }
                            }
                        }
                        break;
                    case PointerActions.Released:
                        // Releasing only ends erasing here. Restoring scrolling, recording undo
                        // and clearing backups happen in M_panZoomListener_OnTouch.
                        eraserPressed = false;
                        break;
                }

            }
        }

        /// <summary>
        /// Completes an erase stroke on release: it finds the ink annotations changed since the
        /// press, removes emptied ones, reports edited ones and records one undoable change for the
        /// stroke.
        /// </summary>
        private void M_panZoomListener_OnTouch(object? sender, PointerEventArgs e)
        {
            bool isDrawable = true;
            if (AnnotationSettings.Ink.TouchScreenInputMode == TouchScreenInputMode.Stylus && e.PointerDeviceType != PointerDeviceType.Stylus)
            {
                isDrawable = false;
                // A non-stylus pointer in stylus-only mode clears the pressed state and skips the
                // completion step, so the backups are left in place.
                eraserPressed = false;
            }
            if (AnnotationMode == AnnotationMode.InkEraser && isDrawable && e.Action == PointerActions.Released && m_viewportManager != null)
            {
                eraserPressed = false;
                if (ScrollView != null)
                {
                    ScrollView.IsScrolling = false;
                }
                // The page comes from LastTouchPoint, not from the release position, so the
                // comparison uses the page whose inks were backed up.
                int pageNumber = ConversionUtil.GetPageNumberFromClientPoint(LastTouchPoint, m_viewportManager!, PageLayoutMode);
                List<Annotation> currentAnnotations = Annotations!.Where(x => x is InkAnnotation && x.PageNumber == pageNumber).ToList();
                var tempIndex = 0;
                List<InkAnnotation> annotations = new List<InkAnnotation>();
                List<List<List<float>>> OldPointsCollection = new List<List<List<float>>>();
                List<List<List<float>>> NewPointsCollection = new List<List<List<float>>>();
                // tempIndex pairs the nth current ink annotation with the nth backup. Annotations
                // beyond the backup count are skipped.
                foreach (var annotation in currentAnnotations)
                {
                    if (BackUpAnnotations != null && BackUpAnnotations.Count > 0 && tempIndex < BackUpAnnotations.Count)
                    {
                        // This is a reference comparison. An annotation counts as changed only if
                        // its PointsCollection was replaced with a different list object.
                        if (((InkAnnotation)annotation).PointsCollection != BackUpAnnotations[tempIndex].PointsCollection)
                        {
                            annotations.Add((InkAnnotation)annotation);
                            OldPointsCollection.Add(BackUpAnnotations[tempIndex].PointsCollection!);
                            NewPointsCollection.Add(((InkAnnotation)annotation).PointsCollection!);
                            // An annotation whose strokes were all erased is removed instead of
                            // reported as edited.
                            if (((InkAnnotation)annotation).PointsCollection!.Count == 0)
                            {
                                this.RemoveErasedInkAnnotation(annotation);
                            }
                            else
                            {
                                AnnotationEventArgs args = new AnnotationEventArgs(annotation);
                                AnnotationEdited?.Invoke(this, args);
                            }
                        }
                    }
                    tempIndex++;
                }
                // All annotations changed in one stroke go into a single InkErasedCommand holding
                // the old and new point lists, together with the add and remove callbacks it uses.
                if (annotations.Count > 0)
                {
                    CheckChangeTrackerReady();
                    InkErasedCommand command = new InkErasedCommand(annotations, OldPointsCollection, NewPointsCollection, AddEraseredInkAnnotion, RemoveErasedInkAnnotation);
                    changeTracker?.RegisterChange(command);
                }
                // Clearing the backups means the next press starts a fresh snapshot.
                BackUpAnnotations?.Clear();
            }
        }
    }
}
