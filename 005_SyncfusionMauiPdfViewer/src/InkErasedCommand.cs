using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// The undo step of one erase gesture: the strokes of each ink it touched before and after. Undoing puts
    /// the old strokes back, and adds again an ink that was erased entirely; redoing erases again, and removes
    /// an ink left without strokes.
    /// </summary>
    internal class InkErasedCommand : IChangeCommand
    {
        private readonly List<InkAnnotation> inks;

        private readonly List<List<List<float>>> oldPointsCollection;

        private readonly List<List<List<float>>> newPointsCollection;

        private readonly System.Action<Annotation> addCallBack;

        private readonly System.Action<Annotation> removeCallBack;

        internal InkErasedCommand(List<InkAnnotation> inks, List<List<List<float>>> oldPointsCollection, List<List<List<float>>> newPointsCollection, System.Action<Annotation> addCallBack, System.Action<Annotation> removeCallBack)
        {
            // The three lists are paired by position: the n-th ink had the n-th old and new strokes.
            this.inks = inks;
            this.oldPointsCollection = oldPointsCollection;
            this.newPointsCollection = newPointsCollection;
            this.addCallBack = addCallBack;
            this.removeCallBack = removeCallBack;
        }

        [RequiresUnreferencedCode("The Redo method is not trim compatible")]
        public void Redo()
        {
            for (int i = 0; i < this.inks.Count && i < this.newPointsCollection.Count; i++)
            {
                InkAnnotation ink = this.inks[i];
                ink.PointsCollection = this.newPointsCollection[i];
                if (ink.PointsCollection.Count == 0)
                {
                    this.removeCallBack(ink);
                }
            }
        }

        [RequiresUnreferencedCode("The Undo method is not trim compatible")]
        public void Undo()
        {
            for (int i = 0; i < this.inks.Count && i < this.oldPointsCollection.Count; i++)
            {
                InkAnnotation ink = this.inks[i];
                bool wasRemoved = ink.PointsCollection.Count == 0;
                ink.PointsCollection = this.oldPointsCollection[i];
                if (wasRemoved)
                {
                    this.addCallBack(ink);
                }
            }
        }
    }
}
