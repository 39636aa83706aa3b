/*
 * Connects the Java OptionsProvider interface, whose two methods each take an application Context,
 * to managed code in both directions. Going outward, the invoker calls the Java object through
 * cached method IDs. It converts the returned java.util.List into a managed IList of
 * SessionProvider and the returned object into CastOptions, taking ownership of each local
 * reference. Going inward, the static n_ methods receive raw handles from Java, wrap the object
 * and its context, and call the managed implementation. They then hand the result back as a new
 * local JNI handle.
 */
using System;
using System.Collections.Generic;

using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast.Framework
{
    // Metadata.xml XPath interface reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='OptionsProvider']"
    [global::Android.Runtime.Register ("com/google/android/gms/cast/framework/OptionsProvider", DoNotGenerateAcw=true)]
    internal class IOptionsProviderInvoker : global::Java.Lang.Object, global::Android.Gms.Cast.Framework.IOptionsProvider
    {

        /// <summary>
        /// Handle of the Java interface class from the shared peer members, used only for the
        /// instance-of check in Validate.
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
        /// Global reference to the concrete class of the wrapped object; both method IDs are looked
        /// up against it, and Dispose releases it.
        /// </summary>
        IntPtr class_ref;

        public static new global::Android.Gms.Cast.Framework.IOptionsProvider? GetObject (IntPtr handle, JniHandleOwnership transfer)
        {
            return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.IOptionsProvider> (handle, transfer);
        }

        /// <summary>
        /// Called inside the base constructor call, so a handle to an object that is not an
        /// OptionsProvider throws InvalidCastException before the peer exists.
        /// </summary>
        static IntPtr Validate (IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                throw new InvalidCastException ($"Unable to convert instance of type '{JNIEnv.GetClassNameFromInstance (handle)}' to type 'com.google.android.gms.cast.framework.OptionsProvider'.");
            return handle;
        }

        protected override void Dispose (bool disposing)
        {
            // Setting class_ref to zero afterwards keeps a second Dispose from deleting the same
            // global reference again.
            if (this.class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef (this.class_ref);
            this.class_ref = IntPtr.Zero;
            base.Dispose (disposing);
        }

        public IOptionsProviderInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
        {
            // The local class reference from GetObjectClass is made global so it survives past
            // this frame, then freed immediately.
            IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
            this.class_ref = JNIEnv.NewGlobalRef (local_ref);
            JNIEnv.DeleteLocalRef (local_ref);
        }

        static Delegate? cb_getAdditionalSessionProviders_Landroid_content_Context_;

        /// <summary>
        /// Created once and cached; its delegate type fits n_'s shape of three pointer arguments
        /// returning a pointer.
        /// </summary>
        static Delegate GetGetAdditionalSessionProviders_Landroid_content_Context_Handler ()
        {
            if (cb_getAdditionalSessionProviders_Landroid_content_Context_ is null)
                cb_getAdditionalSessionProviders_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L)n_GetAdditionalSessionProviders_Landroid_content_Context_);
            return cb_getAdditionalSessionProviders_Landroid_content_Context_;
        }

        /// <summary>
        /// Both this and the context are looked up with DoNotTransfer because Java still owns those
        /// references; the managed list is then copied into a new local JNI handle that Java
        /// receives as the return value.
        /// </summary>
        static IntPtr n_GetAdditionalSessionProviders_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_appContext)
        {
            global::Android.Gms.Cast.Framework.IOptionsProvider __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.IOptionsProvider> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            global::Android.Content.Context? appContext = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_appContext, JniHandleOwnership.DoNotTransfer);
            var __ret = global::Android.Runtime.JavaList<global::Android.Gms.Cast.Framework.SessionProvider>.ToLocalJniHandle (__this.GetAdditionalSessionProviders (appContext));
            return __ret;
        }

        static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/OptionsProvider", typeof (IOptionsProviderInvoker));

        /// <summary>
        /// Resolved lazily; the signature takes an android.content.Context and returns
        /// java.util.List.
        /// </summary>
        IntPtr id_getAdditionalSessionProviders_Landroid_content_Context_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='OptionsProvider']/method[@name='getAdditionalSessionProviders' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
        public unsafe global::System.Collections.Generic.IList<global::Android.Gms.Cast.Framework.SessionProvider>? GetAdditionalSessionProviders (global::Android.Content.Context? appContext)
        {
            if (id_getAdditionalSessionProviders_Landroid_content_Context_ == IntPtr.Zero)
                id_getAdditionalSessionProviders_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "getAdditionalSessionProviders", "(Landroid/content/Context;)Ljava/util/List;");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (appContext);
            // TransferLocalRef lets the managed list wrapper take over the local reference
            // returned by CallObjectMethod, so no separate delete is needed.
            return global::Android.Runtime.JavaList<global::Android.Gms.Cast.Framework.SessionProvider>.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_getAdditionalSessionProviders_Landroid_content_Context_, __args), JniHandleOwnership.TransferLocalRef);
        }

        static Delegate? cb_getCastOptions_Landroid_content_Context_;

        static Delegate GetGetCastOptions_Landroid_content_Context_Handler ()
        {
            if (cb_getCastOptions_Landroid_content_Context_ is null)
                cb_getCastOptions_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L)n_GetCastOptions_Landroid_content_Context_);
            return cb_getCastOptions_Landroid_content_Context_;
        }

        /// <summary>
        /// Same flow as the session providers callback, except that the single CastOptions result
        /// goes through JNIEnv.ToLocalJniHandle instead of a list conversion.
        /// </summary>
        static IntPtr n_GetCastOptions_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_appContext)
        {
            global::Android.Gms.Cast.Framework.IOptionsProvider __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.IOptionsProvider> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            global::Android.Content.Context? appContext = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_appContext, JniHandleOwnership.DoNotTransfer);
            var __ret = JNIEnv.ToLocalJniHandle (__this.GetCastOptions (appContext));
            return __ret;
        }

        /// <summary>
        /// Cached per instance; the signature returns
        /// com.google.android.gms.cast.framework.CastOptions.
        /// </summary>
        IntPtr id_getCastOptions_Landroid_content_Context_;
        // Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='OptionsProvider']/method[@name='getCastOptions' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
        public unsafe global::Android.Gms.Cast.Framework.CastOptions? GetCastOptions (global::Android.Content.Context? appContext)
        {
            if (id_getCastOptions_Landroid_content_Context_ == IntPtr.Zero)
                id_getCastOptions_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "getCastOptions", "(Landroid/content/Context;)Lcom/google/android/gms/cast/framework/CastOptions;");
            JValue* __args = stackalloc JValue [1];
            __args [0] = new JValue (appContext);
            // GetObject with TransferLocalRef wraps the returned reference as CastOptions and
            // takes ownership of it.
            return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastOptions> (JNIEnv.CallObjectMethod (Handle, id_getCastOptions_Landroid_content_Context_, __args), JniHandleOwnership.TransferLocalRef);
        }

    }
}
