/*
 * Exposes a Java class with one string-taking method to .NET. Precache converts the .NET string to
 * a Java string, calls Java and frees the string reference. The static n_Precache and its cached
 * handler convert in the other direction, copying a Java string and forwarding it to the managed
 * virtual method.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast.Framework
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='PrecacheManager']"
	[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/PrecacheManager", DoNotGenerateAcw=true)]
	public class PrecacheManager : global::Java.Lang.Object
	{
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/PrecacheManager", typeof (PrecacheManager));

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference. No public constructor is declared here, so instances
		/// come through this path.
		/// </summary>
		protected PrecacheManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static Delegate? cb_precache_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetPrecache_Ljava_lang_String_Handler ()
		{
			if (cb_precache_Ljava_lang_String_ == null)
				cb_precache_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Precache_Ljava_lang_String_);
			return cb_precache_Ljava_lang_String_;
		}

		/// <summary>
		/// Copies the Java string with DoNotTransfer, leaving its reference with the caller. The !
		/// only silences the nullability warning and does not check the value.
		/// </summary>
		static void n_Precache_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_data)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.PrecacheManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string? data = JNIEnv.GetString (native_data, JniHandleOwnership.DoNotTransfer);
			__this.Precache (data!);
		}
#pragma warning restore 0169


		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='PrecacheManager']/method[@name='precache' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("precache", "(Ljava/lang/String;)V", "GetPrecache_Ljava_lang_String_Handler")]
		public virtual unsafe void Precache (string? data)
		{
			// Creates a local reference to a Java string holding data, which the finally block
			// must delete.
			IntPtr native_data = JNIEnv.NewString (data);
			// The finally block deletes the string reference even if the Java call throws.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_data);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("precache.(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_data);
			}
		}

	}
}
