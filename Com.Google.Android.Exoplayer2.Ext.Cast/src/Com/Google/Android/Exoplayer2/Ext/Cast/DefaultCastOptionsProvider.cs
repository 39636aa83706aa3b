/*
 * Exposes a Java cast options provider to .NET as a sealed managed peer whose calls all cross into
 * Java through JNI. A static peer-member table, keyed by the Java class name, backs the class
 * handle, the threshold properties and every method lookup. The public constructor creates a Java
 * instance only when no handle is attached yet. Each provider method passes the context's handle
 * to Java and wraps the returned local reference as a managed object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Android.Exoplayer2.Ext.Cast
{
	[Obsolete("This class is obsoleted in this android platform")]
	[Register("com/google/android/exoplayer2/ext/cast/DefaultCastOptionsProvider", DoNotGenerateAcw = true)]
	public sealed class DefaultCastOptionsProvider : Java.Lang.Object, global::Android.Gms.Cast.Framework.IOptionsProvider
	{
		/// <summary>
		/// The receiver application identifier of the Default Media Receiver with basic DRM support.
		/// </summary>
		[Register("APP_ID_DEFAULT_RECEIVER_WITH_DRM")]
		public const string AppIdDefaultReceiverWithDrm = "A12D4273";

		/// <summary>
		/// Shared by every instance: it resolves the Java class once and caches the method IDs used
		/// by the instance-method calls below.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/exoplayer2/ext/cast/DefaultCastOptionsProvider", typeof(DefaultCastOptionsProvider));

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

		/// <summary>
		/// Used when a Java object already exists; it wraps the given reference and follows the
		/// ownership rule in transfer, creating nothing new.
		/// </summary>
		internal DefaultCastOptionsProvider(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		[Register(".ctor", "()V", "")]
		public unsafe DefaultCastOptionsProvider() : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string signature = "()V";
			// A nonzero handle means a Java object is already attached to this peer, so creating
			// another would leave two Java objects for one managed wrapper.
			if (Handle != IntPtr.Zero)
				return;

			// Start returns a local reference to the new Java object and SetHandle adopts it so
			// this peer owns it; finish is called only after the handle is set.
			JniObjectReference instance = _members.InstanceMethods.StartCreateInstance(signature, GetType(), null);
			SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance(signature, this, null);
		}

		[Register("getAdditionalSessionProviders", "(Landroid/content/Context;)Ljava/util/List;", "")]
		public unsafe IList<global::Android.Gms.Cast.Framework.SessionProvider> GetAdditionalSessionProviders(global::Android.Content.Context context)
		{
			const string methodId = "getAdditionalSessionProviders.(Landroid/content/Context;)Ljava/util/List;";
			try {
				JniArgumentValue* args = stackalloc JniArgumentValue[1];
				// A null context becomes a zero handle, so Java receives null instead of the call
				// failing on the managed side.
				args[0] = new JniArgumentValue(context == null ? IntPtr.Zero : context.Handle);
				// The call is looked up by its name-and-signature key and dispatched on this
				// object, so the Java implementation decides the result.
				JniObjectReference result = _members.InstanceMethods.InvokeAbstractObjectMethod(methodId, this, args);
				// The JavaList wrapper takes over the returned local reference, so no separate
				// delete is needed; a zero handle comes back as no list.
				return JavaList<global::Android.Gms.Cast.Framework.SessionProvider>.FromJniHandle(result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the managed context reachable until the Java call returns, so its handle
				// is not released while Java is still using it.
				GC.KeepAlive(context);
			}
		}

		[Register("getCastOptions", "(Landroid/content/Context;)Lcom/google/android/gms/cast/framework/CastOptions;", "")]
		public unsafe global::Android.Gms.Cast.Framework.CastOptions GetCastOptions(global::Android.Content.Context context)
		{
			const string methodId = "getCastOptions.(Landroid/content/Context;)Lcom/google/android/gms/cast/framework/CastOptions;";
			try {
				JniArgumentValue* args = stackalloc JniArgumentValue[1];
				args[0] = new JniArgumentValue(context == null ? IntPtr.Zero : context.Handle);
				JniObjectReference result = _members.InstanceMethods.InvokeAbstractObjectMethod(methodId, this, args);
				// The returned local reference is transferred to the managed CastOptions wrapper,
				// which then owns it.
				return GetObject<global::Android.Gms.Cast.Framework.CastOptions>(result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive(context);
			}
		}
	}
}
