using Microsoft.Maui.Controls;
using System;
using System.ComponentModel;

namespace Syncfusion.Maui.PdfViewer
{
    /// <summary>
    /// A custom entry container.
    /// </summary>
    /// <remarks>
    /// While tapping the option it will set the focus for corresponding properties.
    /// </remarks>
    internal class CustomBookmarkEditEntry : Entry
    {
        private CustomBookmarkBindingContext? subscribedContext;
        /// <summary>
        /// Subscribes once per entry; each later binding context gets its own PropertyChanged
        /// handler when it is assigned.
        /// </summary>
        internal CustomBookmarkEditEntry()
        {
            this.BindingContextChanged += CustomBookmarkEditEntry_BindingContextChanged;
        }

        /// <summary>
        /// Invokes when the binding context is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomBookmarkEditEntry_BindingContextChanged(object? sender, EventArgs e)
        {
            // Contexts of any other type are ignored, so the entry then never reacts to edit
            // toggles.
            if (this.subscribedContext != null)
            {
                this.subscribedContext.PropertyChanged -= CustomBookmarkEditEntry_PropertyChanged;
                this.subscribedContext = null;
            }
            if (this.BindingContext is CustomBookmarkBindingContext context)
            {
                context.PropertyChanged += CustomBookmarkEditEntry_PropertyChanged;
                this.subscribedContext = context;
            }
        }

        /// <summary>
        /// Invokes when the property gets changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomBookmarkEditEntry_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only the IsAllowEdit toggle moves focus; BookmarkName and Bookmark changes are left
            // to the binding.
            if (e.PropertyName == nameof(CustomBookmarkBindingContext.IsAllowEdit))
            {
                if (sender is CustomBookmarkBindingContext context)
                {
                    if (context.IsAllowEdit)
                    {
                        // Focus comes first, then the text is reloaded from the bookmark so that a
                        // half-typed name from an earlier edit is dropped.
                        Focus();
                        if (context.Bookmark != null)
                        {
                            this.Text = context.Bookmark!.Name;
                        }
                        // Cursor at 0 with the selection spanning the whole text selects the full
                        // name, so typing replaces it.
                        this.CursorPosition = 0;
                        // A null Text gives a zero-length selection.
                        this.SelectionLength = this.Text?.Length ?? 0; 
                    }
                    else
                    {
                        Unfocus();
                    }
                }
            }
        }
    }
}
