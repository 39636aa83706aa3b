/*
 * Lets .NET code and Java objects exchange Cast session lifecycle callbacks. The interface
 * declares one method per Java callback, and the invoker wraps an existing Java object that
 * implements it. Each public invoker method looks up its Java method ID once, turns its arguments
 * into JNI values, calls Java and then frees the local references it created. Each static n_
 * method takes a JNI environment and raw handles, as a native callback would, rebuilds managed
 * objects and forwards to the managed implementation. Its Get...Handler builds and caches the
 * delegate for it. All method ID lookups use a class reference that the constructor takes and
 * Dispose releases.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast.Framework
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='SessionManagerListener']"
	[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/SessionManagerListener", "", "Android.Gms.Cast.Framework.ISessionManagerListenerInvoker")]
	internal interface ISessionManagerListener : IJavaObject
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='SessionManagerListener']/method[@name='onSessionEnded' and count(parameter)=2 and parameter[1][@type='com.google.android.gms.cast.framework.Session'] and parameter[2][@type='int']]"
		
		void OnSessionEnded (Java.Lang.Object session, int error);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='SessionManagerListener']/method[@name='onSessionEnding' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.Session']]"
		
		void OnSessionEnding (Java.Lang.Object session);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='SessionManagerListener']/method[@name='onSessionResumeFailed' and count(parameter)=2 and parameter[1][@type='com.google.android.gms.cast.framework.Session'] and parameter[2][@type='int']]"
		
		void OnSessionResumeFailed (Java.Lang.Object session, int error);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='SessionManagerListener']/method[@name='onSessionResumed' and count(parameter)=2 and parameter[1][@type='com.google.android.gms.cast.framework.Session'] and parameter[2][@type='boolean']]"
		
		void OnSessionResumed (Java.Lang.Object session, bool wasSuspended);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='SessionManagerListener']/method[@name='onSessionResuming' and count(parameter)=2 and parameter[1][@type='com.google.android.gms.cast.framework.Session'] and parameter[2][@type='java.lang.String']]"
		
		void OnSessionResuming (Java.Lang.Object session, string sessionId);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='SessionManagerListener']/method[@name='onSessionStartFailed' and count(parameter)=2 and parameter[1][@type='com.google.android.gms.cast.framework.Session'] and parameter[2][@type='int']]"
		
		void OnSessionStartFailed (Java.Lang.Object session, int error);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='SessionManagerListener']/method[@name='onSessionStarted' and count(parameter)=2 and parameter[1][@type='com.google.android.gms.cast.framework.Session'] and parameter[2][@type='java.lang.String']]"
		
		void OnSessionStarted (Java.Lang.Object session, string sessionId);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='SessionManagerListener']/method[@name='onSessionStarting' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.Session']]"
		
		void OnSessionStarting (Java.Lang.Object session);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/interface[@name='SessionManagerListener']/method[@name='onSessionSuspended' and count(parameter)=2 and parameter[1][@type='com.google.android.gms.cast.framework.Session'] and parameter[2][@type='int']]"
		
		void OnSessionSuspended (Java.Lang.Object session, int reason);

	}

	/// <summary>
	/// Wraps a Java object that is already known to implement the listener interface.
	/// DoNotGenerateAcw means no Java callable wrapper class is produced for this type, so it only
	/// forwards calls to an existing Java instance.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/SessionManagerListener", DoNotGenerateAcw=true)]
	internal class ISessionManagerListenerInvoker : global::Java.Lang.Object, IJavaObject, ISessionManagerListener
	{
		/// <summary>
		/// Peer-member table keyed on the Java interface name. java_class_ref and JniPeerMembers
		/// both read from it, so it is shared by every invoker instance.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/SessionManagerListener", typeof (ISessionManagerListenerInvoker));

		/// <summary>
		/// Handle of the interface class itself. Only Validate uses it, for the instance-of check.
		/// It is not the same as class_ref, which holds the concrete class of one wrapped object.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Returns the per-instance concrete class rather than the interface class, so after
		/// Dispose this reads as IntPtr.Zero.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the runtime class of the wrapped Java object, owned by this
		/// instance. Every GetMethodID call below resolves against it, so method IDs come from the
		/// implementing class.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed peer for a raw handle. transfer says whether the caller hands over
		/// its reference or keeps it.
		/// </summary>
		public static ISessionManagerListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<ISessionManagerListener> (handle, transfer);
		}

		/// <summary>
		/// Runs as the base-constructor argument, so the type check happens before the base
		/// constructor receives the handle. A handle whose object does not implement the interface
		/// throws InvalidCastException, and the message carries the object's actual Java class
		/// name.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.google.android.gms.cast.framework.SessionManagerListener"));
			return handle;
		}

		/// <summary>
		/// Deletes the global class reference and then zeroes it, so a second Dispose skips the
		/// delete instead of freeing it twice. The cached method IDs are not released because JNI
		/// method IDs are not references.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// The order here matters. GetObjectClass returns a local reference, which stops being
		/// valid once the current JNI frame ends. The constructor therefore promotes it to a global
		/// reference for class_ref and then deletes the local one.
		/// </summary>
		public ISessionManagerListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr class_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (class_ref);
			JNIEnv.DeleteLocalRef (class_ref);
		}

		/// <summary>
		/// Cached delegate for the Java-to-.NET path. Because the field is static, one delegate
		/// serves every instance and stays reachable for the life of the process.
		/// </summary>
		static Delegate? cb_onSessionEnded_Lcom_google_android_gms_cast_framework_Session_I;
#pragma warning disable 0169
		/// <summary>
		/// Builds the delegate on first call and returns the cached one afterwards. The marshal
		/// type name spells the n_ signature. For PPLI_V that is two pointers (jnienv and
		/// native__this), one object reference (L, native_session), one int (I, error) and a void
		/// return (V).
		/// </summary>
		static Delegate GetOnSessionEnded_Lcom_google_android_gms_cast_framework_Session_IHandler ()
		{
			if (cb_onSessionEnded_Lcom_google_android_gms_cast_framework_Session_I == null)
				cb_onSessionEnded_Lcom_google_android_gms_cast_framework_Session_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnSessionEnded_Lcom_google_android_gms_cast_framework_Session_I);
			return cb_onSessionEnded_Lcom_google_android_gms_cast_framework_Session_I;
		}

		/// <summary>
		/// Both objects are looked up with DoNotTransfer, so the Java caller keeps ownership of its
		/// references. The session arrives as a plain Java.Lang.Object rather than a typed session
		/// wrapper. The ! operators only silence nullability warnings and perform no check.
		/// </summary>
		static void n_OnSessionEnded_Lcom_google_android_gms_cast_framework_Session_I (IntPtr jnienv, IntPtr native__this, IntPtr native_session, int error)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ISessionManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var session = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_session, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionEnded (session, error);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance method ID cache, where IntPtr.Zero means not yet looked up. It is per
		/// instance because it resolves against this instance's class_ref.
		/// </summary>
		IntPtr id_onSessionEnded_Lcom_google_android_gms_cast_framework_Session_I;
		/// <summary>
		/// Calls the Java method "(Lcom/google/android/gms/cast/framework/Session;I)V", which takes
		/// a session object and an int and returns nothing. The ID lookup happens only on the first
		/// call.
		/// </summary>
		public unsafe void OnSessionEnded (global::Java.Lang.Object session, int error)
		{
			if (id_onSessionEnded_Lcom_google_android_gms_cast_framework_Session_I == IntPtr.Zero)
				id_onSessionEnded_Lcom_google_android_gms_cast_framework_Session_I = JNIEnv.GetMethodID (class_ref, "onSessionEnded", "(Lcom/google/android/gms/cast/framework/Session;I)V");
			// Creates a local JNI reference so the session can be passed as a Java object. The
			// reference is deleted right after the call so local references do not pile up.
			IntPtr native_session = JNIEnv.ToLocalJniHandle (session);
			// The argument array lives on the stack for this call only. Slot order must match the
			// JNI signature: slot 0 holds the session and slot 1 holds the int.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_session);
			__args [1] = new JValue (error);
			JNIEnv.CallVoidMethod (Handle, id_onSessionEnded_Lcom_google_android_gms_cast_framework_Session_I, __args);
			JNIEnv.DeleteLocalRef (native_session);
		}

		static Delegate? cb_onSessionEnding_Lcom_google_android_gms_cast_framework_Session_;
#pragma warning disable 0169
		/// <summary>
		/// Same caching pattern as above, with _JniMarshal_PPL_V: env, this and one object
		/// reference, returning void, matching the single session parameter.
		/// </summary>
		static Delegate GetOnSessionEnding_Lcom_google_android_gms_cast_framework_Session_Handler ()
		{
			if (cb_onSessionEnding_Lcom_google_android_gms_cast_framework_Session_ == null)
				cb_onSessionEnding_Lcom_google_android_gms_cast_framework_Session_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnSessionEnding_Lcom_google_android_gms_cast_framework_Session_);
			return cb_onSessionEnding_Lcom_google_android_gms_cast_framework_Session_;
		}

		/// <summary>
		/// Unwraps only the listener and the session before forwarding, because this callback
		/// carries no second argument.
		/// </summary>
		static void n_OnSessionEnding_Lcom_google_android_gms_cast_framework_Session_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ISessionManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var session = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_session, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionEnding (session);
		}
#pragma warning restore 0169

		IntPtr id_onSessionEnding_Lcom_google_android_gms_cast_framework_Session_;
		/// <summary>
		/// The JNI signature here is "(Lcom/google/android/gms/cast/framework/Session;)V", so the
		/// array holds a single slot.
		/// </summary>
		public unsafe void OnSessionEnding (global::Java.Lang.Object session)
		{
			if (id_onSessionEnding_Lcom_google_android_gms_cast_framework_Session_ == IntPtr.Zero)
				id_onSessionEnding_Lcom_google_android_gms_cast_framework_Session_ = JNIEnv.GetMethodID (class_ref, "onSessionEnding", "(Lcom/google/android/gms/cast/framework/Session;)V");
			IntPtr native_session = JNIEnv.ToLocalJniHandle (session);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_session);
			JNIEnv.CallVoidMethod (Handle, id_onSessionEnding_Lcom_google_android_gms_cast_framework_Session_, __args);
			JNIEnv.DeleteLocalRef (native_session);
		}

		static Delegate? cb_onSessionResumeFailed_Lcom_google_android_gms_cast_framework_Session_I;
#pragma warning disable 0169
		static Delegate GetOnSessionResumeFailed_Lcom_google_android_gms_cast_framework_Session_IHandler ()
		{
			if (cb_onSessionResumeFailed_Lcom_google_android_gms_cast_framework_Session_I == null)
				cb_onSessionResumeFailed_Lcom_google_android_gms_cast_framework_Session_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnSessionResumeFailed_Lcom_google_android_gms_cast_framework_Session_I);
			return cb_onSessionResumeFailed_Lcom_google_android_gms_cast_framework_Session_I;
		}

		/// <summary>
		/// Same shape as n_OnSessionEnded. The int is forwarded unchanged as error.
		/// </summary>
		static void n_OnSessionResumeFailed_Lcom_google_android_gms_cast_framework_Session_I (IntPtr jnienv, IntPtr native__this, IntPtr native_session, int error)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ISessionManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var session = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_session, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionResumeFailed (session, error);
		}
#pragma warning restore 0169

		IntPtr id_onSessionResumeFailed_Lcom_google_android_gms_cast_framework_Session_I;
		/// <summary>
		/// Same call sequence as OnSessionEnded, aimed at onSessionResumeFailed. The int travels in
		/// slot 1.
		/// </summary>
		public unsafe void OnSessionResumeFailed (global::Java.Lang.Object session, int error)
		{
			if (id_onSessionResumeFailed_Lcom_google_android_gms_cast_framework_Session_I == IntPtr.Zero)
				id_onSessionResumeFailed_Lcom_google_android_gms_cast_framework_Session_I = JNIEnv.GetMethodID (class_ref, "onSessionResumeFailed", "(Lcom/google/android/gms/cast/framework/Session;I)V");
			IntPtr native_session = JNIEnv.ToLocalJniHandle (session);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_session);
			__args [1] = new JValue (error);
			JNIEnv.CallVoidMethod (Handle, id_onSessionResumeFailed_Lcom_google_android_gms_cast_framework_Session_I, __args);
			JNIEnv.DeleteLocalRef (native_session);
		}

		static Delegate? cb_onSessionResumed_Lcom_google_android_gms_cast_framework_Session_Z;
#pragma warning disable 0169
		/// <summary>
		/// PPLZ_V matches env, this, one object reference and a Java boolean (Z), returning void.
		/// </summary>
		static Delegate GetOnSessionResumed_Lcom_google_android_gms_cast_framework_Session_ZHandler ()
		{
			if (cb_onSessionResumed_Lcom_google_android_gms_cast_framework_Session_Z == null)
				cb_onSessionResumed_Lcom_google_android_gms_cast_framework_Session_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLZ_V) n_OnSessionResumed_Lcom_google_android_gms_cast_framework_Session_Z);
			return cb_onSessionResumed_Lcom_google_android_gms_cast_framework_Session_Z;
		}

		/// <summary>
		/// The Java boolean arrives already marshalled as a .NET bool, so wasSuspended is forwarded
		/// without any conversion.
		/// </summary>
		static void n_OnSessionResumed_Lcom_google_android_gms_cast_framework_Session_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_session, bool wasSuspended)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ISessionManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var session = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_session, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionResumed (session, wasSuspended);
		}
#pragma warning restore 0169

		IntPtr id_onSessionResumed_Lcom_google_android_gms_cast_framework_Session_Z;
		/// <summary>
		/// The signature ends in Z, so slot 1 holds a boolean JValue built from wasSuspended.
		/// </summary>
		public unsafe void OnSessionResumed (global::Java.Lang.Object session, bool wasSuspended)
		{
			if (id_onSessionResumed_Lcom_google_android_gms_cast_framework_Session_Z == IntPtr.Zero)
				id_onSessionResumed_Lcom_google_android_gms_cast_framework_Session_Z = JNIEnv.GetMethodID (class_ref, "onSessionResumed", "(Lcom/google/android/gms/cast/framework/Session;Z)V");
			IntPtr native_session = JNIEnv.ToLocalJniHandle (session);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_session);
			__args [1] = new JValue (wasSuspended);
			JNIEnv.CallVoidMethod (Handle, id_onSessionResumed_Lcom_google_android_gms_cast_framework_Session_Z, __args);
			JNIEnv.DeleteLocalRef (native_session);
		}

		static Delegate? cb_onSessionResuming_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// PPLL_V matches env, this and two object references. The second reference is the Java
		/// string.
		/// </summary>
		static Delegate GetOnSessionResuming_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_Handler ()
		{
			if (cb_onSessionResuming_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_ == null)
				cb_onSessionResuming_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnSessionResuming_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_);
			return cb_onSessionResuming_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards both the session and a converted session ID string to the managed listener.
		/// </summary>
		static void n_OnSessionResuming_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_sessionId)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ISessionManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var session = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_session, JniHandleOwnership.DoNotTransfer)!;
			// Copies the Java string into a .NET string. DoNotTransfer leaves the Java reference
			// with the caller, so this method does not delete it.
			string? sessionId = JNIEnv.GetString (native_sessionId, JniHandleOwnership.DoNotTransfer);
			__this.OnSessionResuming (session, sessionId!);
		}
#pragma warning restore 0169

		IntPtr id_onSessionResuming_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_;
		/// <summary>
		/// Passes two references, the session and a Java string, so both must be freed after the
		/// call.
		/// </summary>
		public unsafe void OnSessionResuming (global::Java.Lang.Object session, string sessionId)
		{
			if (id_onSessionResuming_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_ == IntPtr.Zero)
				id_onSessionResuming_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onSessionResuming", "(Lcom/google/android/gms/cast/framework/Session;Ljava/lang/String;)V");
			IntPtr native_session = JNIEnv.ToLocalJniHandle (session);
			// Creates a new local reference to a Java string that holds sessionId. It stays alive
			// until the DeleteLocalRef below.
			IntPtr native_sessionId = JNIEnv.NewString (sessionId);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_session);
			__args [1] = new JValue (native_sessionId);
			JNIEnv.CallVoidMethod (Handle, id_onSessionResuming_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_, __args);
			// Frees both local references created above, in the order they were made.
			JNIEnv.DeleteLocalRef (native_session);
			JNIEnv.DeleteLocalRef (native_sessionId);
		}

		static Delegate? cb_onSessionStartFailed_Lcom_google_android_gms_cast_framework_Session_I;
#pragma warning disable 0169
		static Delegate GetOnSessionStartFailed_Lcom_google_android_gms_cast_framework_Session_IHandler ()
		{
			if (cb_onSessionStartFailed_Lcom_google_android_gms_cast_framework_Session_I == null)
				cb_onSessionStartFailed_Lcom_google_android_gms_cast_framework_Session_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnSessionStartFailed_Lcom_google_android_gms_cast_framework_Session_I);
			return cb_onSessionStartFailed_Lcom_google_android_gms_cast_framework_Session_I;
		}

		/// <summary>
		/// Same shape as the other session-plus-int callbacks. The int is forwarded as error.
		/// </summary>
		static void n_OnSessionStartFailed_Lcom_google_android_gms_cast_framework_Session_I (IntPtr jnienv, IntPtr native__this, IntPtr native_session, int error)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ISessionManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var session = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_session, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionStartFailed (session, error);
		}
#pragma warning restore 0169

		IntPtr id_onSessionStartFailed_Lcom_google_android_gms_cast_framework_Session_I;
		/// <summary>
		/// Same call sequence as OnSessionEnded, aimed at onSessionStartFailed.
		/// </summary>
		public unsafe void OnSessionStartFailed (global::Java.Lang.Object session, int error)
		{
			if (id_onSessionStartFailed_Lcom_google_android_gms_cast_framework_Session_I == IntPtr.Zero)
				id_onSessionStartFailed_Lcom_google_android_gms_cast_framework_Session_I = JNIEnv.GetMethodID (class_ref, "onSessionStartFailed", "(Lcom/google/android/gms/cast/framework/Session;I)V");
			IntPtr native_session = JNIEnv.ToLocalJniHandle (session);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_session);
			__args [1] = new JValue (error);
			JNIEnv.CallVoidMethod (Handle, id_onSessionStartFailed_Lcom_google_android_gms_cast_framework_Session_I, __args);
			JNIEnv.DeleteLocalRef (native_session);
		}

		static Delegate? cb_onSessionStarted_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnSessionStarted_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_Handler ()
		{
			if (cb_onSessionStarted_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_ == null)
				cb_onSessionStarted_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnSessionStarted_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_);
			return cb_onSessionStarted_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_;
		}

		/// <summary>
		/// Same string handling as n_OnSessionResuming: the Java string is copied and its reference
		/// is left with the caller.
		/// </summary>
		static void n_OnSessionStarted_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_sessionId)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ISessionManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var session = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_session, JniHandleOwnership.DoNotTransfer)!;
			string? sessionId = JNIEnv.GetString (native_sessionId, JniHandleOwnership.DoNotTransfer);
			__this.OnSessionStarted (session, sessionId!);
		}
#pragma warning restore 0169

		IntPtr id_onSessionStarted_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_;
		/// <summary>
		/// Same two-reference sequence as OnSessionResuming, aimed at onSessionStarted. Both local
		/// references are deleted after the call.
		/// </summary>
		public unsafe void OnSessionStarted (global::Java.Lang.Object session, string sessionId)
		{
			if (id_onSessionStarted_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_ == IntPtr.Zero)
				id_onSessionStarted_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onSessionStarted", "(Lcom/google/android/gms/cast/framework/Session;Ljava/lang/String;)V");
			IntPtr native_session = JNIEnv.ToLocalJniHandle (session);
			IntPtr native_sessionId = JNIEnv.NewString (sessionId);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_session);
			__args [1] = new JValue (native_sessionId);
			JNIEnv.CallVoidMethod (Handle, id_onSessionStarted_Lcom_google_android_gms_cast_framework_Session_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_session);
			JNIEnv.DeleteLocalRef (native_sessionId);
		}

		static Delegate? cb_onSessionStarting_Lcom_google_android_gms_cast_framework_Session_;
#pragma warning disable 0169
		static Delegate GetOnSessionStarting_Lcom_google_android_gms_cast_framework_Session_Handler ()
		{
			if (cb_onSessionStarting_Lcom_google_android_gms_cast_framework_Session_ == null)
				cb_onSessionStarting_Lcom_google_android_gms_cast_framework_Session_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnSessionStarting_Lcom_google_android_gms_cast_framework_Session_);
			return cb_onSessionStarting_Lcom_google_android_gms_cast_framework_Session_;
		}

		/// <summary>
		/// Single-argument callback, handled the same way as n_OnSessionEnding.
		/// </summary>
		static void n_OnSessionStarting_Lcom_google_android_gms_cast_framework_Session_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ISessionManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var session = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_session, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionStarting (session);
		}
#pragma warning restore 0169

		IntPtr id_onSessionStarting_Lcom_google_android_gms_cast_framework_Session_;
		/// <summary>
		/// One-slot call sequence, the same as OnSessionEnding, aimed at onSessionStarting.
		/// </summary>
		public unsafe void OnSessionStarting (global::Java.Lang.Object session)
		{
			if (id_onSessionStarting_Lcom_google_android_gms_cast_framework_Session_ == IntPtr.Zero)
				id_onSessionStarting_Lcom_google_android_gms_cast_framework_Session_ = JNIEnv.GetMethodID (class_ref, "onSessionStarting", "(Lcom/google/android/gms/cast/framework/Session;)V");
			IntPtr native_session = JNIEnv.ToLocalJniHandle (session);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_session);
			JNIEnv.CallVoidMethod (Handle, id_onSessionStarting_Lcom_google_android_gms_cast_framework_Session_, __args);
			JNIEnv.DeleteLocalRef (native_session);
		}

		static Delegate? cb_onSessionSuspended_Lcom_google_android_gms_cast_framework_Session_I;
#pragma warning disable 0169
		static Delegate GetOnSessionSuspended_Lcom_google_android_gms_cast_framework_Session_IHandler ()
		{
			if (cb_onSessionSuspended_Lcom_google_android_gms_cast_framework_Session_I == null)
				cb_onSessionSuspended_Lcom_google_android_gms_cast_framework_Session_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_OnSessionSuspended_Lcom_google_android_gms_cast_framework_Session_I);
			return cb_onSessionSuspended_Lcom_google_android_gms_cast_framework_Session_I;
		}

		/// <summary>
		/// The int is forwarded to the managed listener as reason.
		/// </summary>
		static void n_OnSessionSuspended_Lcom_google_android_gms_cast_framework_Session_I (IntPtr jnienv, IntPtr native__this, IntPtr native_session, int reason)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.ISessionManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var session = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_session, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSessionSuspended (session, reason);
		}
#pragma warning restore 0169

		IntPtr id_onSessionSuspended_Lcom_google_android_gms_cast_framework_Session_I;
		/// <summary>
		/// Same call sequence as OnSessionEnded, aimed at onSessionSuspended, with reason in slot
		/// 1.
		/// </summary>
		public unsafe void OnSessionSuspended (global::Java.Lang.Object session, int reason)
		{
			if (id_onSessionSuspended_Lcom_google_android_gms_cast_framework_Session_I == IntPtr.Zero)
				id_onSessionSuspended_Lcom_google_android_gms_cast_framework_Session_I = JNIEnv.GetMethodID (class_ref, "onSessionSuspended", "(Lcom/google/android/gms/cast/framework/Session;I)V");
			IntPtr native_session = JNIEnv.ToLocalJniHandle (session);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_session);
			__args [1] = new JValue (reason);
			JNIEnv.CallVoidMethod (Handle, id_onSessionSuspended_Lcom_google_android_gms_cast_framework_Session_I, __args);
			JNIEnv.DeleteLocalRef (native_session);
		}

	}

}
