/*
 * Exposes the Java Cast session class to managed code over JNI, covering device, volume, mute,
 * status, listeners, message channels and session start, resume and end. Each managed member packs
 * its arguments into JniArgumentValue slots and looks up the Java method by a "name.signature" key
 * in the shared static _members table. It then invokes that method on this object's Java peer and
 * wraps any returned reference as a managed object. Calls from Java go the other way: they reach
 * static n_ methods through delegates that the Get...Handler connectors named in each Register
 * attribute build lazily. Those n_ methods turn raw JNI pointers back into managed objects and
 * call the virtual member, so a managed subclass override is what runs. Local references created
 * for arguments are deleted in finally blocks, and managed argument wrappers are kept alive until
 * the Java call returns.
 */
using System;
using System.Text;
using Android.Gms.Common.Apis;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast.Framework {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']"
		[global::Android.Runtime.RegisterAttribute ("com/google/android/gms/cast/framework/CastSession", DoNotGenerateAcw=true)]
		public class CastSession : global::Android.Gms.Cast.Framework.Session {
			/// <summary>
			/// One table per type that caches this Java class and the method IDs found by the
			/// "name.signature" keys below; every member reads it, so its class path must match the
			/// Register attribute on the type.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/CastSession", typeof (CastSession));

			/// <summary>
			/// Hides the base class_ref with this type's own Java class handle, taken from the same
			/// _members table.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Returns this type's table, so calls routed through base-class code resolve methods
			/// against this Java class rather than the base session class.
			/// </summary>
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Together with ThresholdType, tells the runtime which Java class and managed type
			/// this wrapper binds; a managed subclass has a different runtime type, which lets the
			/// runtime tell it apart from this exact wrapper.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// Managed side of the threshold pair; both values come from _members, so they always
			/// describe the same class.
			/// </summary>
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java object handle; transfer decides whether this wrapper takes
			/// over the JNI reference and releases it later or leaves it with the caller. GetObject
			/// uses it when a Java reference of this class reaches managed code.
			/// </summary>
			protected CastSession (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Cached delegate for getActiveInputState; it is built on the first request and the
			/// same instance is returned afterwards.
			/// </summary>
			static Delegate? cb_getActiveInputState;
			/// <summary>
			/// Connector named in the Register attribute of ActiveInputState; it supplies the
			/// native callback for a managed subclass by wrapping n_GetActiveInputState with
			/// JNINativeWrapper.CreateDelegate.
			/// </summary>
			static Delegate GetGetActiveInputStateHandler ()
			{
				if (cb_getActiveInputState is null)
					cb_getActiveInputState = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetActiveInputState);
				return cb_getActiveInputState;
			}

			/// <summary>
			/// Java entry point: jnienv and native__this are raw JNI pointers. GetObject finds or
			/// creates the managed wrapper without taking the caller's reference (DoNotTransfer),
			/// then reads the virtual property, so a subclass override supplies the answer.
			/// </summary>
			static int n_GetActiveInputState (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return __this.ActiveInputState;
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='getActiveInputState' and count(parameter)=0]"
			public virtual unsafe int ActiveInputState {
				[Register ("getActiveInputState", "()I", "GetGetActiveInputStateHandler")]
				get {
					// Lookup key: the Java method name, a dot, then its JNI descriptor; "()I"
					// means no parameters and an int result.
					const string __id = "getActiveInputState.()I";
					try {
						// Calls the Java getter with no arguments, shown by the null argument
						// pointer, and returns the int unchanged; no meaning is given to its
						// values here.
						var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
						return __rm;
					} finally {
					}
				}
			}

			static Delegate? cb_getApplicationConnectionResult;
			static Delegate GetGetApplicationConnectionResultHandler ()
			{
				if (cb_getApplicationConnectionResult is null)
					cb_getApplicationConnectionResult = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetApplicationConnectionResult);
				return cb_getApplicationConnectionResult;
			}

			static IntPtr n_GetApplicationConnectionResult (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// ToLocalJniHandle gives Java a fresh local reference to the result's peer,
				// because a JNI return value must be a reference the Java caller owns.
				return JNIEnv.ToLocalJniHandle (__this.ApplicationConnectionResult);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='getApplicationConnectionResult' and count(parameter)=0]"
			public virtual unsafe global::Android.Gms.Cast.CastClass.IApplicationConnectionResult ApplicationConnectionResult {
				// The $ in the descriptor marks ApplicationConnectionResult as a nested type of
				// Cast, which matches the managed CastClass.IApplicationConnectionResult
				// interface.
				[Register ("getApplicationConnectionResult", "()Lcom/google/android/gms/cast/Cast$ApplicationConnectionResult;", "GetGetApplicationConnectionResultHandler")]
				get {
					const string __id = "getApplicationConnectionResult.()Lcom/google/android/gms/cast/Cast$ApplicationConnectionResult;";
					try {
						var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
						// TransferLocalRef hands the call's local reference to the returned
						// wrapper, which then releases it. The result is typed non-null here,
						// unlike CastDevice and RemoteMediaClient, which keep a nullable result.
						return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.CastClass.IApplicationConnectionResult> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
					} finally {
					}
				}
			}

			static Delegate? cb_getApplicationMetadata;
			static Delegate GetGetApplicationMetadataHandler ()
			{
				if (cb_getApplicationMetadata is null)
					cb_getApplicationMetadata = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetApplicationMetadata);
				return cb_getApplicationMetadata;
			}

			static IntPtr n_GetApplicationMetadata (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Same return path as the connection result: the metadata wrapper's peer goes back
				// to Java as a new local reference.
				return JNIEnv.ToLocalJniHandle (__this.ApplicationMetadata);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='getApplicationMetadata' and count(parameter)=0]"
			public virtual unsafe global::Android.Gms.Cast.ApplicationMetadata ApplicationMetadata {
				[Register ("getApplicationMetadata", "()Lcom/google/android/gms/cast/ApplicationMetadata;", "GetGetApplicationMetadataHandler")]
				get {
					const string __id = "getApplicationMetadata.()Lcom/google/android/gms/cast/ApplicationMetadata;";
					try {
						var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
						// The returned local reference is taken over by the ApplicationMetadata
						// wrapper through TransferLocalRef.
						return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.ApplicationMetadata> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
					} finally {
					}
				}
			}

			static Delegate? cb_getApplicationStatus;
			static Delegate GetGetApplicationStatusHandler ()
			{
				if (cb_getApplicationStatus is null)
					cb_getApplicationStatus = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetApplicationStatus);
				return cb_getApplicationStatus;
			}

			static IntPtr n_GetApplicationStatus (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Strings cross as Java String objects; NewString builds one from the managed
				// value and its local reference becomes the JNI return value.
				return JNIEnv.NewString (__this.ApplicationStatus);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='getApplicationStatus' and count(parameter)=0]"
			public virtual unsafe string? ApplicationStatus {
				[Register ("getApplicationStatus", "()Ljava/lang/String;", "GetGetApplicationStatusHandler")]
				get {
					const string __id = "getApplicationStatus.()Ljava/lang/String;";
					try {
						var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
						// GetString copies the returned Java String into a managed string and,
						// with TransferLocalRef, deletes the local reference; the property type is
						// nullable.
						return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			static Delegate? cb_getCastDevice;
			static Delegate GetGetCastDeviceHandler ()
			{
				if (cb_getCastDevice is null)
					cb_getCastDevice = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCastDevice);
				return cb_getCastDevice;
			}

			static IntPtr n_GetCastDevice (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The managed CastDevice, possibly null by its type, is returned to Java as a new
				// local reference.
				return JNIEnv.ToLocalJniHandle (__this.CastDevice);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='getCastDevice' and count(parameter)=0]"
			public virtual unsafe global::Android.Gms.Cast.CastDevice? CastDevice {
				[Register ("getCastDevice", "()Lcom/google/android/gms/cast/CastDevice;", "GetGetCastDeviceHandler")]
				get {
					const string __id = "getCastDevice.()Lcom/google/android/gms/cast/CastDevice;";
					try {
						var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
						// GetObject is called without ! here, so the nullable CastDevice type
						// carries through to the caller.
						return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.CastDevice> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			/// <summary>
			/// Mute needs two cached delegates, this one for the isMute getter and cb_setMute_Z for
			/// the setter.
			/// </summary>
			static Delegate? cb_isMute;
#pragma warning disable 0169
			static Delegate GetIsMuteHandler ()
			{
				if (cb_isMute is null)
					cb_isMute = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsMute);
				return cb_isMute;
			}

			/// <summary>
			/// Called from Java for isMute on a subclass instance; the managed bool goes back as a
			/// JNI boolean.
			/// </summary>
			static bool n_IsMute (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return __this.Mute;
			}
#pragma warning restore 0169

			static Delegate? cb_setMute_Z;
#pragma warning disable 0169
			static Delegate GetSetMute_ZHandler ()
			{
				if (cb_setMute_Z is null)
					cb_setMute_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetMute_Z);
				return cb_setMute_Z;
			}

			/// <summary>
			/// A Java call to setMute lands here and goes through the managed Mute setter, so a
			/// subclass that overrides the setter sees changes made from Java.
			/// </summary>
			static void n_SetMute_Z (IntPtr jnienv, IntPtr native__this, bool mute)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.Mute = mute;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='isMute' and count(parameter)=0]"
			public virtual unsafe bool Mute {
				// The getter and setter map to two Java methods, isMute and setMute, each with its
				// own connector; Z in their descriptors is JNI's boolean.
				[Register ("isMute", "()Z", "GetIsMuteHandler")]
				get {
					const string __id = "isMute.()Z";
					try {
						var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
						return __rm;
					} finally {
					}
				}
				[Register ("setMute", "(Z)V", "GetSetMute_ZHandler")]
				set {
					const string __id = "setMute.(Z)V";
					try {
						// A single stack slot holds the boolean; stackalloc avoids a heap array,
						// and the slot only lives for this call.
						JniArgumentValue* __args = stackalloc JniArgumentValue [1];
						__args [0] = new JniArgumentValue (value);
						// Passes the slot pointer to the Java setter; setMute returns void, so
						// there is no result to convert.
						_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
					} finally {
					}
				}
			}

			static Delegate? cb_getRemoteMediaClient;
			static Delegate GetGetRemoteMediaClientHandler ()
			{
				if (cb_getRemoteMediaClient is null)
					cb_getRemoteMediaClient = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRemoteMediaClient);
				return cb_getRemoteMediaClient;
			}

			static IntPtr n_GetRemoteMediaClient (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The client wrapper's peer returns to Java as a new local reference, following
				// the same return path as CastDevice.
				return JNIEnv.ToLocalJniHandle (__this.RemoteMediaClient);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='getRemoteMediaClient' and count(parameter)=0]"
			public virtual unsafe global::Android.Gms.Cast.Framework.Media.RemoteMediaClient? RemoteMediaClient {
				[Register ("getRemoteMediaClient", "()Lcom/google/android/gms/cast/framework/media/RemoteMediaClient;", "GetGetRemoteMediaClientHandler")]
				get {
					const string __id = "getRemoteMediaClient.()Lcom/google/android/gms/cast/framework/media/RemoteMediaClient;";
					try {
						var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
						// The nullable RemoteMediaClient result is passed through without !, and
						// the wrapper takes the local reference.
						return global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.Media.RemoteMediaClient> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			static Delegate? cb_getStandbyState;
			static Delegate GetGetStandbyStateHandler ()
			{
				if (cb_getStandbyState is null)
					cb_getStandbyState = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetStandbyState);
				return cb_getStandbyState;
			}

			static int n_GetStandbyState (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Returns the int from the possibly overridden StandbyState to Java without
				// change.
				return __this.StandbyState;
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='getStandbyState' and count(parameter)=0]"
			public virtual unsafe int StandbyState {
				[Register ("getStandbyState", "()I", "GetGetStandbyStateHandler")]
				get {
					const string __id = "getStandbyState.()I";
					try {
						// Reads the int result of getStandbyState directly; the managed code gives
						// its values no meaning.
						var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
						return __rm;
					} finally {
					}
				}
			}

			static Delegate? cb_getVolume;
#pragma warning disable 0169
			static Delegate GetGetVolumeHandler ()
			{
				if (cb_getVolume is null)
					cb_getVolume = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, double>) n_GetVolume);
				return cb_getVolume;
			}

			static double n_GetVolume (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Returns the managed Volume to Java as a JNI double.
				return __this.Volume;
			}
#pragma warning restore 0169

			static Delegate? cb_setVolume_D;
#pragma warning disable 0169
			static Delegate GetSetVolume_DHandler ()
			{
				if (cb_setVolume_D is null)
					cb_setVolume_D = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, double>) n_SetVolume_D);
				return cb_setVolume_D;
			}

			static void n_SetVolume_D (IntPtr jnienv, IntPtr native__this, double volume)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Routes a Java setVolume call through the managed setter, so a subclass override
				// runs.
				__this.Volume = volume;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='getVolume' and count(parameter)=0]"
			public virtual unsafe double Volume {
				// D in both descriptors is JNI's double; values pass in and out unchanged, and
				// managed code applies no range check or rounding.
				[Register ("getVolume", "()D", "GetGetVolumeHandler")]
				get {
					const string __id = "getVolume.()D";
					try {
						var __rm = _members.InstanceMethods.InvokeVirtualDoubleMethod (__id, this, null);
						return __rm;
					} finally {
					}
				}
				[Register ("setVolume", "(D)V", "GetSetVolume_DHandler")]
				set {
					const string __id = "setVolume.(D)V";
					try {
						JniArgumentValue* __args = stackalloc JniArgumentValue [1];
						// For example, setting Volume to 0.5 stores 0.5 in the single slot and
						// calls setVolume with that value.
						__args [0] = new JniArgumentValue (value);
						_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
					} finally {
					}
				}
			}

			static Delegate? cb_addCastListener_Lcom_google_android_gms_cast_Cast_Listener_;
