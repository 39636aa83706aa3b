/*
 * Declares the converter contract between cast queue items and player media items, plus an invoker
 * that lets any Java implementation be used through it. The interface's Register attributes name
 * static handler getters on the invoker, which build delegates so Java can call into managed
 * implementations. For calls from .NET, the invoker validates the Java object, keeps a global
 * reference to its runtime class, and looks up each method ID lazily on first use. The invoker
 * owns that global reference and releases it in Dispose.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Android.Exoplayer2.Ext.Cast
{
	[Obsolete("This class is obsoleted in this android platform")]
	[Register("com/google/android/exoplayer2/ext/cast/MediaItemConverter", "", "Com.Google.Android.Exoplayer2.Ext.Cast.IMediaItemConverterInvoker")]
	public interface IMediaItemConverter : IJavaObject, IDisposable, IJavaPeerable
	{
		[Register("toMediaItem", "(Lcom/google/android/gms/cast/MediaQueueItem;)Lcom/google/android/exoplayer2/MediaItem;", "GetToMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_Handler:Com.Google.Android.Exoplayer2.Ext.Cast.IMediaItemConverterInvoker, ExoPlayer.Ext.Cast")]
		MediaItem ToMediaItem(global::Android.Gms.Cast.MediaQueueItem mediaQueueItem);

		[Register("toMediaQueueItem", "(Lcom/google/android/exoplayer2/MediaItem;)Lcom/google/android/gms/cast/MediaQueueItem;", "GetToMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_Handler:Com.Google.Android.Exoplayer2.Ext.Cast.IMediaItemConverterInvoker, ExoPlayer.Ext.Cast")]
		global::Android.Gms.Cast.MediaQueueItem ToMediaQueueItem(MediaItem mediaItem);
	}

	[Register("com/google/android/exoplayer2/ext/cast/MediaItemConverter", DoNotGenerateAcw = true)]
	internal class IMediaItemConverterInvoker : Java.Lang.Object, IMediaItemConverter
	{
		/// <summary>
		/// Keyed to the Java interface type; Validate checks incoming handles against this class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/exoplayer2/ext/cast/MediaItemConverter", typeof(IMediaItemConverterInvoker));

		/// <summary>
		/// Static caches for the Java-to-managed callback delegates, filled on first request and
		/// then reused.
		/// </summary>
		static Delegate cb_toMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_;
		static Delegate cb_toMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_;

		/// <summary>
		/// Global reference to the wrapped object's runtime class, owned by this invoker and freed
		/// in Dispose.
		/// </summary>
		IntPtr class_ref;
		/// <summary>
		/// Zero until the first call looks up the method ID; after that each call reuses the cached
		/// value.
		/// </summary>
		IntPtr id_toMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_;
		IntPtr id_toMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_;

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Uses the concrete runtime class rather than the interface class, so lookups resolve
			// against the actual Java type.
			get { return class_ref; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public static IMediaItemConverter GetObject(IntPtr handle, JniHandleOwnership transfer)
		{
			return GetObject<IMediaItemConverter>(handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor, so a handle that does not implement the interface is
		/// rejected with an InvalidCastException naming its real Java class.
		/// </summary>
		static IntPtr Validate(IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
				throw new InvalidCastException("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance(handle) + "' to type 'com.google.android.exoplayer2.ext.cast.MediaItemConverter'.");
			return handle;
		}

		protected override void Dispose(bool disposing)
		{
			// The field is cleared after the delete, so a second Dispose does not delete the same
			// global reference twice.
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef(class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose(disposing);
		}

		public IMediaItemConverterInvoker(IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
		{
			// The local class reference is promoted to a global one so it outlives the current JNI
			// frame, then the local one is released.
			IntPtr localClass = JNIEnv.GetObjectClass(Handle);
			class_ref = JNIEnv.NewGlobalRef(localClass);
			JNIEnv.DeleteLocalRef(localClass);
		}

		static Delegate GetToMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_Handler()
		{
			// The wrapped delegate is created once and held in a static field, which keeps it
			// alive while Java may still call through it.
			if (cb_toMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_ == null)
				cb_toMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_ToMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_));
			return cb_toMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_;
		}

		static IntPtr n_ToMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_(IntPtr jnienv, IntPtr native__this, IntPtr native_mediaQueueItem)
		{
			// Called from Java; both handles are borrowed from the Java caller, so DoNotTransfer
			// wraps them without taking ownership.
			var converter = GetObject<IMediaItemConverter>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var mediaQueueItem = GetObject<global::Android.Gms.Cast.MediaQueueItem>(native_mediaQueueItem, JniHandleOwnership.DoNotTransfer);
			// The managed result is returned to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle(converter.ToMediaItem(mediaQueueItem));
		}

		public unsafe MediaItem ToMediaItem(global::Android.Gms.Cast.MediaQueueItem mediaQueueItem)
		{
			// The method ID comes from the runtime class, so an overriding implementation on the
			// concrete type is the one called.
			if (id_toMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_ == IntPtr.Zero)
				id_toMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_ = JNIEnv.GetMethodID(class_ref, "toMediaItem", "(Lcom/google/android/gms/cast/MediaQueueItem;)Lcom/google/android/exoplayer2/MediaItem;");
			JValue* args = stackalloc JValue[1];
			args[0] = new JValue(mediaQueueItem == null ? IntPtr.Zero : mediaQueueItem.Handle);
			// CallObjectMethod returns a local reference whose ownership passes to the MediaItem
			// wrapper.
			return GetObject<MediaItem>(JNIEnv.CallObjectMethod(Handle, id_toMediaItem_Lcom_google_android_gms_cast_MediaQueueItem_, args), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate GetToMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_Handler()
		{
			if (cb_toMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_ == null)
				cb_toMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_ToMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_));
			return cb_toMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_;
		}

		/// <summary>
		/// Same flow as the opposite direction: borrow both handles, call the managed converter,
		/// and return a new local reference.
		/// </summary>
		static IntPtr n_ToMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_(IntPtr jnienv, IntPtr native__this, IntPtr native_mediaItem)
		{
			var converter = GetObject<IMediaItemConverter>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var mediaItem = GetObject<MediaItem>(native_mediaItem, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle(converter.ToMediaQueueItem(mediaItem));
		}

		public unsafe global::Android.Gms.Cast.MediaQueueItem ToMediaQueueItem(MediaItem mediaItem)
		{
			if (id_toMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_ == IntPtr.Zero)
				id_toMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_ = JNIEnv.GetMethodID(class_ref, "toMediaQueueItem", "(Lcom/google/android/exoplayer2/MediaItem;)Lcom/google/android/gms/cast/MediaQueueItem;");
			JValue* args = stackalloc JValue[1];
			args[0] = new JValue(mediaItem == null ? IntPtr.Zero : mediaItem.Handle);
			// The returned local reference is handed to the managed MediaQueueItem, which owns it
			// from then on.
			return GetObject<global::Android.Gms.Cast.MediaQueueItem>(JNIEnv.CallObjectMethod(Handle, id_toMediaQueueItem_Lcom_google_android_exoplayer2_MediaItem_, args), JniHandleOwnership.TransferLocalRef);
		}
	}
}
