/*
 * Binds the Java Cast media status class and its nested Writer to C#. Each MediaStatus getter or
 * method forwards to the Java method of the same name through one shared JniPeerMembers table,
 * keyed by name.signature strings. It then converts the JNI result: primitives pass through,
 * object references are wrapped, arrays are copied and lists are wrapped. Each member also has a
 * cached delegate, a handler and an n_ callback, named in its Register attribute. Java uses these
 * when a managed subclass overrides the member; the callback finds the managed peer and returns
 * its result as a JNI value. Writer, built around a MediaStatus, applies the same pattern to
 * setters.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']"
	[global::Android.Runtime.Register ("com/google/android/gms/cast/MediaStatus", DoNotGenerateAcw=true)]
	public class MediaStatus : global::Android.Gms.Common.Internal.SafeParcel.AbstractSafeParcelable {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/field[@name='CREATOR']"
		[Register ("CREATOR")]
		public static global::Android.OS.IParcelableCreator Creator {
			// Reads the static Java field on every access. The managed side caches only the field
			// ID that _members resolves from the id string, not the creator object itself.
			get {
				// An id joins a member name and its JNI type with a dot.
				// Landroid/os/Parcelable$Creator; is JNI notation for an object of the nested Java
				// class Parcelable.Creator, and it must match the field's declared type or the JNI
				// field lookup fails.
				const string __id = "CREATOR.Landroid/os/Parcelable$Creator;";
				// GetObjectValue returns a local reference that this getter owns. TransferLocalRef
				// hands that reference to GetObject, which releases it after wrapping, so reading
				// Creator many times does not leave local references behind.
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Android.OS.IParcelableCreator> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Per-class table that resolves the Java class once and caches field and method IDs by
		/// their id strings; every MediaStatus member reads and invokes through it. Writer keeps
		/// its own table, because a nested Java class is a separate class for JNI lookups.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/MediaStatus", typeof (MediaStatus));

		/// <summary>
		/// Raw jclass handle of com/google/android/gms/cast/MediaStatus. It comes from the same
		/// cached peer type that ThresholdClass uses and serves internal callers that need the
		/// class reference itself.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Hands the shared table to Java.Lang.Object, so base-class code resolves members against
		/// this Java class and not against a parent class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the runtime which Java class and managed type this
		/// wrapper binds. The InvokeVirtual helpers compare an instance's managed type with this
		/// threshold. A plain MediaStatus gets a normal virtual Java call, while a managed subclass
		/// gets a non-virtual call, so an override that calls base reaches the Java code instead of
		/// looping back into itself.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The runtime uses this to wrap a Java object that already exists, for example one
		/// returned by a getter. transfer says whether the wrapper takes over the passed reference
		/// (TransferLocalRef) or only borrows it (DoNotTransfer). No Java object is created here.
		/// </summary>
		protected MediaStatus (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Delegate cache for the getAdBreakStatus callback. It stays null until the handler below
		/// first runs, and because it is static it keeps the delegate reachable for as long as Java
		/// may call it.
		/// </summary>
		static Delegate cb_getAdBreakStatus;
#pragma warning disable 0169
		/// <summary>
		/// Found by name: the third string in the Register attribute on AdBreakStatus points here.
		/// The runtime calls it when registering a managed subclass that overrides the property, so
		/// renaming it cuts the Java-to-managed path. CreateDelegate wraps n_GetAdBreakStatus with
		/// exception handling for the JNI boundary.
		/// </summary>
		static Delegate GetGetAdBreakStatusHandler ()
		{
			if (cb_getAdBreakStatus == null)
				cb_getAdBreakStatus = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetAdBreakStatus);
			return cb_getAdBreakStatus;
		}

		/// <summary>
		/// Java calls this with its JNIEnv pointer and the Java this reference. That reference
		/// belongs to the Java caller, so DoNotTransfer is used and nothing is released here.
		/// GetObject yields the managed peer, and reading the virtual property runs the subclass
		/// override.
		/// </summary>
		static IntPtr n_GetAdBreakStatus (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Java expects an object reference back, so the managed AdBreakStatus is turned into a
			// fresh local reference that becomes the Java return value. A null result goes back as
			// Java null, a zero handle.
			return JNIEnv.ToLocalJniHandle (__this.AdBreakStatus);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getAdBreakStatus' and count(parameter)=0]"
		public virtual unsafe global::Android.Gms.Cast.AdBreakStatus AdBreakStatus {
			// Register binds this getter to the Java method getAdBreakStatus and, by name, to the
			// handler above. Its signature ()Lcom/google/android/gms/cast/AdBreakStatus; means no
			// arguments and a result of that class. The id string below repeats the same name and
			// signature and must stay in step with it.
			[Register ("getAdBreakStatus", "()Lcom/google/android/gms/cast/AdBreakStatus;", "GetGetAdBreakStatusHandler")]
			get {
				const string __id = "getAdBreakStatus.()Lcom/google/android/gms/cast/AdBreakStatus;";
                try {
					// InvokeVirtualObjectMethod returns a reference that the caller owns, and
					// TransferLocalRef makes GetObject wrap and release it. When Java returns null
					// the handle is zero and GetObject returns null, so callers must allow for a
					// missing value.
					return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.AdBreakStatus> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Same lazy delegate cache as for AdBreakStatus, here for getCurrentAdBreak. Each
		/// overridable member has its own field, which keeps the handler names in the Register
		/// attributes distinct.
		/// </summary>
		static Delegate cb_getCurrentAdBreak;
#pragma warning disable 0169
		static Delegate GetGetCurrentAdBreakHandler ()
		{
			if (cb_getCurrentAdBreak == null)
				cb_getCurrentAdBreak = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCurrentAdBreak);
			return cb_getCurrentAdBreak;
		}

		/// <summary>
		/// Mirrors n_GetAdBreakStatus: it borrows the Java this reference, finds the managed peer,
		/// reads CurrentAdBreak and returns it as a new local reference.
		/// </summary>
		static IntPtr n_GetCurrentAdBreak (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.CurrentAdBreak);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getCurrentAdBreak' and count(parameter)=0]"
		public virtual unsafe global::Android.Gms.Cast.AdBreakInfo CurrentAdBreak {
			[Register ("getCurrentAdBreak", "()Lcom/google/android/gms/cast/AdBreakInfo;", "GetGetCurrentAdBreakHandler")]
			get {
				// Signature ()Lcom/google/android/gms/cast/AdBreakInfo; returns an AdBreakInfo
				// object, which is why the object-returning invoke helper and a GetObject
				// conversion follow.
				const string __id = "getCurrentAdBreak.()Lcom/google/android/gms/cast/AdBreakInfo;";
                try {
					// Each read makes a JNI call and wraps whatever Java returns at that moment.
					// The property holds no managed copy, so two reads can differ if the Java
					// object changed in between.
					return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.AdBreakInfo> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_getCurrentAdBreakClip;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute below reaches this handler through the name
		/// GetGetCurrentAdBreakClipHandler. The delegate's shape matches n_GetCurrentAdBreakClip:
		/// two pointers in, one handle out.
		/// </summary>
		static Delegate GetGetCurrentAdBreakClipHandler ()
		{
			if (cb_getCurrentAdBreakClip == null)
				cb_getCurrentAdBreakClip = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCurrentAdBreakClip);
			return cb_getCurrentAdBreakClip;
		}

		static IntPtr n_GetCurrentAdBreakClip (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.CurrentAdBreakClip);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getCurrentAdBreakClip' and count(parameter)=0]"
		public virtual unsafe global::Android.Gms.Cast.AdBreakClipInfo CurrentAdBreakClip {
			[Register ("getCurrentAdBreakClip", "()Lcom/google/android/gms/cast/AdBreakClipInfo;", "GetGetCurrentAdBreakClipHandler")]
			get {
				const string __id = "getCurrentAdBreakClip.()Lcom/google/android/gms/cast/AdBreakClipInfo;";
                try {
					return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.AdBreakClipInfo> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cache for an int-returning callback. Its delegate type differs from the object getters
		/// because n_GetCurrentItemId returns an int rather than a handle.
		/// </summary>
		static Delegate cb_getCurrentItemId;
#pragma warning disable 0169
		static Delegate GetGetCurrentItemIdHandler ()
		{
			if (cb_getCurrentItemId == null)
				cb_getCurrentItemId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetCurrentItemId);
			return cb_getCurrentItemId;
		}

		/// <summary>
		/// Primitive results need no reference handling: the managed int goes straight back to Java
		/// as the jint result.
		/// </summary>
		static int n_GetCurrentItemId (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.CurrentItemId;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getCurrentItemId' and count(parameter)=0]"
		public virtual unsafe int CurrentItemId {
			[Register ("getCurrentItemId", "()I", "GetGetCurrentItemIdHandler")]
			get {
				const string __id = "getCurrentItemId.()I";
                try {
					// The int comes back by value, so unlike the object getters there is no local
					// reference to transfer or free.
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_getCustomData;
#pragma warning disable 0169
		static Delegate GetGetCustomDataHandler ()
		{
			if (cb_getCustomData == null)
				cb_getCustomData = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCustomData);
			return cb_getCustomData;
		}

		/// <summary>
		/// Borrows the Java this reference, reads CustomData through the managed peer and returns
		/// it as a new local reference to the JSONObject.
		/// </summary>
		static IntPtr n_GetCustomData (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.CustomData);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getCustomData' and count(parameter)=0]"
		public virtual unsafe global::Org.Json.JSONObject CustomData {
			[Register ("getCustomData", "()Lorg/json/JSONObject;", "GetGetCustomDataHandler")]
			get {
				const string __id = "getCustomData.()Lorg/json/JSONObject;";
                try {
					// The result wraps the Java JSONObject that getCustomData returned, so changes
					// made through the wrapper act on that Java object. A Java null comes back as
					// null.
					return global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_getIdleReason;
#pragma warning disable 0169
		static Delegate GetGetIdleReasonHandler ()
		{
			if (cb_getIdleReason == null)
				cb_getIdleReason = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetIdleReason);
			return cb_getIdleReason;
		}

		/// <summary>
		/// Returns the managed IdleReason as a jint. An override's value reaches Java unchanged,
		/// with no range check here.
		/// </summary>
		static int n_GetIdleReason (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IdleReason;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getIdleReason' and count(parameter)=0]"
		public virtual unsafe int IdleReason {
			[Register ("getIdleReason", "()I", "GetGetIdleReasonHandler")]
			get {
				const string __id = "getIdleReason.()I";
                try {
					// The int is passed through exactly as Java returned it; this wrapper neither
					// maps it to an enum nor checks its range.
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_isMute;
#pragma warning disable 0169
		static Delegate GetIsMuteHandler ()
		{
			if (cb_isMute == null)
				cb_isMute = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsMute);
			return cb_isMute;
		}

		/// <summary>
		/// Returns IsMute from the managed peer; Z in the Java signature is JNI's boolean type.
		/// </summary>
		static bool n_IsMute (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsMute;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='isMute' and count(parameter)=0]"
		public virtual unsafe bool IsMute {
			[Register ("isMute", "()Z", "GetIsMuteHandler")]
			get {
				// Signature ()Z means no arguments and a Java boolean result, so
				// InvokeVirtualBooleanMethod is used.
				const string __id = "isMute.()Z";
                try {
					return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_isPlayingAd;
#pragma warning disable 0169
		static Delegate GetIsPlayingAdHandler ()
		{
			if (cb_isPlayingAd == null)
				cb_isPlayingAd = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsPlayingAd);
			return cb_isPlayingAd;
		}

		static bool n_IsPlayingAd (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsPlayingAd;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='isPlayingAd' and count(parameter)=0]"
		public virtual unsafe bool IsPlayingAd {
			[Register ("isPlayingAd", "()Z", "GetIsPlayingAdHandler")]
			get {
				// Same boolean path as IsMute; the value is read from Java on every access.
				const string __id = "isPlayingAd.()Z";
                try {
					return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_getLiveSeekableRange;
#pragma warning disable 0169
		static Delegate GetGetLiveSeekableRangeHandler ()
		{
			if (cb_getLiveSeekableRange == null)
				cb_getLiveSeekableRange = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetLiveSeekableRange);
			return cb_getLiveSeekableRange;
		}

		/// <summary>
		/// Borrows the Java this reference and returns the managed LiveSeekableRange as a new local
		/// reference, or a zero handle for null.
		/// </summary>
		static IntPtr n_GetLiveSeekableRange (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.LiveSeekableRange);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getLiveSeekableRange' and count(parameter)=0]"
		public virtual unsafe global::Android.Gms.Cast.MediaLiveSeekableRange LiveSeekableRange {
			[Register ("getLiveSeekableRange", "()Lcom/google/android/gms/cast/MediaLiveSeekableRange;", "GetGetLiveSeekableRangeHandler")]
			get {
				const string __id = "getLiveSeekableRange.()Lcom/google/android/gms/cast/MediaLiveSeekableRange;";
                try {
					// Wraps the MediaLiveSeekableRange reference under TransferLocalRef; a Java
					// null stays null.
					return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaLiveSeekableRange> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_getLoadingItemId;
#pragma warning disable 0169
		static Delegate GetGetLoadingItemIdHandler ()
		{
			if (cb_getLoadingItemId == null)
				cb_getLoadingItemId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetLoadingItemId);
			return cb_getLoadingItemId;
		}

		static int n_GetLoadingItemId (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.LoadingItemId;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getLoadingItemId' and count(parameter)=0]"
		public virtual unsafe int LoadingItemId {
			[Register ("getLoadingItemId", "()I", "GetGetLoadingItemIdHandler")]
			get {
				// Again ()I: the loading, preloaded and current item ids all travel as plain ints,
				// with no reference handling.
				const string __id = "getLoadingItemId.()I";
                try {
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_getMediaInfo;
#pragma warning disable 0169
		static Delegate GetGetMediaInfoHandler ()
		{
			if (cb_getMediaInfo == null)
				cb_getMediaInfo = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetMediaInfo);
			return cb_getMediaInfo;
		}

		static IntPtr n_GetMediaInfo (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.MediaInfo);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getMediaInfo' and count(parameter)=0]"
		public virtual unsafe global::Android.Gms.Cast.MediaInfo MediaInfo {
			[Register ("getMediaInfo", "()Lcom/google/android/gms/cast/MediaInfo;", "GetGetMediaInfoHandler")]
			get {
				const string __id = "getMediaInfo.()Lcom/google/android/gms/cast/MediaInfo;";
                try {
					// Each read wraps the MediaInfo reference Java returns at call time. Nothing
					// is cached on the managed side.
					return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaInfo> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_getPlaybackRate;
#pragma warning disable 0169
		static Delegate GetGetPlaybackRateHandler ()
		{
			if (cb_getPlaybackRate == null)
				cb_getPlaybackRate = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_D) n_GetPlaybackRate);
			return cb_getPlaybackRate;
		}

		/// <summary>
		/// Returns the managed PlaybackRate as a jdouble; D in the JNI signature is Java's double.
		/// </summary>
		static double n_GetPlaybackRate (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.PlaybackRate;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getPlaybackRate' and count(parameter)=0]"
		public virtual unsafe double PlaybackRate {
			[Register ("getPlaybackRate", "()D", "GetGetPlaybackRateHandler")]
			get {
				const string __id = "getPlaybackRate.()D";
                try {
					// InvokeVirtualDoubleMethod returns the Java double unchanged, with no scaling
					// or rounding on the managed side.
					return _members.InstanceMethods.InvokeVirtualDoubleMethod (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_getPlayerState;
#pragma warning disable 0169
		static Delegate GetGetPlayerStateHandler ()
		{
			if (cb_getPlayerState == null)
				cb_getPlayerState = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetPlayerState);
			return cb_getPlayerState;
		}

		static int n_GetPlayerState (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.PlayerState;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getPlayerState' and count(parameter)=0]"
		public virtual unsafe int PlayerState {
			[Register ("getPlayerState", "()I", "GetGetPlayerStateHandler")]
			get {
				const string __id = "getPlayerState.()I";
                try {
					// PlayerState arrives as a raw int from Java; interpreting it is left to
					// callers.
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_getPreloadedItemId;
#pragma warning disable 0169
		static Delegate GetGetPreloadedItemIdHandler ()
		{
			if (cb_getPreloadedItemId == null)
				cb_getPreloadedItemId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetPreloadedItemId);
			return cb_getPreloadedItemId;
		}

		static int n_GetPreloadedItemId (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.PreloadedItemId;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getPreloadedItemId' and count(parameter)=0]"
		public virtual unsafe int PreloadedItemId {
			[Register ("getPreloadedItemId", "()I", "GetGetPreloadedItemIdHandler")]
			get {
				const string __id = "getPreloadedItemId.()I";
                try {
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_getQueueData;
#pragma warning disable 0169
		static Delegate GetGetQueueDataHandler ()
		{
			if (cb_getQueueData == null)
				cb_getQueueData = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetQueueData);
			return cb_getQueueData;
		}

		/// <summary>
		/// Borrows the Java this reference and returns QueueData from the managed peer as a new
		/// local reference.
		/// </summary>
		static IntPtr n_GetQueueData (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.QueueData);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getQueueData' and count(parameter)=0]"
		public virtual unsafe global::Android.Gms.Cast.MediaQueueData QueueData {
			[Register ("getQueueData", "()Lcom/google/android/gms/cast/MediaQueueData;", "GetGetQueueDataHandler")]
			get {
				const string __id = "getQueueData.()Lcom/google/android/gms/cast/MediaQueueData;";
                try {
					// Wraps the MediaQueueData reference. A Java null gives null, so callers check
					// before use.
					return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaQueueData> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_getQueueItemCount;
#pragma warning disable 0169
		static Delegate GetGetQueueItemCountHandler ()
		{
			if (cb_getQueueItemCount == null)
				cb_getQueueItemCount = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetQueueItemCount);
			return cb_getQueueItemCount;
		}

		static int n_GetQueueItemCount (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Returns the managed QueueItemCount as a jint. Nothing here ties it to what
			// QueueItems returns.
			return __this.QueueItemCount;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getQueueItemCount' and count(parameter)=0]"
		public virtual unsafe int QueueItemCount {
			[Register ("getQueueItemCount", "()I", "GetGetQueueItemCountHandler")]
			get {
				const string __id = "getQueueItemCount.()I";
                try {
					// Asks Java for the count on every read. This is a separate JNI call from
					// QueueItems, so reading both costs two calls.
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_getQueueItems;
#pragma warning disable 0169
		static Delegate GetGetQueueItemsHandler ()
		{
			if (cb_getQueueItems == null)
				cb_getQueueItems = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetQueueItems);
			return cb_getQueueItems;
		}

		static IntPtr n_GetQueueItems (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Java expects a java.util.List, so JavaList.ToLocalJniHandle turns the IList from the
			// managed override into a Java list, returned as a local reference.
			return global::Android.Runtime.JavaList<global::Android.Gms.Cast.MediaQueueItem>.ToLocalJniHandle (__this.QueueItems);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getQueueItems' and count(parameter)=0]"
		public virtual unsafe global::System.Collections.Generic.IList<global::Android.Gms.Cast.MediaQueueItem> QueueItems {
			// Signature ()Ljava/util/List; returns a raw Java List. The element type
			// MediaQueueItem is applied by the managed wrapper below; Java does not check it.
			[Register ("getQueueItems", "()Ljava/util/List;", "GetGetQueueItemsHandler")]
			get {
				const string __id = "getQueueItems.()Ljava/util/List;";
                try {
					// JavaList.FromJniHandle takes over the returned local reference and wraps the
					// Java list as an IList of MediaQueueItem. Element access goes through JNI to
					// that Java list rather than to a managed copy.
					return global::Android.Runtime.JavaList<global::Android.Gms.Cast.MediaQueueItem>.FromJniHandle (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_getQueueRepeatMode;
#pragma warning disable 0169
		static Delegate GetGetQueueRepeatModeHandler ()
		{
			if (cb_getQueueRepeatMode == null)
				cb_getQueueRepeatMode = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetQueueRepeatMode);
			return cb_getQueueRepeatMode;
		}

		static int n_GetQueueRepeatMode (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Returns QueueRepeatMode from the managed peer as a jint, without any mapping.
			return __this.QueueRepeatMode;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getQueueRepeatMode' and count(parameter)=0]"
		public virtual unsafe int QueueRepeatMode {
			[Register ("getQueueRepeatMode", "()I", "GetGetQueueRepeatModeHandler")]
			get {
				const string __id = "getQueueRepeatMode.()I";
                try {
					return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_getStreamPosition;
#pragma warning disable 0169
		static Delegate GetGetStreamPositionHandler ()
		{
			if (cb_getStreamPosition == null)
				cb_getStreamPosition = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetStreamPosition);
			return cb_getStreamPosition;
		}

		static long n_GetStreamPosition (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Returns the managed StreamPosition as a jlong; J is JNI's 64-bit long, which matches
			// C# long.
			return __this.StreamPosition;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getStreamPosition' and count(parameter)=0]"
		public virtual unsafe long StreamPosition {
			[Register ("getStreamPosition", "()J", "GetGetStreamPositionHandler")]
			get {
				const string __id = "getStreamPosition.()J";
                try {
					// Signature ()J selects InvokeVirtualInt64Method, so the full 64-bit value is
					// kept. For example, 5000000000 fits here, where an int would overflow.
					return _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_getStreamVolume;
#pragma warning disable 0169
		static Delegate GetGetStreamVolumeHandler ()
		{
			if (cb_getStreamVolume == null)
				cb_getStreamVolume = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_D) n_GetStreamVolume);
			return cb_getStreamVolume;
		}

		static double n_GetStreamVolume (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.StreamVolume;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getStreamVolume' and count(parameter)=0]"
		public virtual unsafe double StreamVolume {
			[Register ("getStreamVolume", "()D", "GetGetStreamVolumeHandler")]
			get {
				const string __id = "getStreamVolume.()D";
                try {
					// Returns the Java double as read. Any range the volume has is enforced on the
					// Java side, not checked here.
					return _members.InstanceMethods.InvokeVirtualDoubleMethod (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_getSupportedMediaCommands;
#pragma warning disable 0169
		static Delegate GetGetSupportedMediaCommandsHandler ()
		{
			if (cb_getSupportedMediaCommands == null)
				cb_getSupportedMediaCommands = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetSupportedMediaCommands);
			return cb_getSupportedMediaCommands;
		}

		/// <summary>
		/// Returns SupportedMediaCommands as a jlong, so the value stays 64 bits wide on both
		/// sides.
		/// </summary>
		static long n_GetSupportedMediaCommands (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.SupportedMediaCommands;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getSupportedMediaCommands' and count(parameter)=0]"
		public virtual unsafe long SupportedMediaCommands {
			[Register ("getSupportedMediaCommands", "()J", "GetGetSupportedMediaCommandsHandler")]
			get {
				const string __id = "getSupportedMediaCommands.()J";
                try {
					// The long result is passed through whole. IsMediaCommandSupported asks Java
					// separately about one command value; it does not test this number in managed
					// code.
					return _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
				} finally {
				}
			}
		}

		static Delegate cb_getVideoInfo;
#pragma warning disable 0169
		static Delegate GetGetVideoInfoHandler ()
		{
			if (cb_getVideoInfo == null)
				cb_getVideoInfo = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetVideoInfo);
			return cb_getVideoInfo;
		}

		static IntPtr n_GetVideoInfo (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Borrows the Java this reference and returns VideoInfo from the managed peer as a new
			// local reference.
			return JNIEnv.ToLocalJniHandle (__this.VideoInfo);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getVideoInfo' and count(parameter)=0]"
		public virtual unsafe global::Android.Gms.Cast.VideoInfo VideoInfo {
			[Register ("getVideoInfo", "()Lcom/google/android/gms/cast/VideoInfo;", "GetGetVideoInfoHandler")]
			get {
				const string __id = "getVideoInfo.()Lcom/google/android/gms/cast/VideoInfo;";
                try {
					return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.VideoInfo> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cache for the getActiveTrackIds callback, which returns an array rather than a single
		/// object.
		/// </summary>
		static Delegate cb_getActiveTrackIds;
#pragma warning disable 0169
		static Delegate GetGetActiveTrackIdsHandler ()
		{
			if (cb_getActiveTrackIds == null)
				cb_getActiveTrackIds = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetActiveTrackIds);
			return cb_getActiveTrackIds;
		}

		static IntPtr n_GetActiveTrackIds (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// JNIEnv.NewArray builds a new Java long[] holding a copy of the managed array's
			// elements, and that reference becomes the Java return value. Later changes to the
			// managed array do not reach Java.
			return JNIEnv.NewArray (__this.GetActiveTrackIds ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getActiveTrackIds' and count(parameter)=0]"
		[Register ("getActiveTrackIds", "()[J", "GetGetActiveTrackIdsHandler")]
		public virtual unsafe long[] GetActiveTrackIds ()
		{
			// Signature ()[J means no arguments and a Java long[] result.
			const string __id = "getActiveTrackIds.()[J";
            try {
				// The array reference is held in __rm so its handle can be handed to GetArray
				// together with ownership.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// GetArray copies the Java array's elements into a new managed long[] and, under
				// TransferLocalRef, releases the Java reference. The caller gets a snapshot, so
				// editing it does not change the Java status. For example, a Java array of length
				// 2 gives a separate managed long[2].
				return (long[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (long));
			} finally {
			}
		}

		/// <summary>
		/// Cache for getIndexById, the first callback here that takes an argument. Its delegate
		/// adds an int parameter after the two pointers.
		/// </summary>
		static Delegate cb_getIndexById_I;
#pragma warning disable 0169
		static Delegate GetGetIndexById_IHandler ()
		{
			if (cb_getIndexById_I == null)
				cb_getIndexById_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_GetIndexById_I);
			return cb_getIndexById_I;
		}

		/// <summary>
		/// Java passes itemId as a jint. The callback hands it to the managed GetIndexById and
		/// returns the boxed Integer result as a local reference, or a zero handle when the result
		/// is null.
		/// </summary>
		static IntPtr n_GetIndexById_I (IntPtr jnienv, IntPtr native__this, int itemId)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetIndexById (itemId));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getIndexById' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getIndexById", "(I)Ljava/lang/Integer;", "GetGetIndexById_IHandler")]
		public virtual unsafe global::Java.Lang.Integer GetIndexById (int itemId)
		{
			// Signature (I)Ljava/lang/Integer; takes an int and returns a boxed Integer, so the
			// result can be null rather than a number.
			const string __id = "getIndexById.(I)Ljava/lang/Integer;";
			try {
				// One JniArgumentValue per Java parameter, allocated on the stack. The buffer
				// lives until this method returns, which is after the JNI call has used it.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The int is stored by value, so itemId needs no KeepAlive, unlike object
				// arguments.
				__args [0] = new JniArgumentValue (itemId);
				// The result is a Java.Lang.Integer wrapper, not an int: a Java null comes back as
				// null, so callers must test it before reading the value.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_getItemById_I;
#pragma warning disable 0169
		static Delegate GetGetItemById_IHandler ()
		{
			if (cb_getItemById_I == null)
				cb_getItemById_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_GetItemById_I);
			return cb_getItemById_I;
		}

		/// <summary>
		/// Same shape as n_GetIndexById_I, except that the managed GetItemById returns a
		/// MediaQueueItem, which is sent back as a new local reference.
		/// </summary>
		static IntPtr n_GetItemById_I (IntPtr jnienv, IntPtr native__this, int itemId)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetItemById (itemId));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getItemById' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getItemById", "(I)Lcom/google/android/gms/cast/MediaQueueItem;", "GetGetItemById_IHandler")]
		public virtual unsafe global::Android.Gms.Cast.MediaQueueItem GetItemById (int itemId)
		{
			const string __id = "getItemById.(I)Lcom/google/android/gms/cast/MediaQueueItem;";
			try {
				// Single-slot argument buffer for the int itemId. There are no object arguments,
				// so nothing needs KeepAlive.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (itemId);
				// Wraps whatever item Java returns for itemId; a null result gives null.
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaQueueItem> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_getItemByIndex_I;
#pragma warning disable 0169
		static Delegate GetGetItemByIndex_IHandler ()
		{
			if (cb_getItemByIndex_I == null)
				cb_getItemByIndex_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_GetItemByIndex_I);
			return cb_getItemByIndex_I;
		}

		/// <summary>
		/// Takes a position index rather than an id and passes it unchanged to the managed
		/// GetItemByIndex.
		/// </summary>
		static IntPtr n_GetItemByIndex_I (IntPtr jnienv, IntPtr native__this, int index)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetItemByIndex (index));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getItemByIndex' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getItemByIndex", "(I)Lcom/google/android/gms/cast/MediaQueueItem;", "GetGetItemByIndex_IHandler")]
		public virtual unsafe global::Android.Gms.Cast.MediaQueueItem GetItemByIndex (int index)
		{
			const string __id = "getItemByIndex.(I)Lcom/google/android/gms/cast/MediaQueueItem;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The index goes to Java as given. No bounds check is made on the managed side, so
				// out-of-range handling is left to the Java method.
				__args [0] = new JniArgumentValue (index);
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaQueueItem> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_getQueueItem_I;
#pragma warning disable 0169
		static Delegate GetGetQueueItem_IHandler ()
		{
			if (cb_getQueueItem_I == null)
				cb_getQueueItem_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_GetQueueItem_I);
			return cb_getQueueItem_I;
		}

		/// <summary>
		/// Same pattern as n_GetItemByIndex_I for the getQueueItem method; the two are bound to
		/// separate Java methods.
		/// </summary>
		static IntPtr n_GetQueueItem_I (IntPtr jnienv, IntPtr native__this, int index)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetQueueItem (index));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getQueueItem' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getQueueItem", "(I)Lcom/google/android/gms/cast/MediaQueueItem;", "GetGetQueueItem_IHandler")]
		public virtual unsafe global::Android.Gms.Cast.MediaQueueItem GetQueueItem (int index)
		{
			const string __id = "getQueueItem.(I)Lcom/google/android/gms/cast/MediaQueueItem;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (index);
				// The result wraps the MediaQueueItem that Java returns for index, or is null.
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaQueueItem> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_getQueueItemById_I;
#pragma warning disable 0169
		static Delegate GetGetQueueItemById_IHandler ()
		{
			if (cb_getQueueItemById_I == null)
				cb_getQueueItemById_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_GetQueueItemById_I);
			return cb_getQueueItemById_I;
		}

		/// <summary>
		/// Forwards itemId to the managed GetQueueItemById and returns its result as a local
		/// reference.
		/// </summary>
		static IntPtr n_GetQueueItemById_I (IntPtr jnienv, IntPtr native__this, int itemId)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetQueueItemById (itemId));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getQueueItemById' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getQueueItemById", "(I)Lcom/google/android/gms/cast/MediaQueueItem;", "GetGetQueueItemById_IHandler")]
		public virtual unsafe global::Android.Gms.Cast.MediaQueueItem GetQueueItemById (int itemId)
		{
			const string __id = "getQueueItemById.(I)Lcom/google/android/gms/cast/MediaQueueItem;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (itemId);
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaQueueItem> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_getWriter;
#pragma warning disable 0169
		static Delegate GetGetWriterHandler ()
		{
			if (cb_getWriter == null)
				cb_getWriter = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetWriter);
			return cb_getWriter;
		}

		/// <summary>
		/// Returns the managed GetWriter result to Java as a new local reference. Its type is the
		/// nested Writer class below.
		/// </summary>
		static IntPtr n_GetWriter (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetWriter ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='getWriter' and count(parameter)=0]"
		[Register ("getWriter", "()Lcom/google/android/gms/cast/MediaStatus$Writer;", "GetGetWriterHandler")]
		public virtual unsafe global::Android.Gms.Cast.MediaStatus.Writer GetWriter ()
		{
			// The $ in MediaStatus$Writer is how JNI names the Java class Writer nested inside
			// MediaStatus.
			const string __id = "getWriter.()Lcom/google/android/gms/cast/MediaStatus$Writer;";
            try {
				// Wraps the returned Java Writer in the nested managed Writer class, whose own
				// member table serves its later setter calls.
				return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_isMediaCommandSupported_J;
#pragma warning disable 0169
		static Delegate GetIsMediaCommandSupported_JHandler ()
		{
			if (cb_isMediaCommandSupported_J == null)
				cb_isMediaCommandSupported_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPJ_Z) n_IsMediaCommandSupported_J);
			return cb_isMediaCommandSupported_J;
		}

		/// <summary>
		/// Java passes mediaCommand as a jlong, and the callback returns the bool answer of the
		/// managed override.
		/// </summary>
		static bool n_IsMediaCommandSupported_J (IntPtr jnienv, IntPtr native__this, long mediaCommand)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsMediaCommandSupported (mediaCommand);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='isMediaCommandSupported' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register ("isMediaCommandSupported", "(J)Z", "GetIsMediaCommandSupported_JHandler")]
		public virtual unsafe bool IsMediaCommandSupported (long mediaCommand)
		{
			// Signature (J)Z means one long argument and a boolean result.
			const string __id = "isMediaCommandSupported.(J)Z";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The 64-bit mediaCommand goes to Java whole. For example, 1L << 40 reaches Java
				// unchanged, since J is a 64-bit type.
				__args [0] = new JniArgumentValue (mediaCommand);
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			} finally {
			}
		}

		static Delegate cb_toJson;
#pragma warning disable 0169
		static Delegate GetToJsonHandler ()
		{
			if (cb_toJson == null)
				cb_toJson = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_ToJson);
			return cb_toJson;
		}

		/// <summary>
		/// Returns the managed ToJson result as a local reference to the JSONObject, or a zero
		/// handle for null.
		/// </summary>
		static IntPtr n_ToJson (IntPtr jnienv, IntPtr native__this)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.ToJson ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='toJson' and count(parameter)=0]"
		[Register ("toJson", "()Lorg/json/JSONObject;", "GetToJsonHandler")]
		public virtual unsafe global::Org.Json.JSONObject ToJson ()
		{
			const string __id = "toJson.()Lorg/json/JSONObject;";
            try {
				// Wraps the JSONObject that toJson returns. Each call asks Java again rather than
				// reusing an earlier result.
				return global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_writeToParcel_Landroid_os_Parcel_I;
#pragma warning disable 0169
		static Delegate GetWriteToParcel_Landroid_os_Parcel_IHandler ()
		{
			if (cb_writeToParcel_Landroid_os_Parcel_I == null)
				cb_writeToParcel_Landroid_os_Parcel_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_V) n_WriteToParcel_Landroid_os_Parcel_I);
			return cb_writeToParcel_Landroid_os_Parcel_I;
		}

		/// <summary>
		/// Java calls this when writeToParcel is dispatched to a managed override. The this and
		/// Parcel references are both borrowed (DoNotTransfer) since Java still owns them. The raw
		/// int flags are cast to ParcelableWriteFlags without checking that they are known values.
		/// </summary>
		static void n_WriteToParcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, IntPtr native__out, int native_flags)
		{
			global::Android.Gms.Cast.MediaStatus __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Parcel p0 = global::Java.Lang.Object.GetObject<global::Android.OS.Parcel> (native__out, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.ParcelableWriteFlags p1 = (global::Android.OS.ParcelableWriteFlags) native_flags;
			__this.WriteToParcel (p0, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus']/method[@name='writeToParcel' and count(parameter)=2 and parameter[1][@type='android.os.Parcel'] and parameter[2][@type='int']]"
		[Register ("writeToParcel", "(Landroid/os/Parcel;I)V", "GetWriteToParcel_Landroid_os_Parcel_IHandler")]
		public override unsafe void WriteToParcel (global::Android.OS.Parcel p0, global::Android.OS.ParcelableWriteFlags p1)
		{
			// Signature (Landroid/os/Parcel;I)V means a Parcel and an int as arguments and no
			// result.
			const string __id = "writeToParcel.(Landroid/os/Parcel;I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// A null Parcel is sent as a zero handle, which Java sees as null. No managed null
				// check is made, so any failure comes from the Java method.
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// The flags enum is cast back to its int value, the form that Java's writeToParcel
				// takes.
				__args [1] = new JniArgumentValue ((int) p1);
				// This overrides the base WriteToParcel, so threshold dispatch chooses between a
				// virtual and a non-virtual Java call, as it does for the getters.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps p0 reachable until the JNI call has finished, so finalisation cannot
				// release its Java reference while Java is still writing to it.
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Nested wrapper bound to the Java class MediaStatus$Writer. DoNotGenerateAcw means no new
		/// Java class is emitted for it; it only binds the existing one.
		/// </summary>
		[global::Android.Runtime.Register ("com/google/android/gms/cast/MediaStatus$Writer", DoNotGenerateAcw=true)]
		public class Writer : global::Java.Lang.Object {

			/// <summary>
			/// Writer's own member table. Its id strings resolve against MediaStatus$Writer, not
			/// MediaStatus, so the outer _members cannot serve these methods.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/MediaStatus$Writer", typeof (Writer));

			internal static IntPtr class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Threshold for Writer, used as in MediaStatus to choose virtual or non-virtual Java
			/// calls for subclasses of Writer.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java Writer, such as the one GetWriter returns, without running
			/// any Java constructor.
			/// </summary>
			protected Writer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/constructor[@name='MediaStatus.Writer' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.MediaStatus']]"
			[Register (".ctor", "(Lcom/google/android/gms/cast/MediaStatus;)V", "")]
			public unsafe Writer (global::Android.Gms.Cast.MediaStatus mediaStatus) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// The handle is already set when the Java side created this object first and the
				// runtime is now running the managed constructor for it. In that case the Java
				// object exists and must not be built a second time.
				if (Handle != IntPtr.Zero)
					return;

				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null mediaStatus is passed to the Java constructor as a zero handle, which
					// Java sees as null; what the constructor does with it is up to Java.
					__args [0] = new JniArgumentValue ((mediaStatus == null) ? IntPtr.Zero : ((global::Java.Lang.Object) mediaStatus).Handle);
					// Construction runs in two steps. StartCreateInstance creates the Java object
					// for GetType(), so a managed subclass gets its own Java peer class. SetHandle
					// then binds that object to this wrapper and takes over the local reference.
					SetHandle (_members.InstanceMethods.StartCreateInstance ("(Lcom/google/android/gms/cast/MediaStatus;)V", GetType (), __args).Handle, JniHandleOwnership.TransferLocalRef);
					// FinishCreateInstance runs the Java constructor with the same signature and
					// arguments. Because SetHandle runs first, the managed peer is already
					// registered if that constructor calls an overridden method.
					_members.InstanceMethods.FinishCreateInstance ("(Lcom/google/android/gms/cast/MediaStatus;)V", this, __args);
				} finally {
					// Keeps mediaStatus reachable until both JNI steps are done, so its handle
					// stays valid while Java may still read it.
					GC.KeepAlive (mediaStatus);
				}
			}

			/// <summary>
			/// Cache for the setActiveTrackIds callback, the only Writer setter that takes an
			/// array.
			/// </summary>
			static Delegate cb_setActiveTrackIds_arrayJ;
#pragma warning disable 0169
			static Delegate GetSetActiveTrackIds_arrayJHandler ()
			{
				if (cb_setActiveTrackIds_arrayJ == null)
					cb_setActiveTrackIds_arrayJ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetActiveTrackIds_arrayJ);
				return cb_setActiveTrackIds_arrayJ;
			}

			/// <summary>
			/// Java calls this with a long[] reference that Java still owns.
			/// </summary>
			static void n_SetActiveTrackIds_arrayJ (IntPtr jnienv, IntPtr native__this, IntPtr native_activeTrackIds)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// GetArray copies the Java elements into a new managed long[]; DoNotTransfer
				// leaves the Java array reference untouched.
				long[] p0 = (long[]) JNIEnv.GetArray (native_activeTrackIds, JniHandleOwnership.DoNotTransfer, typeof (long));
				__this.SetActiveTrackIds (p0);
				// After the managed setter runs, any changes it made to p0 are copied back into
				// the Java array, so the Java caller sees them. A null array has nothing to copy.
				if (p0 != null)
					JNIEnv.CopyArray (p0, native_activeTrackIds);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setActiveTrackIds' and count(parameter)=1 and parameter[1][@type='long[]']]"
			[Register ("setActiveTrackIds", "([J)V", "GetSetActiveTrackIds_arrayJHandler")]
			public virtual unsafe void SetActiveTrackIds (long[] activeTrackIds)
			{
				const string __id = "setActiveTrackIds.([J)V";
				// NewArray copies the managed elements into a new Java long[] held as a local
				// reference. The copy is needed because Java cannot read a managed array directly.
				IntPtr native_activeTrackIds = JNIEnv.NewArray (activeTrackIds);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_activeTrackIds);
					// Java receives the copy, not the caller's array.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// After the call, the Java array's contents are copied back into
					// activeTrackIds, so any change Java made is visible to the caller, and then
					// the local reference is deleted. For example, passing {1, 2} leaves {1, 2}
					// unless the Java method wrote into the array. With a null array no Java array
					// was made, so both steps are skipped.
					if (activeTrackIds != null) {
						JNIEnv.CopyArray (native_activeTrackIds, activeTrackIds);
						JNIEnv.DeleteLocalRef (native_activeTrackIds);
					}
					// Keeps the managed array reachable until the copy-back and cleanup are done.
					GC.KeepAlive (activeTrackIds);
				}
			}

			static Delegate cb_setAdBreakStatus_Lcom_google_android_gms_cast_AdBreakStatus_;
#pragma warning disable 0169
			static Delegate GetSetAdBreakStatus_Lcom_google_android_gms_cast_AdBreakStatus_Handler ()
			{
				if (cb_setAdBreakStatus_Lcom_google_android_gms_cast_AdBreakStatus_ == null)
					cb_setAdBreakStatus_Lcom_google_android_gms_cast_AdBreakStatus_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAdBreakStatus_Lcom_google_android_gms_cast_AdBreakStatus_);
				return cb_setAdBreakStatus_Lcom_google_android_gms_cast_AdBreakStatus_;
			}

			/// <summary>
			/// Borrows both the Writer and the AdBreakStatus references from Java and passes the
			/// wrapped status to the managed setter. A Java null argument gives null.
			/// </summary>
			static void n_SetAdBreakStatus_Lcom_google_android_gms_cast_AdBreakStatus_ (IntPtr jnienv, IntPtr native__this, IntPtr native_adBreakStatus)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Gms.Cast.AdBreakStatus p0 = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.AdBreakStatus> (native_adBreakStatus, JniHandleOwnership.DoNotTransfer);
				__this.SetAdBreakStatus (p0);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setAdBreakStatus' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.AdBreakStatus']]"
			[Register ("setAdBreakStatus", "(Lcom/google/android/gms/cast/AdBreakStatus;)V", "GetSetAdBreakStatus_Lcom_google_android_gms_cast_AdBreakStatus_Handler")]
			public virtual unsafe void SetAdBreakStatus (global::Android.Gms.Cast.AdBreakStatus adBreakStatus)
			{
				const string __id = "setAdBreakStatus.(Lcom/google/android/gms/cast/AdBreakStatus;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null adBreakStatus reaches Java as null; otherwise its existing handle is
					// passed to Java.
					__args [0] = new JniArgumentValue (adBreakStatus == null ? IntPtr.Zero : ((global::Java.Lang.Object) adBreakStatus).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps adBreakStatus alive until the JNI call returns, so finalisation cannot
					// release its handle in mid-call.
					GC.KeepAlive (adBreakStatus);
				}
			}

			static Delegate cb_setCurrentItemId_I;
#pragma warning disable 0169
			static Delegate GetSetCurrentItemId_IHandler ()
			{
				if (cb_setCurrentItemId_I == null)
					cb_setCurrentItemId_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetCurrentItemId_I);
				return cb_setCurrentItemId_I;
			}

			/// <summary>
			/// Passes Java's jint straight to the managed setter, with no reference handling.
			/// </summary>
			static void n_SetCurrentItemId_I (IntPtr jnienv, IntPtr native__this, int currentItemId)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetCurrentItemId (currentItemId);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setCurrentItemId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setCurrentItemId", "(I)V", "GetSetCurrentItemId_IHandler")]
			public virtual unsafe void SetCurrentItemId (int currentItemId)
			{
				const string __id = "setCurrentItemId.(I)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The int is copied into the argument slot. Primitive setters need no
					// KeepAlive or cleanup, unlike the object setters.
					__args [0] = new JniArgumentValue (currentItemId);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setCustomData_Lorg_json_JSONObject_;
#pragma warning disable 0169
			static Delegate GetSetCustomData_Lorg_json_JSONObject_Handler ()
			{
				if (cb_setCustomData_Lorg_json_JSONObject_ == null)
					cb_setCustomData_Lorg_json_JSONObject_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetCustomData_Lorg_json_JSONObject_);
				return cb_setCustomData_Lorg_json_JSONObject_;
			}

			static void n_SetCustomData_Lorg_json_JSONObject_ (IntPtr jnienv, IntPtr native__this, IntPtr native_customData)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the borrowed JSONObject reference; DoNotTransfer is used because the
				// argument still belongs to the Java caller.
				global::Org.Json.JSONObject p0 = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (native_customData, JniHandleOwnership.DoNotTransfer);
				__this.SetCustomData (p0);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setCustomData' and count(parameter)=1 and parameter[1][@type='org.json.JSONObject']]"
			[Register ("setCustomData", "(Lorg/json/JSONObject;)V", "GetSetCustomData_Lorg_json_JSONObject_Handler")]
			public virtual unsafe void SetCustomData (global::Org.Json.JSONObject customData)
			{
				const string __id = "setCustomData.(Lorg/json/JSONObject;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Passes the JSONObject's existing handle, or a zero handle for null.
					__args [0] = new JniArgumentValue (customData == null ? IntPtr.Zero : ((global::Java.Lang.Object) customData).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					GC.KeepAlive (customData);
				}
			}

			static Delegate cb_setIdleReason_I;
#pragma warning disable 0169
			static Delegate GetSetIdleReason_IHandler ()
			{
				if (cb_setIdleReason_I == null)
					cb_setIdleReason_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetIdleReason_I);
				return cb_setIdleReason_I;
			}

			/// <summary>
			/// Forwards idleReason unchanged; no range check is made on the managed side.
			/// </summary>
			static void n_SetIdleReason_I (IntPtr jnienv, IntPtr native__this, int idleReason)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetIdleReason (idleReason);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setIdleReason' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setIdleReason", "(I)V", "GetSetIdleReason_IHandler")]
			public virtual unsafe void SetIdleReason (int idleReason)
			{
				const string __id = "setIdleReason.(I)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (idleReason);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setIsPlayingAd_Z;
#pragma warning disable 0169
			static Delegate GetSetIsPlayingAd_ZHandler ()
			{
				if (cb_setIsPlayingAd_Z == null)
					cb_setIsPlayingAd_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetIsPlayingAd_Z);
				return cb_setIsPlayingAd_Z;
			}

			/// <summary>
			/// Java's boolean argument is received as a bool and passed to the managed
			/// SetIsPlayingAd.
			/// </summary>
			static void n_SetIsPlayingAd_Z (IntPtr jnienv, IntPtr native__this, bool isPlayingAd)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetIsPlayingAd (isPlayingAd);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setIsPlayingAd' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setIsPlayingAd", "(Z)V", "GetSetIsPlayingAd_ZHandler")]
			public virtual unsafe void SetIsPlayingAd (bool isPlayingAd)
			{
				// Signature (Z)V means one boolean argument and no result.
				const string __id = "setIsPlayingAd.(Z)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (isPlayingAd);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setLiveSeekableRange_Lcom_google_android_gms_cast_MediaLiveSeekableRange_;
#pragma warning disable 0169
			static Delegate GetSetLiveSeekableRange_Lcom_google_android_gms_cast_MediaLiveSeekableRange_Handler ()
			{
				if (cb_setLiveSeekableRange_Lcom_google_android_gms_cast_MediaLiveSeekableRange_ == null)
					cb_setLiveSeekableRange_Lcom_google_android_gms_cast_MediaLiveSeekableRange_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetLiveSeekableRange_Lcom_google_android_gms_cast_MediaLiveSeekableRange_);
				return cb_setLiveSeekableRange_Lcom_google_android_gms_cast_MediaLiveSeekableRange_;
			}

			static void n_SetLiveSeekableRange_Lcom_google_android_gms_cast_MediaLiveSeekableRange_ (IntPtr jnienv, IntPtr native__this, IntPtr native_liveSeekableRange)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the borrowed range reference and forwards it to the managed setter.
				global::Android.Gms.Cast.MediaLiveSeekableRange p0 = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaLiveSeekableRange> (native_liveSeekableRange, JniHandleOwnership.DoNotTransfer);
				__this.SetLiveSeekableRange (p0);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setLiveSeekableRange' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.MediaLiveSeekableRange']]"
			[Register ("setLiveSeekableRange", "(Lcom/google/android/gms/cast/MediaLiveSeekableRange;)V", "GetSetLiveSeekableRange_Lcom_google_android_gms_cast_MediaLiveSeekableRange_Handler")]
			public virtual unsafe void SetLiveSeekableRange (global::Android.Gms.Cast.MediaLiveSeekableRange liveSeekableRange)
			{
				const string __id = "setLiveSeekableRange.(Lcom/google/android/gms/cast/MediaLiveSeekableRange;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (liveSeekableRange == null ? IntPtr.Zero : ((global::Java.Lang.Object) liveSeekableRange).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					GC.KeepAlive (liveSeekableRange);
				}
			}

			static Delegate cb_setLoadingItemId_I;
#pragma warning disable 0169
			static Delegate GetSetLoadingItemId_IHandler ()
			{
				if (cb_setLoadingItemId_I == null)
					cb_setLoadingItemId_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetLoadingItemId_I);
				return cb_setLoadingItemId_I;
			}

			static void n_SetLoadingItemId_I (IntPtr jnienv, IntPtr native__this, int loadingItemId)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetLoadingItemId (loadingItemId);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setLoadingItemId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setLoadingItemId", "(I)V", "GetSetLoadingItemId_IHandler")]
			public virtual unsafe void SetLoadingItemId (int loadingItemId)
			{
				const string __id = "setLoadingItemId.(I)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (loadingItemId);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setMediaInfo_Lcom_google_android_gms_cast_MediaInfo_;
#pragma warning disable 0169
			static Delegate GetSetMediaInfo_Lcom_google_android_gms_cast_MediaInfo_Handler ()
			{
				if (cb_setMediaInfo_Lcom_google_android_gms_cast_MediaInfo_ == null)
					cb_setMediaInfo_Lcom_google_android_gms_cast_MediaInfo_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetMediaInfo_Lcom_google_android_gms_cast_MediaInfo_);
				return cb_setMediaInfo_Lcom_google_android_gms_cast_MediaInfo_;
			}

			static void n_SetMediaInfo_Lcom_google_android_gms_cast_MediaInfo_ (IntPtr jnienv, IntPtr native__this, IntPtr native_mediaInfo)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the borrowed MediaInfo reference; a Java null gives null.
				global::Android.Gms.Cast.MediaInfo p0 = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaInfo> (native_mediaInfo, JniHandleOwnership.DoNotTransfer);
				__this.SetMediaInfo (p0);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setMediaInfo' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.MediaInfo']]"
			[Register ("setMediaInfo", "(Lcom/google/android/gms/cast/MediaInfo;)V", "GetSetMediaInfo_Lcom_google_android_gms_cast_MediaInfo_Handler")]
			public virtual unsafe void SetMediaInfo (global::Android.Gms.Cast.MediaInfo mediaInfo)
			{
				const string __id = "setMediaInfo.(Lcom/google/android/gms/cast/MediaInfo;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// MediaInfo is passed by its existing Java handle, and the KeepAlive below
					// covers it until the call returns.
					__args [0] = new JniArgumentValue (mediaInfo == null ? IntPtr.Zero : ((global::Java.Lang.Object) mediaInfo).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					GC.KeepAlive (mediaInfo);
				}
			}

			static Delegate cb_setMute_Z;
#pragma warning disable 0169
			static Delegate GetSetMute_ZHandler ()
			{
				if (cb_setMute_Z == null)
					cb_setMute_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetMute_Z);
				return cb_setMute_Z;
			}

			/// <summary>
			/// Forwards the mute flag from Java to the managed setter unchanged.
			/// </summary>
			static void n_SetMute_Z (IntPtr jnienv, IntPtr native__this, bool muteState)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetMute (muteState);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setMute' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setMute", "(Z)V", "GetSetMute_ZHandler")]
			public virtual unsafe void SetMute (bool muteState)
			{
				const string __id = "setMute.(Z)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (muteState);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setPlaybackRate_D;
#pragma warning disable 0169
			static Delegate GetSetPlaybackRate_DHandler ()
			{
				if (cb_setPlaybackRate_D == null)
					cb_setPlaybackRate_D = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPD_V) n_SetPlaybackRate_D);
				return cb_setPlaybackRate_D;
			}

			/// <summary>
			/// Receives a jdouble from Java and passes it to the managed setter without range
			/// checks.
			/// </summary>
			static void n_SetPlaybackRate_D (IntPtr jnienv, IntPtr native__this, double playbackRate)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetPlaybackRate (playbackRate);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setPlaybackRate' and count(parameter)=1 and parameter[1][@type='double']]"
			[Register ("setPlaybackRate", "(D)V", "GetSetPlaybackRate_DHandler")]
			public virtual unsafe void SetPlaybackRate (double playbackRate)
			{
				const string __id = "setPlaybackRate.(D)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The double is stored as it is; for instance, 1.5 reaches Java as 1.5, with
					// no rounding on the managed side.
					__args [0] = new JniArgumentValue (playbackRate);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setPlayerState_I;
#pragma warning disable 0169
			static Delegate GetSetPlayerState_IHandler ()
			{
				if (cb_setPlayerState_I == null)
					cb_setPlayerState_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetPlayerState_I);
				return cb_setPlayerState_I;
			}

			static void n_SetPlayerState_I (IntPtr jnienv, IntPtr native__this, int playerState)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetPlayerState (playerState);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setPlayerState' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setPlayerState", "(I)V", "GetSetPlayerState_IHandler")]
			public virtual unsafe void SetPlayerState (int playerState)
			{
				const string __id = "setPlayerState.(I)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The raw int is sent, with no enum or range checks here.
					__args [0] = new JniArgumentValue (playerState);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setPreloadedItemId_I;
#pragma warning disable 0169
			static Delegate GetSetPreloadedItemId_IHandler ()
			{
				if (cb_setPreloadedItemId_I == null)
					cb_setPreloadedItemId_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetPreloadedItemId_I);
				return cb_setPreloadedItemId_I;
			}

			static void n_SetPreloadedItemId_I (IntPtr jnienv, IntPtr native__this, int preloadedItemId)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetPreloadedItemId (preloadedItemId);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setPreloadedItemId' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setPreloadedItemId", "(I)V", "GetSetPreloadedItemId_IHandler")]
			public virtual unsafe void SetPreloadedItemId (int preloadedItemId)
			{
				const string __id = "setPreloadedItemId.(I)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (preloadedItemId);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setQueueData_Lcom_google_android_gms_cast_MediaQueueData_;
#pragma warning disable 0169
			static Delegate GetSetQueueData_Lcom_google_android_gms_cast_MediaQueueData_Handler ()
			{
				if (cb_setQueueData_Lcom_google_android_gms_cast_MediaQueueData_ == null)
					cb_setQueueData_Lcom_google_android_gms_cast_MediaQueueData_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetQueueData_Lcom_google_android_gms_cast_MediaQueueData_);
				return cb_setQueueData_Lcom_google_android_gms_cast_MediaQueueData_;
			}

			static void n_SetQueueData_Lcom_google_android_gms_cast_MediaQueueData_ (IntPtr jnienv, IntPtr native__this, IntPtr native_queueData)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the borrowed MediaQueueData reference and passes it on to the managed
				// setter.
				global::Android.Gms.Cast.MediaQueueData p0 = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaQueueData> (native_queueData, JniHandleOwnership.DoNotTransfer);
				__this.SetQueueData (p0);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setQueueData' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.MediaQueueData']]"
			[Register ("setQueueData", "(Lcom/google/android/gms/cast/MediaQueueData;)V", "GetSetQueueData_Lcom_google_android_gms_cast_MediaQueueData_Handler")]
			public virtual unsafe void SetQueueData (global::Android.Gms.Cast.MediaQueueData queueData)
			{
				const string __id = "setQueueData.(Lcom/google/android/gms/cast/MediaQueueData;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (queueData == null ? IntPtr.Zero : ((global::Java.Lang.Object) queueData).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					GC.KeepAlive (queueData);
				}
			}

			static Delegate cb_setQueueItems_Ljava_util_List_;
#pragma warning disable 0169
			static Delegate GetSetQueueItems_Ljava_util_List_Handler ()
			{
				if (cb_setQueueItems_Ljava_util_List_ == null)
					cb_setQueueItems_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetQueueItems_Ljava_util_List_);
				return cb_setQueueItems_Ljava_util_List_;
			}

			/// <summary>
			/// Java calls this with a java.util.List that it still owns.
			/// </summary>
			static void n_SetQueueItems_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_queueItems)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// FromJniHandle with DoNotTransfer wraps that Java list as an IList without taking
				// over the reference; reads go back through JNI to the Java list.
				global::System.Collections.Generic.IList<global::Android.Gms.Cast.MediaQueueItem> p0 = global::Android.Runtime.JavaList<global::Android.Gms.Cast.MediaQueueItem>.FromJniHandle (native_queueItems, JniHandleOwnership.DoNotTransfer);
				__this.SetQueueItems (p0);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setQueueItems' and count(parameter)=1 and parameter[1][@type='java.util.List']]"
			[Register ("setQueueItems", "(Ljava/util/List;)V", "GetSetQueueItems_Ljava_util_List_Handler")]
			public virtual unsafe void SetQueueItems (global::System.Collections.Generic.IList<global::Android.Gms.Cast.MediaQueueItem> queueItems)
			{
				const string __id = "setQueueItems.(Ljava/util/List;)V";
				// ToLocalJniHandle gives a new local reference to a Java list standing for
				// queueItems. This method owns that reference and deletes it in the finally block.
				var native_queueItems = global::Android.Runtime.JavaList<global::Android.Gms.Cast.MediaQueueItem>.ToLocalJniHandle (queueItems);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_queueItems);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Deleting the local reference even when the Java call throws keeps local
					// references from building up across repeated calls.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_queueItems);
					GC.KeepAlive (queueItems);
				}
			}

			static Delegate cb_setQueueRepeatMode_I;
#pragma warning disable 0169
			static Delegate GetSetQueueRepeatMode_IHandler ()
			{
				if (cb_setQueueRepeatMode_I == null)
					cb_setQueueRepeatMode_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetQueueRepeatMode_I);
				return cb_setQueueRepeatMode_I;
			}

			static void n_SetQueueRepeatMode_I (IntPtr jnienv, IntPtr native__this, int queueRepeatMode)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetQueueRepeatMode (queueRepeatMode);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setQueueRepeatMode' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setQueueRepeatMode", "(I)V", "GetSetQueueRepeatMode_IHandler")]
			public virtual unsafe void SetQueueRepeatMode (int queueRepeatMode)
			{
				const string __id = "setQueueRepeatMode.(I)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (queueRepeatMode);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setShuffle_Z;
#pragma warning disable 0169
			static Delegate GetSetShuffle_ZHandler ()
			{
				if (cb_setShuffle_Z == null)
					cb_setShuffle_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetShuffle_Z);
				return cb_setShuffle_Z;
			}

			/// <summary>
			/// Forwards the shuffle flag from Java to the managed setter.
			/// </summary>
			static void n_SetShuffle_Z (IntPtr jnienv, IntPtr native__this, bool shuffle)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetShuffle (shuffle);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setShuffle' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setShuffle", "(Z)V", "GetSetShuffle_ZHandler")]
			public virtual unsafe void SetShuffle (bool shuffle)
			{
				const string __id = "setShuffle.(Z)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (shuffle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setStreamPosition_J;
#pragma warning disable 0169
			static Delegate GetSetStreamPosition_JHandler ()
			{
				if (cb_setStreamPosition_J == null)
					cb_setStreamPosition_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPJ_V) n_SetStreamPosition_J);
				return cb_setStreamPosition_J;
			}

			/// <summary>
			/// Receives the full 64-bit jlong and forwards it unchanged.
			/// </summary>
			static void n_SetStreamPosition_J (IntPtr jnienv, IntPtr native__this, long streamPosition)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetStreamPosition (streamPosition);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setStreamPosition' and count(parameter)=1 and parameter[1][@type='long']]"
			[Register ("setStreamPosition", "(J)V", "GetSetStreamPosition_JHandler")]
			public virtual unsafe void SetStreamPosition (long streamPosition)
			{
				const string __id = "setStreamPosition.(J)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Stored as a 64-bit argument, so values beyond int range, such as 3000000000,
					// reach Java intact.
					__args [0] = new JniArgumentValue (streamPosition);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setStreamVolume_D;
#pragma warning disable 0169
			static Delegate GetSetStreamVolume_DHandler ()
			{
				if (cb_setStreamVolume_D == null)
					cb_setStreamVolume_D = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPD_V) n_SetStreamVolume_D);
				return cb_setStreamVolume_D;
			}

			/// <summary>
			/// The parameter is named volume here while the Java method is setStreamVolume; only
			/// the signature (D)V binds them, not the parameter name.
			/// </summary>
			static void n_SetStreamVolume_D (IntPtr jnienv, IntPtr native__this, double volume)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetStreamVolume (volume);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setStreamVolume' and count(parameter)=1 and parameter[1][@type='double']]"
			[Register ("setStreamVolume", "(D)V", "GetSetStreamVolume_DHandler")]
			public virtual unsafe void SetStreamVolume (double volume)
			{
				const string __id = "setStreamVolume.(D)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (volume);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setSupportedMediaCommands_J;
#pragma warning disable 0169
			static Delegate GetSetSupportedMediaCommands_JHandler ()
			{
				if (cb_setSupportedMediaCommands_J == null)
					cb_setSupportedMediaCommands_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPJ_V) n_SetSupportedMediaCommands_J);
				return cb_setSupportedMediaCommands_J;
			}

			/// <summary>
			/// Forwards the 64-bit value to the managed setter unchanged.
			/// </summary>
			static void n_SetSupportedMediaCommands_J (IntPtr jnienv, IntPtr native__this, long supportedMediaCommands)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.SetSupportedMediaCommands (supportedMediaCommands);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setSupportedMediaCommands' and count(parameter)=1 and parameter[1][@type='long']]"
			[Register ("setSupportedMediaCommands", "(J)V", "GetSetSupportedMediaCommands_JHandler")]
			public virtual unsafe void SetSupportedMediaCommands (long supportedMediaCommands)
			{
				const string __id = "setSupportedMediaCommands.(J)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The long is passed whole, matching the long that SupportedMediaCommands
					// returns on MediaStatus.
					__args [0] = new JniArgumentValue (supportedMediaCommands);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate cb_setVideoInfo_Lcom_google_android_gms_cast_VideoInfo_;
#pragma warning disable 0169
			static Delegate GetSetVideoInfo_Lcom_google_android_gms_cast_VideoInfo_Handler ()
			{
				if (cb_setVideoInfo_Lcom_google_android_gms_cast_VideoInfo_ == null)
					cb_setVideoInfo_Lcom_google_android_gms_cast_VideoInfo_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetVideoInfo_Lcom_google_android_gms_cast_VideoInfo_);
				return cb_setVideoInfo_Lcom_google_android_gms_cast_VideoInfo_;
			}

			static void n_SetVideoInfo_Lcom_google_android_gms_cast_VideoInfo_ (IntPtr jnienv, IntPtr native__this, IntPtr native_videoInfo)
			{
				global::Android.Gms.Cast.MediaStatus.Writer __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.MediaStatus.Writer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Wraps the borrowed VideoInfo reference; a Java null becomes null.
				global::Android.Gms.Cast.VideoInfo p0 = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.VideoInfo> (native_videoInfo, JniHandleOwnership.DoNotTransfer);
				__this.SetVideoInfo (p0);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast']/class[@name='MediaStatus.Writer']/method[@name='setVideoInfo' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.VideoInfo']]"
			[Register ("setVideoInfo", "(Lcom/google/android/gms/cast/VideoInfo;)V", "GetSetVideoInfo_Lcom_google_android_gms_cast_VideoInfo_Handler")]
			public virtual unsafe void SetVideoInfo (global::Android.Gms.Cast.VideoInfo videoInfo)
			{
				const string __id = "setVideoInfo.(Lcom/google/android/gms/cast/VideoInfo;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null becomes a zero handle; otherwise the existing handle of videoInfo is
					// passed.
					__args [0] = new JniArgumentValue (videoInfo == null ? IntPtr.Zero : ((global::Java.Lang.Object) videoInfo).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps videoInfo reachable until the JNI call returns.
					GC.KeepAlive (videoInfo);
				}
			}

		}
	}
}
