using System;
using Microsoft.Maui.Controls;

namespace IxroVo.Utilities
{
    /// <summary>
    /// A bindable that depends on multiple other bindables, recalculating the
    /// singular value whenever any of its sources are updated.
    /// </summary>
    public class MultiBindable : MultiBindable<object>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiBindable"/> class.
        /// </summary>
        /// <param name="valueProvider">
        /// The method used to evaluate the value of a <see cref="BindableProperty"/> of this instance.
        /// This is used when the <see cref="BindableProperty"/> is not set;
        /// otherwise , the local value set to the <see cref="BindableProperty"/> is returned.
        /// </param>
        /// <param name="bindings">A set of bindables to monitor for changes</param>
        public MultiBindable(Func<object[], object> valueProvider, params BindingBase[] bindings) : base(valueProvider, bindings)
        {
        }
    }

    /// <summary>
    /// A typed bindable that depends on multiple other bindables, recalculating the
    /// singular value whenever any of its sources are updated.
    /// </summary>
    /// <typeparam name="TValue">The return type of the value provider</typeparam>
    public class MultiBindable<TValue> : MultiBindable<TValue, TValue>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiBindable"/> class.
        /// </summary>
        /// <param name="valueProvider">
        /// The method used to evaluate the value of a <see cref="BindableProperty"/> of this instance.
        /// This is used when the <see cref="BindableProperty"/> is not set;
        /// otherwise , the local value set to the <see cref="BindableProperty"/> is returned.
        /// </param>
        /// <param name="bindings">A set of bindables to monitor for changes</param>
        public MultiBindable(Func<TValue[], TValue> valueProvider, params BindingBase[] bindings) : base(valueProvider, bindings)
        {
        }
    }
}
