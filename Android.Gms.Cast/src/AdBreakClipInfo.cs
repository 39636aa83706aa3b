/*
 * Wraps a Java AdBreakClipInfo object so C# code can read its clip fields and write it to a
 * Parcel. Each managed getter looks up the Java getter by name and signature through the shared
 * _members table, calls it through JNI, and converts the returned reference or primitive into a
 * managed value. Calls can also go the other way: each static n_ method is an entry point Java can
 * use to reach a managed override. It turns the raw handles back into objects and reads the
 * virtual property. Each Get…Handler method builds the JNI delegate for its n_ method on first
 * request and caches it in the matching static cb_ field.
 */
using System;
using System.Text;
using Android.OS;
using Android.Runtime;
using Java.Interop;
using Org.Json;

namespace Android.Gms.Cast
{
	/// <summary>
	/// Binds this class to the named Java class. DoNotGenerateAcw = true means no Android callable
	/// wrapper is emitted for it, because the Java class already exists.
	/// </summary>
	[Register ("com/google/android/gms/cast/AdBreakClipInfo", DoNotGenerateAcw = true)]
	public class AdBreakClipInfo : Android.Gms.Common.Internal.SafeParcel.AbstractSafeParcelable
	{
		/// <summary>
		/// Holds the Java class reference and caches method and field lookups keyed by
		/// name-plus-signature strings. Every getter, static field read and class handle in this
		/// type goes through this one instance.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/AdBreakClipInfo", typeof (AdBreakClipInfo));

		/// <summary>
		/// One cached delegate per bound Java method. Each stays null until its Get…Handler method
		/// first runs and is reused after that.
		/// </summary>
		static Delegate cb_getClickThroughUrl;
		static Delegate cb_getContentId;
		static Delegate cb_getContentUrl;
		static Delegate cb_getCustomData;
		static Delegate cb_getDurationInMs;
		static Delegate cb_getHlsSegmentFormat;
		static Delegate cb_getId;
		static Delegate cb_getImageUrl;
		static Delegate cb_getMimeType;
		static Delegate cb_getTitle;
		static Delegate cb_getVastAdsRequest;
		static Delegate cb_getWhenSkippableInMs;
		static Delegate cb_writeToParcel_Landroid_os_Parcel_I;

