/*
 * Exposes a Java Cast seek-options object to .NET as a managed peer with four read-only
 * properties: custom JSON data, an infinite-seek flag, a position and a resume state. Each getter
 * calls the matching Java method through the shared _members table, so values are read from the
 * Java object and not kept in managed fields. For each property, a static handler lazily builds a
 * delegate that lets Java call an n_ method. That method finds the managed peer and reads the same
 * property, so an override in a .NET subclass is also what Java sees.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;


namespace Android.Gms.Cast {
// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaSeekOptions']"
[global::Android.Runtime.Register ("com/google/android/gms/cast/MediaSeekOptions", DoNotGenerateAcw=true)]
public class MediaSeekOptions : global::Java.Lang.Object {

		/// <summary>
		/// JNI class handle taken from _members, which must already be initialized by its static
		/// initializer.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Gives the base object infrastructure this binding's Java class and managed type.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when the runtime wraps an existing Java reference; transfer says whether the new
		/// wrapper owns that handle.
		/// </summary>
		protected MediaSeekOptions (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static Delegate cb_getCustomData;
#pragma warning disable 0169
		/// <summary>
		/// Creates the callback delegate on first request and reuses it afterwards; the Register
		/// attribute on CustomData names this method so the runtime can find it.
		/// </summary>
		static Delegate GetGetCustomDataHandler ()
		{
			if (cb_getCustomData == null)
				cb_getCustomData = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCustomData);
			return cb_getCustomData;
		}

		static IntPtr n_GetCustomData (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because the handle belongs to the Java caller, not this wrapper.
			global::Android.Gms.Cast.MediaSeekOptions __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaSeekOptions> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Turns the managed result into a local JNI reference handed back to Java.
			return JNIEnv.ToLocalJniHandle (__this.CustomData);
		}
#pragma warning restore 0169

		public virtual unsafe global::Org.Json.JSONObject? CustomData {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaSeekOptions']/method[@name='getCustomData' and count(parameter)=0]"
			[Register ("getCustomData", "()Lorg/json/JSONObject;", "GetGetCustomDataHandler")]
			get {
				// TransferLocalRef lets the returned wrapper take ownership of the local reference
				// produced by the call.
				return global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getCustomData.()Lorg/json/JSONObject;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		static Delegate cb_isSeekToInfinite;
#pragma warning disable 0169
		static Delegate GetIsSeekToInfiniteHandler ()
		{
			if (cb_isSeekToInfinite == null)
				cb_isSeekToInfinite = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsSeekToInfinite);
			return cb_isSeekToInfinite;
		}

		static bool n_IsSeekToInfinite (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaSeekOptions __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaSeekOptions> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsSeekToInfinite;
		}
#pragma warning restore 0169

		public virtual unsafe bool IsSeekToInfinite {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaSeekOptions']/method[@name='isSeekToInfinite' and count(parameter)=0]"
			[Register ("isSeekToInfinite", "()Z", "GetIsSeekToInfiniteHandler")]
			get {
				// The key joins the Java method name with its JNI signature; ()Z means no
				// arguments and a boolean result.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isSeekToInfinite.()Z", this, null);
			}
		}

		static Delegate cb_getPosition;
#pragma warning disable 0169
		static Delegate GetGetPositionHandler ()
		{
			if (cb_getPosition == null)
				cb_getPosition = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetPosition);
			return cb_getPosition;
		}

		static long n_GetPosition (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaSeekOptions __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaSeekOptions> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Position;
		}
#pragma warning restore 0169

		public virtual unsafe long Position {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaSeekOptions']/method[@name='getPosition' and count(parameter)=0]"
			[Register ("getPosition", "()J", "GetGetPositionHandler")]
			get {
				// ()J is a Java long, a 64-bit value that maps to C# long.
				return _members.InstanceMethods.InvokeVirtualInt64Method ("getPosition.()J", this, null);
			}
		}

		static Delegate cb_getResumeState;
#pragma warning disable 0169
		static Delegate GetGetResumeStateHandler ()
		{
			if (cb_getResumeState == null)
				cb_getResumeState = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetResumeState);
			return cb_getResumeState;
		}

		static int n_GetResumeState (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaSeekOptions __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaSeekOptions> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.ResumeState;
		}
#pragma warning restore 0169

		public virtual unsafe int ResumeState {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaSeekOptions']/method[@name='getResumeState' and count(parameter)=0]"
			[Register ("getResumeState", "()I", "GetGetResumeStateHandler")]
			get {
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getResumeState.()I", this, null);
			}
		}

		/// <summary>
		/// Binds the Java class name to this managed type; every invocation and the class handle
		/// above go through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/MediaSeekOptions", typeof (MediaSeekOptions));
	}
}
