/*
 * Exposes a Java notification-manager class to .NET. The public constructor creates the Java
 * object from an optional session manager. UpdateNotification forwards to the Java method by name
 * and signature. The static n_UpdateNotification and its cached handler take raw JNI handles and
 * route a Java-side call back into the managed virtual method.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Android.Gms.Cast.Framework
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='MediaNotificationManager']"
	[global::Android.Runtime.Register ("com/google/android/gms/cast/framework/MediaNotificationManager", DoNotGenerateAcw=true)]
	public class MediaNotificationManager : global::Java.Lang.Object
	{
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/gms/cast/framework/MediaNotificationManager", typeof (MediaNotificationManager));

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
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
		/// Wraps an existing Java reference. transfer decides whether this peer takes ownership of
		/// that reference.
		/// </summary>
		protected MediaNotificationManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='MediaNotificationManager']/constructor[@name='MediaNotificationManager' and count(parameter)=1 and parameter[1][@type='com.google.android.gms.cast.framework.SessionManager']"
		[global::Android.Runtime.Register (".ctor", "(Lcom/google/android/gms/cast/framework/SessionManager;)V", "")]
		public unsafe MediaNotificationManager (global::Android.Gms.Cast.Framework.SessionManager? sessionManager)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(Lcom/google/android/gms/cast/framework/SessionManager;)V";

			// A non-zero handle means a Java instance is already attached to this peer, so
			// creating another one is skipped.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null sessionManager is passed to Java as a null reference (IntPtr.Zero).
				__args [0] = new JniArgumentValue ((sessionManager == null) ? IntPtr.Zero : ((global::Java.Lang.Object) sessionManager).Handle);
				// The runtime type is passed in, not MediaNotificationManager, so creation is
				// based on the actual managed type of this object.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				// TransferLocalRef gives this peer ownership of the local reference returned by
				// the create step.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Keeps sessionManager from being collected until the Java constructor has
				// finished using its handle, even if the create step throws.
				GC.KeepAlive (sessionManager);
			}
		}


		static Delegate? cb_updateNotification;
#pragma warning disable 0169
		static Delegate GetUpdateNotificationHandler ()
		{
			if (cb_updateNotification == null)
				cb_updateNotification = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_UpdateNotification);
			return cb_updateNotification;
		}

		/// <summary>
		/// Looks up the peer with DoNotTransfer, so the Java caller keeps its reference, then calls
		/// the virtual method.
		/// </summary>
		static void n_UpdateNotification (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Android.Gms.Cast.Framework.MediaNotificationManager> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.UpdateNotification ();
		}
#pragma warning restore 0169


		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.gms.cast.framework']/class[@name='MediaNotificationManager']/method[@name='updateNotification' and count(parameter)=0"
		[global::Android.Runtime.Register ("updateNotification", "()V", "GetUpdateNotificationHandler")]
		public virtual unsafe void UpdateNotification ()
		{
			// The key combines the method name and its JNI signature: no arguments, void return. A
			// null argument pointer is passed because there are no arguments.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("updateNotification.()V", this, null);
		}

	}
}
