/*
 * Wraps a Java cast context object for managed code. Each property and method forwards its call
 * over JNI to the matching Java method, which it finds through one shared member table using a
 * "name.signature" id string. In the other direction, each overridable member has a connector that
 * builds and caches a delegate, so Java can call a static n_ method; that method finds the managed
 * peer and invokes the virtual member, which lets a managed subclass override the behaviour.
 * Object arguments cross as raw handles and are kept alive until the call returns, and object
 * results are adopted as local references by the wrapper lookup. Listener registration is also
 * offered as .NET events, which share one weakly held implementor object per listener kind.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast.Framework
{
	/// <summary>
	/// The Java class already exists in the library, so DoNotGenerateAcw stops the build from
	/// emitting a Java callable wrapper for this type. The registered name ties this managed type
	/// to that Java class for the lookups below.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/CastContext", DoNotGenerateAcw=true)]
	public class CastContext : global::Java.Lang.Object
	{
		/// <summary>
		/// Single lookup table for this Java class. Every member below resolves its Java method
		/// through it with an id of the form "javaName.jniSignature", so each id string must match
		/// the Java declaration exactly or the lookup fails when the member is first called.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/CastContext", typeof (CastContext));

		/// <summary>
		/// Raw handle of the Java class object, read from the shared table. ThresholdClass below
		/// returns the same handle.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Hands the base class this type's member table instead of the one for Java.Lang.Object,
		/// so instance invocations are resolved against this Java class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Overridden together with ThresholdType so the base class works with this Java class and
		/// this managed type rather than its own.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object rather than creating one. The transfer argument says
		/// whether this wrapper takes over the given reference, as with the TransferLocalRef used
		/// by the getters below, or leaves it with the caller, as with DoNotTransfer.
		/// </summary>
		protected CastContext (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

#pragma warning disable 0169
		/// <summary>
		/// Cached marshalling delegates, one per overridable Java member. Each stays null until its
		/// Get...Handler connector runs, and is reused after that. Because the field is static, the
		/// delegate stays reachable for as long as Java may call it.
		/// </summary>
		static global::System.Delegate? cb_getCastOptions;

		static global::System.Delegate? cb_getCastState;

		static global::System.Delegate? cb_isAppVisible;

		static global::System.Delegate? cb_getMediaNotificationManager;

		static global::System.Delegate? cb_getMergedSelector;

		static global::System.Delegate? cb_getPrecacheManager;

		static global::System.Delegate? cb_getSessionManager;

		static global::System.Delegate? cb_addAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_;

		static global::System.Delegate? cb_addCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_;

		static global::System.Delegate? cb_addSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_;

		static global::System.Delegate? cb_getCastReasonCodeForCastStatusCode_I;

		static global::System.Delegate? cb_onDispatchVolumeKeyEventBeforeJellyBean_Landroid_view_KeyEvent_;

		static global::System.Delegate? cb_removeAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_;

		static global::System.Delegate? cb_removeCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_;

		static global::System.Delegate? cb_removeSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_;

		static global::System.Delegate? cb_setLaunchCredentialsData_Lcom_google_android_gms_cast_CredentialsData_;

		static global::System.Delegate? cb_setReceiverApplicationId_Ljava_lang_String_;
#pragma warning restore 0169

		public virtual unsafe global::Android.Gms.Cast.Framework.CastOptions CastOptions {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='getCastOptions' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getCastOptions", "()Lcom/google/android/gms/cast/framework/CastOptions;", "GetGetCastOptionsHandler")]
			get {
				// The id is the Java method name joined by a dot to its JNI signature; "()L...;"
				// means no parameters and an object result.
				const string __id = "getCastOptions.()Lcom/google/android/gms/cast/framework/CastOptions;";
				// Returns a local JNI reference to the Java result, or a null reference when Java
				// returns null.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef lets GetObject take ownership of that local reference, so the
				// caller has nothing to release. The trailing ! only silences the nullable check;
				// a null from Java is not turned into an error here.
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastOptions> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// This connector is named in the getter's Register attribute. It supplies the delegate the
		/// runtime binds to getCastOptions when a managed subclass overrides CastOptions. The
		/// delegate is created on the first request and the same instance is returned afterwards.
		/// </summary>
		static Delegate GetGetCastOptionsHandler ()
		{
			// The _JniMarshal_PP_L delegate shape (env pointer, this pointer, object result) must
			// match n_GetCastOptions exactly, or the delegate cannot be created from it.
			if (cb_getCastOptions == null)
				cb_getCastOptions = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCastOptions);
			return cb_getCastOptions;
		}

		/// <summary>
		/// Java calls into this entry point. The incoming this-reference belongs to the JNI call,
		/// hence DoNotTransfer, and the lookup returns the existing managed peer for it.
		/// </summary>
		static IntPtr n_GetCastOptions (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Reading the virtual property runs any managed override. ToLocalJniHandle then turns
			// the managed result back into a local reference, which is what Java receives as the
			// return value.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.CastOptions);
		}

		public virtual unsafe global::Android.Gms.Cast.Framework.CastStates CastState {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='getCastState' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getCastState", "()I", "GetGetCastStateHandler")]
			get {
				const string __id = "getCastState.()I";
				// "()I" means Java returns a plain int, which comes back without any reference to
				// manage.
				int __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				// A C# enum cast does not check its range, so an int with no named CastStates
				// member passes through unchanged. n_GetCastState casts back to int, so values
				// round-trip as they are.
				return (global::Android.Gms.Cast.Framework.CastStates) __rm;
			}
		}

		static Delegate GetGetCastStateHandler ()
		{
			if (cb_getCastState == null)
				cb_getCastState = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetCastState);
			return cb_getCastState;
		}

		static int n_GetCastState (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The enum is reduced to its int value, because the Java caller expects "I", not an
			// object.
			return (int) __this.CastState;
		}

		public virtual unsafe bool IsAppVisible {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='isAppVisible' and count(parameter)=0]"
			[global::Android.Runtime.Register ("isAppVisible", "()Z", "GetIsAppVisibleHandler")]
			get {
				const string __id = "isAppVisible.()Z";
				// The boolean comes back already converted, so no reference needs adopting or
				// releasing, unlike the object getters.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			}
		}

		static Delegate GetIsAppVisibleHandler ()
		{
			if (cb_isAppVisible == null)
				cb_isAppVisible = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsAppVisible);
			return cb_isAppVisible;
		}

		static bool n_IsAppVisible (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The bool returned from the override goes straight back to Java as its "Z" result.
			return __this.IsAppVisible;
		}

		public virtual unsafe global::Android.Gms.Cast.Framework.MediaNotificationManager MediaNotificationManager {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='getMediaNotificationManager' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getMediaNotificationManager", "()Lcom/google/android/gms/cast/framework/MediaNotificationManager;", "GetGetMediaNotificationManagerHandler")]
			get {
				const string __id = "getMediaNotificationManager.()Lcom/google/android/gms/cast/framework/MediaNotificationManager;";
				// Same marshalling as CastOptions: the local reference returned here is adopted by
				// GetObject with TransferLocalRef on the next line.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.MediaNotificationManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		static Delegate GetGetMediaNotificationManagerHandler ()
		{
			if (cb_getMediaNotificationManager == null)
				cb_getMediaNotificationManager = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetMediaNotificationManager);
			return cb_getMediaNotificationManager;
		}

		static IntPtr n_GetMediaNotificationManager (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The managed manager object, or an override's replacement, is turned back into a
			// local reference for Java.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.MediaNotificationManager);
		}

		public virtual unsafe global::AndroidX.MediaRouter.Media.MediaRouteSelector MergedSelector {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='getMergedSelector' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getMergedSelector", "()Landroidx/mediarouter/media/MediaRouteSelector;", "GetGetMergedSelectorHandler")]
			get {
				const string __id = "getMergedSelector.()Landroidx/mediarouter/media/MediaRouteSelector;";
				// The result type comes from the AndroidX media router binding, not this package;
				// marshalling is the same as for the other object getters.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouteSelector> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		static Delegate GetGetMergedSelectorHandler ()
		{
			if (cb_getMergedSelector == null)
				cb_getMergedSelector = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetMergedSelector);
			return cb_getMergedSelector;
		}

		static IntPtr n_GetMergedSelector (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Whatever selector a managed override returns is handed back to Java as a new local
			// reference.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.MergedSelector);
		}

		public virtual unsafe global::Android.Gms.Cast.Framework.PrecacheManager PrecacheManager {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='getPrecacheManager' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getPrecacheManager", "()Lcom/google/android/gms/cast/framework/PrecacheManager;", "GetGetPrecacheManagerHandler")]
			get {
				const string __id = "getPrecacheManager.()Lcom/google/android/gms/cast/framework/PrecacheManager;";
				// Same call-and-adopt steps as the other object getters; only the id and result
				// type differ.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.PrecacheManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		static Delegate GetGetPrecacheManagerHandler ()
		{
			if (cb_getPrecacheManager == null)
				cb_getPrecacheManager = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetPrecacheManager);
			return cb_getPrecacheManager;
		}

		static IntPtr n_GetPrecacheManager (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.PrecacheManager);
		}

		public virtual unsafe global::Android.Gms.Cast.Framework.SessionManager SessionManager {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='getSessionManager' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getSessionManager", "()Lcom/google/android/gms/cast/framework/SessionManager;", "GetGetSessionManagerHandler")]
			get {
				const string __id = "getSessionManager.()Lcom/google/android/gms/cast/framework/SessionManager;";
				// Same steps again; each read makes a new JNI call rather than reusing an earlier
				// result.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.SessionManager> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		static Delegate GetGetSessionManagerHandler ()
		{
			if (cb_getSessionManager == null)
				cb_getSessionManager = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSessionManager);
			return cb_getSessionManager;
		}

		static IntPtr n_GetSessionManager (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.SessionManager);
		}

		/// <summary>
		/// Static and not overridable. The empty connector string in its Register attribute means
		/// no callback delegate exists for it.
		/// </summary>
		public static unsafe global::Android.Gms.Cast.Framework.CastContext? SharedInstance {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='getSharedInstance' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getSharedInstance", "()Lcom/google/android/gms/cast/framework/CastContext;", "")]
			get {
				const string __id = "getSharedInstance.()Lcom/google/android/gms/cast/framework/CastContext;";
				// Goes through StaticMethods with no instance. Unlike the instance getters, the
				// result below is returned as nullable without !, so callers must handle null when
				// Java returns null.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='addAppVisibilityListener' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.AppVisibilityListener']]"
		[global::Android.Runtime.Register ("addAppVisibilityListener", "(Lcom/google/android/gms/cast/framework/AppVisibilityListener;)V", "GetAddAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_Handler")]
		public virtual unsafe void AddAppVisibilityListener (global::Android.Gms.Cast.Framework.IAppVisibilityListener? listener)
		{
			const string __id = "addAppVisibilityListener.(Lcom/google/android/gms/cast/framework/AppVisibilityListener;)V";
			// The try/finally wraps only the marshalling and the call. It exists so the keep-alive
			// runs even when the Java method throws.
			try {
				// The argument buffer lives on the stack for this call only, so nothing needs
				// freeing. Its length must equal the Java method's parameter count, one here.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null listener becomes IntPtr.Zero, which Java receives as null. Otherwise the
				// interface is cast to Java.Lang.Object to reach its handle, so a listener that
				// isn't a Java.Lang.Object subclass throws InvalidCastException here, before any
				// Java call.
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Only the raw handle sits in the argument buffer. Keeping the managed listener
				// reachable until the JNI call returns stops a collection in between from
				// releasing the Java reference behind that handle.
				GC.KeepAlive (listener);
			}
		}

		static Delegate GetAddAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_Handler ()
		{
			if (cb_addAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_ == null)
				cb_addAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_);
			return cb_addAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_;
		}

		static void n_AddAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A null handle from Java gives a null managed listener, which is passed on unchanged.
			// Otherwise an existing managed peer is reused or a wrapper is made, without taking
			// the reference, which belongs to the JNI call.
			global::Android.Gms.Cast.Framework.IAppVisibilityListener? listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.IAppVisibilityListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			// Calling the virtual method routes a Java-side registration into any managed
			// override.
			__this.AddAppVisibilityListener (listener);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='addCastStateListener' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.CastStateListener']]"
		[global::Android.Runtime.Register ("addCastStateListener", "(Lcom/google/android/gms/cast/framework/CastStateListener;)V", "GetAddCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_Handler")]
		public virtual unsafe void AddCastStateListener (global::Android.Gms.Cast.Framework.ICastStateListener? listener)
		{
			const string __id = "addCastStateListener.(Lcom/google/android/gms/cast/framework/CastStateListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Marshalled exactly like AddAppVisibilityListener: null becomes IntPtr.Zero, and
				// a listener that isn't a Java.Lang.Object throws at this cast.
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the listener wrapper alive until Java has received the handle.
				GC.KeepAlive (listener);
			}
		}

		static Delegate GetAddCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_Handler ()
		{
			if (cb_addCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_ == null)
				cb_addCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_);
			return cb_addCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_;
		}

		static void n_AddCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A null from Java reaches the managed method as a null listener.
			global::Android.Gms.Cast.Framework.ICastStateListener? listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ICastStateListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.AddCastStateListener (listener);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='addSessionTransferCallback' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.SessionTransferCallback']]"
		[global::Android.Runtime.Register ("addSessionTransferCallback", "(Lcom/google/android/gms/cast/framework/SessionTransferCallback;)V", "GetAddSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_Handler")]
		public virtual unsafe void AddSessionTransferCallback (global::Android.Gms.Cast.Framework.SessionTransferCallback callback)
		{
			const string __id = "addSessionTransferCallback.(Lcom/google/android/gms/cast/framework/SessionTransferCallback;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The parameter is a class type, so this cast always succeeds. A null still goes
				// through as IntPtr.Zero, even though the parameter is declared non-nullable.
				__args [0] = new JniArgumentValue ((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object) callback).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (callback);
			}
		}

		static Delegate GetAddSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_Handler ()
		{
			if (cb_addSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_ == null)
				cb_addSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_);
			return cb_addSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_;
		}

		static void n_AddSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native__callback)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The ! only suppresses the nullable warning; a null handle from Java still reaches
			// AddSessionTransferCallback as null.
			global::Android.Gms.Cast.Framework.SessionTransferCallback callback = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.SessionTransferCallback> (native__callback, JniHandleOwnership.DoNotTransfer)!;
			__this.AddSessionTransferCallback (callback);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='getCastReasonCodeForCastStatusCode' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register ("getCastReasonCodeForCastStatusCode", "(I)I", "GetGetCastReasonCodeForCastStatusCode_IHandler")]
		public virtual unsafe int GetCastReasonCodeForCastStatusCode (int castStatusCode)
		{
			const string __id = "getCastReasonCodeForCastStatusCode.(I)I";
			// Only a primitive crosses the boundary, so there is no reference to keep alive and no
			// try/finally.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (castStatusCode);
			// This wrapper passes the int in and returns Java's int unchanged. Any mapping from
			// status code to reason code is done by the Java method or a managed override.
			return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
		}

		static Delegate GetGetCastReasonCodeForCastStatusCode_IHandler ()
		{
			if (cb_getCastReasonCodeForCastStatusCode_I == null)
				cb_getCastReasonCodeForCastStatusCode_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_I) n_GetCastReasonCodeForCastStatusCode_I);
			return cb_getCastReasonCodeForCastStatusCode_I;
		}

		static int n_GetCastReasonCodeForCastStatusCode_I (IntPtr jnienv, IntPtr native__this, int castStatusCode)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The status code arrives as a plain int, with no lookup, and the override's result
			// goes straight back to Java.
			return __this.GetCastReasonCodeForCastStatusCode (castStatusCode);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='getSharedInstance' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[global::Android.Runtime.Register ("getSharedInstance", "(Landroid/content/Context;)Lcom/google/android/gms/cast/framework/CastContext;", "")]
		public static unsafe global::Android.Gms.Cast.Framework.CastContext? GetSharedInstance (global::Android.Content.Context context)
		{
			// Static overload that takes a Context. Its empty connector means managed code cannot
			// override it.
			const string __id = "getSharedInstance.(Landroid/content/Context;)Lcom/google/android/gms/cast/framework/CastContext;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is passed to Java as a null reference. The finally block keeps
				// the context wrapper alive until the call returns.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// The adopted result may be null, and the nullable return type passes that on to
				// the caller.
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (context);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='getSharedInstance' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.util.concurrent.Executor']]"
		[global::Android.Runtime.Register ("getSharedInstance", "(Landroid/content/Context;Ljava/util/concurrent/Executor;)Lcom/google/android/gms/tasks/Task;", "")]
		public static unsafe global::Android.Gms.Tasks.Task? GetSharedInstance (global::Android.Content.Context context, global::Java.Util.Concurrent.IExecutor executor)
		{
			// Unlike the one-argument overload, this one returns the Java Task object, wrapped as
			// Android.Gms.Tasks.Task, instead of the context itself, as the signature's Task
			// return type shows.
			const string __id = "getSharedInstance.(Landroid/content/Context;Ljava/util/concurrent/Executor;)Lcom/google/android/gms/tasks/Task;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Both arguments go through the same null-to-IntPtr.Zero and cast-to-handle
				// conversion. An executor that isn't a Java.Lang.Object throws
				// InvalidCastException here.
				__args [1] = new JniArgumentValue ((executor == null) ? IntPtr.Zero : ((global::Java.Lang.Object) executor).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Tasks.Task> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Both wrappers are kept alive, because the buffer holds only their handles.
				GC.KeepAlive (context);
				GC.KeepAlive (executor);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='onDispatchVolumeKeyEventBeforeJellyBean' and count(parameter)=1 and parameter[1][@type='android.view.KeyEvent']]"
		[global::Android.Runtime.Register ("onDispatchVolumeKeyEventBeforeJellyBean", "(Landroid/view/KeyEvent;)Z", "GetOnDispatchVolumeKeyEventBeforeJellyBean_Landroid_view_KeyEvent_Handler")]
		public virtual unsafe bool OnDispatchVolumeKeyEventBeforeJellyBean (global::Android.Views.KeyEvent e)
		{
			const string __id = "onDispatchVolumeKeyEventBeforeJellyBean.(Landroid/view/KeyEvent;)Z";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The key event is passed by handle. Its wrapper is kept alive by the finally
				// block until Java returns the boolean.
				__args [0] = new JniArgumentValue ((e == null) ? IntPtr.Zero : ((global::Java.Lang.Object) e).Handle);
				// The boolean is returned inside the try, so the keep-alive still runs after the
				// value is produced.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (e);
			}
		}

		static Delegate GetOnDispatchVolumeKeyEventBeforeJellyBean_Landroid_view_KeyEvent_Handler ()
		{
			if (cb_onDispatchVolumeKeyEventBeforeJellyBean_Landroid_view_KeyEvent_ == null)
				cb_onDispatchVolumeKeyEventBeforeJellyBean_Landroid_view_KeyEvent_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_OnDispatchVolumeKeyEventBeforeJellyBean_Landroid_view_KeyEvent_);
			return cb_onDispatchVolumeKeyEventBeforeJellyBean_Landroid_view_KeyEvent_;
		}

		static bool n_OnDispatchVolumeKeyEventBeforeJellyBean_Landroid_view_KeyEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The event is taken as nullable here even though the public parameter is not, so a
			// null from Java reaches the override as null.
			global::Android.Views.KeyEvent? e = global::Java.Lang.Object.GetObject<global::Android.Views.KeyEvent> (native_e, JniHandleOwnership.DoNotTransfer);
			return __this.OnDispatchVolumeKeyEventBeforeJellyBean (e);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='removeAppVisibilityListener' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.AppVisibilityListener']]"
		[global::Android.Runtime.Register ("removeAppVisibilityListener", "(Lcom/google/android/gms/cast/framework/AppVisibilityListener;)V", "GetRemoveAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_Handler")]
		public virtual unsafe void RemoveAppVisibilityListener (global::Android.Gms.Cast.Framework.IAppVisibilityListener? listener)
		{
			// Marshalled like AddAppVisibilityListener. The remove accessors of both
			// app-visibility events reach Java through this method.
			const string __id = "removeAppVisibilityListener.(Lcom/google/android/gms/cast/framework/AppVisibilityListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (listener);
			}
		}

		static Delegate GetRemoveAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_Handler ()
		{
			if (cb_removeAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_ == null)
				cb_removeAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_RemoveAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_);
			return cb_removeAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_;
		}

		static void n_RemoveAppVisibilityListener_Lcom_google_android_gms_cast_framework_AppVisibilityListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Gms.Cast.Framework.IAppVisibilityListener? listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.IAppVisibilityListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.RemoveAppVisibilityListener (listener);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='removeCastStateListener' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.CastStateListener']]"
		[global::Android.Runtime.Register ("removeCastStateListener", "(Lcom/google/android/gms/cast/framework/CastStateListener;)V", "GetRemoveCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_Handler")]
		public virtual unsafe void RemoveCastStateListener (global::Android.Gms.Cast.Framework.ICastStateListener? listener)
		{
			// Marshalled like AddCastStateListener. The remove accessor of CastStateEvent calls
			// this when its implementor has no handlers left.
			const string __id = "removeCastStateListener.(Lcom/google/android/gms/cast/framework/CastStateListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (listener);
			}
		}

		static Delegate GetRemoveCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_Handler ()
		{
			if (cb_removeCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_ == null)
				cb_removeCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_RemoveCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_);
			return cb_removeCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_;
		}

		static void n_RemoveCastStateListener_Lcom_google_android_gms_cast_framework_CastStateListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Gms.Cast.Framework.ICastStateListener? listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ICastStateListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.RemoveCastStateListener (listener);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='removeSessionTransferCallback' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.SessionTransferCallback']]"
		[global::Android.Runtime.Register ("removeSessionTransferCallback", "(Lcom/google/android/gms/cast/framework/SessionTransferCallback;)V", "GetRemoveSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_Handler")]
		public virtual unsafe void RemoveSessionTransferCallback (global::Android.Gms.Cast.Framework.SessionTransferCallback callback)
		{
			const string __id = "removeSessionTransferCallback.(Lcom/google/android/gms/cast/framework/SessionTransferCallback;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// As in the add call, a null callback goes to Java as IntPtr.Zero despite the
				// non-nullable parameter.
				__args [0] = new JniArgumentValue ((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object) callback).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (callback);
			}
		}

		static Delegate GetRemoveSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_Handler ()
		{
			if (cb_removeSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_ == null)
				cb_removeSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_RemoveSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_);
			return cb_removeSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_;
		}

		static void n_RemoveSessionTransferCallback_Lcom_google_android_gms_cast_framework_SessionTransferCallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native__callback)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The ! only silences the nullable check, so a null handle from Java arrives at the
			// override as null.
			global::Android.Gms.Cast.Framework.SessionTransferCallback callback = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.SessionTransferCallback> (native__callback, JniHandleOwnership.DoNotTransfer)!;
			__this.RemoveSessionTransferCallback (callback);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='setLaunchCredentialsData' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.CredentialsData']]"
		[global::Android.Runtime.Register ("setLaunchCredentialsData", "(Lcom/google/android/gms/cast/CredentialsData;)V", "GetSetLaunchCredentialsData_Lcom_google_android_gms_cast_CredentialsData_Handler")]
		public virtual unsafe void SetLaunchCredentialsData (global::Android.Gms.Cast.CredentialsData credentialsData)
		{
			const string __id = "setLaunchCredentialsData.(Lcom/google/android/gms/cast/CredentialsData;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The credentials object is passed by handle. Its wrapper is kept alive until the
				// call returns.
				__args [0] = new JniArgumentValue ((credentialsData == null) ? IntPtr.Zero : ((global::Java.Lang.Object) credentialsData).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (credentialsData);
			}
		}

		static Delegate GetSetLaunchCredentialsData_Lcom_google_android_gms_cast_CredentialsData_Handler ()
		{
			if (cb_setLaunchCredentialsData_Lcom_google_android_gms_cast_CredentialsData_ == null)
				cb_setLaunchCredentialsData_Lcom_google_android_gms_cast_CredentialsData_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetLaunchCredentialsData_Lcom_google_android_gms_cast_CredentialsData_);
			return cb_setLaunchCredentialsData_Lcom_google_android_gms_cast_CredentialsData_;
		}

		static void n_SetLaunchCredentialsData_Lcom_google_android_gms_cast_CredentialsData_ (IntPtr jnienv, IntPtr native__this, IntPtr native_credentialsData)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Taken as nullable here, so a null from Java is handed on to the override unchanged.
			global::Android.Gms.Cast.CredentialsData? credentialsData = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.CredentialsData> (native_credentialsData, JniHandleOwnership.DoNotTransfer);
			__this.SetLaunchCredentialsData (credentialsData);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastContext']/method[@name='setReceiverApplicationId' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("setReceiverApplicationId", "(Ljava/lang/String;)V", "GetSetReceiverApplicationId_Ljava_lang_String_Handler")]
		public virtual unsafe void SetReceiverApplicationId (string? applicationId)
		{
			const string __id = "setReceiverApplicationId.(Ljava/lang/String;)V";
			// A managed string has no Java handle, so a new Java string is created as a local
			// reference first. It is created outside the try, so if creation throws there is
			// nothing to delete.
			IntPtr native_applicationId = global::Android.Runtime.JNIEnv.NewString (applicationId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The created handle is passed directly; no cast to Java.Lang.Object is needed,
				// unlike the object parameters above.
				__args [0] = new JniArgumentValue (native_applicationId);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Deletes that local reference even when the call throws. Without this, each call
				// would leave one more entry in the thread's local reference table, which JNI
				// frees on its own only when the current native frame ends.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_applicationId);
			}
		}

		static Delegate GetSetReceiverApplicationId_Ljava_lang_String_Handler ()
		{
			if (cb_setReceiverApplicationId_Ljava_lang_String_ == null)
				cb_setReceiverApplicationId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetReceiverApplicationId_Ljava_lang_String_);
			return cb_setReceiverApplicationId_Ljava_lang_String_;
		}

		static void n_SetReceiverApplicationId_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_applicationId)
		{
			global::Android.Gms.Cast.Framework.CastContext __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastContext> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the Java string into a managed string without taking the reference, which
			// belongs to the incoming JNI call.
			string? applicationId = global::Android.Runtime.JNIEnv.GetString (native_applicationId, JniHandleOwnership.DoNotTransfer);
			__this.SetReceiverApplicationId (applicationId);
		}

		/// <summary>
		/// AppEnteredBackground and AppEnteredForeground share this slot, so one implementor serves
		/// both, is registered with Java once, and is reused while alive. The reference is weak, so
		/// this wrapper alone does not keep the implementor alive.
		/// </summary>
		WeakReference? weak_implementor_AddAppVisibilityListener;

		public event System.EventHandler AppEnteredBackground {
			add {
				// The helper takes the live implementor from the weak slot. If there is none, it
				// builds one with __CreateIAppVisibilityListenerImplementor, registers it through
				// AddAppVisibilityListener and stores it in the slot. It then adds the handler to
				// the implementor's background delegate.
				Java.Interop.EventHelper.AddEventHandler<Android.Gms.Cast.Framework.IAppVisibilityListener, Android.Gms.Cast.Framework.IAppVisibilityListenerImplementor>(
				        ref weak_implementor_AddAppVisibilityListener,
				        __CreateIAppVisibilityListenerImplementor,
				        AddAppVisibilityListener,
				        h => h.OnAppEnteredBackgroundHandler += value);
			}
			remove {
				// Detaches the handler from the background delegate. If the slot holds no live
				// implementor, nothing happens. The __IsEmpty check lets the helper see when no
				// handler is left on either event, and only then does it unregister the
				// implementor through RemoveAppVisibilityListener.
				Java.Interop.EventHelper.RemoveEventHandler<Android.Gms.Cast.Framework.IAppVisibilityListener, Android.Gms.Cast.Framework.IAppVisibilityListenerImplementor>(
				        ref weak_implementor_AddAppVisibilityListener,
				        global::Android.Gms.Cast.Framework.IAppVisibilityListenerImplementor.__IsEmpty,
				        __v => RemoveAppVisibilityListener (__v),
				        h => h.OnAppEnteredBackgroundHandler -= value);
			}
		}

		public event System.EventHandler AppEnteredForeground {
			add {
				// Same shared slot and factory as AppEnteredBackground. Subscribing to foreground
				// after background adds a handler to the existing implementor and makes no second
				// Java registration.
				Java.Interop.EventHelper.AddEventHandler<Android.Gms.Cast.Framework.IAppVisibilityListener, Android.Gms.Cast.Framework.IAppVisibilityListenerImplementor>(
				        ref weak_implementor_AddAppVisibilityListener,
				        __CreateIAppVisibilityListenerImplementor,
				        AddAppVisibilityListener,
				        h => h.OnAppEnteredForegroundHandler += value);
			}
			remove {
				// Removing the last foreground handler leaves the implementor registered while any
				// background handler remains, because __IsEmpty covers both delegates.
				Java.Interop.EventHelper.RemoveEventHandler<Android.Gms.Cast.Framework.IAppVisibilityListener, Android.Gms.Cast.Framework.IAppVisibilityListenerImplementor>(
				        ref weak_implementor_AddAppVisibilityListener,
				        global::Android.Gms.Cast.Framework.IAppVisibilityListenerImplementor.__IsEmpty,
				        __v => RemoveAppVisibilityListener (__v),
				        h => h.OnAppEnteredForegroundHandler -= value);
			}
		}

		/// <summary>
		/// The factory passed to both app-visibility add accessors. It is called only when the weak
		/// slot has no live implementor, and it builds the implementor with this CastContext.
		/// </summary>
		global::Android.Gms.Cast.Framework.IAppVisibilityListenerImplementor __CreateIAppVisibilityListenerImplementor()
		{
			return new global::Android.Gms.Cast.Framework.IAppVisibilityListenerImplementor (this);
		}

		/// <summary>
		/// A separate weak slot for cast-state listeners, independent of the app-visibility slot,
		/// so the two kinds of events never share an implementor.
		/// </summary>
		WeakReference? weak_implementor_AddCastStateListener;

		public event System.EventHandler<global::Android.Gms.Cast.Framework.CastStateEventArgs> CastStateEvent {
			add {
				// The first subscription creates the implementor, registers it through
				// AddCastStateListener and fills the slot. Later ones add handlers to its Handler
				// delegate, and the events carry CastStateEventArgs.
				Java.Interop.EventHelper.AddEventHandler<Android.Gms.Cast.Framework.ICastStateListener, Android.Gms.Cast.Framework.ICastStateListenerImplementor>(
				        ref weak_implementor_AddCastStateListener,
				        __CreateICastStateListenerImplementor,
				        AddCastStateListener,
				        h => h.Handler += value);
			}
			remove {
				// Detaches the handler. When __IsEmpty reports no handlers left, the helper
				// unregisters the implementor through RemoveCastStateListener.
				Java.Interop.EventHelper.RemoveEventHandler<Android.Gms.Cast.Framework.ICastStateListener, Android.Gms.Cast.Framework.ICastStateListenerImplementor>(
				        ref weak_implementor_AddCastStateListener,
				        global::Android.Gms.Cast.Framework.ICastStateListenerImplementor.__IsEmpty,
				        __v => RemoveCastStateListener (__v),
				        h => h.Handler -= value);
			}
		}

		/// <summary>
		/// Called by the cast-state add accessor only when its weak slot holds no live implementor.
		/// It passes this CastContext to the new implementor.
		/// </summary>
		global::Android.Gms.Cast.Framework.ICastStateListenerImplementor __CreateICastStateListenerImplementor()
		{
			return new global::Android.Gms.Cast.Framework.ICastStateListenerImplementor (this);
		}
	}
}
