/*
 * Gives the abstract Session a concrete C# type that can wrap an existing Java Session handle. Its
 * End, Resume and Start overrides forward to the Java object's own implementations through a
 * separate members table.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Org.Json;
using System;

namespace Android.Gms.Cast.Framework
{
    [Register ("com/google/android/gms/cast/framework/Session", DoNotGenerateAcw = true)]
    internal class SessionInvoker : Session
    {
        /// <summary>
        /// Separate members table for this type, so that ThresholdType reports SessionInvoker and
        /// not Session.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/Session", typeof (SessionInvoker));

        /// <summary>
        /// Only wraps an existing handle; this type has no constructor that creates a new Java
        /// object.
        /// </summary>
        public SessionInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
        {
        }

        public override JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        protected override System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Always dispatches virtually to the Java end, since the Java object supplies the
        /// implementation.
        /// </summary>
        [Register ("end", "(Z)V", "GetEnd_ZHandler")]
        protected override unsafe void End (bool p0)
        {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (p0);
            _members.InstanceMethods.InvokeAbstractVoidMethod ("end.(Z)V", this, __args);
        }

        /// <summary>
        /// Forwards to the Java resume; a null Bundle is sent as a Java null, and KeepAlive holds
        /// the wrapper until the call returns.
        /// </summary>
        [Register ("resume", "(Landroid/os/Bundle;)V", "GetResume_Landroid_os_Bundle_Handler")]
        protected override unsafe void Resume (global::Android.OS.Bundle p0)
        {
            try {
                var __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
                _members.InstanceMethods.InvokeAbstractVoidMethod ("resume.(Landroid/os/Bundle;)V", this, __args);
            } finally {
                GC.KeepAlive (p0);
            }
        }

        /// <summary>
        /// Forwards to the Java start in the same way as Resume.
        /// </summary>
        [Register ("start", "(Landroid/os/Bundle;)V", "GetStart_Landroid_os_Bundle_Handler")]
        protected override unsafe void Start (global::Android.OS.Bundle p0)
        {
            try {
                var __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
                _members.InstanceMethods.InvokeAbstractVoidMethod ("start.(Landroid/os/Bundle;)V", this, __args);
            } finally {
                GC.KeepAlive (p0);
            }
        }
    }
}
