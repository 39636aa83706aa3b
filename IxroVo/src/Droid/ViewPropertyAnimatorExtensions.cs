/*
 * Lets ViewPropertyAnimator.WithEndAction take a .NET Action by wrapping it in a Java runnable
 * that invokes the action when run.
 */
using Android.Views;
using Java.Lang;

using IRunnable = Java.Lang.IRunnable;

namespace IxroVo.Droid
{
    class ViewPropertyAnimatorRunnable : Java.Lang.Object, IRunnable
    {
        private Action _action;

        public ViewPropertyAnimatorRunnable( Action action )
        {
            _action = action;
        }

        public void Run()
        {
            _action();
        }
    }

    static class ViewPropertyAnimatorExtensions
    {
        public static ViewPropertyAnimator WithEndAction( this ViewPropertyAnimator animator, Action endAction )
        {
            // Passing the runnable selects the native IRunnable overload, so this method does not
            // call itself.
            return animator.WithEndAction( new ViewPropertyAnimatorRunnable( endAction ) );
        }
    }
}