#pragma warning disable 0169
			static Delegate GetAddCastListener_Lcom_google_android_gms_cast_Cast_Listener_Handler ()
			{
				if (cb_addCastListener_Lcom_google_android_gms_cast_Cast_Listener_ is null)
					cb_addCastListener_Lcom_google_android_gms_cast_Cast_Listener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_AddCastListener_Lcom_google_android_gms_cast_Cast_Listener_);
				return cb_addCastListener_Lcom_google_android_gms_cast_Cast_Listener_;
			}

			/// <summary>
			/// The listener pointer is resolved to a managed Listener wrapper the same way as
			/// __this, so Java's reference is neither taken nor deleted.
			/// </summary>
			static void n_AddCastListener_Lcom_google_android_gms_cast_Cast_Listener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.CastClass.Listener> (native_listener, JniHandleOwnership.DoNotTransfer)!;
				__this.AddCastListener (listener);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='addCastListener' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.Cast.Listener']]"
			[Register ("addCastListener", "(Lcom/google/android/gms/cast/Cast$Listener;)V", "GetAddCastListener_Lcom_google_android_gms_cast_Cast_Listener_Handler")]
			public virtual unsafe void AddCastListener (global::Android.Gms.Cast.CastClass.Listener listener)
			{
				const string __id = "addCastListener.(Lcom/google/android/gms/cast/Cast$Listener;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null listener is sent to Java as a null reference. Otherwise the cast to
					// Java.Lang.Object reaches the Handle of the listener's Java peer.
					__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps the listener wrapper reachable until the Java call returns, so the
					// collector cannot finalize it and release its handle while Java still reads
					// the raw pointer taken above.
					global::System.GC.KeepAlive (listener);
				}
			}

			static Delegate? cb_end_Z;
