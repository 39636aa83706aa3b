/*
 * Adapts a .NET Action<T> to Kotlin's one-argument function interface, so Java or Kotlin callers
 * reach the managed callback with the argument cast to T.
 */
using System;

using Java.Lang;

using Kotlin.Jvm.Functions;

namespace IxroVo.Droid.ContextMenu
{
    internal class Function1Impl<T> : Java.Lang.Object, IFunction1
        where T : Java.Lang.Object
    {
        private readonly Action<T> OnInvoked;

        public Function1Impl( Action<T> onInvoked )
        {
            OnInvoked = onInvoked;
        }

        public Java.Lang.Object Invoke( Java.Lang.Object objParameter )
        {
            // Any exception from the cast or the callback is caught, and null is returned either
            // way.
            try
            {
                var parameter = (T)objParameter;

                this.OnInvoked?.Invoke( parameter );

                return null;
            } catch ( System.Exception )
            {
            }

            return null;
        }
    }
}
