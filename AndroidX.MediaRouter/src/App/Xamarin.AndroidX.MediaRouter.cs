/*
 * Binds two Java classes from the AndroidX media-router library to C# so that managed code can
 * create them, call them and subclass them through JNI. Each class keeps one static JniPeerMembers
 * object that names its Java class. Each public constructor, property and method looks up its Java
 * member on that object by a "name.signature" key and calls across. Calls also run the other way:
 * for each virtual member, a static handler method lazily builds a delegate over an n_ callback.
 * When Java invokes that member on an object, the callback finds the managed wrapper and calls the
 * C# member, so a C# override takes effect. References crossing in either direction are wrapped
 * with explicit ownership, and GC.KeepAlive holds managed arguments until the Java call returns.
 */
#nullable restore
using System;
using Android.Runtime;
using Java.Interop;

namespace AndroidX.MediaRouter.App {
	// Metadata.xml XPath class reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']"
	[global::Android.Runtime.Register ("androidx/mediarouter/app/MediaRouteButton", DoNotGenerateAcw=true)]
	public class MediaRouteButton : global::Android.Views.View {
		/// <summary>
		/// One registry for this class, tied to the Java class
		/// "androidx/mediarouter/app/MediaRouteButton". It resolves and caches the Java class and
		/// the member IDs that the __id keys below name, and links them to this managed type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/mediarouter/app/MediaRouteButton", typeof (MediaRouteButton));