#pragma warning disable 0169
			static Delegate GetEnd_ZHandler ()
			{
				if (cb_end_Z is null)
					cb_end_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_End_Z);
				return cb_end_Z;
			}

			static void n_End_Z (IntPtr jnienv, IntPtr native__this, bool stopCasting)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// A Java call to end is dispatched to the managed override chain with the
				// stopCasting flag it received.
				__this.End (stopCasting);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='end' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("end", "(Z)V", "GetEnd_ZHandler")]
			protected override unsafe void End (bool stopCasting)
			{
				// Overrides the base session's end; it can only be reached from this class
				// hierarchy and, through n_End_Z, from Java. stopCasting crosses as a JNI boolean.
				const string __id = "end.(Z)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (stopCasting);
					// Sends the flag in one slot to the Java end method; nothing is released
					// afterwards because a bool holds no reference.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}

			static Delegate? cb_removeCastListener_Lcom_google_android_gms_cast_Cast_Listener_;
#pragma warning disable 0169
			static Delegate GetRemoveCastListener_Lcom_google_android_gms_cast_Cast_Listener_Handler ()
			{
				if (cb_removeCastListener_Lcom_google_android_gms_cast_Cast_Listener_ is null)
					cb_removeCastListener_Lcom_google_android_gms_cast_Cast_Listener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_RemoveCastListener_Lcom_google_android_gms_cast_Cast_Listener_);
				return cb_removeCastListener_Lcom_google_android_gms_cast_Cast_Listener_;
			}

			static void n_RemoveCastListener_Lcom_google_android_gms_cast_Cast_Listener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
			{
				// Resolves the session wrapper for a Java removeCastListener call.
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The listener wrapper is resolved without taking Java's reference, mirroring the
				// add path so both calls see the same kind of object.
				var listener = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.CastClass.Listener> (native_listener, JniHandleOwnership.DoNotTransfer)!;
				__this.RemoveCastListener (listener);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='removeCastListener' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.Cast.Listener']]"
			[Register ("removeCastListener", "(Lcom/google/android/gms/cast/Cast$Listener;)V", "GetRemoveCastListener_Lcom_google_android_gms_cast_Cast_Listener_Handler")]
			public virtual unsafe void RemoveCastListener (global::Android.Gms.Cast.CastClass.Listener listener)
			{
				const string __id = "removeCastListener.(Lcom/google/android/gms/cast/Cast$Listener;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null handling matches AddCastListener: a null listener goes to Java as a
					// null reference.
					__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps the listener wrapper alive until Java has finished with its handle.
					global::System.GC.KeepAlive (listener);
				}
			}

			static Delegate? cb_removeMessageReceivedCallbacks_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetRemoveMessageReceivedCallbacks_Ljava_lang_String_Handler()
			{
				if (cb_removeMessageReceivedCallbacks_Ljava_lang_String_ is null)
					cb_removeMessageReceivedCallbacks_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_RemoveMessageReceivedCallbacks_Ljava_lang_String_);
				return cb_removeMessageReceivedCallbacks_Ljava_lang_String_;
			}

			static void n_RemoveMessageReceivedCallbacks_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native__namespace)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The namespace is copied into a managed string; DoNotTransfer leaves the Java
				// caller's String reference for the caller to manage.
				var @namespace = JNIEnv.GetString(native__namespace, JniHandleOwnership.DoNotTransfer)!;
				__this.RemoveMessageReceivedCallbacks(@namespace);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='removeMessageReceivedCallbacks' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register("removeMessageReceivedCallbacks", "(Ljava/lang/String;)V", "GetRemoveMessageReceivedCallbacks_Ljava_lang_String_Handler")]
			public virtual unsafe void RemoveMessageReceivedCallbacks(string? @namespace)
			{
				const string __id = "removeMessageReceivedCallbacks.(Ljava/lang/String;)V";
				// The local Java String is made before the try so the finally can always delete
				// it; without DeleteLocalRef, each call would add a reference to the current JNI
				// frame, which has limited capacity.
				var native_namespace = JNIEnv.NewString(@namespace);
				try
				{
					JniArgumentValue* __args = stackalloc JniArgumentValue[1];
					__args[0] = new JniArgumentValue(native_namespace);
					_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
				}
				finally
				{
					// Frees the namespace string's local reference whether the Java call returned
					// or threw.
					JNIEnv.DeleteLocalRef(native_namespace);
				}
			}

			static Delegate? cb_requestStatus;
