/*
 * Wraps the Java Cast framework class Session so C# can both call it and subclass it. Calls from
 * C# go out through the shared _members table: virtual members use virtual dispatch, while the
 * notify methods and the Category and SessionId getters call Session's own Java code directly.
 * Calls from Java into a C# subclass come back through the static n_ methods. Each Register
 * attribute names a handler getter that builds the delegate on first request and caches it in one
 * of the cb_ fields. Each n_ method finds the managed peer for the Java handle and calls the
 * matching C# member, so C# overrides of the virtual and abstract members take effect for calls
 * that start in Java.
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
    public abstract class Session : global::Java.Lang.Object
    {
        /// <summary>
        /// One members table per type, keyed by the Java class name; every Java call in this class
        /// resolves its method through it, and the class and type properties below read from it.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/Session", typeof (Session));

        /// <summary>
        /// Cached delegates, one per member that Java can call back into. Each stays null until its
        /// handler getter first runs, and is then reused for every later request.
        /// </summary>
        static System.Delegate cb_isConnected;
        static System.Delegate cb_isConnecting;
        static System.Delegate cb_isDisconnected;
        static System.Delegate cb_isDisconnecting;
        static System.Delegate cb_isResuming;
        static System.Delegate cb_isSuspended;
        static System.Delegate cb_getSessionRemainingTimeMs;
        static System.Delegate cb_end_Z;
        static System.Delegate cb_onResuming_Landroid_os_Bundle_;
        static System.Delegate cb_onStarting_Landroid_os_Bundle_;
        static System.Delegate cb_resume_Landroid_os_Bundle_;
        static System.Delegate cb_start_Landroid_os_Bundle_;

        /// <summary>
        /// Raw JNI handle of the Java Session class, read from the members table.
        /// </summary>
        internal static IntPtr class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        public override JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Uses the same Java class handle as class_ref; the base class compares it against the
        /// instance's class when choosing between virtual and direct calls.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        /// <summary>
        /// The managed type paired with the Java class, here Session itself; SessionInvoker reports
        /// its own type instead.
        /// </summary>
        protected override System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Wraps an existing Java object. The transfer value says whether this wrapper takes over
        /// the passed reference or only borrows it.
        /// </summary>
        protected Session (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        /// <summary>
        /// Creates a new Java object for a C# subclass, passing the context and two strings to the
        /// Java constructor.
        /// </summary>
        [Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V", "")]
        protected unsafe Session (Context context, string str, string str1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // If a Java peer is already bound to this object, leave it as is and create no second
            // one.
            if (Handle != IntPtr.Zero)
                return;

            const string __id = "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V";
            // Despite its name, native_context holds a Java copy of str; native_str holds a copy
            // of str1. Both are local references freed in the finally block.
            var native_context = JNIEnv.NewString (str);
            var native_str = JNIEnv.NewString (str1);
            
            try {
                var __args = stackalloc JniArgumentValue [3];
                // A null context is passed to Java as a null reference.
                __args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
                __args [1] = new JniArgumentValue (native_context);
                __args [2] = new JniArgumentValue (native_str);     
              
                // Passing the runtime type lets a C# subclass be constructed as its own Java class
                // rather than as plain Session.
                var __r = _members.InstanceMethods.StartCreateInstance (__id, this.GetType (), __args);
                // The new local reference is handed to SetHandle, which takes ownership of it;
                // FinishCreateInstance then completes construction with the same arguments.
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance (__id, this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_context);
                JNIEnv.DeleteLocalRef (native_str);
                GC.KeepAlive (context);
            }
        }

        /// <summary>
        /// Calls Session's own Java getCategory directly, without virtual dispatch. The returned
        /// local reference is converted to a C# string and released by GetString.
        /// </summary>
        public unsafe string Category {
            [Register ("getCategory", "()Ljava/lang/String;", "")]
            get {
                var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("getCategory.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// The handler getter named in the IsConnected Register attribute. It builds the
        /// Java-callable delegate on the first call and returns the cached one after that.
        /// </summary>
        static System.Delegate GetIsConnectedHandler ()
        {
            if (cb_isConnected == null)
                cb_isConnected = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PP_Z (n_IsConnected));
            return cb_isConnected;
        }

        /// <summary>
        /// Entry point for Java calls to isConnected. It finds the C# object for the Java handle
        /// without taking ownership of the reference and returns its IsConnected, which may be
        /// overridden.
        /// </summary>
        static bool n_IsConnected (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.IsConnected;
        }

        /// <summary>
        /// Calls the Java isConnected with virtual dispatch. A C# subclass can override this
        /// property to answer Java's own calls.
        /// </summary>
        public virtual unsafe bool IsConnected {
            [Register ("isConnected", "()Z", "GetIsConnectedHandler")]
            get {
                return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isConnected.()Z", this, null);
            }
        }

        /// <summary>
        /// Same lazy, cached handler pattern as for IsConnected, here for isConnecting.
        /// </summary>
        static System.Delegate GetIsConnectingHandler ()
        {
            if (cb_isConnecting == null)
                cb_isConnecting = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PP_Z (n_IsConnecting));
            return cb_isConnecting;
        }

        /// <summary>
        /// Routes a Java isConnecting call to the managed peer's IsConnecting property.
        /// </summary>
        static bool n_IsConnecting (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.IsConnecting;
        }

        public virtual unsafe bool IsConnecting {
            [Register ("isConnecting", "()Z", "GetIsConnectingHandler")]
            get {
                return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isConnecting.()Z", this, null);
            }
        }

        /// <summary>
        /// Lazily built, cached handler for isDisconnected.
        /// </summary>
        static System.Delegate GetIsDisconnectedHandler ()
        {
            if (cb_isDisconnected == null)
                cb_isDisconnected = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PP_Z (n_IsDisconnected));
            return cb_isDisconnected;
        }

        /// <summary>
        /// Routes a Java isDisconnected call to the managed peer.
        /// </summary>
        static bool n_IsDisconnected (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.IsDisconnected;
        }

        public virtual unsafe bool IsDisconnected {
            [Register ("isDisconnected", "()Z", "GetIsDisconnectedHandler")]
            get {
                return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isDisconnected.()Z", this, null);
            }
        }

        /// <summary>
        /// Lazily built, cached handler for isDisconnecting.
        /// </summary>
        static System.Delegate GetIsDisconnectingHandler ()
        {
            if (cb_isDisconnecting == null)
                cb_isDisconnecting = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PP_Z (n_IsDisconnecting));
            return cb_isDisconnecting;
        }

        /// <summary>
        /// Routes a Java isDisconnecting call to the managed peer.
        /// </summary>
        static bool n_IsDisconnecting (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.IsDisconnecting;
        }

        public virtual unsafe bool IsDisconnecting {
            [Register ("isDisconnecting", "()Z", "GetIsDisconnectingHandler")]
            get {
                return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isDisconnecting.()Z", this, null);
            }
        }

        /// <summary>
        /// Lazily built, cached handler for isResuming.
        /// </summary>
        static System.Delegate GetIsResumingHandler ()
        {
            if (cb_isResuming == null)
                cb_isResuming = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PP_Z (n_IsResuming));
            return cb_isResuming;
        }

        /// <summary>
        /// Routes a Java isResuming call to the managed peer.
        /// </summary>
        static bool n_IsResuming (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.IsResuming;
        }

        public virtual unsafe bool IsResuming {
            [Register ("isResuming", "()Z", "GetIsResumingHandler")]
            get {
                return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isResuming.()Z", this, null);
            }
        }

        /// <summary>
        /// Lazily built, cached handler for isSuspended.
        /// </summary>
        static System.Delegate GetIsSuspendedHandler ()
        {
            if (cb_isSuspended == null)
                cb_isSuspended = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PP_Z (n_IsSuspended));
            return cb_isSuspended;
        }

        /// <summary>
        /// Routes a Java isSuspended call to the managed peer.
        /// </summary>
        static bool n_IsSuspended (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.IsSuspended;
        }

        public virtual unsafe bool IsSuspended {
            [Register ("isSuspended", "()Z", "GetIsSuspendedHandler")]
            get {
                return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isSuspended.()Z", this, null);
            }
        }

        /// <summary>
        /// Not virtual: calls Session's Java getSessionId directly and converts the result to a C#
        /// string, releasing the local reference.
        /// </summary>
        public unsafe string SessionId {
            [Register ("getSessionId", "()Ljava/lang/String;", "")]
            get {
                var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod ("getSessionId.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Lazily built, cached handler for getSessionRemainingTimeMs, using a delegate shape that
        /// returns a Java long.
        /// </summary>
        static System.Delegate GetGetSessionRemainingTimeMsHandler ()
        {
            if (cb_getSessionRemainingTimeMs == null)
                cb_getSessionRemainingTimeMs = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PP_J (n_GetSessionRemainingTimeMs));
            return cb_getSessionRemainingTimeMs;
        }

        /// <summary>
        /// Routes a Java getSessionRemainingTimeMs call to the managed peer's
        /// SessionRemainingTimeMs.
        /// </summary>
        static long n_GetSessionRemainingTimeMs (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.SessionRemainingTimeMs;
        }

        /// <summary>
        /// The Java long maps to a C# long, so the value passes through unchanged.
        /// </summary>
        public virtual unsafe long SessionRemainingTimeMs {
            [Register ("getSessionRemainingTimeMs", "()J", "GetGetSessionRemainingTimeMsHandler")]
            get {
                return _members.InstanceMethods.InvokeVirtualInt64Method ("getSessionRemainingTimeMs.()J", this, null);
            }
        }

        /// <summary>
        /// Lazily built, cached handler for end, using a delegate shape that takes one Java
        /// boolean.
        /// </summary>
        static System.Delegate GetEnd_ZHandler ()
        {
            if (cb_end_Z == null)
                cb_end_Z = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PPZ_V (n_End_Z));
            return cb_end_Z;
        }

        /// <summary>
        /// Routes a Java end call, with its boolean argument, to the subclass's End override.
        /// </summary>
        static void n_End_Z (IntPtr jnienv, IntPtr native__this, bool p0)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.End (p0);
        }

        /// <summary>
        /// Must be implemented by every subclass; Java calls to end land here through n_End_Z.
        /// </summary>
        [Register ("end", "(Z)V", "GetEnd_ZHandler")]
        protected abstract void End (bool p0);

        /// <summary>
        /// Calls the Java notifyFailedToResumeSession directly and passes p0 through unchanged. The
        /// notify methods below work the same way and cannot be overridden from C#.
        /// </summary>
        [Register ("notifyFailedToResumeSession", "(I)V", "")]
        protected unsafe void NotifyFailedToResumeSession (int p0)
        {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (p0);
            _members.InstanceMethods.InvokeNonvirtualVoidMethod ("notifyFailedToResumeSession.(I)V", this, __args);
        }

        /// <summary>
        /// Calls the Java notifyFailedToStartSession directly with p0 as its only argument.
        /// </summary>
        [Register ("notifyFailedToStartSession", "(I)V", "")]
        protected unsafe void NotifyFailedToStartSession (int p0)
        {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (p0);
            _members.InstanceMethods.InvokeNonvirtualVoidMethod ("notifyFailedToStartSession.(I)V", this, __args);
        }

        /// <summary>
        /// Calls the Java notifySessionEnded directly with p0 as its only argument.
        /// </summary>
        [Register ("notifySessionEnded", "(I)V", "")]
        protected unsafe void NotifySessionEnded (int p0)
        {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (p0);
            _members.InstanceMethods.InvokeNonvirtualVoidMethod ("notifySessionEnded.(I)V", this, __args);
        }

        /// <summary>
        /// Calls the Java notifySessionResumed directly with the boolean p0.
        /// </summary>
        [Register ("notifySessionResumed", "(Z)V", "")]
        protected unsafe void NotifySessionResumed (bool p0)
        {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (p0);
            _members.InstanceMethods.InvokeNonvirtualVoidMethod ("notifySessionResumed.(Z)V", this, __args);
        }

        /// <summary>
        /// Converts p0 into a Java string and frees that local reference in the finally block, even
        /// if the Java call throws.
        /// </summary>
        [Register ("notifySessionStarted", "(Ljava/lang/String;)V", "")]
        protected unsafe void NotifySessionStarted (string p0)
        {
            var native_p0 = JNIEnv.NewString (p0);
            try {
                var __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_p0);
                _members.InstanceMethods.InvokeNonvirtualVoidMethod ("notifySessionStarted.(Ljava/lang/String;)V", this, __args);
            } finally {
                JNIEnv.DeleteLocalRef (native_p0);
            }
        }

        /// <summary>
        /// Calls the Java notifySessionSuspended directly with p0 as its only argument.
        /// </summary>
        [Register ("notifySessionSuspended", "(I)V", "")]
        protected unsafe void NotifySessionSuspended (int p0)
        {
            var __args = stackalloc JniArgumentValue [1];
            __args [0] = new JniArgumentValue (p0);
            _members.InstanceMethods.InvokeNonvirtualVoidMethod ("notifySessionSuspended.(I)V", this, __args);
        }

        /// <summary>
        /// Lazily built, cached handler for onResuming, using a delegate shape that takes one
        /// object argument.
        /// </summary>
        static System.Delegate GetOnResuming_Landroid_os_Bundle_Handler ()
        {
            if (cb_onResuming_Landroid_os_Bundle_ == null)
                cb_onResuming_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PPL_V (n_OnResuming_Landroid_os_Bundle_));
            return cb_onResuming_Landroid_os_Bundle_;
        }

        /// <summary>
        /// Wraps the incoming Bundle handle without taking ownership, then calls the peer's
        /// OnResuming, which may be overridden.
        /// </summary>
        static void n_OnResuming_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = global::Java.Lang.Object.GetObject<Bundle> (native_p0, JniHandleOwnership.DoNotTransfer);
            __this.OnResuming (p0);
        }

        /// <summary>
        /// The default calls the Java onResuming. A null Bundle is sent as a Java null, and
        /// KeepAlive holds the wrapper until the call returns.
        /// </summary>
        [Register ("onResuming", "(Landroid/os/Bundle;)V", "GetOnResuming_Landroid_os_Bundle_Handler")]
        protected virtual unsafe void OnResuming (Bundle p0)
        {
            try {
                var __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod ("onResuming.(Landroid/os/Bundle;)V", this, __args);
            } finally {
                GC.KeepAlive (p0);
            }
        }

        /// <summary>
        /// Lazily built, cached handler for onStarting.
        /// </summary>
        static System.Delegate GetOnStarting_Landroid_os_Bundle_Handler ()
        {
            if (cb_onStarting_Landroid_os_Bundle_ == null)
                cb_onStarting_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PPL_V (n_OnStarting_Landroid_os_Bundle_));
            return cb_onStarting_Landroid_os_Bundle_;
        }

        /// <summary>
        /// Wraps the incoming Bundle handle and passes it to the peer's OnStarting.
        /// </summary>
        static void n_OnStarting_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = global::Java.Lang.Object.GetObject<Bundle> (native_p0, JniHandleOwnership.DoNotTransfer);
            __this.OnStarting (p0);
        }

        /// <summary>
        /// Same pattern as OnResuming, for the Java onStarting.
        /// </summary>
        [Register ("onStarting", "(Landroid/os/Bundle;)V", "GetOnStarting_Landroid_os_Bundle_Handler")]
        protected virtual unsafe void OnStarting (Bundle p0)
        {
            try {
                var __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod ("onStarting.(Landroid/os/Bundle;)V", this, __args);
            } finally {
                GC.KeepAlive (p0);
            }
        }

        /// <summary>
        /// Lazily built, cached handler for resume.
        /// </summary>
        static System.Delegate GetResume_Landroid_os_Bundle_Handler ()
        {
            if (cb_resume_Landroid_os_Bundle_ == null)
                cb_resume_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PPL_V (n_Resume_Landroid_os_Bundle_));
            return cb_resume_Landroid_os_Bundle_;
        }

        /// <summary>
        /// Wraps the Bundle and calls the subclass's Resume implementation.
        /// </summary>
        static void n_Resume_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = global::Java.Lang.Object.GetObject<Bundle> (native_p0, JniHandleOwnership.DoNotTransfer);
            __this.Resume (p0);
        }

        /// <summary>
        /// Abstract: subclasses must supply resume. Java calls arrive through
        /// n_Resume_Landroid_os_Bundle_.
        /// </summary>
        [Register ("resume", "(Landroid/os/Bundle;)V", "GetResume_Landroid_os_Bundle_Handler")]
        protected abstract void Resume (Bundle p0);

        /// <summary>
        /// Lazily built, cached handler for start.
        /// </summary>
        static System.Delegate GetStart_Landroid_os_Bundle_Handler ()
        {
            if (cb_start_Landroid_os_Bundle_ == null)
                cb_start_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate (new global::_JniMarshal_PPL_V (n_Start_Landroid_os_Bundle_));
            return cb_start_Landroid_os_Bundle_;
        }

        /// <summary>
        /// Wraps the Bundle and calls the subclass's Start implementation.
        /// </summary>
        static void n_Start_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var __this = global::Java.Lang.Object.GetObject<Session> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = global::Java.Lang.Object.GetObject<Bundle> (native_p0, JniHandleOwnership.DoNotTransfer);
            __this.Start (p0);
        }

        /// <summary>
        /// Abstract: subclasses must supply start. Java calls arrive through
        /// n_Start_Landroid_os_Bundle_.
        /// </summary>
        [Register ("start", "(Landroid/os/Bundle;)V", "GetStart_Landroid_os_Bundle_Handler")]
        protected abstract void Start (Bundle p0);
    }
}
