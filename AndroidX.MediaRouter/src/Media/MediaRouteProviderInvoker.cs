/*
 * Gives the runtime a concrete managed type for Java MediaRouteProvider objects that have no more
 * specific binding. It adds only a handle constructor and its own JNI member table, and
 * ThresholdType stops managed override lookup at this invoker.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace AndroidX.MediaRouter.Media {
	[Register ("androidx/mediarouter/media/MediaRouteProvider", DoNotGenerateAcw=true)]
	internal class MediaRouteProviderInvoker : global::AndroidX.MediaRouter.Media.MediaRouteProvider {

		public MediaRouteProviderInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/mediarouter/media/MediaRouteProvider", typeof (MediaRouteProviderInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
	}
}
