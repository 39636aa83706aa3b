/*
 * Exposes a Java MediaRouteSelector to managed code. The class is sealed and has only an internal
 * handle constructor, so instances come from the Empty field, from FromBundle, or from other Java
 * calls that return a selector. The properties and methods forward queries about categories,
 * emptiness, validity, containment and control filters to the Java object through the shared
 * _members table. Arguments are first turned into JNI handles, and any local references made here
 * are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;
namespace AndroidX.MediaRouter.Media {
	/// <summary>
	/// <para>Selects routes based on their supported media control categories. </para>
	/// </summary>
	/// <java-name>
	/// androidx/mediarouter/media/MediaRouteSelector
	/// </java-name>
	[Register ("androidx/mediarouter/media/MediaRouteSelector", DoNotGenerateAcw=true)]
	public sealed class MediaRouteSelector : global::Java.Lang.Object {
		/// <summary>
		/// The Java static field is read on every access and never cached here; GetObject takes
		/// over the local reference that the field read returns.
		/// </summary>
		[global::Android.Runtime.Register ("EMPTY")]
		public static global::AndroidX.MediaRouter.Media.MediaRouteSelector Empty {
			get {
				const string __id = "EMPTY.Landroidx/mediarouter/media/MediaRouteSelector;";
				return global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouteSelector> (_members.StaticFields.GetObjectValue (__id).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Shared lookup table for this Java class; every member below resolves its Java field or
		/// method through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/mediarouter/media/MediaRouteSelector", typeof (MediaRouteSelector));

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
		/// The only constructor, and it is internal, so outside code can't create selectors; they
		/// arise only by wrapping Java handles.
		/// </summary>
		internal MediaRouteSelector (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouteSelector']/method[@name='getControlCategories' and count(parameter)=0]"
		public unsafe global::System.Collections.Generic.IList<string> ControlCategories {
			[Register ("getControlCategories", "()Ljava/util/List;", "")]
			get {
				const string __id = "getControlCategories.()Ljava/util/List;";
				try {
					// The class is sealed, so calls use plain Java dispatch with no check for a
					// managed subclass.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					// Wraps the returned Java list as an IList<string> that takes over its local
					// reference; a null handle gives null.
					return global::Android.Runtime.JavaList<string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouteSelector']/method[@name='isEmpty' and count(parameter)=0]"
		public unsafe bool IsEmpty {
			[Register ("isEmpty", "()Z", "")]
			get {
				const string __id = "isEmpty.()Z";
				try {
					// Answer comes from the Java object on every read.
					return _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouteSelector']/method[@name='isValid' and count(parameter)=0]"
		public unsafe bool IsValid {
			[Register ("isValid", "()Z", "")]
			get {
				const string __id = "isValid.()Z";
				try {
					// Also read from Java each time, with nothing stored on the managed side.
					return _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
				} finally {
				}
			}
		}
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouteSelector']/method[@name='asBundle' and count(parameter)=0]"
		[Register ("asBundle", "()Landroid/os/Bundle;", "")]
		public unsafe global::Android.OS.Bundle AsBundle ()
		{
			const string __id = "asBundle.()Landroid/os/Bundle;";
			try {
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				// The bundle is wrapped with TransferLocalRef, so the wrapper owns the local
				// reference that Java returned.
				return global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouteSelector']/method[@name='contains' and count(parameter)=1 and parameter[1][@type='androidx.mediarouter.media.MediaRouteSelector']]"
		[Register ("contains", "(Landroidx/mediarouter/media/MediaRouteSelector;)Z", "")]
		public unsafe bool Contains (global::AndroidX.MediaRouter.Media.MediaRouteSelector selector)
		{
			const string __id = "contains.(Landroidx/mediarouter/media/MediaRouteSelector;)Z";
			try {
				var __args = stackalloc JniArgumentValue [1];
				// A null selector is sent as a Java null, and the result is whatever the Java
				// method returns for it.
				__args [0] = new JniArgumentValue ((selector == null) ? IntPtr.Zero : ((global::Java.Lang.Object) selector).Handle);
				return _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (selector);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouteSelector']/method[@name='fromBundle' and count(parameter)=1 and parameter[1][@type='android.os.Bundle']]"
		[Register ("fromBundle", "(Landroid/os/Bundle;)Landroidx/mediarouter/media/MediaRouteSelector;", "")]
		public static unsafe global::AndroidX.MediaRouter.Media.MediaRouteSelector FromBundle (global::Android.OS.Bundle bundle)
		{
			const string __id = "fromBundle.(Landroid/os/Bundle;)Landroidx/mediarouter/media/MediaRouteSelector;";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((bundle == null) ? IntPtr.Zero : ((global::Java.Lang.Object) bundle).Handle);
				// Static Java call, so no instance handle is involved; the result is wrapped like
				// the other object returns.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouteSelector> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (bundle);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouteSelector']/method[@name='hasControlCategory' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("hasControlCategory", "(Ljava/lang/String;)Z", "")]
		public unsafe bool HasControlCategory (string category)
		{
			const string __id = "hasControlCategory.(Ljava/lang/String;)Z";
			// Creates a Java string local reference for the category. It is deleted in finally
			// whether the call succeeds or throws.
			var native_category = JNIEnv.NewString (category);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_category);
				return _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_category);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='MediaRouteSelector']/method[@name='matchesControlFilters' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;android.content.IntentFilter&gt;']]"
		[Register ("matchesControlFilters", "(Ljava/util/List;)Z", "")]
		public unsafe bool MatchesControlFilters (global::System.Collections.Generic.IList<global::Android.Content.IntentFilter> filters)
		{
			const string __id = "matchesControlFilters.(Ljava/util/List;)Z";
			// Builds a Java list local reference from the filters before the call; finally deletes
			// it and keeps the managed list alive until Java is done.
			var native_filters = global::Android.Runtime.JavaList<global::Android.Content.IntentFilter>.ToLocalJniHandle (filters);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_filters);
				return _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_filters);
				global::System.GC.KeepAlive (filters);
			}
		}
	}
}
