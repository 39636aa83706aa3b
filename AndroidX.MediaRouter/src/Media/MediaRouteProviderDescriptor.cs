/*
 * Exposes a Java media route provider descriptor to managed code by forwarding each property and
 * method through JNI to the Java object, with method IDs cached in the shared _members table.
 * Instance calls pass this object as the receiver and wrap the returned local reference as a
 * managed object that takes ownership of it. FromBundle builds a descriptor from a Bundle and
 * AsBundle goes the other way. Instances come only from existing Java handles, through the
 * internal handle constructor.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace AndroidX.MediaRouter.Media {
	[Register ("androidx/mediarouter/media/MediaRouteProviderDescriptor", DoNotGenerateAcw=true)]
	public sealed class MediaRouteProviderDescriptor : global::Java.Lang.Object {
		internal static new IntPtr class_ref {
			get {
				// The raw JNI class handle, resolved from the peer type in _members, for other
				// bindings in the assembly to use.
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the runtime which class this binding stops at when
		/// it checks whether a call must reach a managed override.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		internal MediaRouteProviderDescriptor (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		/// <summary>
		/// Keyed on the Java class name, this table resolves and caches the method IDs looked up by
		/// the "name.signature" strings below.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/mediarouter/media/MediaRouteProviderDescriptor", typeof (MediaRouteProviderDescriptor));

		public unsafe bool IsValid {
			// Metadata.xml XPath method reference: path="/package/class[@name='MediaRouteProviderDescriptor']/method[@name='isValid' and count(parameter)=0]"
			[Register ("isValid", "()Z", "")]
			get {
				const string __id = "isValid.()Z";
				// Null is passed as the argument list because isValid takes no parameters.
				return _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
			}
		}

		public unsafe global::System.Collections.Generic.IList<global::AndroidX.MediaRouter.Media.MediaRouteDescriptor>? Routes {
			// Metadata.xml XPath method reference: path="/package/class[@name='MediaRouteProviderDescriptor']/method[@name='getRoutes' and count(parameter)=0]"
			[Register ("getRoutes", "()Ljava/util/List;", "")]
			get {
				const string __id = "getRoutes.()Ljava/util/List;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				// TransferLocalRef hands the returned local reference to the list wrapper, so it
				// is not released twice.
				return global::Android.Runtime.JavaList<global::AndroidX.MediaRouter.Media.MediaRouteDescriptor>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/package/class[@name='MediaRouteProviderDescriptor']/method[@name='asBundle' and count(parameter)=0]"
		[Register ("asBundle", "()Landroid/os/Bundle;", "")]
		public unsafe global::Android.OS.Bundle? AsBundle ()
		{
			const string __id = "asBundle.()Landroid/os/Bundle;";
			var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
			return global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		// Metadata.xml XPath method reference: path="/package/class[@name='MediaRouteProviderDescriptor']/method[@name='fromBundle' and count(parameter)=1 and parameter[1][@type='android.os.Bundle']]"
		[Register ("fromBundle", "(Landroid/os/Bundle;)Landroidx/mediarouter/media/MediaRouteProviderDescriptor;", "")]
		public static unsafe global::AndroidX.MediaRouter.Media.MediaRouteProviderDescriptor? FromBundle (global::Android.OS.Bundle? bundle)
		{
			try {
				var __a = stackalloc JniArgumentValue [1];
				// A null bundle reaches Java as a null reference through IntPtr.Zero.
				__a [0] = new JniArgumentValue ((bundle == null) ? IntPtr.Zero : ((global::Java.Lang.Object) bundle).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("fromBundle.(Landroid/os/Bundle;)Landroidx/mediarouter/media/MediaRouteProviderDescriptor;", __a);
				return global::Java.Lang.Object.GetObject<global::AndroidX.MediaRouter.Media.MediaRouteProviderDescriptor> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the managed bundle reachable until the Java call returns, so its handle
				// cannot be released while Java still uses it.
				GC.KeepAlive (bundle);
			}
		}

		// Metadata.xml XPath method reference: path="/package/class[@name='MediaRouteProviderDescriptor']/method[@name='supportsDynamicGroupRoute' and count(parameter)=0]"
		[Register ("supportsDynamicGroupRoute", "()Z", "")]
		public unsafe bool SupportsDynamicGroupRoute ()
		{
			const string __id = "supportsDynamicGroupRoute.()Z";
			return _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
		}
	}
}
