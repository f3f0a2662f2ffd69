/*
 * Shows a free-text annotation on its page in one of two modes. In the first, the annotation's
 * existing rendered appearance is added as a child view. In the second, an editable view is built:
 * an outer Border carries the stroke, margin and rotation, an inner Border carries the fill, and
 * inside that sits either a focused Editor or a Label. When the Editor completes, its text is
 * written back to the annotation and the Editor is replaced by a Label. Font sizes, stroke widths
 * and margins are multiplied by PageSizeMultiplier, and also by the viewport zoom factor when that
 * factor is above 1. The auto-resize helpers measure the text and trim the bounds so they stay
 * inside the page.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System.ComponentModel;
using Syncfusion.Maui.Core.Annotations;
using Size = Microsoft.Maui.Graphics.Size;
using Color = Microsoft.Maui.Graphics.Color;
using System.Collections.Generic;
using Microsoft.Maui.Media;

namespace Syncfusion.Maui.PdfViewer
{
    internal class FreeTextAnnotationView : FreeTextView, IAnnotationView
    {
        /// <summary>
        /// Same object as Annotation, assigned once in the constructor and kept typed as
        /// FreeTextAnnotation.
        /// </summary>
        private readonly FreeTextAnnotation freeText;

        /// <summary>
        /// Label shown inside the frame when the annotation is not being typed into.
        /// </summary>
        private Label? freeTextLabel;

        /// <summary>
        /// Outer border that carries the stroke, the selection margin and the rotation, so
        /// everything nested in it rotates with it.
        /// </summary>
        private Border? border;

        /// <summary>
        /// Inner border filled with the annotation's FillColor; its content is the Editor or the
        /// Label.
        /// </summary>
        private Border? frame;


        /// <summary>
        /// Falls back to AnnotationConstants.ZoomFactor only when no viewport manager is set.
        /// </summary>
        private double viewPortZoomFactor
        {
            get
            {
                if (viewportManager == null)
                {
                    return AnnotationConstants.ZoomFactor;
                }
                else
                {
                    return viewportManager!.ZoomFactor;
                }
            }
        }
        private ViewportManager? viewportManager;

        private AnnotationSettings? annotationSettings;

        /// <summary>
        /// Appearance view taken from the annotation; SetFreeTextEditView removes it when switching
        /// to the edit view.
        /// </summary>
        private View ?existingFreeTextRenderView;

        /// <summary>
        /// Becomes true once the edit view is built; it stays false when the constructor takes the
        /// appearance path.
        /// </summary>
        internal bool IsEditViewAdded = false;

        /// <summary>
        /// Gets the freeTextAnnotation.
        /// </summary>

        public Annotation Annotation { get; set; }

        /// <summary>
        /// Gets the freeTextAnnotation selector color.
        /// </summary>
        internal override Color SelectorColor
        {
            get
            {
                // With no settings the selector is transparent; otherwise locked annotations get
                // LockedColor.
                if (annotationSettings != null)
                {
                    if (annotationSettings.CanEdit(this.Annotation))
                    {
                        return annotationSettings.Selector.Color;
                    }
                    else
                    {
                        return annotationSettings.Selector.LockedColor;
                    }
                }
                else
                {
                    return Colors.Transparent;
                }
            }
        }

        /// <summary>
        /// Gets the opacity value of the FreeText annotation 
        /// </summary>
        internal override float Opacity { get { return this.Annotation.Opacity; } }

        internal override int OriginalZIndex { get { return this.Annotation.ZOrder; } }


        /// <summary>
        /// Methods here use this value only when it is above 1, so zooming out never shrinks text
        /// or borders. At zoom 2 a 12-pt font with multiplier 1.5 becomes 36; at zoom 0.5 it stays
        /// 18.
        /// </summary>
        internal override float OriginalScale
        {
            get
            {
                return (float)viewPortZoomFactor;
            }
        }

        /// <summary>
        /// Copied from the viewport manager in the constructor and not refreshed afterward.
        /// </summary>
        internal double PageSizeMultiplier { get; set; } = 1;

        internal FreeTextAnnotationView(FreeTextAnnotation freeTextAnnotation, AnnotationSettings annotationSettings, ViewportManager manager) : base()
        {
            // A top-left anchor makes scaling of this view pivot at its origin.
            this.AnchorX = 0;
            this.AnchorY = 0;
            viewportManager = manager;
            PageSizeMultiplier = viewportManager.PageSizeMultiplier;
            freeText = freeTextAnnotation;
            // Annotation must be assigned before SetAutomationId, which reads its runtime type.
            this.Annotation = freeTextAnnotation;
            SetAutomationId();
            this.annotationSettings = annotationSettings;

            // Called before the test below, which reads AppearanceImageStream.
            freeTextAnnotation.GetExistingAnnotationImage();
            // Annotations rotated by 90 or 270 degrees always get the edit view, because only
            // AddRotatedFreeTextAnnotation swaps width and height for them.
            if(freeTextAnnotation.AppearanceImageStream!=null && !freeTextAnnotation.IsEditedFromAppearance && freeTextAnnotation.FreeTextRotation != 90 && freeTextAnnotation.FreeTextRotation != 270)
            {
                CreateExistingFreeTextView();
                // Returning here leaves IsEditViewAdded false; SetFreeTextEditView can switch to
                // the edit view later.
                return;
            }
            SetFreeTextEditView();
            IsEditViewAdded = true;

        }

        private void CreateExistingFreeTextView()
        {
            freeText.SetView();
            double scale = 1;
            if (OriginalScale > 1)
            {
                scale = viewPortZoomFactor;
            }
            else
            {
                scale = 1;
            }
            if (freeText.RenderedView != null)
            {
                existingFreeTextRenderView = freeText.RenderedView;
            }
            if (existingFreeTextRenderView != null)
            {
                // Uses the same margin as InitializeBorder, so the appearance view and the edit
                // view sit at the same offset.
                Thickness selectionBorderMargin = (Thickness)((AnnotationConstants.SelectionBorderMargin - AnnotationConstants.SelectionBorderThickness) * scale);
                existingFreeTextRenderView.Opacity = this.Annotation.Opacity;
                existingFreeTextRenderView.Margin = selectionBorderMargin;
                this.Children.Add(existingFreeTextRenderView); 
            }
        }

        /// <summary>
        /// Switches to the edit view. Setting IsEditedFromAppearance stops later constructions from
        /// taking the appearance path again.
        /// </summary>
        internal void SetFreeTextEditView()
        {
            if (existingFreeTextRenderView != null && this.Children.Contains(existingFreeTextRenderView))
            {
                this.Children.Remove(existingFreeTextRenderView);
            }
            CreateFreeTextAnnotation();
            freeText.DisposeExistingAnnotationView();
            IsEditViewAdded = true;
         freeText.IsEditedFromAppearance = true;

        }
        private void CreateFreeTextAnnotation()
        {
            FreeTextAnnotation? freeTextAnnotation = this.Annotation as FreeTextAnnotation;
            if (freeTextAnnotation == null)
            {
                return;
            }
            // The label, border and frame are all created before the branch, because both branches
            // nest these views.
            freeTextLabel = GetLabel(freeTextAnnotation.Text, freeTextAnnotation.FontSize * PageSizeMultiplier, "Helvetica", this.Annotation.Color);
            InitializeBorder(freeTextAnnotation);
            InitializeFrame();
            // A newly added annotation that has not yet been turned into a label opens straight
            // into an Editor; every other case shows a Label.
            if (freeTextAnnotation.IsNewlyAdded && !freeTextAnnotation.IsChangedToLabel)
            {
                CreateEditorForEditMode();
            }
            else
            {
                AddRotatedFreeTextAnnotation(freeTextAnnotation);
            }
        }

        /// <summary>
        /// Get Free Text Label
        /// </summary>
        internal Label GetLabel(string text, double fontSize, string fontFamily, Color textColor)
        {
            double scale = 1;
            if (OriginalScale > 1)
            {
                scale = viewPortZoomFactor;
            }
            else
            {
                scale = 1;
            }
            // Because this view's Annotation is normally a FreeTextAnnotation, the font size is
            // taken from the annotation (FontSize × PageSizeMultiplier × scale) and the fontSize
            // argument is used only otherwise. For example, 12 × 1.5 × 2 = 36.
            FreeTextAnnotation? freeText = null;
            if (this is FreeTextAnnotationView views)
            {
                if (views.Annotation is FreeTextAnnotation texts)
                {
                    freeText = texts;
                }
            }
            return new Label
            {
                Text = text,
                TextColor = textColor,
                LineBreakMode = LineBreakMode.WordWrap,
                FontSize = freeText != null ? freeText.FontSize * PageSizeMultiplier * scale : fontSize * scale ,
                FontFamily = fontFamily,
                VerticalTextAlignment = TextAlignment.Start
            };
        }

        /// <summary>
        /// Initializes Border.
        /// </summary>
        /// <param name="freeTextAnnotation">Represents the freeTextAnnotation.</param>
        private void InitializeBorder(FreeTextAnnotation freeTextAnnotation)
        {
            double scale = 1;
            if (OriginalScale > 1)
            {
                scale = viewPortZoomFactor;
            }
            else
            {
                scale = 1;
            }
            Thickness selectionBorderMargin = (Thickness)((AnnotationConstants.SelectionBorderMargin - AnnotationConstants.SelectionBorderThickness) * scale);
            // The stroke width scales like the font, so 2 × 1.5 at zoom 2 gives 6. The rotation is
            // set here so the frame and label inherit it.
            var borders = new Border
            {
                Padding = 0.0,
                Stroke = freeTextAnnotation.BorderColor,
                Opacity= this.Annotation.Opacity,
                StrokeThickness = freeTextAnnotation.BorderWidth * PageSizeMultiplier * scale,
                Margin = selectionBorderMargin,
                Rotation = freeTextAnnotation.FreeTextRotation
            };
            border = borders;
        }

        /// <summary>
        /// Gets the new frame based on the freeTextAnnotation background color.
        /// </summary>
        /// <returns>A Border object with specified properties.</returns>
        private Border GetNewFrame()
        {
            // Stroke and background are both the fill color and the corners are square, so the
            // frame draws as one solid block.
            var frameColor = new Border()
            {
                Stroke = this.Annotation.FillColor,
                BackgroundColor = this.Annotation.FillColor,
                HorizontalOptions = LayoutOptions.Fill,
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = new CornerRadius(0)
                },
                Padding = 0.0,
            };
            return frameColor;
        }

        /// <summary>
        /// Initializes frame.
        /// </summary>
        private void InitializeFrame()
        {
            frame = GetNewFrame();
        }

        /// <summary>
        /// Adds rotatedfreeTextAnnotation.
        /// </summary>
        /// <param name="freeTextAnnotation">Represents the freeTextAnnotation.</param>
        private void AddRotatedFreeTextAnnotation(FreeTextAnnotation freeTextAnnotation)
        {
            // Nests the label in the frame and the frame in the border, then adds the border to
            // this view.
            if (border != null && frame != null)
            {
                border.Content = frame;
                frame.Content = freeTextLabel;

                // For quarter turns the border is laid out with width and height swapped and
                // offset so that its center matches the unrotated box. For a 100×40 box
                // (multiplier 1, margin ignored): moveX = 30 and moveY = −30, giving a 40×100 rect
                // whose center (50,20) equals the box's center.
                if (freeTextAnnotation.FreeTextRotation == 90 || freeTextAnnotation.FreeTextRotation == 270)
                {
                    double moveX = 0, moveY = 0, height = 0, width = 0;

                    if (freeTextAnnotation.BoundingBox.Width > freeTextAnnotation.BoundingBox.Height)
                    {
                        moveX = (freeTextAnnotation.BoundingBox.Width - freeTextAnnotation.BoundingBox.Height) / 2;
                        moveY = -(freeTextAnnotation.BoundingBox.Width - freeTextAnnotation.BoundingBox.Height) / 2;
                    }
                    else
                    {
                        moveX = -(freeTextAnnotation.BoundingBox.Height - freeTextAnnotation.BoundingBox.Width) / 2;
                        moveY = (freeTextAnnotation.BoundingBox.Height - freeTextAnnotation.BoundingBox.Width) / 2;
                    }

                    if (freeTextAnnotation.FreeTextRotation == 90 || freeTextAnnotation.FreeTextRotation == 270)
                    {
                        var negativeMargin = -AnnotationConstants.SelectionBorderMargin;
                        // Subtracting twice the negated margin adds the selection margin on both
                        // sides.
                        height = freeTextAnnotation.BoundingBox.Width * PageSizeMultiplier - 2 * negativeMargin;
                        width = freeTextAnnotation.BoundingBox.Height * PageSizeMultiplier - 2 * negativeMargin;
                        this.Children.Add(border);
                        AbsoluteLayout.SetLayoutBounds(border, new Rect(moveX * PageSizeMultiplier, moveY * PageSizeMultiplier, width, height));
                    }
                }
                else
                {
                    // Unrotated annotations, and those at other angles, are added without explicit
                    // layout bounds.
                    this.Children.Add(border);
                }
            }
        }

        /// <summary>
        /// Handles the editor completed event and update free text.
        /// </summary>
        /// <param name="sender">Represents the sender object</param>
        /// <param name="e">Represents the event args</param>
        private void FreeTextEditor_Completed(object? sender, EventArgs e)
        {
            // Editing mode is left on the parent container first, and only when it still has an
            // active free text.
            if (this.Parent is AnnotationContainerExt annotationLayer)
            {
                if (annotationLayer.ActiveFreeText != null)
                {
                    annotationLayer.DisableEditingMode(this);
                    annotationLayer.ActiveFreeText = null;
                }
            }

            if (border != null && freeText != null)
            {
                if (border.Content is Border textEditor)
                {
                    if (textEditor.Content is Editor textView)
                    {
                        // IsChangedToLabel makes a later CreateFreeTextAnnotation build a Label
                        // instead of an Editor.
                        freeText.IsChangedToLabel = true;
                        freeText.IsAutoResizeRequired = true;
                        freeText.SetText(textView.Text);
                        double scale = 1;
                        if (OriginalScale > 1)
                        {
                            scale = viewPortZoomFactor!;
                        }
                        else
                        {
                            scale = 1;
                        }
                        // The editor font is divided by the zoom scale to give an unscaled size;
                        // GetLabel reapplies scaling.
                        Label label = this.GetLabel(textView.Text, textView.FontSize / scale, textView.FontFamily, textView.TextColor);
                        var newText = CreateFrameForLabel(label, textEditor);
                        border.Padding = 0.0;
                        border.Content = newText;
                        // Unsubscribing stops this handler from running again for this editor.
                        textView.Completed -= this.FreeTextEditor_Completed;
                    }
                }
            }
        }

        internal void SetBoundsSilently(Rect bounds)
        {
            this.Annotation.SetBounds(bounds);
        }

        /// <summary>
        /// Gets the constraint text bounds.
        /// </summary>
        internal Rect GetConstraintTextBounds(View textView)
        {
            // The page rect comes from PagesBoundsInfo at PageNumber − 1, so page numbers are
            // 1-based; an empty rect is used when it is unavailable.
            Rect bounds = GetBoundsForAutoResize(textView);
            var pageBounds = viewportManager?.PagesBoundsInfo?[freeText.PageNumber - 1] ?? default(Rect);
            // Page size is divided by the multiplier so it is in the same units as the annotation
            // bounds.
            double pageWidth = (pageBounds.Width / PageSizeMultiplier);
            double pageHeight = (pageBounds.Height / PageSizeMultiplier);

            var constraintBounds = bounds;
            // Only the bottom and right edges are trimmed; X and Y are kept. For a page 1188 high
            // with multiplier 1.5 (792 units), a box with Y 780 and height 30 has its height cut
            // by 18 to 12.
            if (constraintBounds.Bottom > pageHeight)
            {
                constraintBounds.Height -= constraintBounds.Bottom - pageHeight;
            }

            if (constraintBounds.Right > pageWidth)
            {
                constraintBounds.Width -= constraintBounds.Right - pageWidth;
            }

            return constraintBounds;
        }

        /// <summary>
        /// Creates frame.
        /// </summary>
        private Border CreateFrameForLabel(Label label, Border frame)
        {
            frame.Content = label;
            frame.StrokeShape = new RoundRectangle
            {
                CornerRadius = new CornerRadius(0)
            };
            frame.Padding = 0.0;
            frame.HorizontalOptions = LayoutOptions.Fill;
            frame.Stroke = frame.BackgroundColor;
            return frame;
        }

        /// <summary>
        /// Applies the same bottom and right trimming as GetConstraintTextBounds, then stores the
        /// result as the annotation's bounds and marks it as a label.
        /// </summary>
        internal void AutoResizeFreeText(Rect pageBounds, Rect textBounds)
        {
            double pageWidth = pageBounds.Width / PageSizeMultiplier;
            double pageHeight = pageBounds.Height / PageSizeMultiplier;
            // Adjust the textBounds, if it is placed outside the page bounds;
            Rect constraintFreeTextBounds = textBounds;
            if (constraintFreeTextBounds.Bottom > pageHeight)
            {
                constraintFreeTextBounds.Height -= constraintFreeTextBounds.Bottom - pageHeight;
            }

            if (constraintFreeTextBounds.Right > pageWidth)
            {
                constraintFreeTextBounds.Width -= constraintFreeTextBounds.Right - pageWidth;
            }
            this.freeText.Bounds = constraintFreeTextBounds;
            this.freeText.IsChangedToLabel = true;
        }

        /// <summary>
        /// Keeps the annotation's X, Y and width and derives only the height. Returns Rect.Zero
        /// before the border exists, and measures only when given a Label; otherwise the height
        /// comes from the padding alone.
        /// </summary>
        internal Rect GetBoundsForAutoResize(View editor)
        {
            if (border != null)
            {
                var textBounds = new Rect();
                double scale = 1;
                if (OriginalScale > 1)
                {
                    scale = viewPortZoomFactor;
                }
                else
                {
                    scale = 1;
                }

                Size measureSize = new Size();
                double textViewHeight = 0, textViewWidth = 0;
                Label? measureLabel = editor as Label;
                if (measureLabel != null)
                {
                    if (this is FreeTextAnnotationView freeTextRenderView)
                    {
                        if (freeTextRenderView.Annotation is FreeTextAnnotation textanno)
                        {
                            measureLabel.FontSize = textanno.FontSize;
                            // Measures at the unscaled font size against the annotation's width,
                            // then sets the label's font to the scaled size. The caller's label
                            // keeps that scaled font afterward.
                            measureSize = measureLabel.Measure(textanno.Bounds.Width, double.PositiveInfinity);

                            measureLabel.FontSize = measureLabel.FontSize * (PageSizeMultiplier * scale);

                            textViewHeight = measureSize.Height;
                            textViewWidth = measureSize.Width;
                        }
                    }
                }

                double height = textViewHeight;
                double width = textViewWidth;

                // Text measured wider than the bounds is treated as wrapping: a measured width of
                // 150 in 100-wide bounds gives a divisor of 1.5.
                double divisor = 1;
                if (width > freeText.Bounds.Width)
                {
                    divisor = width / freeText.Bounds.Width;
                }

                double framePadding = (AnnotationConstants.SelectionBorderMargin) * scale;

                textBounds.Width = freeText.Bounds.Width;
                // For a measured height of 20 and a divisor of 1.5, the height is (20 + padding) ×
                // 1.5, and never less than 28.
                textBounds.Height = (height + framePadding) * divisor > 28 ? (height + framePadding) * divisor : 28;
                textBounds.X = freeText.Bounds.X;
                textBounds.Y = freeText.Bounds.Y;
                return textBounds;
            }
            return Rect.Zero;
        }

        /// <summary>
        /// Creates a new Editor for displaying an existing FreeTextAnnotation in Edit mode.
        /// </summary>
        private void CreateEditorForEditMode()
        {
            FreeTextAnnotation? freeText = this.Annotation as FreeTextAnnotation;
            // Runs only after InitializeBorder and InitializeFrame have set border and frame.
            if (freeText != null && border != null && frame!= null)
            {
                double scale = 1;
                if (OriginalScale > 1)
                {
                    scale = viewPortZoomFactor;
                }
                else
                {
                    scale = 1;
                }
                CustomizedEditor textView = new CustomizedEditor();
                // Negative padding pulls the editor out toward the frame's edges.
                frame.Padding = new Thickness(-3, -3, -1, -4);
                textView.Text = freeText.Text;
                textView.TextColor = this.Annotation.Color;
                textView.HorizontalOptions = LayoutOptions.Fill;
                textView.VerticalOptions = LayoutOptions.Fill;
                textView.FontSize = freeText.FontSize * PageSizeMultiplier * scale;
                textView.FontFamily = "Helvetica";
                // The Editor grows as text is typed.
                textView.AutoSize = EditorAutoSizeOption.TextChanges;
                textView.ParentChanged += FreeTextEditor_ParentChanged;
                textView.Completed += new EventHandler(FreeTextEditor_Completed);
                frame.Stroke = freeText.FillColor;
                textView.Background = freeText.FillColor;
                frame.Content = textView;
                border.Content = frame;
                // Focus is requested only after the border is added to this view.
                this.Children.Add(border);
                textView.Focus();
            }
        }

        /// <summary>
        /// Refocuses the editor 30 ms after its parent changes, but only if it still has a parent.
        /// Being async void, any exception here is not returned to a caller.
        /// </summary>
        private async void FreeTextEditor_ParentChanged(object? sender, System.EventArgs e)
        {
            await Task.Delay(30);
            var textediter = sender as Editor;
            if (textediter != null && textediter.Parent != null)
            {
                textediter?.Focus();
            }
        }

        /// <summary>
        /// Sets the automation id of the freeText render view
        /// </summary>
        public void SetAutomationId()
        {
            // Set only when empty. The namespace prefix is stripped from the type name, so a
            // FreeTextAnnotation yields "FreeTextAnnotation".
            if (string.IsNullOrEmpty(this.AutomationId))
            {
                this.AutomationId = this.Annotation.GetType().ToString().Replace("Syncfusion.Maui.PdfViewer.", string.Empty);
            }
        }

    }
}
