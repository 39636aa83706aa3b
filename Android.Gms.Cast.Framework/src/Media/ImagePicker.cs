/*
 * Exposes a Java image-picker class of the Cast framework to C#, so that managed code can call its
 * two onPickImage overloads, and managed subclasses can override them and be called back from
 * Java. Each overload is a pair of paths: a public virtual method that marshals its arguments into
 * JNI values and invokes the Java method, and a static native callback, found through the Register
 * attribute's handler name, that turns Java handles back into managed peers and calls the virtual
 * method. All JNI lookups go through the one shared peer-member table.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast.Framework.Media {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='ImagePicker']"
	[Register ("com/google/android/gms/cast/framework/media/ImagePicker", DoNotGenerateAcw=true)]
	public class ImagePicker : Java.Lang.Object {
		/// <summary>
		/// Single per-type table of JNI class and method lookups; every property, the constructor
		/// and both outgoing calls read from it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/media/ImagePicker", typeof (ImagePicker));

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Handle of this exact Java class, used by the binding runtime to tell a call on this type
		/// from a call on a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; the transfer value decides whether this wrapper takes
		/// ownership of the JNI reference.
		/// </summary>
		protected ImagePicker (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='ImagePicker']/constructor[@name='ImagePicker' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe ImagePicker () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means a Java object was already bound to this wrapper, so creating
			// another would leak or replace it.
			if (Handle != IntPtr.Zero)
				return;


			// Passing GetType() rather than this class lets a managed subclass get an instance of
			// its own Java counterpart.
			var __id = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			SetHandle (__id.Handle, JniHandleOwnership.TransferLocalRef);
			// Must follow SetHandle, because the Java constructor runs against the handle now
			// stored in this wrapper.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// Cached native-callback delegate for the MediaMetadata plus ImageHints overload, created
		/// at most once.
		/// </summary>
		static Delegate cb_onPickImage_Lcom_google_android_gms_cast_MediaMetadata_Lcom_google_android_gms_cast_framework_media_ImageHints_;
#pragma warning disable 0169
		static Delegate GetOnPickImage_Lcom_google_android_gms_cast_MediaMetadata_Lcom_google_android_gms_cast_framework_media_ImageHints_Handler ()
		{
			// Lazily builds the wrapper delegate on first lookup, so later registrations reuse the
			// same instance.
			if (cb_onPickImage_Lcom_google_android_gms_cast_MediaMetadata_Lcom_google_android_gms_cast_framework_media_ImageHints_ == null)
				cb_onPickImage_Lcom_google_android_gms_cast_MediaMetadata_Lcom_google_android_gms_cast_framework_media_ImageHints_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_OnPickImage_Lcom_google_android_gms_cast_MediaMetadata_Lcom_google_android_gms_cast_framework_media_ImageHints_);
			return cb_onPickImage_Lcom_google_android_gms_cast_MediaMetadata_Lcom_google_android_gms_cast_framework_media_ImageHints_;
		}

		/// <summary>
		/// Entry point when Java calls onPickImage on an object backed by a managed subclass:
		/// resolves the managed peers and dispatches to the C# override.
		/// </summary>
		static IntPtr n_OnPickImage_Lcom_google_android_gms_cast_MediaMetadata_Lcom_google_android_gms_cast_framework_media_ImageHints_ (IntPtr jnienv, IntPtr native__this, IntPtr native_mediaMetadata, IntPtr native_hints)
		{
			// DoNotTransfer is used because the incoming handles belong to the Java caller for the
			// length of the call.
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.Media.ImagePicker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var mediaMetadata = global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaMetadata> (native_mediaMetadata, JniHandleOwnership.DoNotTransfer)!;
			// Unlike the metadata argument, the hints are not null-forgiven, so an override may
			// receive null here.
			var hints = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.Media.ImageHints> (native_hints, JniHandleOwnership.DoNotTransfer);
			var __ret = __this.OnPickImage (mediaMetadata, hints);
			// Hands the result back as a new local reference; a null result becomes a zero handle,
			// which Java sees as null.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='ImagePicker']/method[@name='onPickImage' and count(parameter)=2 and parameter[1][@type='com.google.android.gms.cast.MediaMetadata'] and parameter[2][@type='com.google.android.gms.cast.framework.media.ImageHints']]"
		[Register ("onPickImage", "(Lcom/google/android/gms/cast/MediaMetadata;Lcom/google/android/gms/cast/framework/media/ImageHints;)Lcom/google/android/gms/common/images/WebImage;", "GetOnPickImage_Lcom_google_android_gms_cast_MediaMetadata_Lcom_google_android_gms_cast_framework_media_ImageHints_Handler")]
		public virtual unsafe global::Android.Gms.Common.Images.WebImage? OnPickImage (global::Android.Gms.Cast.MediaMetadata? mediaMetadata, global::Android.Gms.Cast.Framework.Media.ImageHints? hints)
		{
			try {
				var __args = stackalloc JniArgumentValue [2];
				// A null argument is sent as a zero handle, so the Java method receives null.
				__args [0] = new JniArgumentValue (mediaMetadata is null ? IntPtr.Zero : ((global::Java.Lang.Object) mediaMetadata).Handle);
				__args [1] = new JniArgumentValue (hints is null ? IntPtr.Zero : ((global::Java.Lang.Object) hints).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("onPickImage.(Lcom/google/android/gms/cast/MediaMetadata;Lcom/google/android/gms/cast/framework/media/ImageHints;)Lcom/google/android/gms/common/images/WebImage;", this, __args);
				// TransferLocalRef lets the wrapper take over and release the returned local
				// reference; a zero handle yields null.
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Images.WebImage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the argument wrappers reachable until the Java call returns, so their
				// handles cannot be collected mid-call.
				global::System.GC.KeepAlive (mediaMetadata);
				global::System.GC.KeepAlive (hints);
			}
		}

		/// <summary>
		/// Cached native-callback delegate for the overload that takes an int type, built on first
		/// use like the other one.
		/// </summary>
		static Delegate cb_onPickImage_Lcom_google_android_gms_cast_MediaMetadata_I;
#pragma warning disable 0169
		static Delegate GetOnPickImage_Lcom_google_android_gms_cast_MediaMetadata_IHandler ()
		{
			if (cb_onPickImage_Lcom_google_android_gms_cast_MediaMetadata_I == null)
				cb_onPickImage_Lcom_google_android_gms_cast_MediaMetadata_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int, IntPtr>) n_OnPickImage_Lcom_google_android_gms_cast_MediaMetadata_I);
			return cb_onPickImage_Lcom_google_android_gms_cast_MediaMetadata_I;
		}

		/// <summary>
		/// Java-to-managed callback for the int overload; the int arrives by value and needs no
		/// peer lookup.
		/// </summary>
		static IntPtr n_OnPickImage_Lcom_google_android_gms_cast_MediaMetadata_I (IntPtr jnienv, IntPtr native__this, IntPtr native_mediaMetadata, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.Framework.Media.ImagePicker> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var mediaMetadata = global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaMetadata> (native_mediaMetadata, JniHandleOwnership.DoNotTransfer)!;
			var __ret = __this.OnPickImage (mediaMetadata, p1);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='ImagePicker']/method[@name='onPickImage' and count(parameter)=2 and parameter[1][@type='com.google.android.gms.cast.MediaMetadata'] and parameter[2][@type='int']]"
		[Register ("onPickImage", "(Lcom/google/android/gms/cast/MediaMetadata;I)Lcom/google/android/gms/common/images/WebImage;", "GetOnPickImage_Lcom_google_android_gms_cast_MediaMetadata_IHandler")]
		public virtual unsafe global::Android.Gms.Common.Images.WebImage? OnPickImage (global::Android.Gms.Cast.MediaMetadata? mediaMetadata, int type)
		{
			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (mediaMetadata is null ? IntPtr.Zero : ((global::Java.Lang.Object) mediaMetadata).Handle);
				// The int is passed by value as a JNI int, with no handle or lifetime to manage.
				__args [1] = new JniArgumentValue (type);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("onPickImage.(Lcom/google/android/gms/cast/MediaMetadata;I)Lcom/google/android/gms/common/images/WebImage;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Images.WebImage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Only the metadata wrapper needs to stay alive here, since the int argument holds
				// no JNI reference.
				global::System.GC.KeepAlive (mediaMetadata);
			}
		}

	}
}
