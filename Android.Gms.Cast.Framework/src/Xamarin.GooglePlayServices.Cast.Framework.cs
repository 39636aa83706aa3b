/*
 * Wraps three Java Cast framework classes as managed peer types, so .NET code can call methods on
 * the Java objects and Java can call back into managed overrides. Managed-to-Java calls go through
 * the per-class `_members` table. Each call names its method by a "name.signature" id, passes
 * arguments in a stack-allocated `JniArgumentValue` array, and turns any returned local reference
 * into a managed wrapper. Java-to-managed calls arrive through static `n_` methods, whose
 * delegates are built lazily by the `Get…Handler` methods named in each `Register` attribute.
 * Abstract `SessionProvider` and `SessionTransferCallback` each get an internal `Invoker`
 * subclass, so a bare Java instance of the abstract type can still be wrapped by a concrete
 * managed class.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast.Framework {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionManager']"
	[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/SessionManager", DoNotGenerateAcw=true)]
	public class SessionManager : global::Java.Lang.Object {

		/// <summary>
		/// Handle of the Java class object resolved through `_members`. `new` hides the base
		/// `Java.Lang.Object` member of the same name, so code in this class gets the
		/// SessionManager class rather than java/lang/Object.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the base `Java.Lang.Object` machinery this class's member table, so field and
		/// method lookups resolve against the SessionManager Java class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// `ThresholdClass` and `ThresholdType` give the runtime this binding's Java class and
		/// managed type. It compares them against an instance's actual type to tell a plain wrapper
		/// apart from a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an already existing Java object. `transfer` says whether this wrapper takes over
		/// the given JNI reference (and later releases it) or leaves it to the caller.
		/// </summary>
		protected SessionManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cache for the marshaling delegate, so it is created once and then reused every time the
		/// native method is registered.
		/// </summary>
		static Delegate? cb_getCurrentCastSession;
		/// <summary>
		/// Named as the connector in the `Register` attribute on `CurrentCastSession`. When a
		/// managed subclass overrides that property, the runtime calls this to get the delegate it
		/// binds to the Java method. `_JniMarshal_PP_L` matches the JNI shape: env pointer and this
		/// pointer in, one object reference out.
		/// </summary>
		static Delegate GetGetCurrentCastSessionHandler ()
		{
			if (cb_getCurrentCastSession == null)
				cb_getCurrentCastSession = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCurrentCastSession);
			return cb_getCurrentCastSession;
		}

		/// <summary>
		/// Entry point when Java calls getCurrentCastSession on an object whose managed class
		/// overrides `CurrentCastSession`. The this pointer belongs to the JNI caller, so it is
		/// looked up with `DoNotTransfer`. The managed result is returned as a new local reference
		/// for Java to own.
		/// </summary>
		static IntPtr n_GetCurrentCastSession (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.CurrentCastSession);
		}
		/// <summary>
		/// Calls Java getCurrentCastSession with virtual dispatch and no arguments. The returned
		/// local reference is passed to `GetObject` with `TransferLocalRef`, so the wrapper takes
		/// it over. A zero handle from Java comes back as null.
		/// </summary>
		public virtual unsafe global::Android.Gms.Cast.Framework.CastSession? CurrentCastSession {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionManager']/method[@name='getCurrentCastSession' and count(parameter)=0]"
			[Register ("getCurrentCastSession", "()Lcom/google/android/gms/cast/framework/CastSession;", "GetGetCurrentCastSessionHandler")]
			get {
				// The id joins the Java method name and its JNI signature. `_members` uses it as
				// the key to find and cache the Java method ID.
				const string __id = "getCurrentCastSession.()Lcom/google/android/gms/cast/framework/CastSession;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same lazy delegate cache as `cb_getCurrentCastSession`, here for getCurrentSession.
		/// </summary>
		static Delegate? cb_getCurrentSession;
		static Delegate GetGetCurrentSessionHandler ()
		{
			if (cb_getCurrentSession == null)
				cb_getCurrentSession = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCurrentSession);
			return cb_getCurrentSession;
		}

		/// <summary>
		/// Java-side entry for getCurrentSession overrides. It differs from
		/// `n_GetCurrentCastSession` only in calling `CurrentSession`, which is typed as the base
		/// `Session`.
		/// </summary>
		static IntPtr n_GetCurrentSession (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.CurrentSession);
		}
		/// <summary>
		/// Same call pattern as `CurrentCastSession`, but the result is wrapped as the base
		/// `Session` type instead of `CastSession`.
		/// </summary>
		public virtual unsafe global::Android.Gms.Cast.Framework.Session? CurrentSession {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionManager']/method[@name='getCurrentSession' and count(parameter)=0]"
			[Register ("getCurrentSession", "()Lcom/google/android/gms/cast/framework/Session;", "GetGetCurrentSessionHandler")]
			get {
				const string __id = "getCurrentSession.()Lcom/google/android/gms/cast/framework/Session;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Session> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Delegate cache for the one-argument addSessionManagerListener. A separate field is
		/// needed because the two overloads have different JNI signatures.
		/// </summary>
		static Delegate? cb_addSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_;
		static Delegate GetAddSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Handler ()
		{
			if (cb_addSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_ == null)
				cb_addSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_);
			return cb_addSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_;
		}

		/// <summary>
		/// Converts the Java listener reference into its managed wrapper without taking ownership,
		/// then routes the call to the managed override of the one-argument
		/// `AddSessionManagerListener`.
		/// </summary>
		static void n_AddSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var listener = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.ISessionManagerListener> (native_listener, JniHandleOwnership.DoNotTransfer)!;
			__this.AddSessionManagerListener (listener);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionManager']/method[@name='addSessionManagerListener' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.SessionManagerListener']]"
		[Register ("addSessionManagerListener", "(Lcom/google/android/gms/cast/framework/SessionManagerListener;)V", "GetAddSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Handler")]
		public virtual unsafe void AddSessionManagerListener (global::Android.Gms.Cast.Framework.ISessionManagerListener? listener)
		{
			// A null listener is sent as a zero handle. A non-null listener must derive from
			// `Java.Lang.Object`, because the cast below is needed to read its JNI handle.
			const string __id = "addSessionManagerListener.(Lcom/google/android/gms/cast/framework/SessionManagerListener;)V";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the listener wrapper reachable until the Java call has returned. Otherwise
				// it could be collected, and its handle released, while Java is still using the
				// raw handle taken from it.
				GC.KeepAlive (listener);
			}
		}

		/// <summary>
		/// Delegate cache for the two-argument addSessionManagerListener, whose JNI signature adds
		/// a `java.lang.Class` parameter.
		/// </summary>
		static Delegate? cb_addSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_;
		static Delegate GetAddSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_Handler ()
		{
			if (cb_addSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_ == null)
				cb_addSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_AddSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_);
			return cb_addSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_;
		}

		/// <summary>
		/// The listener is converted with a non-null assertion, while `sessionClass` stays nullable
		/// and is passed through to the two-argument managed overload as it is.
		/// </summary>
		static void n_AddSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener, IntPtr native_sessionClass)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var listener = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.ISessionManagerListener> (native_listener, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Lang.Class? sessionClass = global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (native_sessionClass, JniHandleOwnership.DoNotTransfer);
			__this.AddSessionManagerListener (listener, sessionClass);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionManager']/method[@name='addSessionManagerListener' and count(parameter)=2 and parameter[1][@type='com.google.android.gms.cast.framework.SessionManagerListener'] and parameter[2][@type='java.lang.Class&lt;T&gt;']]"
		[Register ("addSessionManagerListener", "(Lcom/google/android/gms/cast/framework/SessionManagerListener;Ljava/lang/Class;)V", "GetAddSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_Handler")]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T extends com.google.android.gms.cast.framework.Session"})]
		public virtual unsafe void AddSessionManagerListener (global::Android.Gms.Cast.Framework.ISessionManagerListener? listener, global::Java.Lang.Class? sessionClass)
		{
			// The Java method is generic in `T`, bounded by `Session`, but the managed side takes
			// a raw `Java.Lang.Class`. Nothing here checks that the class fits that bound; the
			// Java call receives whatever class is passed.
			const string __id = "addSessionManagerListener.(Lcom/google/android/gms/cast/framework/SessionManagerListener;Ljava/lang/Class;)V";
			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				__args [1] = new JniArgumentValue ((sessionClass == null) ? IntPtr.Zero : ((global::Java.Lang.Object) sessionClass).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Both reference arguments are kept alive until the Java call has returned,
				// because only their raw handles were placed in the argument array.
				GC.KeepAlive (listener);
				GC.KeepAlive (sessionClass);
			}
		}

		/// <summary>
		/// Delegate cache for endCurrentSession. `_JniMarshal_PPZ_V` takes a JNI boolean and
		/// returns nothing.
		/// </summary>
		static Delegate? cb_endCurrentSession_Z;
		static Delegate GetEndCurrentSession_ZHandler ()
		{
			if (cb_endCurrentSession_Z == null)
				cb_endCurrentSession_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_EndCurrentSession_Z);
			return cb_endCurrentSession_Z;
		}

		/// <summary>
		/// The JNI boolean arrives already converted to `bool`, so no wrapper lookup is needed for
		/// the argument. Only the this pointer is resolved.
		/// </summary>
		static void n_EndCurrentSession_Z (IntPtr jnienv, IntPtr native__this, bool stopCasting)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.EndCurrentSession (stopCasting);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionManager']/method[@name='endCurrentSession' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("endCurrentSession", "(Z)V", "GetEndCurrentSession_ZHandler")]
		public virtual unsafe void EndCurrentSession (bool stopCasting)
		{
			// The flag is passed by value. No reference arguments are involved, so there is no
			// try/finally or `KeepAlive`.
			const string __id = "endCurrentSession.(Z)V";
			var __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (stopCasting);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Delegate cache for the one-argument removeSessionManagerListener, the counterpart of the
		/// add overload above.
		/// </summary>
		static Delegate? cb_removeSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_;
		static Delegate GetRemoveSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Handler ()
		{
			if (cb_removeSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_ == null)
				cb_removeSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_RemoveSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_);
			return cb_removeSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_;
		}

		/// <summary>
		/// Mirrors the add callback: wraps the listener without taking ownership and forwards it to
		/// the managed override.
		/// </summary>
		static void n_RemoveSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var listener = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.ISessionManagerListener> (native_listener, JniHandleOwnership.DoNotTransfer)!;
			__this.RemoveSessionManagerListener (listener);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionManager']/method[@name='removeSessionManagerListener' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.SessionManagerListener']]"
		[Register ("removeSessionManagerListener", "(Lcom/google/android/gms/cast/framework/SessionManagerListener;)V", "GetRemoveSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Handler")]
		public virtual unsafe void RemoveSessionManagerListener (global::Android.Gms.Cast.Framework.ISessionManagerListener? listener)
		{
			// Passes the listener's handle to Java in the same way as `AddSessionManagerListener`,
			// with null sent as a zero handle.
			const string __id = "removeSessionManagerListener.(Lcom/google/android/gms/cast/framework/SessionManagerListener;)V";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (listener);
			}
		}

		/// <summary>
		/// Delegate cache for the two-argument removeSessionManagerListener.
		/// </summary>
		static Delegate? cb_removeSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_;
		static Delegate GetRemoveSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_Handler ()
		{
			if (cb_removeSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_ == null)
				cb_removeSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_RemoveSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_);
			return cb_removeSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_;
		}

		/// <summary>
		/// Mirrors the two-argument add callback: `sessionClass` may be null, while the listener is
		/// asserted non-null.
		/// </summary>
		static void n_RemoveSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener, IntPtr native_sessionClass)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var listener = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.ISessionManagerListener> (native_listener, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Lang.Class? sessionClass = global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (native_sessionClass, JniHandleOwnership.DoNotTransfer);
			__this.RemoveSessionManagerListener (listener, sessionClass);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionManager']/method[@name='removeSessionManagerListener' and count(parameter)=2 and parameter[1][@type='com.google.android.gms.cast.framework.SessionManagerListener'] and parameter[2][@type='java.lang.Class&lt;T&gt;']]"
		[Register ("removeSessionManagerListener", "(Lcom/google/android/gms/cast/framework/SessionManagerListener;Ljava/lang/Class;)V", "GetRemoveSessionManagerListener_Lcom_google_android_gms_cast_framework_SessionManagerListener_Ljava_lang_Class_Handler")]
		[global::Java.Interop.JavaTypeParameters (new string [] {"T extends com.google.android.gms.cast.framework.Session"})]
		public virtual unsafe void RemoveSessionManagerListener (global::Android.Gms.Cast.Framework.ISessionManagerListener? listener, global::Java.Lang.Class? sessionClass)
		{
			// Same argument layout as the two-argument add: listener handle first, class handle
			// second, and each null sent as a zero handle.
			const string __id = "removeSessionManagerListener.(Lcom/google/android/gms/cast/framework/SessionManagerListener;Ljava/lang/Class;)V";
			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				__args [1] = new JniArgumentValue ((sessionClass == null) ? IntPtr.Zero : ((global::Java.Lang.Object) sessionClass).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (listener);
				GC.KeepAlive (sessionClass);
			}
		}

		/// <summary>
		/// Delegate cache for startSession, which takes one `Intent` reference.
		/// </summary>
		static Delegate? cb_startSession_Landroid_content_Intent_;
		static Delegate GetStartSession_Landroid_content_Intent_Handler ()
		{
			if (cb_startSession_Landroid_content_Intent_ == null)
				cb_startSession_Landroid_content_Intent_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_StartSession_Landroid_content_Intent_);
			return cb_startSession_Landroid_content_Intent_;
		}

		/// <summary>
		/// The `Intent` is looked up with `DoNotTransfer` and may be null. Either way it goes
		/// straight to the managed override of `StartSession`.
		/// </summary>
		static void n_StartSession_Landroid_content_Intent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_startSessionIntent)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Intent? startSessionIntent = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (native_startSessionIntent, JniHandleOwnership.DoNotTransfer);
			__this.StartSession (startSessionIntent);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionManager']/method[@name='startSession' and count(parameter)=1 and parameter[1][@type='android.content.Intent']]"
		[Register ("startSession", "(Landroid/content/Intent;)V", "GetStartSession_Landroid_content_Intent_Handler")]
		public virtual unsafe void StartSession (global::Android.Content.Intent? startSessionIntent)
		{
			// The `Intent` handle is passed to Java startSession, and the wrapper is kept alive in
			// the finally block until the call returns.
			const string __id = "startSession.(Landroid/content/Intent;)V";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((startSessionIntent == null) ? IntPtr.Zero : ((global::Java.Lang.Object) startSessionIntent).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (startSessionIntent);
			}
		}

		/// <summary>
		/// Member table binding this managed type to the Java class name. Every property, method
		/// and callback above that uses `_members` depends on it. Static initializers run before
		/// any static member is used, so its place at the end of the class does not matter.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/SessionManager", typeof (SessionManager));
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionProvider']"
	[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/SessionProvider", DoNotGenerateAcw=true)]
	public abstract class SessionProvider : global::Java.Lang.Object {

		/// <summary>
		/// Java class handle for SessionProvider, resolved through this class's own `_members`.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Exposes SessionProvider's member table to the base object machinery.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Java class handle and managed type that the runtime compares an instance against, to
		/// tell this binding apart from a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java SessionProvider; used when a Java instance is brought into
		/// managed code rather than created here.
		/// </summary>
		protected SessionProvider (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionProvider']/constructor[@name='SessionProvider' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
		[Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		protected unsafe SessionProvider (global::Android.Content.Context? context, string? category) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// When the peer is being attached to an existing Java instance, the handle is already
			// set and no second Java object must be created.
			if (Handle != IntPtr.Zero)
				return;

			// Converts `category` to a Java string local reference. This temporary reference is
			// deleted in the finally block once the constructor call is done.
			IntPtr native_category = JNIEnv.NewString (category);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [1] = new JniArgumentValue (native_category);
				// `GetType()` is passed so that, for a managed subclass, the Java object is
				// created for the Java class registered for that subclass. The handle is attached
				// before `FinishCreateInstance` runs the Java constructor, so this peer is already
				// linked if that constructor calls back into managed code.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Ljava/lang/String;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Ljava/lang/String;)V", this, __args);
			} finally {
				// Deleting the string's local reference is safe at this point, because the Java
				// constructor has already received it. `context` is kept alive until here because
				// only its raw handle was passed.
				JNIEnv.DeleteLocalRef (native_category);
				GC.KeepAlive (context);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionProvider']/method[@name='getCategory' and count(parameter)=0]"
		public unsafe string? Category {
			// The empty connector means no Java-to-managed callback is registered, so Java calls
			// to getCategory never reach managed code. The getter calls Java nonvirtually and
			// converts the returned string, releasing its local reference.
			[Register ("getCategory", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getCategory.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionProvider']/method[@name='getContext' and count(parameter)=0]"
		public unsafe global::Android.Content.Context? Context {
			// Like `Category`, this is a non-overridable getter: it calls getContext nonvirtually
			// and wraps the result, taking ownership of the returned local reference.
			[Register ("getContext", "()Landroid/content/Context;", "")]
			get {
				const string __id = "getContext.()Landroid/content/Context;";
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Android.Content.Context> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Delegate cache for isSessionRecoverable. `_JniMarshal_PP_Z` returns a JNI boolean.
		/// </summary>
		static Delegate? cb_isSessionRecoverable;
		static Delegate GetIsSessionRecoverableHandler ()
		{
			if (cb_isSessionRecoverable == null)
				cb_isSessionRecoverable = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsSessionRecoverable);
			return cb_isSessionRecoverable;
		}

		/// <summary>
		/// Java calls to isSessionRecoverable land here and are answered by the managed subclass's
		/// implementation of the abstract property.
		/// </summary>
		static bool n_IsSessionRecoverable (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionProvider> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsSessionRecoverable;
		}

		/// <summary>
		/// Every managed subclass must supply this value. Java reaches it through the
		/// `GetIsSessionRecoverableHandler` connector.
		/// </summary>
		public abstract bool IsSessionRecoverable {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionProvider']/method[@name='isSessionRecoverable' and count(parameter)=0]"
			[Register ("isSessionRecoverable", "()Z", "GetIsSessionRecoverableHandler")]
			get;
		}

		/// <summary>
		/// Delegate cache for createSession, which takes one Java string and returns an object
		/// reference.
		/// </summary>
		static Delegate? cb_createSession_Ljava_lang_String_;
		static Delegate GetCreateSession_Ljava_lang_String_Handler ()
		{
			if (cb_createSession_Ljava_lang_String_ == null)
				cb_createSession_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_CreateSession_Ljava_lang_String_);
			return cb_createSession_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the Java string argument without taking ownership, because the caller owns that
		/// reference. It then returns the managed subclass's result as a new local reference.
		/// </summary>
		static IntPtr n_CreateSession_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionProvider> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.CreateSession (p0));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionProvider']/method[@name='createSession' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("createSession", "(Ljava/lang/String;)Lcom/google/android/gms/cast/framework/Session;", "GetCreateSession_Ljava_lang_String_Handler")]
		public abstract global::Android.Gms.Cast.Framework.Session? CreateSession (string? p0);

		/// <summary>
		/// Member table for the abstract SessionProvider type; the invoker below keeps its own
		/// table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/SessionProvider", typeof (SessionProvider));
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionProvider']"
	[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/SessionProvider", DoNotGenerateAcw=true)]
	internal class SessionProviderInvoker : SessionProvider {

		/// <summary>
		/// Concrete wrapper for Java SessionProvider objects that have no managed subclass. Its
		/// abstract members are implemented by calling straight into Java.
		/// </summary>
		public SessionProviderInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		/// <summary>
		/// Keyed to the invoker type, so `ThresholdType` reports `SessionProviderInvoker` and not
		/// the abstract base.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/SessionProvider", typeof (SessionProviderInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public override unsafe bool IsSessionRecoverable {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionProvider']/method[@name='isSessionRecoverable' and count(parameter)=0]"
			[Register ("isSessionRecoverable", "()Z", "GetIsSessionRecoverableHandler")]
			get {
				// `InvokeAbstractBooleanMethod` always dispatches virtually on the Java object.
				// There is no managed body to fall back to, and the Java implementation decides
				// the result.
				const string __id = "isSessionRecoverable.()Z";
				return _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
			}
		}

		[Register ("createSession", "(Ljava/lang/String;)Lcom/google/android/gms/cast/framework/Session;", "GetCreateSession_Ljava_lang_String_Handler")]
		public override unsafe global::Android.Gms.Cast.Framework.Session? CreateSession (string? p0)
		{
			const string __id = "createSession.(Ljava/lang/String;)Lcom/google/android/gms/cast/framework/Session;";
			// The Java string made from `p0` is a temporary local reference, deleted in the
			// finally block even if the call throws. The returned session reference is owned by
			// the wrapper that `GetObject` creates.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Session> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionTransferCallback']"
	[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/SessionTransferCallback", DoNotGenerateAcw=true)]
	public abstract class SessionTransferCallback : global::Java.Lang.Object {

		/// <summary>
		/// Java class handle for SessionTransferCallback, resolved through this class's `_members`.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Exposes SessionTransferCallback's member table to the base object machinery.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Threshold class and type for this binding, used to tell a plain wrapper from a managed
		/// subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java SessionTransferCallback rather than creating a new one.
		/// </summary>
		protected SessionTransferCallback (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionTransferCallback']/constructor[@name='SessionTransferCallback' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe SessionTransferCallback () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creating a new Java object when the handle is already attached, the same rule
			// as the SessionProvider constructor.
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "()V";
			// No constructor arguments, so null is passed. The object is created for `GetType()`,
			// the handle is set, and then the Java constructor is finished, in that order.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		/// <summary>
		/// Delegate cache for onTransferFailed. `_JniMarshal_PPII_V` takes two JNI ints and returns
		/// nothing.
		/// </summary>
		static Delegate? cb_onTransferFailed_II;
		static Delegate GetOnTransferFailed_IIHandler ()
		{
			if (cb_onTransferFailed_II == null)
				cb_onTransferFailed_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_OnTransferFailed_II);
			return cb_onTransferFailed_II;
		}

		/// <summary>
		/// Routes Java's onTransferFailed to the managed override, passing both ints through
		/// unchanged.
		/// </summary>
		static void n_OnTransferFailed_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionTransferCallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnTransferFailed (p0, p1);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionTransferCallback']/method[@name='onTransferFailed' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("onTransferFailed", "(II)V", "GetOnTransferFailed_IIHandler")]
		public virtual unsafe void OnTransferFailed (int p0, int p1)
		{
			// The base implementation forwards both ints to the Java method. A managed subclass
			// overrides this to receive the event through the `n_` callback.
			const string __id = "onTransferFailed.(II)V";
			var __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue (p0);
			__args [1] = new JniArgumentValue (p1);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Delegate cache for onTransferred, whose JNI signature is an int followed by a
		/// `SessionState` reference.
		/// </summary>
		static Delegate? cb_onTransferred_ILcom_google_android_gms_cast_SessionState_;
		static Delegate GetOnTransferred_ILcom_google_android_gms_cast_SessionState_Handler ()
		{
			if (cb_onTransferred_ILcom_google_android_gms_cast_SessionState_ == null)
				cb_onTransferred_ILcom_google_android_gms_cast_SessionState_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIL_V) n_OnTransferred_ILcom_google_android_gms_cast_SessionState_);
			return cb_onTransferred_ILcom_google_android_gms_cast_SessionState_;
		}

		/// <summary>
		/// The int is passed through as it is. The `SessionState` reference is wrapped without
		/// taking ownership before the managed override is called.
		/// </summary>
		static void n_OnTransferred_ILcom_google_android_gms_cast_SessionState_ (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionTransferCallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p1 = global::Java.Lang.Object.GetObject<Android.Gms.Cast.SessionState> (native_p1, JniHandleOwnership.DoNotTransfer)!;
			__this.OnTransferred (p0, p1);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionTransferCallback']/method[@name='onTransferred' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='com.google.android.gms.cast.SessionState']]"
		[Register ("onTransferred", "(ILcom/google/android/gms/cast/SessionState;)V", "GetOnTransferred_ILcom_google_android_gms_cast_SessionState_Handler")]
		public virtual unsafe void OnTransferred (int p0, global::Android.Gms.Cast.SessionState? p1)
		{
			// Sends the int and the `SessionState` handle to Java, with a null state sent as a
			// zero handle, and keeps the state wrapper alive until the call returns.
			const string __id = "onTransferred.(ILcom/google/android/gms/cast/SessionState;)V";
			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Delegate cache for onTransferring, which takes one JNI int.
		/// </summary>
		static Delegate? cb_onTransferring_I;
		static Delegate GetOnTransferring_IHandler ()
		{
			if (cb_onTransferring_I == null)
				cb_onTransferring_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_OnTransferring_I);
			return cb_onTransferring_I;
		}

		/// <summary>
		/// Routes Java's onTransferring to the managed override with its int argument.
		/// </summary>
		static void n_OnTransferring_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.SessionTransferCallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnTransferring (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionTransferCallback']/method[@name='onTransferring' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onTransferring", "(I)V", "GetOnTransferring_IHandler")]
		public virtual unsafe void OnTransferring (int p0)
		{
			// Base implementation: forwards the single int to the Java method. There is no
			// reference argument, so nothing needs `KeepAlive`.
			const string __id = "onTransferring.(I)V";
			var __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		/// <summary>
		/// Member table binding this managed type to the Java SessionTransferCallback class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/SessionTransferCallback", typeof (SessionTransferCallback));
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='SessionTransferCallback']"
	[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/SessionTransferCallback", DoNotGenerateAcw=true)]
	internal class SessionTransferCallbackInvoker : SessionTransferCallback {

		/// <summary>
		/// Concrete wrapper for Java SessionTransferCallback objects. SessionTransferCallback
		/// declares no abstract members, so the invoker overrides only its member table and
		/// threshold type.
		/// </summary>
		public SessionTransferCallbackInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		/// <summary>
		/// Keyed to the invoker type, so it reports itself through `ThresholdType` when the runtime
		/// compares types.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/SessionTransferCallback", typeof (SessionTransferCallbackInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

	}
}
