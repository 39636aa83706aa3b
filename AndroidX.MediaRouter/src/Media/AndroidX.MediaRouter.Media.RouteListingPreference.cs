/*
 * Gives managed code read-only access to a Java RouteListingPreference and its nested Item
 * entries. Both classes are sealed and have only internal handle constructors, so every instance
 * wraps a Java object obtained through calls such as Items. Each class keeps its own _members
 * table bound to its own Java class name, and every getter calls the matching Java method through
 * that table, wrapping object results and taking over their local references. Item also adds a
 * plain string view of its subtext message on top of the CharSequence getter.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;
namespace AndroidX.MediaRouter.Media {
	/// <summary>
	/// <para>Route listing preference for an app.</para>
	/// </summary>
	/// <java-name>
	/// androidx/mediarouter/media/RouteListingPreference
	/// </java-name>
	[Register ("androidx/mediarouter/media/RouteListingPreference", DoNotGenerateAcw=true)]
	public sealed class RouteListingPreference : global::Java.Lang.Object {
		/// <summary>
		/// Lookup table for the outer Java class; it is separate from the table that Item uses.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/mediarouter/media/RouteListingPreference", typeof (RouteListingPreference));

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
		/// Internal, so instances can only come from wrapping Java handles.
		/// </summary>
		internal RouteListingPreference (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='RouteListingPreference']/method[@name='isSystemOrderingEnabled' and count(parameter)=0]"
		public unsafe bool IsSystemOrderingEnabled {
			[Register ("isSystemOrderingEnabled", "()Z", "")]
			get {
				const string __id = "isSystemOrderingEnabled.()Z";
				try {
					// Sealed class, so the call goes straight to Java with no check for a managed
					// subclass.
					return _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='RouteListingPreference']/method[@name='getItems' and count(parameter)=0]"
		public unsafe global::System.Collections.Generic.IList<global::AndroidX.MediaRouter.Media.RouteListingPreference.Item> Items {
			[Register ("getItems", "()Ljava/util/List;", "")]
			get {
				const string __id = "getItems.()Ljava/util/List;";
				try {
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					// Wraps the Java list of items as an IList that takes over the returned local
					// reference; a null result gives null.
					return global::Android.Runtime.JavaList<global::AndroidX.MediaRouter.Media.RouteListingPreference.Item>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='RouteListingPreference']/method[@name='getLinkedItemComponentName' and count(parameter)=0]"
		public unsafe global::Android.Content.ComponentName LinkedItemComponentName {
			[Register ("getLinkedItemComponentName", "()Landroid/content/ComponentName;", "")]
			get {
				const string __id = "getLinkedItemComponentName.()Landroid/content/ComponentName;";
				try {
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					// GetObject takes over the local reference and yields null if Java returns
					// none.
					return global::Java.Lang.Object.GetObject<global::Android.Content.ComponentName> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}
		/// <summary>
		/// <para>An item for a <see cref="T:AndroidX.MediaRouter.Media.RouteListingPreference" />.</para>
		/// </summary>
		/// <java-name>
		/// androidx/mediarouter/media/RouteListingPreference$Item
		/// </java-name>
		[global::Android.Runtime.Register ("androidx/mediarouter/media/RouteListingPreference$Item", DoNotGenerateAcw=true)]
		public sealed class Item : global::Java.Lang.Object {
			/// <summary>
			/// Binds to the nested Java class, whose JNI name uses a dollar sign; calls made
			/// through it can't reach the outer class's methods.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("androidx/mediarouter/media/RouteListingPreference$Item", typeof (AndroidX.MediaRouter.Media.RouteListingPreference.Item));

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
			/// Internal, so items are only obtained by wrapping Java handles, such as those in the
			/// Items list.
			/// </summary>
			internal Item (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
			{
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='RouteListingPreference.Item']/method[@name='getCustomSubtextMessage' and count(parameter)=0]"
			public unsafe global::Java.Lang.ICharSequence CustomSubtextMessageFormatted {
				[Register ("getCustomSubtextMessage", "()Ljava/lang/CharSequence;", "")]
				get {
					const string __id = "getCustomSubtextMessage.()Ljava/lang/CharSequence;";
					try {
						var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
						// The result is wrapped as an ICharSequence and can be null.
						return global::Java.Lang.Object.GetObject<global::Java.Lang.ICharSequence> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			/// <summary>
			/// Convenience view of CustomSubtextMessageFormatted: null stays null, otherwise the
			/// text is turned into a plain string through ToString.
			/// </summary>
			public string? CustomSubtextMessage {
				get {
					var value = CustomSubtextMessageFormatted;
					if (value != null)
						return value.ToString ();
					return null; 
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='RouteListingPreference.Item']/method[@name='getFlags' and count(parameter)=0]"
			public unsafe int Flags {
				[Register ("getFlags", "()I", "")]
				get {
					const string __id = "getFlags.()I";
					try {
						// Flags come back from Java as a raw int, and no bits are interpreted
						// here.
						return _members.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='RouteListingPreference.Item']/method[@name='getRouteId' and count(parameter)=0]"
			public unsafe string RouteId {
				[Register ("getRouteId", "()Ljava/lang/String;", "")]
				get {
					const string __id = "getRouteId.()Ljava/lang/String;";
					try {
						var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
						// GetString converts the Java string to a managed one and takes over its
						// local reference.
						return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='RouteListingPreference.Item']/method[@name='getSelectionBehavior' and count(parameter)=0]"
			public unsafe int SelectionBehavior {
				[Register ("getSelectionBehavior", "()I", "")]
				get {
					const string __id = "getSelectionBehavior.()I";
					try {
						// Returned as a raw int; its meaning is not decoded here.
						return _members.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
					} finally {
					}
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.mediarouter.media']/class[@name='RouteListingPreference.Item']/method[@name='getSubText' and count(parameter)=0]"
			public unsafe int SubText {
				[Register ("getSubText", "()I", "")]
				get {
					const string __id = "getSubText.()I";
					try {
						// Also returned as a raw int, as Java gives it.
						return _members.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
					} finally {
					}
				}
			}
		}

	}
}
