/*
 * Exposes a Java media-queue item class and its nested Writer to .NET code, with each Java method
 * mirrored as a virtual C# member. Every member works in two directions. The C# member calls into
 * Java through JNI, using a per-class static `_members` table and a "name.signature" id. A static
 * `n_` callback, reached through a lazily cached delegate, lets Java calls reach managed
 * overrides. The Register attribute on each member names the handler that supplies that delegate,
 * so the names must stay in step. Item values are read from the outer class, and the Writer
 * obtained from GetWriter changes them.
 */
using System;

namespace Android.Gms.Cast
{
	/// <summary>
	/// DoNotGenerateAcw=true tells the Android runtime tooling not to emit a Java wrapper class for
	/// this type, because the Java class named here already exists.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/gms/cast/MediaQueueItem", DoNotGenerateAcw=true)]

	public class MediaQueueItem : global::Android.Gms.Common.Internal.SafeParcel.AbstractSafeParcelable
	{

		/// <summary>
		/// Wraps an existing Java object. `transfer` decides whether this peer adopts the JNI
		/// reference it is given or leaves it with the caller.
		/// </summary>
		protected MediaQueueItem (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Caches the callback delegate for getAutoplay. It is shared by all instances and stays
		/// null until GetGetAutoplayHandler first runs.
		/// </summary>
		static global::System.Delegate? cb_getAutoplay;
		#pragma warning disable 0169
		/// <summary>
		/// Returns the cached delegate, building it on first use by wrapping n_GetAutoplay in a
		/// delegate whose shape is (env, this) returning bool. The handler name is referenced by
		/// string in the Register attribute on Autoplay.
		/// </summary>
		static global::System.Delegate GetGetAutoplayHandler ()
		{
			if (cb_getAutoplay == null)
				cb_getAutoplay = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_GetAutoplay));
			return cb_getAutoplay;
		}

		/// <summary>
		/// Java enters here. The peer for native__this is looked up with DoNotTransfer because the
		/// reference belongs to the calling JNI frame. Reading Autoplay then dispatches to any
		/// managed override of the property.
		/// </summary>
		static bool n_GetAutoplay (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.Autoplay;
		}
		#pragma warning restore 0169

		public virtual unsafe bool Autoplay {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='getAutoplay' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getAutoplay", "()Z", "GetGetAutoplayHandler")]
			get {
				// "()Z" is the JNI signature for no arguments returning boolean. InvokeVirtual
				// chooses virtual or non-virtual dispatch from the runtime type, so a managed
				// subclass calling base reaches the Java body instead of looping back into itself.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("getAutoplay.()Z", this, null);
			}
		}

