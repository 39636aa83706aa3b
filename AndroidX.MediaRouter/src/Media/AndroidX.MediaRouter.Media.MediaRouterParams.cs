/*
 * Wraps a Java MediaRouterParams object so managed code can read its dialog type, its extras
 * bundle and three enabled flags. The class has only a protected handle constructor, so instances
 * come either from Java handles or from managed subclasses. Each property is virtual and paired
 * with a cached cb_ delegate and an n_ callback. When Java calls a getter on an object with a
 * managed override, the callback finds the managed peer and returns its property value, so Java
 * sees the overridden result. Every read goes to Java or to the override; nothing is stored here.
 */
using System;
using Android.Runtime;
using Java.Interop;
namespace AndroidX.MediaRouter.Media {
	// Metadata.xml XPath class reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouterParams']"
	[global::Android.Runtime.Register ("androidx/mediarouter/media/MediaRouterParams", DoNotGenerateAcw=true)]
	public class MediaRouterParams : global::Java.Lang.Object {

		/// <summary>
		/// Cached delegate for Java calls to getDialogType. Its handler builds it on the first
		/// request and reuses it afterwards.
		/// </summary>
		static Delegate cb_getDialogType;
#pragma warning disable 0169
		static Delegate GetGetDialogTypeHandler ()
		{
			if (cb_getDialogType == null)
				cb_getDialogType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetDialogType);
			return cb_getDialogType;
		}

		/// <summary>
		/// Returns the managed DialogType to Java as a plain int; no range check is done on the
		/// value.
		/// </summary>
		static int n_GetDialogType (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.Media.MediaRouterParams __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouterParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DialogType;
		}
#pragma warning restore 0169

		/// <summary>
		/// Binds this wrapper to the Java class by its JNI name; each getter below resolves its
		/// method through this table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/mediarouter/media/MediaRouterParams", typeof (MediaRouterParams));

		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used to wrap an existing Java object; transfer says whether the wrapper takes over the
		/// given reference.
		/// </summary>
		protected MediaRouterParams (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouterParams']/method[@name='getDialogType' and count(parameter)=0]"
		public virtual unsafe int DialogType {
			[Register ("getDialogType", "()I", "GetGetDialogTypeHandler")]
			get {
				const string __id = "getDialogType.()I";
				// Reads the value from Java on each access through virtual dispatch.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// Cached delegate through which Java reaches a managed Extras override.
		/// </summary>
		static Delegate cb_getExtras;
#pragma warning disable 0169
		static Delegate GetGetExtrasHandler ()
		{
			if (cb_getExtras == null)
				cb_getExtras = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetExtras);
			return cb_getExtras;
		}

		static IntPtr n_GetExtras (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.Media.MediaRouterParams __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouterParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle gives Java a new local reference to the bundle, or a null handle
			// when Extras is null.
			return JNIEnv.ToLocalJniHandle (__this.Extras);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouterParams']/method[@name='getExtras' and count(parameter)=0]"
		public virtual unsafe global::Android.OS.Bundle Extras {
			[Register ("getExtras", "()Landroid/os/Bundle;", "GetGetExtrasHandler")]
			get {
				const string __id = "getExtras.()Landroid/os/Bundle;";
				// The returned local reference is taken over by the Bundle wrapper; a null result
				// from Java gives null.
				return global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached delegate for Java calls to isMediaTransferReceiverEnabled, filled in on first
		/// use.
		/// </summary>
		static Delegate cb_isMediaTransferReceiverEnabled;
#pragma warning disable 0169
		static Delegate GetIsMediaTransferReceiverEnabledHandler ()
		{
			if (cb_isMediaTransferReceiverEnabled == null)
				cb_isMediaTransferReceiverEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsMediaTransferReceiverEnabled);
			return cb_isMediaTransferReceiverEnabled;
		}

		/// <summary>
		/// Passes the managed override's flag back to Java unchanged.
		/// </summary>
		static bool n_IsMediaTransferReceiverEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.Media.MediaRouterParams __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouterParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsMediaTransferReceiverEnabled;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouterParams']/method[@name='isMediaTransferReceiverEnabled' and count(parameter)=0]"
		public virtual unsafe bool IsMediaTransferReceiverEnabled {
			[Register ("isMediaTransferReceiverEnabled", "()Z", "GetIsMediaTransferReceiverEnabledHandler")]
			get {
				const string __id = "isMediaTransferReceiverEnabled.()Z";
				// Boolean read straight from Java; the value isn't stored on the managed side.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			}
		}

		/// <summary>
		/// Cached delegate for Java calls to isOutputSwitcherEnabled, filled in on first use.
		/// </summary>
		static Delegate cb_isOutputSwitcherEnabled;
#pragma warning disable 0169
		static Delegate GetIsOutputSwitcherEnabledHandler ()
		{
			if (cb_isOutputSwitcherEnabled == null)
				cb_isOutputSwitcherEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsOutputSwitcherEnabled);
			return cb_isOutputSwitcherEnabled;
		}

		/// <summary>
		/// Finds the peer without taking over the handle and returns its flag as is.
		/// </summary>
		static bool n_IsOutputSwitcherEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.Media.MediaRouterParams __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouterParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsOutputSwitcherEnabled;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouterParams']/method[@name='isOutputSwitcherEnabled' and count(parameter)=0]"
		public virtual unsafe bool IsOutputSwitcherEnabled {
			[Register ("isOutputSwitcherEnabled", "()Z", "GetIsOutputSwitcherEnabledHandler")]
			get {
				const string __id = "isOutputSwitcherEnabled.()Z";
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			}
		}

		/// <summary>
		/// Cached delegate for Java calls to isTransferToLocalEnabled, filled in on first use.
		/// </summary>
		static Delegate cb_isTransferToLocalEnabled;
#pragma warning disable 0169
		static Delegate GetIsTransferToLocalEnabledHandler ()
		{
			if (cb_isTransferToLocalEnabled == null)
				cb_isTransferToLocalEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsTransferToLocalEnabled);
			return cb_isTransferToLocalEnabled;
		}

		/// <summary>
		/// Java-to-managed path for this flag, built the same way as the other two boolean
		/// callbacks.
		/// </summary>
		static bool n_IsTransferToLocalEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.Media.MediaRouterParams __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouterParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsTransferToLocalEnabled;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouterParams']/method[@name='isTransferToLocalEnabled' and count(parameter)=0]"
		public virtual unsafe bool IsTransferToLocalEnabled {
			[Register ("isTransferToLocalEnabled", "()Z", "GetIsTransferToLocalEnabledHandler")]
			get {
				const string __id = "isTransferToLocalEnabled.()Z";
				// Asked of Java on every read, like the other flags.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			}
		}
	}
}