		/// <summary>
		/// Raw JNI handle of the bound Java class, for other code in this assembly that needs the
		/// class reference itself.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Returns the shared _members, so the base Java.Lang.Object code sends its own JNI calls
		/// through this class's member table.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType give the base class the Java class and managed type
		/// this wrapper binds. Both come from the same _members, so they always agree.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists, such as one returned from Java. The transfer
		/// value says whether this wrapper takes over the JNI reference or only borrows it. No new
		/// Java object is created here.
		/// </summary>
		protected MediaRouteButton (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/constructor[@name='MediaRouteButton' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe MediaRouteButton (global::Android.Content.Context? context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// JNI constructor signature: one Context argument and a void return. It selects this
			// overload among the Java constructors.
			const string __id = "(Landroid/content/Context;)V";

			// A nonzero handle means a Java instance is already bound to this wrapper, so the
			// constructor returns without creating a second Java object.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				// Arguments go into a stack buffer of JNI values. A null context becomes a Java
				// null (IntPtr.Zero).
				var __a = stackalloc JniArgumentValue [1];
				__a [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Passes the runtime type rather than MediaRouteButton, so that when this
				// constructor runs for a managed subclass, the Java object created matches that
				// subclass's registered Java type.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __a);
				// With TransferLocalRef, the wrapper takes ownership of the local reference that
				// StartCreateInstance returned, so the reference is neither leaked nor released
				// twice.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __a);
			} finally {
				// Keeps the managed context alive until the Java call has returned, so that a
				// collection mid-call cannot invalidate the handle passed above.
				global::System.GC.KeepAlive (context);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/constructor[@name='MediaRouteButton' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet']]"
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe MediaRouteButton (global::Android.Content.Context? context, global::Android.Util.IAttributeSet? attrs) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Signature with Context and AttributeSet in and void out, the two-argument Java
			// constructor.
			const string __id = "(Landroid/content/Context;Landroid/util/AttributeSet;)V";

			// Same guard as the one-argument constructor: an already bound wrapper gets no new
			// Java object.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				var __a = stackalloc JniArgumentValue [2];
				__a [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// attrs is passed as its Java handle, and a null set is sent as a Java null, just
				// as context is.
				__a [1] = new JniArgumentValue (attrs == null ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __a);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __a);
			} finally {
				// Both reference arguments are kept alive through the call. The int argument in
				// the next overload needs no such step.
				global::System.GC.KeepAlive (context);
				global::System.GC.KeepAlive (attrs);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/constructor[@name='MediaRouteButton' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet'] and parameter[3][@type='int']]"
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
		public unsafe MediaRouteButton (global::Android.Content.Context? context, global::Android.Util.IAttributeSet? attrs, int defStyleAttr) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(Landroid/content/Context;Landroid/util/AttributeSet;I)V";

			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				var __a = stackalloc JniArgumentValue [3];
				__a [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__a [1] = new JniArgumentValue (attrs == null ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
				// defStyleAttr is copied straight into the JNI value. As a primitive it has no
				// handle, so it needs no null check or KeepAlive.
				__a [2] = new JniArgumentValue (defStyleAttr);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __a);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __a);
			} finally {
				global::System.GC.KeepAlive (context);
				global::System.GC.KeepAlive (attrs);
			}
		}

		/// <summary>
		/// Cached delegate for Java's getDialogFactory callback. It stays null until
		/// GetGetDialogFactoryHandler first runs.
		/// </summary>
		static Delegate? cb_getDialogFactory;
#pragma warning disable 0169
		/// <summary>
		/// Named by the getter's Register attribute, which is how the runtime finds it when it
		/// registers native methods for a managed subclass. It builds the delegate once and then
		/// reuses it, so renaming the method breaks that link.
		/// </summary>
		static Delegate GetGetDialogFactoryHandler ()
		{
			// _JniMarshal_PP_L sets the callback's shape: env and this pointers in, an object
			// reference out. JNINativeWrapper.CreateDelegate wraps the callback so that managed
			// exceptions are handled at the Java boundary.
			if (cb_getDialogFactory is null)
				cb_getDialogFactory = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDialogFactory);
			return cb_getDialogFactory;
		}

		/// <summary>
		/// Entry point that Java reaches when getDialogFactory runs on a managed subclass instance.
		/// It finds the existing wrapper without taking ownership of native__this, because the JNI
		/// caller owns that reference. It then reads the C# property, so an override runs, and
		/// returns a new local reference; a null factory comes back as a zero handle.
		/// </summary>
		static IntPtr n_GetDialogFactory (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.App.MediaRouteButton __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.DialogFactory);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the setDialogFactory callback, built once by the handler below.
		/// </summary>
		static Delegate? cb_setDialogFactory_Landroidx_mediarouter_app_MediaRouteDialogFactory_;
#pragma warning disable 0169
		/// <summary>
		/// Uses _JniMarshal_PPL_V: one object reference in, void out. The method name must match
		/// the setter's Register attribute.
		/// </summary>
		static Delegate GetSetDialogFactory_Landroidx_mediarouter_app_MediaRouteDialogFactory_Handler ()
		{
			if (cb_setDialogFactory_Landroidx_mediarouter_app_MediaRouteDialogFactory_ is null)
				cb_setDialogFactory_Landroidx_mediarouter_app_MediaRouteDialogFactory_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetDialogFactory_Landroidx_mediarouter_app_MediaRouteDialogFactory_);
			return cb_setDialogFactory_Landroidx_mediarouter_app_MediaRouteDialogFactory_;
		}

		/// <summary>
		/// Java calls this when setDialogFactory runs on a managed subclass instance. The factory
		/// handle is wrapped without ownership, and a zero handle yields null. The result is then
		/// assigned through the C# setter, so an override sees it.
		/// </summary>
		static void n_SetDialogFactory_Landroidx_mediarouter_app_MediaRouteDialogFactory_ (IntPtr jnienv, IntPtr native__this, IntPtr native_factory)
		{
			global::AndroidX.MediaRouter.App.MediaRouteButton __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::AndroidX.MediaRouter.App.MediaRouteDialogFactory? factory = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteDialogFactory> (native_factory, JniHandleOwnership.DoNotTransfer);
			__this.DialogFactory = factory;
		}
#pragma warning restore 0169

		/// <summary>
		/// Both accessors call the Java getDialogFactory and setDialogFactory, so the value lives
		/// only on the Java object. This wrapper keeps no C# field for it, and each read is a JNI
		/// call.
		/// </summary>
		public virtual unsafe global::AndroidX.MediaRouter.App.MediaRouteDialogFactory? DialogFactory {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/method[@name='getDialogFactory' and count(parameter)=0]"
			[Register ("getDialogFactory", "()Landroidx/mediarouter/app/MediaRouteDialogFactory;", "GetGetDialogFactoryHandler")]
			get {
				const string __id = "getDialogFactory.()Landroidx/mediarouter/app/MediaRouteDialogFactory;";
				// The getter takes no parameters, so null is passed for the argument buffer. The
				// result is a local reference that the next line takes over.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// GetObject with TransferLocalRef returns the wrapper already bound to that Java
				// object or makes a new one, and it takes charge of the local reference. A Java
				// null gives a null result.
				return global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteDialogFactory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/method[@name='setDialogFactory' and count(parameter)=1 and parameter[1][@type='androidx.mediarouter.app.MediaRouteDialogFactory']]"
			[Register ("setDialogFactory", "(Landroidx/mediarouter/app/MediaRouteDialogFactory;)V", "GetSetDialogFactory_Landroidx_mediarouter_app_MediaRouteDialogFactory_Handler")]
			set {
				const string __id = "setDialogFactory.(Landroidx/mediarouter/app/MediaRouteDialogFactory;)V";
				try {
					var __a = stackalloc JniArgumentValue [1];
					// A null value is sent as a Java null. Otherwise the wrapper's handle is
					// passed.
					__a [0] = new JniArgumentValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __a);
				} finally {
					// KeepAlive keeps the handle of value valid through the virtual call, even if
					// the caller has dropped its last reference.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the button's getRouteSelector, filled on first use.
		/// </summary>
		static Delegate? cb_getRouteSelector;
#pragma warning disable 0169
		/// <summary>
		/// The getter's Register attribute names this method, so its name and the attribute must
		/// change together.
		/// </summary>
		static Delegate GetGetRouteSelectorHandler ()
		{
			if (cb_getRouteSelector is null)
				cb_getRouteSelector = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetRouteSelector);
			return cb_getRouteSelector;
		}

		/// <summary>
		/// Java-to-managed path for getRouteSelector. It finds the wrapper for native__this, reads
		/// RouteSelector through C# virtual dispatch, and returns a fresh local reference, or zero
		/// for null.
		/// </summary>
		static IntPtr n_GetRouteSelector (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.App.MediaRouteButton __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.RouteSelector);
		}
#pragma warning restore 0169

		/// <summary>
		/// Paired cache for the setRouteSelector callback.
		/// </summary>
		static Delegate? cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_;
#pragma warning disable 0169
		/// <summary>
		/// Same lazy pattern as the getter handler: the delegate is created once over
		/// _JniMarshal_PPL_V and returned on every later call.
		/// </summary>
		static Delegate GetSetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_Handler ()
		{
			if (cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_ is null)
				cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_);
			return cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_;
		}

		/// <summary>
		/// Wraps native_selector without ownership. The short name Media.MediaRouteSelector
		/// resolves from this namespace to AndroidX.MediaRouter.Media.MediaRouteSelector, the same
		/// type the property declares.
		/// </summary>
		static void n_SetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_ (IntPtr jnienv, IntPtr native__this, IntPtr native_selector)
		{
			global::AndroidX.MediaRouter.App.MediaRouteButton __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::AndroidX.MediaRouter.Media.MediaRouteSelector? selector = global::Java.Lang.Object.GetObject<Media.MediaRouteSelector> (native_selector, JniHandleOwnership.DoNotTransfer);
			__this.RouteSelector = selector;
		}
#pragma warning restore 0169

		/// <summary>
		/// RouteSelector forwards to the Java getRouteSelector and setRouteSelector. No value is
		/// cached in C#, so each read or write is a JNI call on the Java view.
		/// </summary>
		public virtual unsafe global::AndroidX.MediaRouter.Media.MediaRouteSelector? RouteSelector {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/method[@name='getRouteSelector' and count(parameter)=0]"
			[Register ("getRouteSelector", "()Landroidx/mediarouter/media/MediaRouteSelector;", "GetGetRouteSelectorHandler")]
			get {
				const string __id = "getRouteSelector.()Landroidx/mediarouter/media/MediaRouteSelector;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouteSelector> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/method[@name='setRouteSelector' and count(parameter)=1 and parameter[1][@type='androidx.mediarouter.media.MediaRouteSelector']]"
			[Register ("setRouteSelector", "(Landroidx/mediarouter/media/MediaRouteSelector;)V", "GetSetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_Handler")]
			set {
				// Setter signature: one MediaRouteSelector in, void out.
				const string __id = "setRouteSelector.(Landroidx/mediarouter/media/MediaRouteSelector;)V";
				try {
					var __a = stackalloc JniArgumentValue [1];
					// null becomes IntPtr.Zero, which is a Java null. Any other selector passes
					// its bound handle.
					__a [0] = new JniArgumentValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __a);
				} finally {
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Cached callback for enableDynamicGroup, which takes no arguments and returns nothing.
		/// </summary>
		static Delegate? cb_enableDynamicGroup;
#pragma warning disable 0169
		/// <summary>
		/// _JniMarshal_PP_V takes only the env and this pointers and returns void.
		/// </summary>
		static Delegate GetEnableDynamicGroupHandler ()
		{
			if (cb_enableDynamicGroup is null)
				cb_enableDynamicGroup = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_EnableDynamicGroup);
			return cb_enableDynamicGroup;
		}

		/// <summary>
		/// Forwards Java's enableDynamicGroup on a managed subclass instance to the C# virtual
		/// method.
		/// </summary>
		static void n_EnableDynamicGroup (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.App.MediaRouteButton __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.EnableDynamicGroup ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/method[@name='enableDynamicGroup' and count(parameter)=0]"
		[Register ("enableDynamicGroup", "()V", "GetEnableDynamicGroupHandler")]
		public virtual unsafe void EnableDynamicGroup ()
		{
			// With no arguments, null is passed for the argument pointer. The work happens on the
			// Java object, and the C# method keeps no state.
			const string __id = "enableDynamicGroup.()V";
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Cache for the onAttachedToWindow callback delegate.
		/// </summary>
		static Delegate? cb_onAttachedToWindow;
#pragma warning disable 0169
		static Delegate GetOnAttachedToWindowHandler ()
		{
			if (cb_onAttachedToWindow is null)
				cb_onAttachedToWindow = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnAttachedToWindow);
			return cb_onAttachedToWindow;
		}

		/// <summary>
		/// Runs when the Android view system calls onAttachedToWindow on a managed subclass
		/// instance. It sends the call to the C# method, so an override sees the event.
		/// </summary>
		static void n_OnAttachedToWindow (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.App.MediaRouteButton __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnAttachedToWindow ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/method[@name='onAttachedToWindow' and count(parameter)=0]"
		[Register ("onAttachedToWindow", "()V", "GetOnAttachedToWindowHandler")]
		public virtual unsafe void OnAttachedToWindow ()
		{
			// The Java behaviour runs only through this call. An override that skips
			// base.OnAttachedToWindow therefore skips the Java side as well.
			const string __id = "onAttachedToWindow.()V";
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Cache for the onDetachedFromWindow callback delegate.
		/// </summary>
		static Delegate? cb_onDetachedFromWindow;
#pragma warning disable 0169
		static Delegate GetOnDetachedFromWindowHandler ()
		{
			if (cb_onDetachedFromWindow is null)
				cb_onDetachedFromWindow = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnDetachedFromWindow);
			return cb_onDetachedFromWindow;
		}

		/// <summary>
		/// Routes Java's onDetachedFromWindow to the C# virtual method, mirroring the attach path
		/// above.
		/// </summary>
		static void n_OnDetachedFromWindow (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.App.MediaRouteButton __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnDetachedFromWindow ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/method[@name='onDetachedFromWindow' and count(parameter)=0]"
		[Register ("onDetachedFromWindow", "()V", "GetOnDetachedFromWindowHandler")]
		public virtual unsafe void OnDetachedFromWindow ()
		{
			// As with attach, a C# override must call base for this Java call to happen.
			const string __id = "onDetachedFromWindow.()V";
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Cache for setAlwaysVisible. The _Z suffix marks its single boolean parameter.
		/// </summary>
		static Delegate? cb_setAlwaysVisible_Z;
#pragma warning disable 0169
		/// <summary>
		/// _JniMarshal_PPZ_V receives the boolean directly as the third argument, after the env and
		/// this pointers.
		/// </summary>
		static Delegate GetSetAlwaysVisible_ZHandler ()
		{
			if (cb_setAlwaysVisible_Z is null)
				cb_setAlwaysVisible_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetAlwaysVisible_Z);
			return cb_setAlwaysVisible_Z;
		}

		/// <summary>
		/// The flag arrives already converted to a C# bool, so it goes straight to the C# method
		/// with no wrapping.
		/// </summary>
		static void n_SetAlwaysVisible_Z (IntPtr jnienv, IntPtr native__this, bool alwaysVisible)
		{
			global::AndroidX.MediaRouter.App.MediaRouteButton __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetAlwaysVisible (alwaysVisible);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/method[@name='setAlwaysVisible' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setAlwaysVisible", "(Z)V", "GetSetAlwaysVisible_ZHandler")]
		public virtual unsafe void SetAlwaysVisible (bool alwaysVisible)
		{
			// (Z)V means one boolean in and a void return.
			const string __id = "setAlwaysVisible.(Z)V";
			// A primitive argument needs no null check and no KeepAlive, unlike the reference
			// arguments elsewhere in this class.
			var __a = stackalloc JniArgumentValue [1];
			__a [0] = new JniArgumentValue (alwaysVisible);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __a);
		}

		/// <summary>
		/// Cache for the setRemoteIndicatorDrawable callback delegate.
		/// </summary>
		static Delegate? cb_setRemoteIndicatorDrawable_Landroid_graphics_drawable_Drawable_;
#pragma warning disable 0169
		/// <summary>
		/// _JniMarshal_PPL_V: the drawable arrives as one object reference, and the result is void.
		/// </summary>
		static Delegate GetSetRemoteIndicatorDrawable_Landroid_graphics_drawable_Drawable_Handler ()
		{
			if (cb_setRemoteIndicatorDrawable_Landroid_graphics_drawable_Drawable_ is null)
				cb_setRemoteIndicatorDrawable_Landroid_graphics_drawable_Drawable_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetRemoteIndicatorDrawable_Landroid_graphics_drawable_Drawable_);
			return cb_setRemoteIndicatorDrawable_Landroid_graphics_drawable_Drawable_;
		}

		/// <summary>
		/// native_d is wrapped without ownership. A zero handle gives a null drawable, which is
		/// passed on as it is.
		/// </summary>
		static void n_SetRemoteIndicatorDrawable_Landroid_graphics_drawable_Drawable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_d)
		{
			global::AndroidX.MediaRouter.App.MediaRouteButton __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Graphics.Drawables.Drawable? d = global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable> (native_d, JniHandleOwnership.DoNotTransfer);
			__this.SetRemoteIndicatorDrawable (d);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/method[@name='setRemoteIndicatorDrawable' and count(parameter)=1 and parameter[1][@type='android.graphics.drawable.Drawable']]"
		[Register ("setRemoteIndicatorDrawable", "(Landroid/graphics/drawable/Drawable;)V", "GetSetRemoteIndicatorDrawable_Landroid_graphics_drawable_Drawable_Handler")]
		public virtual unsafe void SetRemoteIndicatorDrawable (global::Android.Graphics.Drawables.Drawable? drawable)
		{
			// Signature: one android.graphics.drawable.Drawable in, void out.
			const string __id = "setRemoteIndicatorDrawable.(Landroid/graphics/drawable/Drawable;)V";
			try {
				var __a = stackalloc JniArgumentValue [1];
				// A null drawable is sent as a Java null; otherwise its handle is passed.
				__a [0] = new JniArgumentValue (drawable == null ? IntPtr.Zero : ((global::Java.Lang.Object) drawable).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __a);
			} finally {
				// Keeps drawable alive until the Java method has returned.
				global::System.GC.KeepAlive (drawable);
			}
		}

		/// <summary>
		/// Cache for showDialog, the one callback in MediaRouteButton that returns a boolean.
		/// </summary>
		static Delegate? cb_showDialog;
#pragma warning disable 0169
		static Delegate GetShowDialogHandler ()
		{
			// _JniMarshal_PP_Z: env and this pointers in, a boolean out.
			if (cb_showDialog is null)
				cb_showDialog = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_ShowDialog);
			return cb_showDialog;
		}

		/// <summary>
		/// Returns the result of the C# ShowDialog to Java, so an override decides the value Java
		/// sees.
		/// </summary>
		static bool n_ShowDialog (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.App.MediaRouteButton __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteButton> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.ShowDialog ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteButton']/method[@name='showDialog' and count(parameter)=0]"
		[Register ("showDialog", "()Z", "GetShowDialogHandler")]
		public virtual unsafe bool ShowDialog ()
		{
			// ()Z: no arguments and a boolean result.
			const string __id = "showDialog.()Z";
			// The boolean from the Java method is returned unchanged.
			return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
		}

	}

	// Metadata.xml XPath class reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialogFragment']"
	[global::Android.Runtime.Register ("androidx/mediarouter/app/MediaRouteChooserDialogFragment", DoNotGenerateAcw=true)]
	public class MediaRouteChooserDialogFragment : global::AndroidX.Fragment.App.DialogFragment {
		/// <summary>
		/// Member registry for the Java class
		/// androidx/mediarouter/app/MediaRouteChooserDialogFragment, separate from the one for
		/// MediaRouteButton. Every __id in this class is looked up here.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/mediarouter/app/MediaRouteChooserDialogFragment", typeof (MediaRouteChooserDialogFragment));

		/// <summary>
		/// JNI handle of the fragment's Java class, taken from the same _members.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Hands the base class this fragment's own member table, not the one inherited from
		/// DialogFragment.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Threshold class and type both come from _members, so they always describe this fragment
		/// binding.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java fragment. The transfer value decides who owns the incoming
		/// reference.
		/// </summary>
		protected MediaRouteChooserDialogFragment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialogFragment']/constructor[@name='MediaRouteChooserDialogFragment' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe MediaRouteChooserDialogFragment () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same guard as in the button constructors. Here it runs before __id is declared,
			// which changes nothing, because __id is a constant.
			if (Handle != IntPtr.Zero)
				return;
			const string __id = "()V";
			// The constructor has no arguments, so null stands in for the argument buffer in both
			// create calls, and there is nothing to keep alive.
			var __jni = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
			// The wrapper takes over the local reference to the new Java fragment before the
			// create step finishes.
			SetHandle (__jni.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		/// <summary>
		/// Cache for the fragment's getRouteSelector. It is separate from the button's field of the
		/// same name, because each class has its own statics.
		/// </summary>
		static Delegate? cb_getRouteSelector;

		/// <summary>
		/// Named by the fragment getter's Register attribute. It builds the delegate on first call.
		/// </summary>
		static Delegate GetGetRouteSelectorHandler ()
		{
			if (cb_getRouteSelector is null)
				cb_getRouteSelector = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetRouteSelector);
			return cb_getRouteSelector;
		}

		/// <summary>
		/// Java-to-managed path for the fragment's getRouteSelector, with the same shape as the
		/// button's: borrow the wrapper, read the C# property, return a new local reference or
		/// zero.
		/// </summary>
		static IntPtr n_GetRouteSelector (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.App.MediaRouteChooserDialogFragment __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteChooserDialogFragment> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.RouteSelector);
		}

		/// <summary>
		/// Delegate cache for the fragment's setRouteSelector callback.
		/// </summary>
		static Delegate? cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_;

		static Delegate GetSetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_Handler ()
		{
			if (cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_ is null)
				cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_);
			return cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_;
		}

		/// <summary>
		/// Wraps the incoming selector without ownership, giving null for a zero handle, and
		/// assigns it through the C# setter so an override runs.
		/// </summary>
		static void n_SetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_ (IntPtr jnienv, IntPtr native__this, IntPtr native_selector)
		{
			global::AndroidX.MediaRouter.App.MediaRouteChooserDialogFragment __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteChooserDialogFragment> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::AndroidX.MediaRouter.Media.MediaRouteSelector? selector = global::Java.Lang.Object.GetObject<Media.MediaRouteSelector> (native_selector, JniHandleOwnership.DoNotTransfer);
			__this.RouteSelector = selector;
		}

		/// <summary>
		/// Forwards to the Java getRouteSelector and setRouteSelector on the fragment. The selector
		/// is stored only on the Java side.
		/// </summary>
		public virtual unsafe global::AndroidX.MediaRouter.Media.MediaRouteSelector? RouteSelector {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialogFragment']/method[@name='getRouteSelector' and count(parameter)=0]"
			[Register ("getRouteSelector", "()Landroidx/mediarouter/media/MediaRouteSelector;", "GetGetRouteSelectorHandler")]
			get {
				const string __id = "getRouteSelector.()Landroidx/mediarouter/media/MediaRouteSelector;";
				// No arguments. The returned local reference is handed to GetObject on the next
				// line.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouteSelector> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialogFragment']/method[@name='setRouteSelector' and count(parameter)=1 and parameter[1][@type='androidx.mediarouter.media.MediaRouteSelector']]"
			[Register ("setRouteSelector", "(Landroidx/mediarouter/media/MediaRouteSelector;)V", "GetSetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_Handler")]
			set {
				const string __id = "setRouteSelector.(Landroidx/mediarouter/media/MediaRouteSelector;)V";
				try {
					var __a = stackalloc JniArgumentValue [1];
					// A null value is passed as a Java null.
					__a [0] = new JniArgumentValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __a);
				} finally {
					// Holds value alive through the Java call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Cache for onCreateChooserDialog. The field name spells out its Context and Bundle
		/// parameters.
		/// </summary>
		static Delegate? cb_onCreateChooserDialog_Landroid_content_Context_Landroid_os_Bundle_;
#pragma warning disable 0169
		/// <summary>
		/// _JniMarshal_PPLL_L: two object references in, one object reference out.
		/// </summary>
		static Delegate GetOnCreateChooserDialog_Landroid_content_Context_Landroid_os_Bundle_Handler ()
		{
			if (cb_onCreateChooserDialog_Landroid_content_Context_Landroid_os_Bundle_ is null)
				cb_onCreateChooserDialog_Landroid_content_Context_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_OnCreateChooserDialog_Landroid_content_Context_Landroid_os_Bundle_);
			return cb_onCreateChooserDialog_Landroid_content_Context_Landroid_os_Bundle_;
		}

		/// <summary>
		/// Called when Java runs onCreateChooserDialog on a managed subclass instance. Both
		/// arguments are wrapped without ownership, and a zero savedInstanceState handle gives
		/// null. The dialog returned by the C# method goes back as a new local reference, or zero
		/// for null.
		/// </summary>
		static IntPtr n_OnCreateChooserDialog_Landroid_content_Context_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_context, IntPtr native_savedInstanceState)
		{
			global::AndroidX.MediaRouter.App.MediaRouteChooserDialogFragment __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteChooserDialogFragment> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Context? context = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer)!;
			global::Android.OS.Bundle? savedInstanceState = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_savedInstanceState, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.OnCreateChooserDialog (context, savedInstanceState));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialogFragment']/method[@name='onCreateChooserDialog' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.os.Bundle']]"
		[Register ("onCreateChooserDialog", "(Landroid/content/Context;Landroid/os/Bundle;)Landroidx/mediarouter/app/MediaRouteChooserDialog;", "GetOnCreateChooserDialog_Landroid_content_Context_Landroid_os_Bundle_Handler")]
		public virtual unsafe global::AndroidX.MediaRouter.App.MediaRouteChooserDialog? OnCreateChooserDialog (global::Android.Content.Context? context, global::Android.OS.Bundle? savedInstanceState)
		{
			// Signature: Context and Bundle in, a MediaRouteChooserDialog out.
			const string __id = "onCreateChooserDialog.(Landroid/content/Context;Landroid/os/Bundle;)Landroidx/mediarouter/app/MediaRouteChooserDialog;";
			try {
				var __a = stackalloc JniArgumentValue [2];
				__a [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__a [1] = new JniArgumentValue (savedInstanceState == null ? IntPtr.Zero : ((global::Java.Lang.Object) savedInstanceState).Handle);
				// The result is a local reference to the Java dialog, taken over on the next line.
				// A Java null gives a null return.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __a);
				return global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteChooserDialog> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Both reference arguments stay alive until the Java method returns.
				global::System.GC.KeepAlive (context);
				global::System.GC.KeepAlive (savedInstanceState);
			}
		}

		/// <summary>
		/// Cache for onCreateDynamicChooserDialog, which takes a Context alone.
		/// </summary>
		static Delegate? cb_onCreateDynamicChooserDialog_Landroid_content_Context_;
#pragma warning disable 0169
		/// <summary>
		/// _JniMarshal_PPL_L: one object reference in and one out.
		/// </summary>
		static Delegate GetOnCreateDynamicChooserDialog_Landroid_content_Context_Handler ()
		{
			if (cb_onCreateDynamicChooserDialog_Landroid_content_Context_ is null)
				cb_onCreateDynamicChooserDialog_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_OnCreateDynamicChooserDialog_Landroid_content_Context_);
			return cb_onCreateDynamicChooserDialog_Landroid_content_Context_;
		}

		/// <summary>
		/// Forwards Java's onCreateDynamicChooserDialog to the C# virtual method and returns its
		/// dialog as a new local reference.
		/// </summary>
		static IntPtr n_OnCreateDynamicChooserDialog_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_context)
		{
			global::AndroidX.MediaRouter.App.MediaRouteChooserDialogFragment __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteChooserDialogFragment> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Context? context = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.OnCreateDynamicChooserDialog (context));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialogFragment']/method[@name='onCreateDynamicChooserDialog' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("onCreateDynamicChooserDialog", "(Landroid/content/Context;)Landroidx/mediarouter/app/MediaRouteDynamicChooserDialog;", "GetOnCreateDynamicChooserDialog_Landroid_content_Context_Handler")]
		public virtual unsafe global::AndroidX.MediaRouter.App.MediaRouteDynamicChooserDialog? OnCreateDynamicChooserDialog (global::Android.Content.Context? context)
		{
			// Signature: Context in, MediaRouteDynamicChooserDialog out. The return type differs
			// from that of onCreateChooserDialog, so the two must not be swapped.
			const string __id = "onCreateDynamicChooserDialog.(Landroid/content/Context;)Landroidx/mediarouter/app/MediaRouteDynamicChooserDialog;";
			try {
				var __a = stackalloc JniArgumentValue [1];
				__a [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// The returned local reference is wrapped with TransferLocalRef below, and a Java
				// null becomes null.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __a);
				return global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteDynamicChooserDialog> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps context alive until the Java call has finished.
				global::System.GC.KeepAlive (context);
			}
		}
	}
}
