/*
 * Wraps the Java MediaRouteChooserDialog so managed code can create it, read and set its route
 * selector, and call its route filtering and refresh methods. Every Java call goes through the
 * shared _members table, which resolves the Java class and method IDs from their JNI signatures.
 * Calls from managed code use the outward wrappers. Calls that Java makes come back through lazily
 * built cb_ delegates and their n_ callbacks, which find the managed peer and call its virtual
 * member, so a managed subclass can override OnFilterRoute, OnFilterRoutes, RefreshRoutes or
 * RouteSelector. Object arguments travel as raw handles and are kept alive until the Java call
 * returns.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;
namespace AndroidX.MediaRouter.App {
	// Metadata.xml XPath class reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialog']"
	[global::Android.Runtime.Register ("androidx/mediarouter/app/MediaRouteChooserDialog", DoNotGenerateAcw=true)]
	public class MediaRouteChooserDialog : global::AndroidX.AppCompat.App.AppCompatDialog {

		/// <summary>
		/// Binds this type to the Java class by its JNI name. The constructors, the property
		/// accessors and the methods below all look up their Java members through this one static
		/// instance.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/mediarouter/app/MediaRouteChooserDialog", typeof (MediaRouteChooserDialog));

		/// <summary>
		/// JNI class handle of the Java type, read from the shared member table rather than looked
		/// up again.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning this type's table makes base-class code resolve member calls against this Java
		/// class and not the parent dialog's.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		/// <summary>
		/// Together with ThresholdType, tells the base object which Java class and managed type
		/// this wrapper stands for, so the runtime can tell a managed subclass apart from this type
		/// itself.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object handle without creating a new Java instance; transfer says
		/// whether the wrapper takes over the reference it is given.
		/// </summary>
		protected MediaRouteChooserDialog (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialog']/constructor[@name='MediaRouteChooserDialog' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe MediaRouteChooserDialog (global::Android.Content.Context? context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means this peer is already attached to a Java object, for example
			// one that Java itself created, so a second Java instance must not be made.
			if (Handle != IntPtr.Zero)
				return;

			try {
				var __args = stackalloc JniArgumentValue [1];
				// A null context is sent to Java as a null reference (IntPtr.Zero) and is not
				// rejected here.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Allocates the Java object for the runtime type, so a managed subclass gets its
				// own Java counterpart. The Java constructor itself runs later, in
				// FinishCreateInstance.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", ((object) this).GetType (), __args);
				// The handle is attached before the Java constructor runs. TransferLocalRef lets
				// the wrapper take over the local reference that StartCreateInstance returned.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Keeps the context wrapper from being collected while Java may still be using its
				// raw handle.
				global::System.GC.KeepAlive (context);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialog']/constructor[@name='MediaRouteChooserDialog' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int']]"
		[Register (".ctor", "(Landroid/content/Context;I)V", "")]
		public unsafe MediaRouteChooserDialog (global::Android.Content.Context? context, int theme) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same guard as in the one-argument constructor: a peer that is already bound skips
			// creation.
			if (Handle != IntPtr.Zero)
				return;

			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// The theme is passed to Java as a plain int and is not checked here.
				__args [1] = new JniArgumentValue (theme);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;I)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;I)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (context);
			}
		}
		/// <summary>
		/// Cached delegate for Java calls to getRouteSelector. It stays null until the runtime
		/// first asks for the handler.
		/// </summary>
		static Delegate cb_getRouteSelector;
#pragma warning disable 0169
		/// <summary>
		/// Named in the getter's Register attribute. It builds the delegate on the first call and
		/// returns the cached one on later calls.
		/// </summary>
		static Delegate GetGetRouteSelectorHandler ()
		{
			if (cb_getRouteSelector == null)
				cb_getRouteSelector = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRouteSelector);
			return cb_getRouteSelector;
		}

		/// <summary>
		/// Runs when Java calls getRouteSelector on an object that has a managed peer. It finds the
		/// peer for native__this and returns its RouteSelector as a new local reference for Java,
		/// or a null handle if that value is null.
		/// </summary>
		static IntPtr n_GetRouteSelector (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.App.MediaRouteChooserDialog __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteChooserDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.RouteSelector);
		}
#pragma warning restore 0169

		static Delegate cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_;
#pragma warning disable 0169
		static Delegate GetSetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_Handler ()
		{
			if (cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_ == null)
				cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_);
			return cb_setRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_;
		}

		/// <summary>
		/// Java-to-managed path for setRouteSelector. Both handles are looked up with DoNotTransfer
		/// because Java still owns them, and a null selector handle arrives as null.
		/// </summary>
		static void n_SetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_ (IntPtr jnienv, IntPtr native__this, IntPtr native_selector)
		{
			global::AndroidX.MediaRouter.App.MediaRouteChooserDialog __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteChooserDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::AndroidX.MediaRouter.Media.MediaRouteSelector? selector = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouteSelector> (native_selector, JniHandleOwnership.DoNotTransfer);
			__this.RouteSelector = selector;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialog']/method[@name='getRouteSelector' and count(parameter)=0]"
		public virtual unsafe global::AndroidX.MediaRouter.Media.MediaRouteSelector RouteSelector {
			// Each read calls Java; no selector is cached on the managed side.
			[Register ("getRouteSelector", "()Landroidx/mediarouter/media/MediaRouteSelector;", "GetGetRouteSelectorHandler")]
			get {
				const string __id = "getRouteSelector.()Landroidx/mediarouter/media/MediaRouteSelector;";
				// GetObject takes over the returned local reference and gives null when Java
				// returns null.
				return global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouteSelector> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			[Register ("setRouteSelector", "(Landroidx/mediarouter/media/MediaRouteSelector;)V", "GetSetRouteSelector_Landroidx_mediarouter_media_MediaRouteSelector_Handler")]
			set {
				const string __id = "setRouteSelector.(Landroidx/mediarouter/media/MediaRouteSelector;)V";
				try {
					var __args = stackalloc JniArgumentValue [1];
					// Assigning null sends a Java null; KeepAlive in finally holds the selector
					// wrapper until the call has returned.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Cached delegate through which Java reaches a managed OnFilterRoute override.
		/// </summary>
		static Delegate cb_onFilterRoute_Landroidx_mediarouter_media_MediaRouter_RouteInfo_;
#pragma warning disable 0169
		static Delegate GetOnFilterRoute_Landroidx_mediarouter_media_MediaRouter_RouteInfo_Handler ()
		{
			if (cb_onFilterRoute_Landroidx_mediarouter_media_MediaRouter_RouteInfo_ == null)
				cb_onFilterRoute_Landroidx_mediarouter_media_MediaRouter_RouteInfo_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_OnFilterRoute_Landroidx_mediarouter_media_MediaRouter_RouteInfo_);
			return cb_onFilterRoute_Landroidx_mediarouter_media_MediaRouter_RouteInfo_;
		}

		/// <summary>
		/// Unwraps the route handle without taking ownership and returns the managed override's
		/// decision for that one route straight back to Java.
		/// </summary>
		static bool n_OnFilterRoute_Landroidx_mediarouter_media_MediaRouter_RouteInfo_ (IntPtr jnienv, IntPtr native__this, IntPtr native_route)
		{
			global::AndroidX.MediaRouter.App.MediaRouteChooserDialog __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteChooserDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::AndroidX.MediaRouter.Media.MediaRouter.RouteInfo? route = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouter.RouteInfo> (native_route, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnFilterRoute (route);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialog']/method[@name='onFilterRoute' and count(parameter)=1 and parameter[1][@type='androidx.mediarouter.media.MediaRouter.RouteInfo']]"
		[Register ("onFilterRoute", "(Landroidx/mediarouter/media/MediaRouter$RouteInfo;)Z", "GetOnFilterRoute_Landroidx_mediarouter_media_MediaRouter_RouteInfo_Handler")]
		public virtual unsafe bool OnFilterRoute (global::AndroidX.MediaRouter.Media.MediaRouter.RouteInfo? route)
		{
			const string __id = "onFilterRoute.(Landroidx/mediarouter/media/MediaRouter$RouteInfo;)Z";
			try {
				var __args = stackalloc JniArgumentValue [1];
				// A null route is passed on as a Java null; the result is whatever the Java method
				// returns.
				__args [0] = new JniArgumentValue ((route == null) ? IntPtr.Zero : ((global::Java.Lang.Object) route).Handle);
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (route);
			}
		}

		/// <summary>
		/// Cached delegate through which Java reaches a managed OnFilterRoutes override.
		/// </summary>
		static Delegate cb_onFilterRoutes_Ljava_util_List_;
#pragma warning disable 0169
		static Delegate GetOnFilterRoutes_Ljava_util_List_Handler ()
		{
			if (cb_onFilterRoutes_Ljava_util_List_ == null)
				cb_onFilterRoutes_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnFilterRoutes_Ljava_util_List_);
			return cb_onFilterRoutes_Ljava_util_List_;
		}

		static void n_OnFilterRoutes_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_routes)
		{
			global::AndroidX.MediaRouter.App.MediaRouteChooserDialog __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteChooserDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The list is built from Java's handle without taking ownership; the null-forgiving
			// operator below passes on whatever FromJniHandle returns.
			global::System.Collections.Generic.IList<global::AndroidX.MediaRouter.Media.MediaRouter.RouteInfo>? routes = global::Android.Runtime.JavaList<global::AndroidX.MediaRouter.Media.MediaRouter.RouteInfo>.FromJniHandle (native_routes, JniHandleOwnership.DoNotTransfer);
			__this.OnFilterRoutes (routes!);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialog']/method[@name='onFilterRoutes' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;androidx.mediarouter.media.MediaRouter.RouteInfo&gt;']]"
		[Register ("onFilterRoutes", "(Ljava/util/List;)V", "GetOnFilterRoutes_Ljava_util_List_Handler")]
		public virtual unsafe void OnFilterRoutes (global::System.Collections.Generic.IList<global::AndroidX.MediaRouter.Media.MediaRouter.RouteInfo> routes)
		{
			const string __id = "onFilterRoutes.(Ljava/util/List;)V";
			// Turns the managed list into a Java list local reference before the call. It is
			// deleted in finally even if Java throws, so repeated calls don't fill the local
			// reference table.
			var native_routes = global::Android.Runtime.JavaList<global::AndroidX.MediaRouter.Media.MediaRouter.RouteInfo>.ToLocalJniHandle (routes);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_routes);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_routes);
				global::System.GC.KeepAlive (routes);
			}
		}

		/// <summary>
		/// Cached delegate through which Java reaches a managed RefreshRoutes override.
		/// </summary>
		static Delegate cb_refreshRoutes;
#pragma warning disable 0169
		static Delegate GetRefreshRoutesHandler ()
		{
			if (cb_refreshRoutes == null)
				cb_refreshRoutes = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_RefreshRoutes);
			return cb_refreshRoutes;
		}

		/// <summary>
		/// Finds the managed peer and calls its RefreshRoutes, so a managed override runs when Java
		/// asks for a refresh.
		/// </summary>
		static void n_RefreshRoutes (IntPtr jnienv, IntPtr native__this)
		{
			global::AndroidX.MediaRouter.App.MediaRouteChooserDialog __this = global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.App.MediaRouteChooserDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.RefreshRoutes ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.app']/class[@name='MediaRouteChooserDialog']/method[@name='refreshRoutes' and count(parameter)=0]"
		[Register ("refreshRoutes", "()V", "GetRefreshRoutesHandler")]
		public virtual unsafe void RefreshRoutes ()
		{
			const string __id = "refreshRoutes.()V";
			try {
				// The method takes no arguments, so null stands in for the argument array.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}
	}
}
