namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// Helper methods of the step progress bar.
    /// </summary>
    internal static class StepProgressBarHelper
    {
        /// <summary>
        /// Creates the view of a template for an item, bound to that item.
        /// </summary>
        /// <param name="template">Data template or data template selector.</param>
        /// <param name="item">Item the view is created for.</param>
        /// <returns>The created view, or null when the template gives no view.</returns>
        internal static View? CreateTemplateView(DataTemplate? template, object item)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, null);
            }

            if (template?.CreateContent() is not View view)
            {
                return null;
            }

            view.BindingContext = item;
            return view;
        }
    }
}