#pragma warning disable 0169
			static Delegate GetRequestStatusHandler ()
			{
				if (cb_requestStatus is null)
					cb_requestStatus = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_RequestStatus);
				return cb_requestStatus;
			}

			static void n_RequestStatus (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// A Java call to requestStatus reaches the managed method, so a subclass override
				// runs.
				__this.RequestStatus ();
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='requestStatus' and count(parameter)=0]"
			[Register ("requestStatus", "()V", "GetRequestStatusHandler")]
			public virtual unsafe void RequestStatus ()
			{
				const string __id = "requestStatus.()V";
				try {
					// No parameters, so the argument pointer is null; the call returns void and
					// nothing is converted.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
				} finally {
				}
			}

			static Delegate? cb_resume_Landroid_os_Bundle_;
#pragma warning disable 0169
			static Delegate GetResume_Landroid_os_Bundle_Handler ()
			{
				if (cb_resume_Landroid_os_Bundle_ is null)
					cb_resume_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Resume_Landroid_os_Bundle_);
				return cb_resume_Landroid_os_Bundle_;
			}

			static void n_Resume_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_routeInfoExtra)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The Bundle is resolved without ! because the parameter is nullable, so a null
				// bundle from Java reaches Resume as null.
				var routeInfoExtra = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_routeInfoExtra, JniHandleOwnership.DoNotTransfer);
				__this.Resume (routeInfoExtra);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='resume' and count(parameter)=1 and parameter[1][@type='android.os.Bundle']]"
			[Register ("resume", "(Landroid/os/Bundle;)V", "GetResume_Landroid_os_Bundle_Handler")]
			protected override unsafe void Resume (global::Android.OS.Bundle? routeInfoExtra)
			{
				// Overrides the base session's resume; the optional bundle of route extras is the
				// only argument.
				const string __id = "resume.(Landroid/os/Bundle;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null routeInfoExtra is sent to Java as a null reference; otherwise the
					// Bundle's peer handle is passed.
					__args [0] = new JniArgumentValue (routeInfoExtra == null ? IntPtr.Zero : ((global::Java.Lang.Object) routeInfoExtra).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps the Bundle wrapper alive until the Java call has used its handle.
					global::System.GC.KeepAlive (routeInfoExtra);
				}
			}

			static Delegate? cb_sendMessage_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetSendMessage_Ljava_lang_String_Ljava_lang_String_Handler ()
			{
				if (cb_sendMessage_Ljava_lang_String_Ljava_lang_String_ is null)
					cb_sendMessage_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_SendMessage_Ljava_lang_String_Ljava_lang_String_);
				return cb_sendMessage_Ljava_lang_String_Ljava_lang_String_;
			}

			static IntPtr n_SendMessage_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native__namespace, IntPtr native_message)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Both strings are copied into managed strings without taking Java's references.
				var @namespace = JNIEnv.GetString (native__namespace, JniHandleOwnership.DoNotTransfer)!;
				var message = JNIEnv.GetString (native_message, JniHandleOwnership.DoNotTransfer)!;
				// The PendingResult returned by the managed method goes back to Java as a new
				// local reference.
				return JNIEnv.ToLocalJniHandle (__this.SendMessage (@namespace, message));
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='sendMessage' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
			[Register ("sendMessage", "(Ljava/lang/String;Ljava/lang/String;)Lcom/google/android/gms/common/api/PendingResult;", "GetSendMessage_Ljava_lang_String_Ljava_lang_String_Handler")]
			public virtual unsafe global::Android.Gms.Common.Apis.PendingResult? SendMessage (string? @namespace, string? message)
			{
				const string __id = "sendMessage.(Ljava/lang/String;Ljava/lang/String;)Lcom/google/android/gms/common/api/PendingResult;";
				// Two local Java Strings are created up front; the finally block deletes both
				// whether the call returns or throws.
				var native_namespace = JNIEnv.NewString (@namespace);
				var native_message = JNIEnv.NewString (message);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (native_namespace);
					__args [1] = new JniArgumentValue (native_message);
					// The result is a local reference to a PendingResult, and GetObject with
					// TransferLocalRef makes the wrapper own it.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Android.Gms.Common.Apis.PendingResult> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_namespace);
					JNIEnv.DeleteLocalRef (native_message);
				}
			}

			/// <summary>
			/// Task form of SendMessage: awaits the PendingResult that SendMessage returns, then
			/// views the completed result as Statuses.
			/// </summary>
			public async global::System.Threading.Tasks.Task<global::Android.Gms.Common.Apis.Statuses> SendMessageAsync (string? @namespace, string? message)
			{
				var result = await SendMessage (@namespace, message)!;
				// JavaCast checks the type on the Java side and gives a Statuses wrapper over the
				// same Java instance, which a plain managed cast of the result wrapper would not
				// do.
				return result.JavaCast<global::Android.Gms.Common.Apis.Statuses> ();
			}

			static Delegate? cb_setMessageReceivedCallbacks_Ljava_lang_String_Lcom_google_android_gms_cast_Cast_MessageReceivedCallback_;
