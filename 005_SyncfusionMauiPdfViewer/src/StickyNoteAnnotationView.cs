using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core.Annotations;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The view of a sticky note on its page: the note's icon drawn in its colour and opacity. The annotation
    /// container keeps it scaled so that the icon keeps its size on screen, and replaces the icon view when
    /// the note's icon changes.
    /// </summary>
    internal class StickyNoteAnnotationView : StickyNoteView, IAnnotationView
    {
        /// <summary>
        /// Outlines of the icons, in a 24 by 24 box.
        /// </summary>
        private static readonly Dictionary<StickyNoteIcon, string> IconPaths = new Dictionary<StickyNoteIcon, string>
        {
            { StickyNoteIcon.Note, "M4,2 H16 L20,6 V22 H4 Z M7,9 H17 V10.5 H7 Z M7,13 H17 V14.5 H7 Z M7,17 H14 V18.5 H7 Z" },
            { StickyNoteIcon.Comment, "M3,3 H21 V17 H9 L4,21 V17 H3 Z" },
            { StickyNoteIcon.Help, "M12,2 A10,10 0 1 1 11.99,2 Z M11,16 H13 V18 H11 Z M12,6 A3.5,3.5 0 0 0 8.5,9.5 H10.5 A1.5,1.5 0 1 1 12,11 H11 V14 H13 V12.8 A3.5,3.5 0 0 0 12,6 Z" },
            { StickyNoteIcon.Insert, "M12,3 L21,20 H3 Z" },
            { StickyNoteIcon.Key, "M8,4 A6,6 0 1 1 7.99,4 Z M13,10 H22 V13 H20 V16 H17 V13 H13 Z" },
            { StickyNoteIcon.NewParagraph, "M6,3 L12,12 H8 V21 H4 V12 H0 Z M14,3 H22 V6 H18 V21 H14 Z" },
            { StickyNoteIcon.Paragraph, "M10,3 H20 V6 H18 V21 H15 V6 H14 V21 H11 V13 A5,5 0 0 1 10,3 Z" },
        };

        /// <summary>
        /// Initializes the view of the given sticky note; the settings decide whether it can be edited, which the
        /// annotation container checks when it is selected.
        /// </summary>
        internal StickyNoteAnnotationView(StickyNoteAnnotation stickyNoteAnnotation, AnnotationSettings? annotationSettings)
        {
            Annotation = stickyNoteAnnotation;
            SetAutomationId();
            Children.Add(GetStickyNoteView(stickyNoteAnnotation));
        }

        /// <summary>
        /// Gets or sets the sticky note shown.
        /// </summary>
        public Annotation Annotation { get; set; }

        /// <summary>
        /// Gets the viewport whose zoom the view follows.
        /// </summary>
        internal ViewportManager? ViewportManager { get; private set; }

        /// <summary>
        /// Gives the view the viewport whose zoom it follows.
        /// </summary>
        internal void AssignViewportManager(ViewportManager? manager)
        {
            ViewportManager = manager;
        }

        /// <summary>
        /// Makes the icon view of the note: a grid, at the note's opacity, holding the icon's outline filled with the note's colour.
        /// </summary>
        internal View GetStickyNoteView(StickyNoteAnnotation stickyNoteAnnotation)
        {
            var icon = new Microsoft.Maui.Controls.Shapes.Path
            {
                Data = (Geometry?)new PathGeometryConverter().ConvertFromInvariantString(IconPaths[stickyNoteAnnotation.Icon]),
                Fill = stickyNoteAnnotation.Color,
                Stroke = Colors.Black,
                StrokeThickness = 0.5,
                Aspect = Stretch.Uniform,
            };
            var grid = new Grid { Opacity = stickyNoteAnnotation.Opacity, Padding = AnnotationConstants.SelectionBorderMargin };
            grid.Children.Add(icon);
            return grid;
        }

        /// <summary>
        /// Names the view after its annotation's type, as "StickyNoteAnnotation", unless it has a name already.
        /// </summary>
        public void SetAutomationId()
        {
            if (string.IsNullOrEmpty(AutomationId))
            {
                AutomationId = Annotation.GetType().Name;
            }
        }
    }
}
