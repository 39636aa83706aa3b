/*
 * Wraps a Java AdBreakInfo object so C# code can read an ad break's timing, its embedded, expanded
 * and watched flags, and its clip ids, and write it to a Parcel. Managed getters call the Java
 * getters through JNI via the shared _members lookup table and convert the longs, booleans,
 * strings and string array they return. Each static n_ method lets Java reach a managed override.
 * Each Get…Handler method creates its delegate once and caches it in a static cb_ field.
 */
using System;
using System.Text;
using Android.OS;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast
{
	/// <summary>
	/// Binds this class to the existing Java AdBreakInfo class without emitting an Android callable
	/// wrapper.
	/// </summary>
	[Register ("com/google/android/gms/cast/AdBreakInfo", DoNotGenerateAcw = true)]
	public class AdBreakInfo : Android.Gms.Common.Internal.SafeParcel.AbstractSafeParcelable
	{
		/// <summary>
		/// Shared JNI lookup cache for this class. Every member below resolves its Java method or
		/// field through it by a name-and-signature key.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/AdBreakInfo", typeof (AdBreakInfo));

		/// <summary>
		/// One lazily created JNI delegate per bound Java method. Each is filled in by its
		/// Get…Handler method and reused after that.
		/// </summary>
		static Delegate cb_getDurationInMs;
		static Delegate cb_getId;
		static Delegate cb_isEmbedded;
		static Delegate cb_isExpanded;
		static Delegate cb_isWatched;
		static Delegate cb_getPlaybackPositionInMs;
		static Delegate cb_getBreakClipIds;
		static Delegate cb_writeToParcel_Landroid_os_Parcel_I;

		[Register ("CREATOR")]
		public static IParcelableCreator Creator {
			get {
				// Fetches the static CREATOR field on every read. The returned wrapper takes
				// ownership of the local reference.
				var value = _members.StaticFields.GetObjectValue ("CREATOR.Landroid/os/Parcelable$Creator;");
				return Java.Lang.Object.GetObject<IParcelableCreator> (value.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference. transfer decides whether the wrapper releases that
		/// reference when disposed.
		/// </summary>
		protected AdBreakInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static Delegate GetGetDurationInMsHandler ()
		{
			if (cb_getDurationInMs == null)
				cb_getDurationInMs = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_J (n_GetDurationInMs));
			return cb_getDurationInMs;
		}

		static long n_GetDurationInMs (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.DurationInMs;
		}

		public virtual unsafe long DurationInMs {
			[Register ("getDurationInMs", "()J", "GetGetDurationInMsHandler")]
			get {
				const string id = "getDurationInMs.()J";
				return _members.InstanceMethods.InvokeVirtualInt64Method (id, this, null);
			}
		}

		static Delegate GetGetIdHandler ()
		{
			if (cb_getId == null)
				cb_getId = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetId));
			return cb_getId;
		}

		static IntPtr n_GetId (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (self.Id);
		}

		public virtual unsafe string Id {
			[Register ("getId", "()Ljava/lang/String;", "GetGetIdHandler")]
			get {
				const string id = "getId.()Ljava/lang/String;";
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod (id, this, null);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetIsEmbeddedHandler ()
		{
			if (cb_isEmbedded == null)
				cb_isEmbedded = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_IsEmbedded));
			return cb_isEmbedded;
		}

		static bool n_IsEmbedded (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Reads the virtual IsEmbedded property, so a managed override supplies the value Java
			// receives.
			return self.IsEmbedded;
		}

		public virtual unsafe bool IsEmbedded {
			[Register ("isEmbedded", "()Z", "GetIsEmbeddedHandler")]
			get {
				const string id = "isEmbedded.()Z";
				// Boolean results come back as a primitive from the Java isEmbedded method.
				// IsExpanded and IsWatched below follow the same pattern.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (id, this, null);
			}
		}

		static Delegate GetIsExpandedHandler ()
		{
			if (cb_isExpanded == null)
				cb_isExpanded = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_IsExpanded));
			return cb_isExpanded;
		}

		static bool n_IsExpanded (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.IsExpanded;
		}

		public virtual unsafe bool IsExpanded {
			[Register ("isExpanded", "()Z", "GetIsExpandedHandler")]
			get {
				const string id = "isExpanded.()Z";
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (id, this, null);
			}
		}

		static Delegate GetIsWatchedHandler ()
		{
			if (cb_isWatched == null)
				cb_isWatched = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_IsWatched));
			return cb_isWatched;
		}

		static bool n_IsWatched (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.IsWatched;
		}

		public virtual unsafe bool IsWatched {
			[Register ("isWatched", "()Z", "GetIsWatchedHandler")]
			get {
				const string id = "isWatched.()Z";
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (id, this, null);
			}
		}

		static Delegate GetGetPlaybackPositionInMsHandler ()
		{
			if (cb_getPlaybackPositionInMs == null)
				cb_getPlaybackPositionInMs = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_J (n_GetPlaybackPositionInMs));
			return cb_getPlaybackPositionInMs;
		}

		static long n_GetPlaybackPositionInMs (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.PlaybackPositionInMs;
		}

		public virtual unsafe long PlaybackPositionInMs {
			[Register ("getPlaybackPositionInMs", "()J", "GetGetPlaybackPositionInMsHandler")]
			get {
				const string id = "getPlaybackPositionInMs.()J";
				// Returns the Java long as is. The value is read fresh from Java on every access
				// rather than cached.
				return _members.InstanceMethods.InvokeVirtualInt64Method (id, this, null);
			}
		}

		static Delegate GetGetBreakClipIdsHandler ()
		{
			if (cb_getBreakClipIds == null)
				cb_getBreakClipIds = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetBreakClipIds));
			return cb_getBreakClipIds;
		}

		static IntPtr n_GetBreakClipIds (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// NewArray copies the managed string array into a new Java String[] whose local
			// reference is returned to Java.
			return JNIEnv.NewArray (self.GetBreakClipIds ());
		}

		[Register ("getBreakClipIds", "()[Ljava/lang/String;", "GetGetBreakClipIdsHandler")]
		public virtual unsafe string[] GetBreakClipIds ()
		{
			const string id = "getBreakClipIds.()[Ljava/lang/String;";
			var result = _members.InstanceMethods.InvokeVirtualObjectMethod (id, this, null);
			// GetArray copies the Java String[] into a managed string[] and releases the local
			// reference. Later changes to the managed array do not reach Java.
			return (string[]) JNIEnv.GetArray (result.Handle, JniHandleOwnership.TransferLocalRef, typeof (string));
		}

		static Delegate GetWriteToParcel_Landroid_os_Parcel_IHandler ()
		{
			if (cb_writeToParcel_Landroid_os_Parcel_I == null)
				cb_writeToParcel_Landroid_os_Parcel_I = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLI_V (n_WriteToParcel_Landroid_os_Parcel_I));
			return cb_writeToParcel_Landroid_os_Parcel_I;
		}

		static void n_WriteToParcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, IntPtr native__out, int native_flags)
		{
			var self = Java.Lang.Object.GetObject<AdBreakInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Parcel handle stays owned by the Java caller, so it is wrapped with
			// DoNotTransfer.
			var dest = Java.Lang.Object.GetObject<Parcel> (native__out, JniHandleOwnership.DoNotTransfer);
			var flags = (ParcelableWriteFlags) native_flags;
			self.WriteToParcel (dest, flags);
		}

		[Register ("writeToParcel", "(Landroid/os/Parcel;I)V", "GetWriteToParcel_Landroid_os_Parcel_IHandler")]
		public override unsafe void WriteToParcel (Parcel dest, ParcelableWriteFlags flags)
		{
			const string id = "writeToParcel.(Landroid/os/Parcel;I)V";
			try {
				JniArgumentValue* args = stackalloc JniArgumentValue [2];
				// A null dest becomes a zero handle. The flags travel as their underlying int
				// value.
				args [0] = new JniArgumentValue (dest == null ? IntPtr.Zero : dest.Handle);
				args [1] = new JniArgumentValue ((int) flags);
				_members.InstanceMethods.InvokeVirtualVoidMethod (id, this, args);
			} finally {
				// Keeps dest alive until the Java writeToParcel call returns, so the handle passed
				// in args stays valid.
				GC.KeepAlive (dest);
			}
		}
	}
}
