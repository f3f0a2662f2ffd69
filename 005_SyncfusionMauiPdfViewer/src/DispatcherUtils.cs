namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// Provides utility methods for interacting with a view's dispatcher.
    /// Ensures that actions are executed on the appropriate UI thread.
    /// </summary>
    internal static class DispatcherUtils
    {
        /// <summary>
        /// Executes the specified action on the UI thread associated with the provided view.
        /// If the current thread is not the UI thread, the action is dispatched; otherwise, it is invoked directly.
        /// </summary>
        /// <param name="view">The view whose dispatcher will be used to execute the action.</param>
        /// <param name="action">The action to execute on the UI thread.</param>
        internal static void Dispatch(this View view, Action action)
        {
            // On the UI thread the action runs synchronously before Dispatch returns. From any
            // other thread it is queued, so its effects are not visible right after the call.
            if (view.Dispatcher.IsDispatchRequired)
            {
                view.Dispatcher.Dispatch(action);
            }
            else
            {
                action.Invoke();
            }
        }
    }
}