#pragma warning disable 0169
			static Delegate GetSetMessageReceivedCallbacks_Ljava_lang_String_Lcom_google_android_gms_cast_Cast_MessageReceivedCallback_Handler()
			{
				if (cb_setMessageReceivedCallbacks_Ljava_lang_String_Lcom_google_android_gms_cast_Cast_MessageReceivedCallback_ is null)
					cb_setMessageReceivedCallbacks_Ljava_lang_String_Lcom_google_android_gms_cast_Cast_MessageReceivedCallback_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr, IntPtr>)n_SetMessageReceivedCallbacks_Ljava_lang_String_Lcom_google_android_gms_cast_Cast_MessageReceivedCallback_);
				return cb_setMessageReceivedCallbacks_Ljava_lang_String_Lcom_google_android_gms_cast_Cast_MessageReceivedCallback_;
			}

			static void n_SetMessageReceivedCallbacks_Ljava_lang_String_Lcom_google_android_gms_cast_Cast_MessageReceivedCallback_(IntPtr jnienv, IntPtr native__this, IntPtr native__namespace, IntPtr native_callbacks)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The namespace is copied to a managed string and the callback pointer to an
				// IMessageReceivedCallback wrapper, both without taking Java's references.
				var @namespace = JNIEnv.GetString(native__namespace, JniHandleOwnership.DoNotTransfer)!;
				var callbacks = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.CastClass.IMessageReceivedCallback>(native_callbacks, JniHandleOwnership.DoNotTransfer)!;
				// Routes the pair to the managed method, so a subclass override sees callbacks
				// registered from Java.
				__this.SetMessageReceivedCallbacks(@namespace, callbacks);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='setMessageReceivedCallbacks' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='com.google.android.gms.cast.Cast.MessageReceivedCallback']]"
			[Register("setMessageReceivedCallbacks", "(Ljava/lang/String;Lcom/google/android/gms/cast/Cast$MessageReceivedCallback;)V", "GetSetMessageReceivedCallbacks_Ljava_lang_String_Lcom_google_android_gms_cast_Cast_MessageReceivedCallback_Handler")]
			public virtual unsafe void SetMessageReceivedCallbacks(string? @namespace, global::Android.Gms.Cast.CastClass.IMessageReceivedCallback? callbacks)
			{
				const string __id = "setMessageReceivedCallbacks.(Ljava/lang/String;Lcom/google/android/gms/cast/Cast$MessageReceivedCallback;)V";
				// Only the namespace needs a new local reference; the callback object already has
				// a Java peer whose handle is passed directly.
				var native_namespace = JNIEnv.NewString(@namespace);
				try
				{
					JniArgumentValue* __args = stackalloc JniArgumentValue[2];
					__args[0] = new JniArgumentValue(native_namespace);
					// A null callbacks value is sent as a null reference; otherwise the cast to
					// Java.Lang.Object exposes its peer handle.
					__args[1] = new JniArgumentValue((callbacks == null) ? IntPtr.Zero : ((global::Java.Lang.Object)callbacks).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, __args);
				}
				finally
				{
					// There are two kinds of cleanup: the namespace reference was created here and
					// is deleted, while the callbacks wrapper belongs to the caller and is only
					// kept alive until Java returns.
					JNIEnv.DeleteLocalRef(native_namespace);
					global::System.GC.KeepAlive(callbacks);
				}
			}

			static Delegate? cb_start_Landroid_os_Bundle_;
