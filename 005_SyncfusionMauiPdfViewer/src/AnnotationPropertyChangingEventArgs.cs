#if NET10_0
using System;

namespace Syncfusion.Maui.PdfViewer;

/// <summary>
/// Provides data for an event triggered when a property of an annotation is about to be changed.
/// </summary>
internal class AnnotationPropertyChangingEventArgs : EventArgs
{
    /// <summary>
    /// Gets or sets a value indicating whether the property change should be canceled.
    /// </summary>
    internal bool CancelChange { get; set; }

    /// <summary>
    /// Gets the name of the property that is being changed.
    /// </summary>
    internal string PropertyName { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnnotationPropertyChangingEventArgs"/> class.
    /// </summary>
    /// <param name="propertyName">The name of the property that is being changed.</param>
    internal AnnotationPropertyChangingEventArgs(string propertyName)
    {
        PropertyName = propertyName;
    }
}
#endif
