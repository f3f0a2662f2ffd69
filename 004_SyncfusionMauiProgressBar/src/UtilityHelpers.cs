using System.Collections.Concurrent;
using System.Linq.Expressions;

namespace Syncfusion.Maui.ProgressBar
{
    /// <summary>
    /// Cache interface for retrieve and store the information for acquiring object performance.
    /// </summary>
    /// <typeparam name="TKey">It represents data type of the key of an open generic reflection object.</typeparam>
    /// <typeparam name="TValue">It represents value of the key of an open generic reflection object.</typeparam>
    internal interface IFastReflectionCache<in TKey, out TValue>
    {
        /// <summary>
        /// Get the property value.
        /// </summary>
        /// <param name="key">Represents key of property.</param>
        /// <returns>Return value of the property.</returns>
        TValue Get(TKey key);
    }

    /// <summary>
    /// Interface for the method that is generated expression to invoke the method with object parameters
    /// and returns the result value for this method parameters,. 
    /// </summary>
    internal interface IMethodInvoker
    {
        /// <summary>
        /// Gets the value as return value for invoking expression.
        /// </summary>
        /// <param name="instance">Containing expression's instance. Or null if it's static.</param>
        /// <param name="parameters">Expression parameters.</param>
        /// <returns>Result value for invoking expression with parameters from this array.</returns>
        object Invoke(object instance, params object[] parameters);
    }

    /// <summary>
    /// Interface for the indexer property that is generated expression to get/set value for specified property.
    /// </summary>
    internal interface IPropertyAccessor
    {
        /// <summary>
        /// Gets the value from the input object.
        /// </summary>
        /// <param name="instance">Instance to be assigned.</param>
        /// <returns>Value object to create from instance.</returns>
        object GetValue(object instance);

        /// <summary>
        /// Sets the value to the instance.
        /// </summary>
        /// <param name="instance">Instance to be assigned.</param>
        /// <param name="value">Value object to create for instance.</param>
        void SetValue(object instance, object value);
    }
}
