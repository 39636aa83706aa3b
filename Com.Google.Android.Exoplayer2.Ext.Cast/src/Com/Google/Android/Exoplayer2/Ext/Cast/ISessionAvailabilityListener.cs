/*
 * Declares a two-callback listener for cast session availability and two bridges for it. The
 * invoker wraps a Java listener so .NET can call it, caching per-instance method IDs against a
 * global reference to the object's class. The Java-to-managed handlers resolve the managed
 * listener for the Java object and call it. The implementor is a Java-visible object that turns
 * each callback into an EventHandler call with a stored sender.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Android.Exoplayer2.Ext.Cast
{
	[Obsolete("This class is obsoleted in this android platform")]
	[Register("com/google/android/exoplayer2/ext/cast/SessionAvailabilityListener", "", "Com.Google.Android.Exoplayer2.Ext.Cast.ISessionAvailabilityListenerInvoker")]
	public interface ISessionAvailabilityListener : IJavaObject, IDisposable, IJavaPeerable
	{
		[Register("onCastSessionAvailable", "()V", "GetOnCastSessionAvailableHandler:Com.Google.Android.Exoplayer2.Ext.Cast.ISessionAvailabilityListenerInvoker, ExoPlayer.Ext.Cast")]
		void OnCastSessionAvailable();

		[Register("onCastSessionUnavailable", "()V", "GetOnCastSessionUnavailableHandler:Com.Google.Android.Exoplayer2.Ext.Cast.ISessionAvailabilityListenerInvoker, ExoPlayer.Ext.Cast")]
		void OnCastSessionUnavailable();
	}

	/// <summary>
	/// Wraps a Java listener object for calls from .NET. It is built only through the validating
	/// constructor.
	/// </summary>
	[Register("com/google/android/exoplayer2/ext/cast/SessionAvailabilityListener", DoNotGenerateAcw = true)]
	internal class ISessionAvailabilityListenerInvoker : Java.Lang.Object, ISessionAvailabilityListener
	{
		static readonly JniPeerMembers _members = new XAPeerMembers("com/google/android/exoplayer2/ext/cast/SessionAvailabilityListener", typeof(ISessionAvailabilityListenerInvoker));

		static Delegate cb_onCastSessionAvailable;
		static Delegate cb_onCastSessionUnavailable;

		/// <summary>
		/// Global reference to the runtime class, created in the constructor and released in
		/// Dispose. Method IDs are looked up against it.
		/// </summary>
		IntPtr class_ref;
		IntPtr id_onCastSessionAvailable;
		IntPtr id_onCastSessionUnavailable;

		static IntPtr java_class_ref {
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
			get { return class_ref; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public static ISessionAvailabilityListener GetObject(IntPtr handle, JniHandleOwnership transfer)
		{
			return GetObject<ISessionAvailabilityListener>(handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor, so a handle that is not a SessionAvailabilityListener
		/// throws InvalidCastException before anything is wrapped.
		/// </summary>
		static IntPtr Validate(IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
				throw new InvalidCastException("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance(handle) + "' to type 'com.google.android.exoplayer2.ext.cast.SessionAvailabilityListener'.");
			return handle;
		}

		protected override void Dispose(bool disposing)
		{
			// After the delete the field is reset to zero, so a repeated Dispose skips it.
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef(class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose(disposing);
		}

		public ISessionAvailabilityListenerInvoker(IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
		{
			// Keeps a global copy of the class so the cached method IDs stay valid beyond this JNI
			// frame.
			IntPtr localClass = JNIEnv.GetObjectClass(Handle);
			class_ref = JNIEnv.NewGlobalRef(localClass);
			JNIEnv.DeleteLocalRef(localClass);
		}

		static Delegate GetOnCastSessionAvailableHandler()
		{
			// The delegate is built once and held statically, so repeated registrations share it
			// and it is not collected while Java holds it.
			if (cb_onCastSessionAvailable == null)
				cb_onCastSessionAvailable = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_OnCastSessionAvailable));
			return cb_onCastSessionAvailable;
		}

		static void n_OnCastSessionAvailable(IntPtr jnienv, IntPtr native__this)
		{
			// The Java this handle is borrowed, so the peer is resolved without taking ownership
			// before the managed listener is called.
			var listener = GetObject<ISessionAvailabilityListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			listener.OnCastSessionAvailable();
		}

		public void OnCastSessionAvailable()
		{
			// The method ID is looked up once per invoker and reused; a zero value means it has
			// not been looked up yet.
			if (id_onCastSessionAvailable == IntPtr.Zero)
				id_onCastSessionAvailable = JNIEnv.GetMethodID(class_ref, "onCastSessionAvailable", "()V");
			JNIEnv.CallVoidMethod(Handle, id_onCastSessionAvailable);
		}

		static Delegate GetOnCastSessionUnavailableHandler()
		{
			if (cb_onCastSessionUnavailable == null)
				cb_onCastSessionUnavailable = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_OnCastSessionUnavailable));
			return cb_onCastSessionUnavailable;
		}

		static void n_OnCastSessionUnavailable(IntPtr jnienv, IntPtr native__this)
		{
			// The same borrowed-handle lookup as the available callback, then the unavailable
			// notification is passed on.
			var listener = GetObject<ISessionAvailabilityListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			listener.OnCastSessionUnavailable();
		}

		public void OnCastSessionUnavailable()
		{
			if (id_onCastSessionUnavailable == IntPtr.Zero)
				id_onCastSessionUnavailable = JNIEnv.GetMethodID(class_ref, "onCastSessionUnavailable", "()V");
			JNIEnv.CallVoidMethod(Handle, id_onCastSessionUnavailable);
		}
	}

	/// <summary>
	/// Java-side adapter that routes each listener callback to a matching EventHandler field.
	/// </summary>
	[Register("mono/com/google/android/exoplayer2/ext/cast/SessionAvailabilityListenerImplementor")]
	internal sealed class ISessionAvailabilityListenerImplementor : Java.Lang.Object, ISessionAvailabilityListener
	{
		/// <summary>
		/// Passed as the sender argument of both events, as given to the constructor.
		/// </summary>
		object sender;

		/// <summary>
		/// Public fields that callers attach handlers to; when one is null, its callback does
		/// nothing.
		/// </summary>
		public EventHandler OnCastSessionAvailableHandler;
		public EventHandler OnCastSessionUnavailableHandler;

		public ISessionAvailabilityListenerImplementor(object sender)
			: base(JNIEnv.StartCreateInstance("mono/com/google/android/exoplayer2/ext/cast/SessionAvailabilityListenerImplementor", "()V", Array.Empty<JValue>()), JniHandleOwnership.TransferLocalRef)
		{
			// Construction finishes only after the base has adopted the new object's local
			// reference. The sender is stored afterwards.
			JNIEnv.FinishCreateInstance(Handle, "()V", Array.Empty<JValue>());
			this.sender = sender;
		}

		public void OnCastSessionAvailable()
		{
			// The handler is copied to a local first, so it cannot become null between the check
			// and the call.
			var handler = OnCastSessionAvailableHandler;
			if (handler != null)
				handler(sender, new EventArgs());
		}

		public void OnCastSessionUnavailable()
		{
			var handler = OnCastSessionUnavailableHandler;
			if (handler != null)
				handler(sender, new EventArgs());
		}

		/// <summary>
		/// True only when neither handler is attached, that is, the adapter forwards nothing.
		/// </summary>
		internal static bool __IsEmpty(ISessionAvailabilityListenerImplementor value)
		{
			return value.OnCastSessionAvailableHandler == null && value.OnCastSessionUnavailableHandler == null;
		}
	}
}
