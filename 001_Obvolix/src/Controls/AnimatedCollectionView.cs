/*
 * Makes each view added as a child of this collection view appear animated: it starts fully
 * transparent at half size, then over 500 ms fades to full opacity and springs up to full scale.
 */
namespace Obvolix.Controls
{
    public class AnimatedCollectionView : CollectionView
    {
        public AnimatedCollectionView()
        {
            this.ChildAdded += CollectionView_ChildAdded;
        }

        private void CollectionView_ChildAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is View view)
            {
                view.Opacity = 0;         // Initially invisible
                view.Scale = 0.5;         // Start small
                view.FadeTo(1, 500, Easing.Linear);  // Fade in
                view.ScaleTo(1, 500, Easing.SpringOut); // Pop effect
            }
        }
    }
}
