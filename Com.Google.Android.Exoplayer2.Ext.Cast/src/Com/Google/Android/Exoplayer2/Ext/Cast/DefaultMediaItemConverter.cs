/*
 * Wraps a Java converter that turns cast queue items into player media items and back, as a sealed
 * managed peer implementing IMediaItemConverter. A static peer-member table for the Java class
 * supplies the class handle and method lookups. The constructor creates a Java instance unless a
 * handle is already attached. Each conversion passes one handle to Java and wraps the returned
 * local reference, giving up ownership of it to the new managed object.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Android.Exoplayer2.Ext.Cast
{
	[Obsolete("This class is obsoleted in this android platform")]
	[Register("com/google/android/exoplayer2/ext/cast/DefaultMediaItemConverter", DoNotGenerateAcw = true)]
	public sealed class DefaultMediaItemConverter : Java.Lang.Object, IMediaItemConverter
	{
		/// <summary>
		/// One table per class, shared by every instance, so the Java class and method IDs are
		/// resolved once and then reused.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/exoplayer2/ext/cast/DefaultMediaItemConverter", typeof(DefaultMediaItemConverter));

		internal static IntPtr class_ref {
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
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		internal DefaultMediaItemConverter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		[Register(".ctor", "()V", "")]
		public unsafe DefaultMediaItemConverter() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string signature = "()V";
			// If a handle already exists, a Java object is bound to this peer and creating another
			// would orphan it.
			if (Handle != IntPtr.Zero)
				return;

			// Start yields a local reference that SetHandle adopts; finish runs only once the
			// handle is set, so these three steps stay in this order.
			JniObjectReference instance = _members.InstanceMethods.StartCreateInstance(signature, GetType(), null);
			SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance(signature, this, null);
		}

		[Register("toMediaItem", "(Lcom/google/android/gms/cast/MediaQueueItem;)Lcom/google/android/exoplayer2/MediaItem;", "")]
		public unsafe MediaItem ToMediaItem(global::Android.Gms.Cast.MediaQueueItem mediaQueueItem)
		{
			const string methodId = "toMediaItem.(Lcom/google/android/gms/cast/MediaQueueItem;)Lcom/google/android/exoplayer2/MediaItem;";
			try {
				JniArgumentValue* args = stackalloc JniArgumentValue[1];
				// A null queue item is sent as a zero handle, that is, Java null.
				args[0] = new JniArgumentValue(mediaQueueItem == null ? IntPtr.Zero : mediaQueueItem.Handle);
				// Dispatches by name and signature on this object, so the Java converter's own
				// implementation produces the MediaItem.
				JniObjectReference result = _members.InstanceMethods.InvokeAbstractObjectMethod(methodId, this, args);
				// Ownership of the returned local reference moves to the managed MediaItem
				// wrapper.
				return GetObject<MediaItem>(result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Holds the argument alive until Java has finished with its handle.
				GC.KeepAlive(mediaQueueItem);
			}
		}

		[Register("toMediaQueueItem", "(Lcom/google/android/exoplayer2/MediaItem;)Lcom/google/android/gms/cast/MediaQueueItem;", "")]
		public unsafe global::Android.Gms.Cast.MediaQueueItem ToMediaQueueItem(MediaItem mediaItem)
		{
			const string methodId = "toMediaQueueItem.(Lcom/google/android/exoplayer2/MediaItem;)Lcom/google/android/gms/cast/MediaQueueItem;";
			try {
				JniArgumentValue* args = stackalloc JniArgumentValue[1];
				// Same null handling as the opposite direction: null becomes a zero handle.
				args[0] = new JniArgumentValue(mediaItem == null ? IntPtr.Zero : mediaItem.Handle);
				JniObjectReference result = _members.InstanceMethods.InvokeAbstractObjectMethod(methodId, this, args);
				return GetObject<global::Android.Gms.Cast.MediaQueueItem>(result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Prevents collection of mediaItem while its handle is in use by the Java call.
				GC.KeepAlive(mediaItem);
			}
		}
	}
}