		[Register ("CREATOR")]
		public static IParcelableCreator Creator {
			get {
				// Reads the static CREATOR field again on every access. The key joins the field
				// name to its JNI type signature, so both must match the Java class for the lookup
				// to succeed.
				var value = _members.StaticFields.GetObjectValue ("CREATOR.Landroid/os/Parcelable$Creator;");
				// TransferLocalRef hands the local reference to the returned wrapper, so this
				// getter does not release it itself.
				return Java.Lang.Object.GetObject<IParcelableCreator> (value.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Exposes the raw jclass handle of the bound Java class to other code in the same
		/// assembly.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType report this exact Java class and managed type to the
		/// base class. The binding base uses them to tell instances of exactly this type from
		/// managed subclasses.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference instead of creating a Java object. transfer states
		/// whether the wrapper takes over the local reference. The constructor is protected, so
		/// instances come from GetObject conversions or subclasses.
		/// </summary>
		protected AdBreakClipInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static Delegate GetGetClickThroughUrlHandler ()
		{
			// Lazy initialization without a lock. Two threads racing here may each build a
			// delegate and the last write is kept. Both delegates wrap the same n_ method, so
			// either one serves.
			if (cb_getClickThroughUrl == null)
				cb_getClickThroughUrl = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetClickThroughUrl));
			return cb_getClickThroughUrl;
		}

		static IntPtr n_GetClickThroughUrl (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the this reference still belongs to the Java caller.
			// The wrapper must not release it.
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Reads the virtual property, so a managed override supplies the value. NewString then
			// turns the result into a new Java string reference handed back to Java.
			return JNIEnv.NewString (self.ClickThroughUrl);
		}

		public virtual unsafe string ClickThroughUrl {
			[Register ("getClickThroughUrl", "()Ljava/lang/String;", "GetGetClickThroughUrlHandler")]
			get {
				const string id = "getClickThroughUrl.()Ljava/lang/String;";
				// Virtual invocation lets a Java subclass override of getClickThroughUrl supply
				// the value. No arguments are passed, hence null.
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod (id, this, null);
				// Converts the returned Java string to a managed string and releases the local
				// reference in the same step.
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetContentIdHandler ()
		{
			if (cb_getContentId == null)
				cb_getContentId = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetContentId));
			return cb_getContentId;
		}

		static IntPtr n_GetContentId (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (self.ContentId);
		}

		public virtual unsafe string ContentId {
			[Register ("getContentId", "()Ljava/lang/String;", "GetGetContentIdHandler")]
			get {
				const string id = "getContentId.()Ljava/lang/String;";
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod (id, this, null);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetContentUrlHandler ()
		{
			if (cb_getContentUrl == null)
				cb_getContentUrl = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetContentUrl));
			return cb_getContentUrl;
		}

		static IntPtr n_GetContentUrl (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (self.ContentUrl);
		}

		public virtual unsafe string ContentUrl {
			[Register ("getContentUrl", "()Ljava/lang/String;", "GetGetContentUrlHandler")]
			get {
				const string id = "getContentUrl.()Ljava/lang/String;";
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod (id, this, null);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetCustomDataHandler ()
		{
			if (cb_getCustomData == null)
				cb_getCustomData = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetCustomData));
			return cb_getCustomData;
		}

		static IntPtr n_GetCustomData (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// CustomData is a Java object rather than a string, so it goes back to Java as a local
			// JNI handle instead of through NewString.
			return JNIEnv.ToLocalJniHandle (self.CustomData);
		}

		public virtual unsafe JSONObject CustomData {
			[Register ("getCustomData", "()Lorg/json/JSONObject;", "GetGetCustomDataHandler")]
			get {
				const string id = "getCustomData.()Lorg/json/JSONObject;";
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod (id, this, null);
				// Wraps the returned JSONObject reference as a managed JSONObject. The wrapper
				// takes ownership of the local reference.
				return Java.Lang.Object.GetObject<JSONObject> (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetDurationInMsHandler ()
		{
			if (cb_getDurationInMs == null)
				cb_getDurationInMs = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_J (n_GetDurationInMs));
			return cb_getDurationInMs;
		}

		static long n_GetDurationInMs (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.DurationInMs;
		}

		public virtual unsafe long DurationInMs {
			[Register ("getDurationInMs", "()J", "GetGetDurationInMsHandler")]
			get {
				const string id = "getDurationInMs.()J";
				// A primitive long comes straight back from the Java method, so no handle
				// conversion or release is needed, unlike the string getters.
				return _members.InstanceMethods.InvokeVirtualInt64Method (id, this, null);
			}
		}

		static Delegate GetGetHlsSegmentFormatHandler ()
		{
			if (cb_getHlsSegmentFormat == null)
				cb_getHlsSegmentFormat = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetHlsSegmentFormat));
			return cb_getHlsSegmentFormat;
		}

		static IntPtr n_GetHlsSegmentFormat (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (self.HlsSegmentFormat);
		}

		public virtual unsafe string HlsSegmentFormat {
			[Register ("getHlsSegmentFormat", "()Ljava/lang/String;", "GetGetHlsSegmentFormatHandler")]
			get {
				const string id = "getHlsSegmentFormat.()Ljava/lang/String;";
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod (id, this, null);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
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
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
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

		static Delegate GetGetImageUrlHandler ()
		{
			if (cb_getImageUrl == null)
				cb_getImageUrl = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetImageUrl));
			return cb_getImageUrl;
		}

		static IntPtr n_GetImageUrl (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (self.ImageUrl);
		}

		public virtual unsafe string ImageUrl {
			[Register ("getImageUrl", "()Ljava/lang/String;", "GetGetImageUrlHandler")]
			get {
				const string id = "getImageUrl.()Ljava/lang/String;";
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod (id, this, null);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetMimeTypeHandler ()
		{
			if (cb_getMimeType == null)
				cb_getMimeType = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetMimeType));
			return cb_getMimeType;
		}

		static IntPtr n_GetMimeType (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (self.MimeType);
		}

		public virtual unsafe string MimeType {
			[Register ("getMimeType", "()Ljava/lang/String;", "GetGetMimeTypeHandler")]
			get {
				const string id = "getMimeType.()Ljava/lang/String;";
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod (id, this, null);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetTitleHandler ()
		{
			if (cb_getTitle == null)
				cb_getTitle = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetTitle));
			return cb_getTitle;
		}

		static IntPtr n_GetTitle (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (self.Title);
		}

		public virtual unsafe string Title {
			[Register ("getTitle", "()Ljava/lang/String;", "GetGetTitleHandler")]
			get {
				const string id = "getTitle.()Ljava/lang/String;";
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod (id, this, null);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetVastAdsRequestHandler ()
		{
			if (cb_getVastAdsRequest == null)
				cb_getVastAdsRequest = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetVastAdsRequest));
			return cb_getVastAdsRequest;
		}

		static IntPtr n_GetVastAdsRequest (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// VastAdsRequest is a bound Java object, so it goes back to Java as a local handle
			// just as CustomData does.
			return JNIEnv.ToLocalJniHandle (self.VastAdsRequest);
		}

		public virtual unsafe VastAdsRequest VastAdsRequest {
			[Register ("getVastAdsRequest", "()Lcom/google/android/gms/cast/VastAdsRequest;", "GetGetVastAdsRequestHandler")]
			get {
				const string id = "getVastAdsRequest.()Lcom/google/android/gms/cast/VastAdsRequest;";
				var result = _members.InstanceMethods.InvokeVirtualObjectMethod (id, this, null);
				// Wraps the Java VastAdsRequest reference as its managed binding type and takes
				// over the local reference.
				return Java.Lang.Object.GetObject<VastAdsRequest> (result.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetWhenSkippableInMsHandler ()
		{
			if (cb_getWhenSkippableInMs == null)
				cb_getWhenSkippableInMs = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_J (n_GetWhenSkippableInMs));
			return cb_getWhenSkippableInMs;
		}

		static long n_GetWhenSkippableInMs (IntPtr jnienv, IntPtr native__this)
		{
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return self.WhenSkippableInMs;
		}

		public virtual unsafe long WhenSkippableInMs {
			[Register ("getWhenSkippableInMs", "()J", "GetGetWhenSkippableInMsHandler")]
			get {
				const string id = "getWhenSkippableInMs.()J";
				// WhenSkippableInMs follows the same primitive path as DurationInMs: one Int64 JNI
				// call with no arguments.
				return _members.InstanceMethods.InvokeVirtualInt64Method (id, this, null);
			}
		}

		static Delegate GetWriteToParcel_Landroid_os_Parcel_IHandler ()
		{
			// _PPLI_V describes the writeToParcel shape: env and this pointers, an object (the
			// Parcel), an int (the flags), and a void return.
			if (cb_writeToParcel_Landroid_os_Parcel_I == null)
				cb_writeToParcel_Landroid_os_Parcel_I = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLI_V (n_WriteToParcel_Landroid_os_Parcel_I));
			return cb_writeToParcel_Landroid_os_Parcel_I;
		}

		static void n_WriteToParcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, IntPtr native__out, int native_flags)
		{
			var self = Java.Lang.Object.GetObject<AdBreakClipInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Parcel handle belongs to the Java caller, so it is wrapped with DoNotTransfer
			// and not released here.
			var dest = Java.Lang.Object.GetObject<Parcel> (native__out, JniHandleOwnership.DoNotTransfer);
			// The raw int flags are cast straight to the managed enum, with no check on which bits
			// are set.
			var flags = (ParcelableWriteFlags) native_flags;
			// Dispatches to the virtual WriteToParcel, so a managed override decides how the
			// object is written.
			self.WriteToParcel (dest, flags);
		}

		[Register ("writeToParcel", "(Landroid/os/Parcel;I)V", "GetWriteToParcel_Landroid_os_Parcel_IHandler")]
		public override unsafe void WriteToParcel (Parcel dest, ParcelableWriteFlags flags)
		{
			const string id = "writeToParcel.(Landroid/os/Parcel;I)V";
			try {
				// Two JNI argument slots are allocated on the stack for the Parcel and the flags.
				// They live only for the duration of this call.
				JniArgumentValue* args = stackalloc JniArgumentValue [2];
				// A null dest is passed to Java as a zero handle. How Java then handles a null
				// Parcel depends on the Java writeToParcel.
				args [0] = new JniArgumentValue (dest == null ? IntPtr.Zero : dest.Handle);
				args [1] = new JniArgumentValue ((int) flags);
				_members.InstanceMethods.InvokeVirtualVoidMethod (id, this, args);
			} finally {
				// Keeps the managed Parcel wrapper reachable until the JNI call has returned.
				// Otherwise it could be collected while Java still uses the handle read from it.
				GC.KeepAlive (dest);
			}
		}
	}
}
