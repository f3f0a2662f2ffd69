namespace Syncfusion.Maui.PdfViewer
{
    internal class CollectionUtils
    {
        /// <summary>
        /// Compares elements between two lists.
        /// </summary>
        /// <param name="oldItems">
        /// The old list containing the original set of items.
        /// </param>
        /// <param name="newItems">
        /// The new list containing the updated set of items.
        /// </param>
        /// <param name="addedItems">
        /// When the method returns, contains a list of items that were added in <paramref name="newItems"/>.
        /// </param>
        /// <param name="removedItems">
        /// When the method returns, contains a list of items that were removed from <paramref name="oldItems"/>.
        /// </param>
        internal static void CompareLists(
            List<int>? oldItems,
            List<int>? newItems,
            out List<int>? addedItems,
            out List<int>? removedItems)
        {
            addedItems = null;
            removedItems = null;

            // When both lists are null, both outputs stay null.
            if (oldItems == null && newItems == null)
            {
                return;
            }

            if (oldItems == null && newItems != null)
            {
                // Outputs are new lists, so later changes to the inputs do not affect them.
                addedItems = new List<int>(newItems);
                return;
            }

            if (oldItems != null && newItems == null)
            {
                removedItems = new List<int>(oldItems);
                return;
            }

            // Do not use HashSet, as the input may not be unique.
            if (oldItems != null && newItems != null)
            {
                // Matching is by value, and each item costs a linear scan. Duplicates are kept, so
                // old [1,1,2] and new [2] give removed [1,1]. The results are empty lists, not
                // null, when nothing differs.
                removedItems = oldItems.Where(i => !newItems.Contains(i)).ToList();
                addedItems = newItems.Where(i => !oldItems.Contains(i)).ToList();
            }
        }
    }
}
