/*
 * Wraps an arbitrary View in a Mopups popup page, adding a styled modal frame, an optional title
 * header with a close icon, and an anchor-dependent placement and animation. The frame is built
 * only when the page is pushed, so Content, Anchor, ShowHeader and Title must be set before
 * pushing. The static constructor subscribes once to the global Pushing event and runs SetupView
 * for each instance of this type, rebuilding the tree on every push. Each descendant added to the
 * page gets binding-context inheritance set up, and the nested animation classes delay making the
 * page visible.
 */
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Mopups.Services;

using IxroVo.Cms;
using IxroVo.Commands;
using System;

using Mopups.Pages;

using Mopups.Animations.Base;
using Mopups.Enums;
using Mopups.Events;

namespace IxroVo.UI.Views
{
    public class PopupPage : Mopups.Pages.PopupPage
    {
        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        public View Content { get; set; }

        /// <summary>
        /// Header and Body should stack or pop over other pages
        /// </summary>
        public PopupPageAnchor Anchor { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether to show the header with a close button.
        /// </summary>
        /// <value>
        /// <c>true</c> if [show header]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowHeader { get; set; } = true;

        static PopupPage()
        {
            // This handler is shared by all pushes in the process; pages of other types pass
            // through untouched.
            MopupService.Instance.Pushing += ( sender, e ) =>
            {
                if ( e.Page is PopupPage popupPage )
                {
                    popupPage.SetupView();
                }
            };
        }

        public PopupPage()
        {
            // Stays the animation for centered popups; SetupView swaps it for a MoveAnimation when
            // Anchor is Top or Bottom.
            Animation = new ScaleAnimation();
            DescendantAdded += This_DescendantAdded;
        }

        protected void SetupView()
        {
            var popupView = new StyledView
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsClippedToBounds = true
            }.AddCssClass( "modal", true );

            // Edge anchors slide in from their edge, pin to it and span the full width; any other
            // anchor stays centered and keeps the scale animation.
            if ( Anchor == PopupPageAnchor.Top || Anchor == PopupPageAnchor.Bottom )
            {
                if ( Anchor == PopupPageAnchor.Top )
                {
                    // Update Animation to source from the top.
                    Animation = new MoveAnimation( MoveAnimationOptions.Top, MoveAnimationOptions.Top );

                    // Update Anchor to top
                    popupView.VerticalOptions = LayoutOptions.Start;
                    popupView.AddCssClass( "modal-anchor-top", true );
                    // Only the side away from the anchored edge keeps system padding; the bottom
                    // anchor below mirrors this with Top.
                    SystemPaddingSides = PaddingSide.Bottom;

                }
                else if ( Anchor == PopupPageAnchor.Bottom )
                {
                    // Update Animation to source from the bottom.
                    Animation = new MoveAnimation( MoveAnimationOptions.Bottom, MoveAnimationOptions.Bottom );
                    // Update Anchor to bottom
                    popupView.VerticalOptions = LayoutOptions.End;
                    popupView.AddCssClass( "modal-anchor-bottom", true );
                    SystemPaddingSides = PaddingSide.Top;
                }

                popupView.HorizontalOptions = LayoutOptions.Fill;
            }

            // The Content property declared here hides the base one, so the frame goes into
            // base.Content and the caller's view is placed into the body at the end.
            base.Content = popupView;

            var contentView = new StackLayout
            {
                Spacing = 0
            };

            popupView.Content = contentView;

            // The header goes above the body unless the anchor is Top, in which case it is added
            // below the body instead.
            if ( Anchor != PopupPageAnchor.Top )
            {
                AddElementIfNotNull( contentView, CreateHeader() );
            }

            var body = new ContentView().AddCssClass( "modal-body", true );

            contentView.Children.Add( body );

            if ( Anchor == PopupPageAnchor.Top )
            {
                AddElementIfNotNull( contentView, CreateHeader() );
            }

            // Invoke ViewWillAppear if the content is a RockPageView
            if ( Content is RockPageView rockPageView )
            {
                // Called before the view is attached to the body.
                rockPageView.ViewWillAppear();
            }

            body.Content = Content;
        }

        /// <summary>
        /// Returns null when ShowHeader is false, so AddElementIfNotNull adds nothing and the popup
        /// has no header.
        /// </summary>
        private StackLayout? CreateHeader()
        {
            if ( !ShowHeader )
            {
                return null;
            }

            const string TITLE_STYLE = "h3 title2 text-interface-strongest bold";
            
            var headerContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill
            }.AddCssClass( "modal-header", true );


            // Title is copied once rather than bound, so changing it after the push does not
            // update the header.
            headerContent.Children.Add(
                new Label
                {
                    Text = Title,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation
                }.AddCssClass( "modal-title", true ).AddCssClass( TITLE_STYLE, true ) );
            
            // The close command pops the top-most popup on the Mopups stack, which is this page
            // while it is on top.
            headerContent.Children.Add(
                new Icon
                {
                    IconClass = "window-close",
                    IconFamily = IconFamily.MaterialDesignIcons,
                    Command = new AsyncCommand( async () => await MopupService.Instance.PopAsync() ),
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 32
                }.AddCssClass( "modal-close", true ) );

            return headerContent;
        }

        /// <summary>
        /// A non-null child that is not a View makes the cast throw InvalidCastException.
        /// </summary>
        protected void AddElementIfNotNull( Layout parent, object? child )
        {
            if ( child.IsNotNull() )
            {
                parent.Children.Add( ( View ) child );
            }
        }

        /// <summary>
        /// Static, so one handler serves every instance; it only reacts to visual elements.
        /// </summary>
        private static void This_DescendantAdded( object? sender, ElementEventArgs e )
        {
            if ( e.Element is VisualElement visual )
            {
                visual.SetupBindingContextInheritance();
            }
        }

        /// <summary>
        /// Need to override the ScaleAnimation to set the visibility to true before the animation starts and prevent the flicker effect.
        /// </summary>
        public class ScaleAnimation : Mopups.Animations.ScaleAnimation
        {
            public ScaleAnimation() : base() { }

            public ScaleAnimation( MoveAnimationOptions positionIn, MoveAnimationOptions positionOut ) : base( positionIn, positionOut ) { }

            /// <summary>
            /// Returns immediately; visibility is set later by work posted to the main thread.
            /// </summary>
            protected override void ShowPage( Page page )
            {
                MainThread.InvokeOnMainThreadAsync( async () =>
                {
                    // Waiting one millisecond pushes the visibility change past the code currently
                    // running on the main thread.
                    await System.Threading.Tasks.Task.Delay(1);
                    page.IsVisible = true;
                } );
            }
        }

        /// <summary>
        /// Need to override the MoveAnimation to set the visibility to true before the animation starts and prevent the flicker effect.
        /// </summary>
        public class MoveAnimation : Mopups.Animations.MoveAnimation
        {
            public MoveAnimation() : base() { }

            public MoveAnimation( MoveAnimationOptions positionIn, MoveAnimationOptions positionOut ) : base( positionIn, positionOut ) { }

            /// <summary>
            /// Same deferred visibility as ScaleAnimation.ShowPage, used by the Top and Bottom
            /// anchors.
            /// </summary>
            protected override void ShowPage( Page page )
            {
                MainThread.InvokeOnMainThreadAsync( async () =>
                {
                    await System.Threading.Tasks.Task.Delay(1);
                    page.IsVisible = true;
                } );
            }
        }
    }
}
