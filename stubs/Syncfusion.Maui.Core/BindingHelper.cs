// Stands in for Syncfusion.Maui.Core.Internals' BindingHelper: typed bindings made from a property name and its
// getter (and setter), handed on to MAUI's TypedBinding.
using Microsoft.Maui.Controls.Internals;

namespace Syncfusion.Maui.Core.Internals
{
    /// <summary>
    /// Makes bindings without reflection: the getter reads the value, the setter writes it back in two-way modes, and
    /// the named property's change notifications refresh it.
    /// </summary>
    public static class BindingHelper
    {
        public static BindingBase CreateBinding<TSource, TProperty>(string propertyName, Func<TSource, TProperty> getter, Action<TSource, TProperty>? setter = null, BindingMode mode = BindingMode.Default, IValueConverter? converter = null, object? converterParameter = null, object? source = null)
        {
            // The source's own change notification for the property refreshes the target.
            return new TypedBinding<TSource, TProperty>(
                source => (getter(source), true),
                setter ?? ((_, _) => { }),
                [Tuple.Create<Func<TSource, object?>, string>(source => source, propertyName)!])
            {
                Mode = mode,
                Converter = converter,
                ConverterParameter = converterParameter,
                Source = source,
            };
        }
    }
}