#pragma warning disable 0169
			static Delegate GetStart_Landroid_os_Bundle_Handler ()
			{
				if (cb_start_Landroid_os_Bundle_ is null)
					cb_start_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Start_Landroid_os_Bundle_);
				return cb_start_Landroid_os_Bundle_;
			}

			static void n_Start_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_routeInfo)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.CastSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// As in Resume, the route Bundle may be null and is passed on as null.
				var routeInfo = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_routeInfo, JniHandleOwnership.DoNotTransfer);
				__this.Start (routeInfo);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='CastSession']/method[@name='start' and count(parameter)=1 and parameter[1][@type='android.os.Bundle']]"
			[Register ("start", "(Landroid/os/Bundle;)V", "GetStart_Landroid_os_Bundle_Handler")]
			protected override unsafe void Start (global::Android.OS.Bundle? routeInfo)
			{
				// Overrides the base session's start; it takes one optional Bundle of route info.
				const string __id = "start.(Landroid/os/Bundle;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null routeInfo is sent as a null reference; otherwise the Bundle's peer
					// handle is passed.
					__args [0] = new JniArgumentValue (routeInfo == null ? IntPtr.Zero : ((global::Java.Lang.Object) routeInfo).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps the route Bundle wrapper alive until the Java start call returns.
					global::System.GC.KeepAlive (routeInfo);
				}
			}

		}
}
