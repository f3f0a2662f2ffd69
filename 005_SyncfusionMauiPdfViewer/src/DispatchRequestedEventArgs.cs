#if NET10_0
using System;

namespace Syncfusion.Maui.PdfViewer;

/// <summary>
/// Represents arguments for handling dispatch request events
/// </summary>
internal class DispatchRequestedEventArgs : EventArgs
{
    /// <summary>
    /// Gets the action to be dispatched
    /// </summary>
    internal Action? Action { get; private set; }

    /// <summary>
    /// Initializes a new instance of the<see cref="DispatchRequestedEventArgs"/> class.
    /// </summary>
    /// <param name="action">The action to be invoked after dispatch request is be processed .</param>
    internal DispatchRequestedEventArgs(Action action)
    {
        Action = action;
    }
}
#endif
