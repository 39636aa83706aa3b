/*
 * Exposes the Java Cast media queue class and its nested callback class to .NET code through JNI,
 * in both directions. Each public virtual member looks up a Java method by a name-and-signature
 * string, packs its arguments into a stack-allocated JNI argument array, and calls it through the
 * class's shared static JniPeerMembers. Each member is paired with a static handler method and an
 * n_ method: the Java runtime calls the n_ method when a managed subclass overrides the member.
 * The n_ method resolves the managed peer from the raw handle, converts arguments and forwards to
 * the override. Handler delegates are built lazily and then cached in static fields.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast.Framework.Media {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']"
	[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/media/MediaQueue", DoNotGenerateAcw=true)]
	public class MediaQueue : global::Java.Lang.Object {
		/// <summary>
		/// Each cached delegate starts null and is filled on first request by its matching handler
		/// method, so the wrapper is created once per member and then reused for every later
		/// registration.
		/// </summary>
		static Delegate? cb_getItemCount;
		static Delegate? cb_fetchMoreItemsRelativeToIndex_III;
		static Delegate? cb_getItemAtIndex_I;
		static Delegate? cb_getItemAtIndex_IZ;
		static Delegate? cb_getItemIds;
		static Delegate? cb_indexOfItemWithId_I;
		static Delegate? cb_itemIdAtIndex_I;
		static Delegate? cb_registerCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_;
		static Delegate? cb_setCacheCapacity_I;
		static Delegate? cb_unregisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_;
		/// <summary>
		/// Gives the JNI class handle of the bound Java class, taken from the shared peer-members
		/// table; `new` hides the base class's class_ref so code in this type resolves to this
		/// class's handle.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// The runtime routes every member lookup and invocation for this type through this table,
		/// so all method IDs are resolved against the bound Java class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType this lets the runtime tell whether an instance is exactly
		/// this type or a managed subclass, which affects how virtual calls are dispatched to Java.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; the transfer argument says whether this wrapper takes
		/// over the incoming JNI reference or only borrows it. There is no public constructor, so
		/// managed code obtains instances from Java.
		/// </summary>
		protected MediaQueue (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}


		/// <summary>
		/// The Register attribute on ItemCount names this method, so the runtime calls it to get
		/// the native entry point when a managed subclass overrides the property.
		/// </summary>
		static Delegate GetGetItemCountHandler ()
		{
			if (cb_getItemCount == null)
				cb_getItemCount = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetItemCount);
			return cb_getItemCount;
		}

		/// <summary>
		/// Entry point called from Java. The instance handle is borrowed (DoNotTransfer) because
		/// Java still owns it, and the `!` asserts a managed peer exists for it.
		/// </summary>
		static int n_GetItemCount (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.Framework.Media.MediaQueue __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.ItemCount;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']/method[@name='getItemCount' and count(parameter)=0]"
		public virtual unsafe int ItemCount {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']/method[@name='getItemCount' and count(parameter)=0]"
			[Register ("getItemCount", "()I", "GetGetItemCountHandler")]
			get {
				// The id string is the Java method name followed by its JNI signature; "()I" means
				// no arguments returning int, and it must match the Java method exactly or the
				// lookup fails.
				const string __id = "getItemCount.()I";
				// A null argument pointer is passed because the Java method takes no parameters.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// Cached for the same reason as the other handlers: building the wrapper once avoids a new
		/// delegate on every registration.
		/// </summary>
		static Delegate GetFetchMoreItemsRelativeToIndex_IIIHandler ()
		{
			if (cb_fetchMoreItemsRelativeToIndex_III == null)
				cb_fetchMoreItemsRelativeToIndex_III = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, int, IntPtr>) n_FetchMoreItemsRelativeToIndex_III);
			return cb_fetchMoreItemsRelativeToIndex_III;
		}

		/// <summary>
		/// The three ints arrive in the same order as the Java signature "(III)": index, then
		/// nextCount, then prevCount.
		/// </summary>
		static IntPtr n_FetchMoreItemsRelativeToIndex_III (IntPtr jnienv, IntPtr native__this, int index, int nextCount, int prevCount)
		{
			global::Android.Gms.Cast.Framework.Media.MediaQueue __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The managed result is turned into a new local JNI reference that Java receives as
			// the return value; a null result becomes a zero handle.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.FetchMoreItemsRelativeToIndex (index, nextCount, prevCount));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']/method[@name='fetchMoreItemsRelativeToIndex' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[Register ("fetchMoreItemsRelativeToIndex", "(III)Lcom/google/android/gms/common/api/PendingResult;", "GetFetchMoreItemsRelativeToIndex_IIIHandler")]
		public virtual unsafe global::Android.Gms.Common.Apis.PendingResult? FetchMoreItemsRelativeToIndex (int index, int nextCount, int prevCount)
		{
			const string __id = "fetchMoreItemsRelativeToIndex.(III)Lcom/google/android/gms/common/api/PendingResult;";
			// One slot per Java parameter, in signature order. stackalloc keeps the buffer off the
			// heap, and the buffer is valid only until this method returns, which is long enough
			// because the call is synchronous.
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue (index);
			__args [1] = new JniArgumentValue (nextCount);
			__args [2] = new JniArgumentValue (prevCount);
			// The returned JniObjectReference is a local reference owned by this frame until it is
			// handed to GetObject below.
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			// TransferLocalRef hands the local reference to the wrapper, which takes over
			// releasing it. A Java null comes back as a zero handle and yields a null result.
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		static Delegate GetGetItemAtIndex_IHandler ()
		{
			if (cb_getItemAtIndex_I == null)
				cb_getItemAtIndex_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetItemAtIndex_I);
			return cb_getItemAtIndex_I;
		}

		/// <summary>
		/// Forwards a Java call on the one-argument overload to the managed override of
		/// GetItemAtIndex(int).
		/// </summary>
		static IntPtr n_GetItemAtIndex_I (IntPtr jnienv, IntPtr native__this, int index)
		{
			global::Android.Gms.Cast.Framework.Media.MediaQueue __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.GetItemAtIndex (index));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']/method[@name='getItemAtIndex' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getItemAtIndex", "(I)Lcom/google/android/gms/cast/MediaQueueItem;", "GetGetItemAtIndex_IHandler")]
		public virtual unsafe global::Android.Gms.Cast.MediaQueueItem? GetItemAtIndex (int index)
		{
			// Differs from the two-argument overload only in its signature "(I)"; Java picks the
			// overload by signature, so the two id strings must stay distinct.
			const string __id = "getItemAtIndex.(I)Lcom/google/android/gms/cast/MediaQueueItem;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (index);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaQueueItem> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		static Delegate GetGetItemAtIndex_IZHandler ()
		{
			if (cb_getItemAtIndex_IZ == null)
				cb_getItemAtIndex_IZ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, bool, IntPtr>) n_GetItemAtIndex_IZ);
			return cb_getItemAtIndex_IZ;
		}

		/// <summary>
		/// The Java boolean parameter is marshalled straight to a managed bool, matching the "Z" in
		/// the signature "(IZ)".
		/// </summary>
		static IntPtr n_GetItemAtIndex_IZ (IntPtr jnienv, IntPtr native__this, int index, bool fetchIfNeeded)
		{
			global::Android.Gms.Cast.Framework.Media.MediaQueue __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.GetItemAtIndex (index, fetchIfNeeded));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']/method[@name='getItemAtIndex' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='boolean']]"
		[Register ("getItemAtIndex", "(IZ)Lcom/google/android/gms/cast/MediaQueueItem;", "GetGetItemAtIndex_IZHandler")]
		public virtual unsafe global::Android.Gms.Cast.MediaQueueItem? GetItemAtIndex (int index, bool fetchIfNeeded)
		{
			const string __id = "getItemAtIndex.(IZ)Lcom/google/android/gms/cast/MediaQueueItem;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue (index);
			// The bool is packed as a JNI boolean, matching the "Z" at the second position of the
			// signature.
			__args [1] = new JniArgumentValue (fetchIfNeeded);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaQueueItem> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		static Delegate GetGetItemIdsHandler ()
		{
			if (cb_getItemIds == null)
				cb_getItemIds = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetItemIds);
			return cb_getItemIds;
		}

		/// <summary>
		/// Returns an int array to Java. The managed array returned by the override is copied into
		/// a newly created Java int[] whose handle becomes the return value.
		/// </summary>
		static IntPtr n_GetItemIds (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.Framework.Media.MediaQueue __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JNIEnv.NewArray (__this.GetItemIds ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']/method[@name='getItemIds' and count(parameter)=0]"
		[Register ("getItemIds", "()[I", "GetGetItemIdsHandler")]
		public virtual unsafe int[] GetItemIds ()
		{
			const string __id = "getItemIds.()[I";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// GetArray copies the Java int[] into a new managed int[] and, because of
			// TransferLocalRef, takes over the local reference. A null Java array gives a null
			// managed array.
			return (int[]?) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (int));
		}

		static Delegate GetIndexOfItemWithId_IHandler ()
		{
			if (cb_indexOfItemWithId_I == null)
				cb_indexOfItemWithId_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int>) n_IndexOfItemWithId_I);
			return cb_indexOfItemWithId_I;
		}

		/// <summary>
		/// Forwards Java's lookup of an item's queue index to the managed override; the int result
		/// is returned to Java unchanged.
		/// </summary>
		static int n_IndexOfItemWithId_I (IntPtr jnienv, IntPtr native__this, int itemId)
		{
			global::Android.Gms.Cast.Framework.Media.MediaQueue __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IndexOfItemWithId (itemId);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']/method[@name='indexOfItemWithId' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("indexOfItemWithId", "(I)I", "GetIndexOfItemWithId_IHandler")]
		public virtual unsafe int IndexOfItemWithId (int itemId)
		{
			const string __id = "indexOfItemWithId.(I)I";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (itemId);
			// The int result is returned as-is. What value Java uses for an id that is not present
			// is decided by the Java side, not here.
			return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
		}

		static Delegate GetItemIdAtIndex_IHandler ()
		{
			if (cb_itemIdAtIndex_I == null)
				cb_itemIdAtIndex_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int>) n_ItemIdAtIndex_I);
			return cb_itemIdAtIndex_I;
		}

		/// <summary>
		/// Mirror of IndexOfItemWithId: maps an index to an item id through the managed override.
		/// </summary>
		static int n_ItemIdAtIndex_I (IntPtr jnienv, IntPtr native__this, int index)
		{
			global::Android.Gms.Cast.Framework.Media.MediaQueue __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.ItemIdAtIndex (index);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']/method[@name='itemIdAtIndex' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("itemIdAtIndex", "(I)I", "GetItemIdAtIndex_IHandler")]
		public virtual unsafe int ItemIdAtIndex (int index)
		{
			const string __id = "itemIdAtIndex.(I)I";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (index);
			return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
		}

		static Delegate GetRegisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_Handler ()
		{
			if (cb_registerCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_ == null)
				cb_registerCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_RegisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_);
			return cb_registerCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_;
		}

		/// <summary>
		/// Both handles are borrowed from the Java caller, so neither wrapper takes ownership of a
		/// JNI reference.
		/// </summary>
		static void n_RegisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_callback)
		{
			global::Android.Gms.Cast.Framework.Media.MediaQueue __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// No `!` here, unlike the instance lookup, because Java may pass null for the callback
			// and the managed override must accept null.
			global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback? callback = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback> (native_callback, JniHandleOwnership.DoNotTransfer);
			__this.RegisterCallback (callback);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']/method[@name='registerCallback' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.media.MediaQueue.Callback']]"
		[Register ("registerCallback", "(Lcom/google/android/gms/cast/framework/media/MediaQueue$Callback;)V", "GetRegisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_Handler")]
		public virtual unsafe void RegisterCallback (global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback? callback)
		{
			// The "$" in the signature is the JNI spelling of the nested Java class
			// MediaQueue.Callback.
			const string __id = "registerCallback.(Lcom/google/android/gms/cast/framework/media/MediaQueue$Callback;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null callback is sent to Java as a zero handle, which JNI treats as a Java
				// null; otherwise the callback's own peer handle is passed.
				__args [0] = new JniArgumentValue ((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object) callback).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the managed callback reachable until the JNI call has finished. Otherwise
				// the collector could reclaim it after its handle was read but while Java was
				// still using that handle.
				GC.KeepAlive (callback);
			}
		}

		static Delegate GetSetCacheCapacity_IHandler ()
		{
			if (cb_setCacheCapacity_I == null)
				cb_setCacheCapacity_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetCacheCapacity_I);
			return cb_setCacheCapacity_I;
		}

		/// <summary>
		/// Passes the capacity from Java to the managed override unchanged; any range rules on it
		/// are enforced by the Java class, not here.
		/// </summary>
		static void n_SetCacheCapacity_I (IntPtr jnienv, IntPtr native__this, int capacity)
		{
			global::Android.Gms.Cast.Framework.Media.MediaQueue __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetCacheCapacity (capacity);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']/method[@name='setCacheCapacity' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setCacheCapacity", "(I)V", "GetSetCacheCapacity_IHandler")]
		public virtual unsafe void SetCacheCapacity (int capacity)
		{
			const string __id = "setCacheCapacity.(I)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (capacity);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate GetUnregisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_Handler ()
		{
			if (cb_unregisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_ == null)
				cb_unregisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_UnregisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_);
			return cb_unregisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_;
		}

		/// <summary>
		/// Same handle handling as the register entry point: the callback may be null, and both
		/// references are borrowed.
		/// </summary>
		static void n_UnregisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_callback)
		{
			global::Android.Gms.Cast.Framework.Media.MediaQueue __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback? callback = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback> (native_callback, JniHandleOwnership.DoNotTransfer);
			__this.UnregisterCallback (callback);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue']/method[@name='unregisterCallback' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.media.MediaQueue.Callback']]"
		[Register ("unregisterCallback", "(Lcom/google/android/gms/cast/framework/media/MediaQueue$Callback;)V", "GetUnregisterCallback_Lcom_google_android_gms_cast_framework_media_MediaQueue_Callback_Handler")]
		public virtual unsafe void UnregisterCallback (global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback? callback)
		{
			const string __id = "unregisterCallback.(Lcom/google/android/gms/cast/framework/media/MediaQueue$Callback;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Must pass the same Java object that was registered, so the unregister call sees
				// a matching callback; a null callback goes to Java as a zero handle.
				__args [0] = new JniArgumentValue ((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object) callback).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (callback);
			}
		}

		/// <summary>
		/// Keyed by the Java class name and the managed type. Every member above resolves its
		/// method IDs through this one table, so the string must match the bound Java class
		/// exactly.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/media/MediaQueue", typeof (MediaQueue));

		// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue.Callback']"
		[Register ("com/google/android/gms/cast/framework/media/MediaQueue$Callback", DoNotGenerateAcw=true)]
		public abstract class Callback : global::Java.Lang.Object {
			/// <summary>
			/// Lazily filled handler caches, one per Java callback method, built the same way as
			/// those of the outer class.
			/// </summary>
			static Delegate? cb_itemsInsertedInRange_II;
			static Delegate? cb_itemsReloaded;
			static Delegate? cb_itemsRemovedAtIndexes_arrayI;
			static Delegate? cb_itemsReorderedAtIndexes_Ljava_util_List_I;
			static Delegate? cb_itemsUpdatedAtIndexes_arrayI;
			static Delegate? cb_mediaQueueChanged;
			static Delegate? cb_mediaQueueWillChange;
			/// <summary>
			/// Resolves against the nested Java class through this class's own peer-members table,
			/// not the outer class's table.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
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
			/// Used when a Java callback object already exists and only needs a managed wrapper;
			/// the transfer argument sets reference ownership.
			/// </summary>
			protected Callback (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// The empty third Register argument means no handler is looked up for the constructor,
			/// because the constructor is not an overridable callback.
			/// </summary>
			[Register (".ctor", "()V", "")]
			public unsafe Callback () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// If a handle was already bound before this body ran, the Java object exists and
				// is not created a second time.
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;

				const string __id = "()V";
				// The runtime type of this object, possibly a managed subclass, is passed so that
				// the Java class matching that subclass is the one instantiated.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
				// The new object is bound to this wrapper before the Java constructor finishes, so
				// any callback Java makes during construction can find its managed peer.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Completes construction by running the Java no-argument constructor "()V" on the
				// object now bound to this wrapper.
				_members.InstanceMethods.FinishCreateInstance (__id, this, null);
			}

			static Delegate GetItemsInsertedInRange_IIHandler ()
			{
				if (cb_itemsInsertedInRange_II == null)
					cb_itemsInsertedInRange_II = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int>) n_ItemsInsertedInRange_II);
				return cb_itemsInsertedInRange_II;
			}

			/// <summary>
			/// p0 and p1 are passed in Java parameter order; what the two ints mean is defined by
			/// the Java callback.
			/// </summary>
			static void n_ItemsInsertedInRange_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
			{
				global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.ItemsInsertedInRange (p0, p1);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue.Callback']/method[@name='itemsInsertedInRange' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
			[Register ("itemsInsertedInRange", "(II)V", "GetItemsInsertedInRange_IIHandler")]
			public virtual unsafe void ItemsInsertedInRange (int p0, int p1)
			{
				// Calling this on a managed instance invokes the Java method; the runtime
				// dispatches it according to the instance's type.
				const string __id = "itemsInsertedInRange.(II)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}

			static Delegate GetItemsReloadedHandler ()
			{
				if (cb_itemsReloaded == null)
					cb_itemsReloaded = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_ItemsReloaded);
				return cb_itemsReloaded;
			}

			/// <summary>
			/// Entry point for a Java call with no arguments; it only resolves the peer and
			/// forwards to the managed override.
			/// </summary>
			static void n_ItemsReloaded (IntPtr jnienv, IntPtr native__this)
			{
				global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.ItemsReloaded ();
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue.Callback']/method[@name='itemsReloaded' and count(parameter)=0]"
			[Register ("itemsReloaded", "()V", "GetItemsReloadedHandler")]
			public virtual unsafe void ItemsReloaded ()
			{
				const string __id = "itemsReloaded.()V";
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			}

			static Delegate GetItemsRemovedAtIndexes_arrayIHandler ()
			{
				if (cb_itemsRemovedAtIndexes_arrayI == null)
					cb_itemsRemovedAtIndexes_arrayI = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ItemsRemovedAtIndexes_arrayI);
				return cb_itemsRemovedAtIndexes_arrayI;
			}

			/// <summary>
			/// Runs the managed override on a managed copy of the Java int[] and then writes any
			/// changes back to the Java array.
			/// </summary>
			static void n_ItemsRemovedAtIndexes_arrayI (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The Java array is borrowed (DoNotTransfer), so the caller's local reference is
				// not released here; a null Java array becomes null.
				int[]? p0 = (int[]?) global::Android.Runtime.JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (int));
				__this.ItemsRemovedAtIndexes (p0);
				// Copies the managed array back into the Java array so Java sees any changes the
				// override made to the elements; skipped when there is no array.
				if (p0 != null)
					global::Android.Runtime.JNIEnv.CopyArray (p0, native_p0);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue.Callback']/method[@name='itemsRemovedAtIndexes' and count(parameter)=1 and parameter[1][@type='int[]']]"
			[Register ("itemsRemovedAtIndexes", "([I)V", "GetItemsRemovedAtIndexes_arrayIHandler")]
			public virtual unsafe void ItemsRemovedAtIndexes (int[]? p0)
			{
				const string __id = "itemsRemovedAtIndexes.([I)V";
				// Builds a temporary Java int[] holding a copy of the managed elements for the
				// duration of the call.
				IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// After the call, any changes Java made to the array are copied back into the
					// caller's managed array, and then the temporary local reference is released.
					// Both steps run only when an array was supplied.
					if (p0 != null) {
						global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
						global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
					}
					// Keeps the managed array reachable until the copy-back is done.
					GC.KeepAlive (p0);
				}
			}

			static Delegate GetItemsReorderedAtIndexes_Ljava_util_List_IHandler ()
			{
				if (cb_itemsReorderedAtIndexes_Ljava_util_List_I == null)
					cb_itemsReorderedAtIndexes_Ljava_util_List_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_ItemsReorderedAtIndexes_Ljava_util_List_I);
				return cb_itemsReorderedAtIndexes_Ljava_util_List_I;
			}

			/// <summary>
			/// Receives a Java List&lt;Integer&gt; and an int; the list is exposed to the override
			/// as a managed IList without copying the elements.
			/// </summary>
			static void n_ItemsReorderedAtIndexes_Ljava_util_List_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
			{
				global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// FromJniHandle wraps the borrowed Java list, so the override reads and writes
				// through to the Java collection rather than to a copy.
				global::System.Collections.Generic.IList<global::Java.Lang.Integer>? p0 = global::Android.Runtime.JavaList<global::Java.Lang.Integer>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.ItemsReorderedAtIndexes (p0, p1);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue.Callback']/method[@name='itemsReorderedAtIndexes' and count(parameter)=2 and parameter[1][@type='java.util.List&lt;java.lang.Integer&gt;'] and parameter[2][@type='int']]"
			[Register ("itemsReorderedAtIndexes", "(Ljava/util/List;I)V", "GetItemsReorderedAtIndexes_Ljava_util_List_IHandler")]
			public virtual unsafe void ItemsReorderedAtIndexes (global::System.Collections.Generic.IList<global::Java.Lang.Integer>? p0, int p1)
			{
				const string __id = "itemsReorderedAtIndexes.(Ljava/util/List;I)V";
				// Converts the managed list into a local reference to a Java list for the call;
				// the reference is released in the finally block whether or not the call throws.
				IntPtr native_p0 = global::Android.Runtime.JavaList<global::Java.Lang.Integer>.ToLocalJniHandle (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (native_p0);
					__args [1] = new JniArgumentValue (p1);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Runs even if the Java call throws, so the local reference is always
					// released.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
					GC.KeepAlive (p0);
				}
			}

			static Delegate GetItemsUpdatedAtIndexes_arrayIHandler ()
			{
				if (cb_itemsUpdatedAtIndexes_arrayI == null)
					cb_itemsUpdatedAtIndexes_arrayI = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ItemsUpdatedAtIndexes_arrayI);
				return cb_itemsUpdatedAtIndexes_arrayI;
			}

			/// <summary>
			/// Same copy-in, copy-back pattern as the removed-items entry point, applied to
			/// updated-item indexes.
			/// </summary>
			static void n_ItemsUpdatedAtIndexes_arrayI (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				int[]? p0 = (int[]?) global::Android.Runtime.JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (int));
				__this.ItemsUpdatedAtIndexes (p0);
				// Writes changes the override made to the managed elements back into the Java
				// array.
				if (p0 != null)
					global::Android.Runtime.JNIEnv.CopyArray (p0, native_p0);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue.Callback']/method[@name='itemsUpdatedAtIndexes' and count(parameter)=1 and parameter[1][@type='int[]']]"
			[Register ("itemsUpdatedAtIndexes", "([I)V", "GetItemsUpdatedAtIndexes_arrayIHandler")]
			public virtual unsafe void ItemsUpdatedAtIndexes (int[]? p0)
			{
				const string __id = "itemsUpdatedAtIndexes.([I)V";
				// Copies the managed indexes into a temporary Java int[] that is released in the
				// finally block once an array was supplied.
				IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Pulls back any element changes Java made before releasing the temporary
					// array.
					if (p0 != null) {
						global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
						global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
					}
					GC.KeepAlive (p0);
				}
			}

			static Delegate GetMediaQueueChangedHandler ()
			{
				if (cb_mediaQueueChanged == null)
					cb_mediaQueueChanged = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_MediaQueueChanged);
				return cb_mediaQueueChanged;
			}

			/// <summary>
			/// Forwards Java's change notification to the managed override; it takes no arguments
			/// to convert.
			/// </summary>
			static void n_MediaQueueChanged (IntPtr jnienv, IntPtr native__this)
			{
				global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.MediaQueueChanged ();
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue.Callback']/method[@name='mediaQueueChanged' and count(parameter)=0]"
			[Register ("mediaQueueChanged", "()V", "GetMediaQueueChangedHandler")]
			public virtual unsafe void MediaQueueChanged ()
			{
				const string __id = "mediaQueueChanged.()V";
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			}

			/// <summary>
			/// Handler for the notification that comes before a change, registered through the
			/// Register attribute on MediaQueueWillChange.
			/// </summary>
			static Delegate GetMediaQueueWillChangeHandler ()
			{
				if (cb_mediaQueueWillChange == null)
					cb_mediaQueueWillChange = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_MediaQueueWillChange);
				return cb_mediaQueueWillChange;
			}

			static void n_MediaQueueWillChange (IntPtr jnienv, IntPtr native__this)
			{
				global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.MediaQueue.Callback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Forwards the before-change notification to the managed override.
				__this.MediaQueueWillChange ();
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework.media']/class[@name='MediaQueue.Callback']/method[@name='mediaQueueWillChange' and count(parameter)=0]"
			[Register ("mediaQueueWillChange", "()V", "GetMediaQueueWillChangeHandler")]
			public virtual unsafe void MediaQueueWillChange ()
			{
				const string __id = "mediaQueueWillChange.()V";
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			}

			/// <summary>
			/// Separate from the outer class's table because the nested callback is a distinct Java
			/// class with its own method IDs.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/media/MediaQueue$Callback", typeof (Callback));
		}

		/// <summary>
		/// Registered to the same Java callback class as Callback, so a Java callback instance with
		/// no managed subclass can still be wrapped by this concrete type, which Callback, being
		/// abstract, cannot be.
		/// </summary>
		[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/media/MediaQueue$Callback", DoNotGenerateAcw=true)]
		internal class CallbackInvoker : Callback {
			/// <summary>
			/// Only wraps an existing Java callback; it never creates a new Java object.
			/// </summary>
			public CallbackInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer) {}

			/// <summary>
			/// Uses its own table so that member calls made through this wrapper are resolved
			/// against this type rather than Callback.
			/// </summary>
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Reporting CallbackInvoker here means calls on an instance of this type count as
			/// calls on the exact threshold type.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Same Java class as Callback's table, but keyed to CallbackInvoker, which makes it
			/// the managed peer type for wrapped Java callbacks.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/media/MediaQueue$Callback", typeof (CallbackInvoker));
		}
	}
}
