#if NET10_0
using System.ComponentModel;

namespace Syncfusion.Maui.PdfViewer;

/// <summary>
/// Provides data for an event triggered when a property of an annotation has been changed in the <see cref="PdfViewer"/> control.
/// </summary>
internal class AnnotationPropertyChangedEventArgs : PropertyChangedEventArgs
{
    /// <summary>
    /// Gets the old value of the property before the change.
    /// </summary>
    internal object? OldValue { get; }

    /// <summary>
    /// Gets the new value of the property after the change.
    /// </summary>
    internal object? NewValue { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="AnnotationPropertyChangedEventArgs"/> class.
    /// </summary>
    /// <param name="propertyName">The name of the property that has changed.</param>
    /// <param name="oldValue">The value of the property before the change.</param>
    /// <param name="newValue">The value of the property after the change.</param>
    public AnnotationPropertyChangedEventArgs(string propertyName, object? oldValue, object? newValue)
        : base(propertyName)
    {
        OldValue = oldValue;
        NewValue = newValue;
    }
}
#endif