		/// <summary>
		/// Caches the getCustomData callback delegate, built on first request by
		/// GetGetCustomDataHandler.
		/// </summary>
		static global::System.Delegate? cb_getCustomData;
		#pragma warning disable 0169
		static global::System.Delegate GetGetCustomDataHandler ()
		{
			if (cb_getCustomData == null)
				cb_getCustomData = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetCustomData));
			return cb_getCustomData;
		}

		static IntPtr n_GetCustomData (IntPtr jnienv, IntPtr native__this)
		{
			// Converts the managed JSONObject returned by CustomData into a new local JNI
			// reference, which Java receives as the method's result.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.CustomData);
		}
		#pragma warning restore 0169

		public virtual unsafe global::Org.Json.JSONObject CustomData {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='getCustomData' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getCustomData", "()Lorg/json/JSONObject;", "GetGetCustomDataHandler")]
			get {
				// Id string used to resolve the Java method: getCustomData with no arguments,
				// returning org.json.JSONObject.
				const string __id = "getCustomData.()Lorg/json/JSONObject;";

				// The call returns a JniObjectReference that holds a local reference owned by this
				// frame.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef hands that local reference to the returned wrapper, so it is
				// neither leaked nor released twice.
				return global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (
					__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// Caches the getItemId callback delegate; it stays null until GetGetItemIdHandler is first
		/// asked for it.
		/// </summary>
		static global::System.Delegate? cb_getItemId;
		#pragma warning disable 0169
		static global::System.Delegate GetGetItemIdHandler ()
		{
			if (cb_getItemId == null)
				cb_getItemId = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_I (n_GetItemId));
			return cb_getItemId;
		}

		/// <summary>
		/// Java-to-managed entry for getItemId. The int result of ItemId, including any override,
		/// goes straight back to Java.
		/// </summary>
		static int n_GetItemId (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.ItemId;
		}
		#pragma warning restore 0169

		public virtual unsafe int ItemId {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='getItemId' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getItemId", "()I", "GetGetItemIdHandler")]
			get {
				// "()I" means no arguments returning a 32-bit int, which maps directly to C# int
				// with no conversion.
				return _members.InstanceMethods.InvokeVirtualInt32Method ("getItemId.()I", this, null);
			}
		}

		/// <summary>
		/// Caches the getMedia callback delegate used when Java calls getMedia on a managed
		/// subclass.
		/// </summary>
		static global::System.Delegate? cb_getMedia;
		#pragma warning disable 0169
		static global::System.Delegate GetGetMediaHandler ()
		{
			if (cb_getMedia == null)
				cb_getMedia = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetMedia));
			return cb_getMedia;
		}

		static IntPtr n_GetMedia (IntPtr jnienv, IntPtr native__this)
		{
			// Returns Media to Java as a fresh local reference, following the same pattern as
			// n_GetCustomData.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.Media);
		}
		#pragma warning restore 0169

		public virtual unsafe global::Android.Gms.Cast.MediaInfo Media {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='getMedia' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getMedia", "()Lcom/google/android/gms/cast/MediaInfo;", "GetGetMediaHandler")]
			get {
				// Id for getMedia, whose return type is the MediaInfo Java class.
				const string __id = "getMedia.()Lcom/google/android/gms/cast/MediaInfo;";

				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Adopts the returned local reference into a MediaInfo wrapper through
				// TransferLocalRef.
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaInfo> (
					__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// Caches the getPlaybackDuration callback delegate.
		/// </summary>
		static global::System.Delegate? cb_getPlaybackDuration;
		#pragma warning disable 0169
		static global::System.Delegate GetGetPlaybackDurationHandler ()
		{
			if (cb_getPlaybackDuration == null)
				cb_getPlaybackDuration = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_D (n_GetPlaybackDuration));
			return cb_getPlaybackDuration;
		}

		/// <summary>
		/// Java calls into this for getPlaybackDuration. The double passes through JNI unchanged.
		/// </summary>
		static double n_GetPlaybackDuration (IntPtr jnienv, IntPtr native__this)
		{
			return global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.PlaybackDuration;
		}
		#pragma warning restore 0169

		public virtual unsafe double PlaybackDuration {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='getPlaybackDuration' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getPlaybackDuration", "()D", "GetGetPlaybackDurationHandler")]
			get {
				// "()D" means no arguments returning a double; the value is returned as is, with
				// no unit conversion here.
				return _members.InstanceMethods.InvokeVirtualDoubleMethod ("getPlaybackDuration.()D", this, null);
			}
		}

		/// <summary>
		/// Caches the getPreloadTime callback delegate.
		/// </summary>
		static global::System.Delegate? cb_getPreloadTime;
		#pragma warning disable 0169
		static global::System.Delegate GetGetPreloadTimeHandler ()
		{
			if (cb_getPreloadTime == null)
				cb_getPreloadTime = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_D (n_GetPreloadTime));
			return cb_getPreloadTime;
		}

		static double n_GetPreloadTime (IntPtr jnienv, IntPtr native__this)
		{
			// Forwards Java's getPreloadTime call to the managed PreloadTime property.
			return global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.PreloadTime;
		}
		#pragma warning restore 0169

		public virtual unsafe double PreloadTime {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='getPreloadTime' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getPreloadTime", "()D", "GetGetPreloadTimeHandler")]
			get {
				// Reads preloadTime from Java as a double ("()D").
				return _members.InstanceMethods.InvokeVirtualDoubleMethod ("getPreloadTime.()D", this, null);
			}
		}

		/// <summary>
		/// Caches the getStartTime callback delegate.
		/// </summary>
		static global::System.Delegate? cb_getStartTime;
		#pragma warning disable 0169
		static global::System.Delegate GetGetStartTimeHandler ()
		{
			if (cb_getStartTime == null)
				cb_getStartTime = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_D (n_GetStartTime));
			return cb_getStartTime;
		}

		static double n_GetStartTime (IntPtr jnienv, IntPtr native__this)
		{
			// Forwards Java's getStartTime call to the managed StartTime property.
			return global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.StartTime;
		}
		#pragma warning restore 0169

		public virtual unsafe double StartTime {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='getStartTime' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getStartTime", "()D", "GetGetStartTimeHandler")]
			get {
				// Reads startTime from Java as a double ("()D").
				return _members.InstanceMethods.InvokeVirtualDoubleMethod ("getStartTime.()D", this, null);
			}
		}

		/// <summary>
		/// Caches the fromJson callback delegate, which takes one object argument and returns
		/// boolean (the PPL_Z shape).
		/// </summary>
		static global::System.Delegate? cb_fromJson_Lorg_json_JSONObject_;
		#pragma warning disable 0169
		static global::System.Delegate GetFromJson_Lorg_json_JSONObject_Handler ()
		{
			if (cb_fromJson_Lorg_json_JSONObject_ == null)
				cb_fromJson_Lorg_json_JSONObject_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_Z (n_FromJson_Lorg_json_JSONObject_));
			return cb_fromJson_Lorg_json_JSONObject_;
		}

		/// <summary>
		/// Java entry for fromJson(JSONObject). Both references are looked up with DoNotTransfer
		/// because the caller still owns them.
		/// </summary>
		static bool n_FromJson_Lorg_json_JSONObject_ (IntPtr jnienv, IntPtr native__this, IntPtr native_json)
		{
			Android.Gms.Cast.MediaQueueItem __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			// A null Java argument arrives as a zero handle and is passed on to FromJson as null.
			global::Org.Json.JSONObject? json = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (native_json, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Calling the virtual FromJson lets a managed override handle the JSON. Its bool
			// result goes back to Java unchanged.
			return __this.FromJson (json);
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='fromJson' and count(parameter)=1 and parameter[1][@type='org.json.JSONObject']]"
		[global::Android.Runtime.Register ("fromJson", "(Lorg/json/JSONObject;)Z", "GetFromJson_Lorg_json_JSONObject_Handler")]
		public virtual unsafe bool FromJson (global::Org.Json.JSONObject? json)
		{
			// The try block exists so the finally below runs even when the Java call throws.
			try {
				// One stack-allocated argument slot, freed automatically when the method returns.
				var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// Only the raw handle is stored, and null becomes IntPtr.Zero so Java sees null.
				__args [0] = new global::Java.Interop.JniArgumentValue (json == null ? IntPtr.Zero : ((global::Java.Lang.Object)json).Handle);
				return _members.InstanceMethods.InvokeVirtualBooleanMethod ("fromJson.(Lorg/json/JSONObject;)Z", this, __args);
			} finally {
				// Keeps the json wrapper reachable until the Java call ends, because the handle in
				// __args alone does not stop the GC from collecting the wrapper and releasing that
				// handle.
				global::System.GC.KeepAlive (json);
			}
		}

		/// <summary>
		/// Caches the getActiveTrackIds callback delegate.
		/// </summary>
		static global::System.Delegate? cb_getActiveTrackIds;
		#pragma warning disable 0169
		static global::System.Delegate GetGetActiveTrackIdsHandler ()
		{
			if (cb_getActiveTrackIds == null)
				cb_getActiveTrackIds = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetActiveTrackIds));
			return cb_getActiveTrackIds;
		}

		/// <summary>
		/// Java entry for getActiveTrackIds. The managed long[] is passed back through NewArray.
		/// </summary>
		static IntPtr n_GetActiveTrackIds (IntPtr jnienv, IntPtr native__this)
		{
			// NewArray creates a Java long array holding a copy of the managed values, and Java
			// receives that new array reference.
			return global::Android.Runtime.JNIEnv.NewArray (global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.GetActiveTrackIds ());
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='getActiveTrackIds' and count(parameter)=0]"
		[global::Android.Runtime.Register ("getActiveTrackIds", "()[J", "GetGetActiveTrackIdsHandler")]
		public virtual unsafe long[] GetActiveTrackIds ()
		{
			// "()[J" means no arguments returning a Java long[].
			const string __id = "getActiveTrackIds.()[J";

			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// GetArray copies the Java array into a new managed long[] and, through
			// TransferLocalRef, releases the local reference. Changing the returned array
			// therefore does not change the Java item; to change the ids, use
			// Writer.SetActiveTrackIds.
			return (long[]) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (long))!;
		}

		/// <summary>
		/// Caches the getWriter callback delegate.
		/// </summary>
		static global::System.Delegate? cb_getWriter;
		#pragma warning disable 0169
		static global::System.Delegate GetGetWriterHandler ()
		{
			if (cb_getWriter == null)
				cb_getWriter = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetWriter));
			return cb_getWriter;
		}

		/// <summary>
		/// Returns GetWriter's managed result to Java as a local reference.
		/// </summary>
		static IntPtr n_GetWriter (IntPtr jnienv, IntPtr native__this)
		{
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.GetWriter ());
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='getWriter' and count(parameter)=0]"
		[global::Android.Runtime.Register ("getWriter", "()Lcom/google/android/gms/cast/MediaQueueItem$Writer;", "GetGetWriterHandler")]
		public virtual unsafe global::Android.Gms.Cast.MediaQueueItem.Writer GetWriter ()
		{
			// Id for getWriter, whose return type is the nested Java class MediaQueueItem$Writer,
			// written with '$'.
			const string __id = "getWriter.()Lcom/google/android/gms/cast/MediaQueueItem$Writer;";

			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// Wraps the returned Writer and adopts its local reference. That Writer is the only
			// way this code offers to change the item's values.
			return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaQueueItem.Writer> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
		}

		/// <summary>
		/// Caches the toJson callback delegate.
		/// </summary>
		static global::System.Delegate? cb_toJson;
		#pragma warning disable 0169
		static global::System.Delegate GetToJsonHandler ()
		{
			if (cb_toJson == null)
				cb_toJson = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_ToJson));
			return cb_toJson;
		}

		/// <summary>
		/// Java entry for toJson. The JSONObject from ToJson, or from an override, goes back as a
		/// new local reference.
		/// </summary>
		static IntPtr n_ToJson (IntPtr jnienv, IntPtr native__this)
		{
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.ToJson ());
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='toJson' and count(parameter)=0]"
		[global::Android.Runtime.Register ("toJson", "()Lorg/json/JSONObject;", "GetToJsonHandler")]
		public virtual unsafe global::Org.Json.JSONObject ToJson ()
		{
			// Id for toJson with no arguments, returning org.json.JSONObject.
			const string __id = "toJson.()Lorg/json/JSONObject;";

			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// Adopts the returned local reference into a JSONObject wrapper.
			return global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
		}

		/// <summary>
		/// Caches the writeToParcel callback delegate, whose shape is (object, int) returning void
		/// (PPLI_V).
		/// </summary>
		static global::System.Delegate? cb_writeToParcel_Landroid_os_Parcel_I;
		#pragma warning disable 0169
		static global::System.Delegate GetWriteToParcel_Landroid_os_Parcel_IHandler ()
		{
			if (cb_writeToParcel_Landroid_os_Parcel_I == null)
				cb_writeToParcel_Landroid_os_Parcel_I = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLI_V (n_WriteToParcel_Landroid_os_Parcel_I));
			return cb_writeToParcel_Landroid_os_Parcel_I;
		}

		/// <summary>
		/// Java entry for writeToParcel. The Parcel reference stays owned by the caller
		/// (DoNotTransfer).
		/// </summary>
		static void n_WriteToParcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, IntPtr native__out, int native_flags)
		{
			Android.Gms.Cast.MediaQueueItem __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::Android.OS.Parcel? p0 = global::Java.Lang.Object.GetObject<global::Android.OS.Parcel> (native__out, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// The int flags are cast straight to the enum; every bit is kept, including any the
			// enum does not name.
			global::Android.OS.ParcelableWriteFlags p1 = (global::Android.OS.ParcelableWriteFlags) native_flags;
			// Calling the virtual WriteToParcel lets a managed override do the writing.
			__this.WriteToParcel (p0, p1);
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/method[@name='writeToParcel' and count(parameter)=2 and parameter[1][@type='android.os.Parcel'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("writeToParcel", "(Landroid/os/Parcel;I)V", "GetWriteToParcel_Landroid_os_Parcel_IHandler")]
		public override unsafe void WriteToParcel (global::Android.OS.Parcel? p0, global::Android.OS.ParcelableWriteFlags p1)
		{
			// The try/finally keeps p0 alive across the Java call, even if the call throws.
			try {
				// Two slots: the Parcel handle and the flags.
				var __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				// A null parcel is sent as IntPtr.Zero, which Java receives as null.
				__args [0] = new global::Java.Interop.JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Flags are sent back as the raw int, reversing the cast made in n_WriteToParcel.
				__args [1] = new global::Java.Interop.JniArgumentValue ((int) p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("writeToParcel.(Landroid/os/Parcel;I)V", this, __args);
			} finally {
				// Keeps the Parcel wrapper alive until Java has finished using its handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem']/field[@name='CREATOR']"
		[global::Android.Runtime.Register ("CREATOR")]
		public static global::Android.OS.IParcelableCreator Creator {
			// Reads the Java static CREATOR field on every access, with no caching. Its type is
			// Parcelable$Creator, as the id string shows.
			get {
				const string __id = "CREATOR.Landroid/os/Parcelable$Creator;";

				// GetObjectValue returns a local reference to the field's current value.
				var __rm = _members.StaticFields.GetObjectValue (__id);
				// Wraps that reference as IParcelableCreator, adopting the local reference.
				return global::Java.Lang.Object.GetObject<global::Android.OS.IParcelableCreator> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// JNI lookup table for this Java class. Every instance method, and the CREATOR field, is
		/// resolved through it by its "name.signature" id. Writer declares its own table because
		/// its methods belong to a different Java class.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/google/android/gms/cast/MediaQueueItem", typeof (global::Android.Gms.Cast.MediaQueueItem));

		/// <summary>
		/// `new` hides the base class's class_ref, so this member returns the Java class handle for
		/// MediaQueueItem itself.
		/// </summary>
		internal static new global::System.IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the base Java.Lang.Object machinery this class's table in place of the base table.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		/// <summary>
		/// Reports this class's Java class handle to the base machinery, which uses it with
		/// ThresholdType below.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The managed type matching ThresholdClass, taken from the same table.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps the Java Writer for a queue item. Each setter sends one value to Java, and a
		/// matching n_ callback lets Java reach managed overrides. Instances come from
		/// MediaQueueItem.GetWriter, because the only constructor is protected.
		/// </summary>
		[global::Android.Runtime.Register ("com/google/android/gms/cast/MediaQueueItem$Writer", DoNotGenerateAcw=true)]
		public class Writer : global::Java.Lang.Object
		{

			/// <summary>
			/// Wraps an existing Java Writer reference, adopting it or not according to `transfer`.
			/// </summary>
			protected Writer (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Caches the setActiveTrackIds callback delegate, built on first request.
			/// </summary>
			static global::System.Delegate? cb_setActiveTrackIds_arrayJ;
			#pragma warning disable 0169
			static global::System.Delegate GetSetActiveTrackIds_arrayJHandler ()
			{
				if (cb_setActiveTrackIds_arrayJ == null)
					cb_setActiveTrackIds_arrayJ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_SetActiveTrackIds_arrayJ));
				return cb_setActiveTrackIds_arrayJ;
			}

			/// <summary>
			/// Java entry for setActiveTrackIds(long[]). The Java array is copied into managed
			/// memory before the managed setter runs.
			/// </summary>
			static void n_SetActiveTrackIds_arrayJ (IntPtr jnienv, IntPtr native__this, IntPtr native_activeTrackIds)
			{
				Android.Gms.Cast.MediaQueueItem.Writer __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem.Writer> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
				// Copying with DoNotTransfer leaves the caller's array reference untouched. A null
				// array yields null.
				long[]? activeTrackIds = (long[]?) global::Android.Runtime.JNIEnv.GetArray (native_activeTrackIds, global::Android.Runtime.JniHandleOwnership.DoNotTransfer, typeof (long));
				__this.SetActiveTrackIds (activeTrackIds);
				// After the setter returns, its changes to the managed copy are written back into
				// the Java array so the Java caller sees them. A null array skips the copy.
				if (activeTrackIds != null)
					global::Android.Runtime.JNIEnv.CopyArray (activeTrackIds, native_activeTrackIds);
			}
			#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem.Writer']/method[@name='setActiveTrackIds' and count(parameter)=1 and parameter[1][@type='long[]']]"
			[global::Android.Runtime.Register ("setActiveTrackIds", "([J)V", "GetSetActiveTrackIds_arrayJHandler")]
			public virtual unsafe void SetActiveTrackIds (long[]? activeTrackIds)
			{
				// "([J)V" means one Java long[] argument and no return value.
				const string __id = "setActiveTrackIds.([J)V";
				// Copies the managed ids into a new Java long array, because Java cannot read a
				// managed array directly.
				var native_activeTrackIds = global::Android.Runtime.JNIEnv.NewArray (activeTrackIds);
				// The finally block must run even if Java throws, so the copy-back and the
				// reference release are not skipped.
				try {
					var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (native_activeTrackIds);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// When activeTrackIds is null, nothing is copied back or deleted.
					if (activeTrackIds != null) {
						// Copies back before deleting. For example, if {1, 2} is passed and Java
						// sets element 0 to 5, the caller's array then reads {5, 2}. Deleting
						// first would leave no valid array to copy from.
						global::Android.Runtime.JNIEnv.CopyArray (native_activeTrackIds, activeTrackIds);
						// Frees the local reference created by NewArray, which this method owns.
						global::Android.Runtime.JNIEnv.DeleteLocalRef (native_activeTrackIds);
					}
					// Keeps the managed array reachable until the copy-back above has finished.
					global::System.GC.KeepAlive (activeTrackIds);
				}
			}

			/// <summary>
			/// Caches the setAutoplay callback delegate, which takes a boolean and returns void
			/// (PPZ_V).
			/// </summary>
			static global::System.Delegate? cb_setAutoplay_Z;
			#pragma warning disable 0169
			static global::System.Delegate GetSetAutoplay_ZHandler ()
			{
				if (cb_setAutoplay_Z == null)
					cb_setAutoplay_Z = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_V (n_SetAutoplay_Z));
				return cb_setAutoplay_Z;
			}

			/// <summary>
			/// Java entry for setAutoplay. The bool needs no conversion.
			/// </summary>
			static void n_SetAutoplay_Z (IntPtr jnienv, IntPtr native__this, bool autoplay)
			{
				global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem.Writer> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.SetAutoplay (autoplay);
			}
			#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem.Writer']/method[@name='setAutoplay' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[global::Android.Runtime.Register ("setAutoplay", "(Z)V", "GetSetAutoplay_ZHandler")]
			public virtual unsafe void SetAutoplay (bool autoplay)
			{
				// "(Z)V" means one boolean argument and no return value.
				const string __id = "setAutoplay.(Z)V";
				var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// The value is passed by itself with no handle, so this method needs no
				// try/finally or KeepAlive.
				__args [0] = new global::Java.Interop.JniArgumentValue (autoplay);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}

			/// <summary>
			/// Caches the setCustomData callback delegate.
			/// </summary>
			static global::System.Delegate? cb_setCustomData_Lorg_json_JSONObject_;
			#pragma warning disable 0169
			static global::System.Delegate GetSetCustomData_Lorg_json_JSONObject_Handler ()
			{
				if (cb_setCustomData_Lorg_json_JSONObject_ == null)
					cb_setCustomData_Lorg_json_JSONObject_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_SetCustomData_Lorg_json_JSONObject_));
				return cb_setCustomData_Lorg_json_JSONObject_;
			}

			/// <summary>
			/// Java entry for setCustomData. The JSONObject reference stays owned by the caller.
			/// </summary>
			static void n_SetCustomData_Lorg_json_JSONObject_ (IntPtr jnienv, IntPtr native__this, IntPtr native_customData)
			{
				Android.Gms.Cast.MediaQueueItem.Writer __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem.Writer> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
				// A zero handle from Java becomes null before it reaches SetCustomData.
				global::Org.Json.JSONObject? customData = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (native_customData, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				__this.SetCustomData (customData);
			}
			#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem.Writer']/method[@name='setCustomData' and count(parameter)=1 and parameter[1][@type='org.json.JSONObject']]"
			[global::Android.Runtime.Register ("setCustomData", "(Lorg/json/JSONObject;)V", "GetSetCustomData_Lorg_json_JSONObject_Handler")]
			public virtual unsafe void SetCustomData (global::Org.Json.JSONObject? customData)
			{
				// The try/finally keeps customData alive through the Java call.
				try {
					var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					// Null is sent as IntPtr.Zero. Only the raw handle goes into the argument
					// slot.
					__args [0] = new global::Java.Interop.JniArgumentValue (customData == null ? IntPtr.Zero : ((global::Java.Lang.Object)customData).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setCustomData.(Lorg/json/JSONObject;)V", this, __args);
				} finally {
					// Keeps the JSONObject wrapper from being collected while Java still holds its
					// handle.
					global::System.GC.KeepAlive (customData);
				}
			}

			/// <summary>
			/// Caches the setItemId callback delegate, which takes an int (PPI_V).
			/// </summary>
			static global::System.Delegate? cb_setItemId_I;
			#pragma warning disable 0169
			static global::System.Delegate GetSetItemId_IHandler ()
			{
				if (cb_setItemId_I == null)
					cb_setItemId_I = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPI_V (n_SetItemId_I));
				return cb_setItemId_I;
			}

			/// <summary>
			/// Java entry for setItemId. The int goes straight to the managed setter.
			/// </summary>
			static void n_SetItemId_I (IntPtr jnienv, IntPtr native__this, int itemId)
			{
				global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem.Writer> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.SetItemId (itemId);
			}
			#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem.Writer']/method[@name='setItemId' and count(parameter)=1 and parameter[1][@type='int']]"
			[global::Android.Runtime.Register ("setItemId", "(I)V", "GetSetItemId_IHandler")]
			public virtual unsafe void SetItemId (int itemId)
			{
				// "(I)V" means one int argument and no return value.
				const string __id = "setItemId.(I)V";
				var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// Sent unchanged; this code applies no range check to item ids.
				__args [0] = new global::Java.Interop.JniArgumentValue (itemId);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}

			/// <summary>
			/// Caches the setMedia callback delegate.
			/// </summary>
			static global::System.Delegate? cb_setMedia_Lcom_google_android_gms_cast_MediaInfo_;
			#pragma warning disable 0169
			static global::System.Delegate GetSetMedia_Lcom_google_android_gms_cast_MediaInfo_Handler ()
			{
				if (cb_setMedia_Lcom_google_android_gms_cast_MediaInfo_ == null)
					cb_setMedia_Lcom_google_android_gms_cast_MediaInfo_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_SetMedia_Lcom_google_android_gms_cast_MediaInfo_));
				return cb_setMedia_Lcom_google_android_gms_cast_MediaInfo_;
			}

			/// <summary>
			/// Java entry for setMedia. The MediaInfo reference stays with the caller.
			/// </summary>
			static void n_SetMedia_Lcom_google_android_gms_cast_MediaInfo_ (IntPtr jnienv, IntPtr native__this, IntPtr native_media)
			{
				Android.Gms.Cast.MediaQueueItem.Writer __this = global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem.Writer> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
				// A zero handle becomes a null MediaInfo.
				global::Android.Gms.Cast.MediaInfo? media = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaInfo> (native_media, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				__this.SetMedia (media);
			}
			#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem.Writer']/method[@name='setMedia' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.MediaInfo']]"
			[global::Android.Runtime.Register ("setMedia", "(Lcom/google/android/gms/cast/MediaInfo;)V", "GetSetMedia_Lcom_google_android_gms_cast_MediaInfo_Handler")]
			public virtual unsafe void SetMedia (global::Android.Gms.Cast.MediaInfo? media)
			{
				// The try/finally ensures media stays reachable until the Java call returns.
				try {
					var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					// Null media is sent as IntPtr.Zero.
					__args [0] = new global::Java.Interop.JniArgumentValue (media == null ? IntPtr.Zero : ((global::Java.Lang.Object)media).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setMedia.(Lcom/google/android/gms/cast/MediaInfo;)V", this, __args);
				} finally {
					// Keeps the MediaInfo wrapper alive while Java uses its handle.
					global::System.GC.KeepAlive (media);
				}
			}

			/// <summary>
			/// Caches the setPlaybackDuration callback delegate, which takes a double (PPD_V).
			/// </summary>
			static global::System.Delegate? cb_setPlaybackDuration_D;
			#pragma warning disable 0169
			static global::System.Delegate GetSetPlaybackDuration_DHandler ()
			{
				if (cb_setPlaybackDuration_D == null)
					cb_setPlaybackDuration_D = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPD_V (n_SetPlaybackDuration_D));
				return cb_setPlaybackDuration_D;
			}

			/// <summary>
			/// Java entry for setPlaybackDuration. The double passes through unchanged.
			/// </summary>
			static void n_SetPlaybackDuration_D (IntPtr jnienv, IntPtr native__this, double playbackDuration)
			{
				global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem.Writer> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.SetPlaybackDuration (playbackDuration);
			}
			#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem.Writer']/method[@name='setPlaybackDuration' and count(parameter)=1 and parameter[1][@type='double']]"
			[global::Android.Runtime.Register ("setPlaybackDuration", "(D)V", "GetSetPlaybackDuration_DHandler")]
			public virtual unsafe void SetPlaybackDuration (double playbackDuration)
			{
				// "(D)V" means one double argument and no return value.
				const string __id = "setPlaybackDuration.(D)V";
				var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// The value goes to Java as is, with no unit conversion or validation here.
				__args [0] = new global::Java.Interop.JniArgumentValue (playbackDuration);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}

			/// <summary>
			/// Caches the setPreloadTime callback delegate.
			/// </summary>
			static global::System.Delegate? cb_setPreloadTime_D;
			#pragma warning disable 0169
			static global::System.Delegate GetSetPreloadTime_DHandler ()
			{
				if (cb_setPreloadTime_D == null)
					cb_setPreloadTime_D = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPD_V (n_SetPreloadTime_D));
				return cb_setPreloadTime_D;
			}

			/// <summary>
			/// Forwards Java's setPreloadTime to the managed setter.
			/// </summary>
			static void n_SetPreloadTime_D (IntPtr jnienv, IntPtr native__this, double preloadTime)
			{
				global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem.Writer> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.SetPreloadTime (preloadTime);
			}
			#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem.Writer']/method[@name='setPreloadTime' and count(parameter)=1 and parameter[1][@type='double']]"
			[global::Android.Runtime.Register ("setPreloadTime", "(D)V", "GetSetPreloadTime_DHandler")]
			public virtual unsafe void SetPreloadTime (double preloadTime)
			{
				// Id for setPreloadTime(double).
				const string __id = "setPreloadTime.(D)V";
				var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// The double is passed unchanged.
				__args [0] = new global::Java.Interop.JniArgumentValue (preloadTime);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}

			/// <summary>
			/// Caches the setStartTime callback delegate.
			/// </summary>
			static global::System.Delegate? cb_setStartTime_D;
			#pragma warning disable 0169
			static global::System.Delegate GetSetStartTime_DHandler ()
			{
				if (cb_setStartTime_D == null)
					cb_setStartTime_D = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPD_V (n_SetStartTime_D));
				return cb_setStartTime_D;
			}

			/// <summary>
			/// Forwards Java's setStartTime to the managed setter.
			/// </summary>
			static void n_SetStartTime_D (IntPtr jnienv, IntPtr native__this, double startTime)
			{
				global::Java.Lang.Object.GetObject<Android.Gms.Cast.MediaQueueItem.Writer> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!.SetStartTime (startTime);
			}
			#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaQueueItem.Writer']/method[@name='setStartTime' and count(parameter)=1 and parameter[1][@type='double']]"
			[global::Android.Runtime.Register ("setStartTime", "(D)V", "GetSetStartTime_DHandler")]
			public virtual unsafe void SetStartTime (double startTime)
			{
				// Id for setStartTime(double).
				const string __id = "setStartTime.(D)V";
				var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// The double is passed unchanged.
				__args [0] = new global::Java.Interop.JniArgumentValue (startTime);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}

			/// <summary>
			/// Writer's own lookup table, keyed to the $Writer Java class. The setter ids above
			/// resolve only against this class, not against MediaQueueItem.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/google/android/gms/cast/MediaQueueItem$Writer", typeof (global::Android.Gms.Cast.MediaQueueItem.Writer));

			/// <summary>
			/// Hides the inherited class_ref so it returns the Java class handle for Writer.
			/// </summary>
			internal static new global::System.IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Hands Writer's table to the base machinery.
			/// </summary>
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get {
					return _members;
				}
			}

			/// <summary>
			/// Writer's Java class handle, reported to the base machinery.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// The managed type that matches Writer's Java class.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}
		}
	}
}
