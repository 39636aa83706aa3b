/*
 * Connects the Java CastStateListener interface to managed code in both directions. The invoker
 * wraps a Java object that implements the interface, so managed callers can reach its
 * OnCastStateChanged through JNI. It resolves the method ID once against the class reference taken
 * in its constructor and reuses it after that. The static n_ method is the entry point Java calls:
 * it finds the managed peer for the Java object and forwards the int state. The implementor is a
 * Java-visible object that turns each callback into an EventHandler call carrying
 * CastStateEventArgs and the sender given at construction.
 */
using System;

using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast.Framework
{
    // Metadata.xml XPath interface reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='CastStateListener']"
    [global::Android.Runtime.Register ("com/google/android/gms/cast/framework/CastStateListener", DoNotGenerateAcw=true)]
    internal class ICastStateListenerInvoker : global::Java.Lang.Object, global::Android.Gms.Cast.Framework.ICastStateListener
    {

        /// <summary>
        /// Handle of the Java interface class itself, taken from the shared peer members; Validate
        /// checks instances against it, whereas class_ref holds the wrapped object's concrete
        /// class.
        /// </summary>
        static IntPtr java_class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get {
                return _members;
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Global reference to the wrapped object's concrete class, created in the constructor and
        /// released in Dispose; method IDs are resolved against it, so it must stay valid for as
        /// long as calls can be made.
        /// </summary>
        IntPtr class_ref;

        public static new global::Android.Gms.Cast.Framework.ICastStateListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
        {
            return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ICastStateListener> (handle, transfer);
        }

        /// <summary>
        /// Runs before the base constructor, so a handle whose object does not implement the
        /// interface throws InvalidCastException before any peer is built.
        /// </summary>
        static IntPtr Validate (IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                throw new InvalidCastException ($"Unable to convert instance of type '{JNIEnv.GetClassNameFromInstance (handle)}' to type 'com.google.android.gms.cast.framework.CastStateListener'.");
            return handle;
        }

        protected override void Dispose (bool disposing)
        {
            // Zeroing after deletion makes a repeated Dispose skip the delete instead of freeing
            // the same global reference twice.
            if (this.class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef (this.class_ref);
            this.class_ref = IntPtr.Zero;
            base.Dispose (disposing);
        }

        public ICastStateListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
        {
            // GetObjectClass yields a local reference that dies with the current JNI frame, so it
            // is promoted to a global one and the local copy is freed at once.
            IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
            this.class_ref = JNIEnv.NewGlobalRef (local_ref);
            JNIEnv.DeleteLocalRef (local_ref);
        }

        static Delegate? cb_onCastStateChanged_I;

        /// <summary>
        /// The delegate is built on first request and cached in the static field, so every later
        /// registration gets the same instance.
        /// </summary>
        static Delegate GetOnCastStateChanged_IHandler ()
        {
            if (cb_onCastStateChanged_I is null)
                cb_onCastStateChanged_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V)n_OnCastStateChanged_I);
            return cb_onCastStateChanged_I;
        }

        /// <summary>
        /// Java calls this with its own object handle; DoNotTransfer leaves ownership of that
        /// reference with the caller, and the result is assumed non-null.
        /// </summary>
        static void n_OnCastStateChanged_I (IntPtr jnienv, IntPtr native__this, int newState)
        {
            global::Android.Gms.Cast.Framework.ICastStateListener __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ICastStateListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            __this.OnCastStateChanged (newState);
        }

        static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/CastStateListener", typeof (ICastStateListenerInvoker));

        /// <summary>
        /// Zero means not yet resolved; the first call looks it up with signature (I)V, one int in
        /// and void out, and stores it for later calls.
        /// </summary>
        IntPtr id_onCastStateChanged_I;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='CastStateListener']/method[@name='onCastStateChanged' and count(parameter)=1 and parameter[1][@type='int']]"
        public unsafe void OnCastStateChanged (int newState)
        {
            if (id_onCastStateChanged_I == IntPtr.Zero)
                id_onCastStateChanged_I = JNIEnv.GetMethodID (class_ref, "onCastStateChanged", "(I)V");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (newState);
            JNIEnv.CallVoidMethod (Handle, id_onCastStateChanged_I, __args);
        }

    }

    // event args for interface com.google.android.gms.cast.framework.CastStateListener
    public class CastStateEventArgs : EventArgs {
        // event argument field for parameter of type int
        int newState;

        public CastStateEventArgs (int newState)
        {
            this.newState = newState;
        }

        // getter for onCastStateChanged's parameter newState
        public int NewState {
            get {return newState;}
        }
    }

    // event invoker type for interface com.google.android.gms.cast.framework.CastStateListener
    [global::Android.Runtime.Register ("mono/com/google/android/gms/cast/framework/CastStateListenerImplementor")]
    internal sealed class ICastStateListenerImplementor : global::Java.Lang.Object, global::Android.Gms.Cast.Framework.ICastStateListener {

        // instance of the parent interface type, must be forwarded events
        object __sender;
    
        // field delegate to hold the event handler
        public EventHandler<CastStateEventArgs>? Handler;
    
        // default constructor
        public unsafe ICastStateListenerImplementor (object sender) :
            base (
                IntPtr.Zero,
                JniHandleOwnership.DoNotTransfer) 
        {
            // The Java object is created only when the base constructor left no handle; the early
            // return also skips storing the sender.
            if (Handle != IntPtr.Zero)
                return;
            // Runs the Java no-argument constructor; SetHandle with TransferLocalRef makes this
            // peer own the returned local reference before FinishCreateInstance completes the
            // pairing.
            var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", base.GetType (), null);
            SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
            JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
            this.__sender = sender;
        }
    
        /// <summary>
        /// With no subscriber the state change is dropped; otherwise each call builds a fresh
        /// CastStateEventArgs holding newState.
        /// </summary>
        public void OnCastStateChanged (int newState)
        {
            if (Handler != null) {
                Handler (__sender, new CastStateEventArgs (newState));
            }
        }
    
        /// <summary>
        /// True once no handler is attached, which tells callers this implementor has no
        /// subscribers left.
        /// </summary>
        internal static bool __IsEmpty (Android.Gms.Cast.Framework.ICastStateListenerImplementor value)
        {
            return value.Handler == null;
        }
    }
}
