using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A three-cell layout container that allows the left content to be left
    /// aligned, the right content right aligned and the center content to be
    /// centered but regardless of the size of the left and right.
    /// </summary>
    /// <remarks>
    /// XAML sample
    /// <![CDATA[
    /// <ac:CenteredHeaderLayout>
    ///     <ac:CenteredHeaderLayout.LeftContent>
    ///         <ContentView>...</ContentView>
    ///     </ac:CenteredHeaderLayout.LeftContent>
    ///     <ac:CenteredHeaderLayout.CenterContent>
    ///         <ContentView>...</ContentView>
    ///     </ac:CenteredHeaderLayout.CenterContent>
    ///     <ac:CenteredHeaderLayout.RightContent>
    ///         <ContentView>...</ContentView>
    ///     </ac:CenteredHeaderLayout.RightContent>
    /// </ac:CenteredHeaderLayout>
    /// ]]>
    /// </remarks>
    class CenteredHeaderLayout : AbsoluteLayout
    {
        #region Fields

        /// <summary>
        /// The backing field for <see cref="LeftContent"/>.
        /// </summary>
        private View _leftContent;

        /// <summary>
        /// The backing field for <see cref="CenterContent"/>.
        /// </summary>
        private View _centerContent;

        /// <summary>
        /// The backing field for <see cref="RightContent"/>.
        /// </summary>
        private View _rightContent;

        #endregion

        #region Properties

        /// <summary>
        /// The content that will be displayed on the left side.
        /// This content will be left aligned.
        /// </summary>
        public View LeftContent
        {
            // Null is allowed for any of the three slots; a null slot is simply left out of the
            // layout.
            get => _leftContent;
            set
            {
                // The raise of PropertyChanging before the swap lets bound listeners see the old
                // view while it is still a child.
                OnPropertyChanging();

                // Replace existing content with new content.
                if ( _leftContent != null )
                {
                    // The old view is removed before the field is overwritten, otherwise it would
                    // be left orphaned in Children with no reference to remove it later.
                    Children.Remove( _leftContent );
                }

                _leftContent = value;

                if ( _leftContent != null )
                {
                    // The view is added here without bounds; its position is only assigned once
                    // ConfigureContent runs.
                    Children.Add( _leftContent );
                }

                if ( Parent != null )
                {
                    ConfigureContent();
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The content that will be displayed in the center.
        /// This content will be centered and the horizontal space will be
        /// defined by the <see cref="LeftContent"/> and <see cref="RightContent"/>
        /// properties.
        /// </summary>
        public View CenterContent
        {
            get => _centerContent;
            set
            {
                OnPropertyChanging();

                // Replace existing content with new content.
                if ( _centerContent != null )
                {
                    Children.Remove( _centerContent );
                }

                _centerContent = value;

                if ( _centerContent != null )
                {
                    Children.Add( _centerContent );
                }

                if ( Parent != null )
                {
                    ConfigureContent();
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The content that will be displayed on the right side.
        /// This content will be right aligned.
        /// </summary>
        public View RightContent
        {
            get => _rightContent;
            set
            {
                OnPropertyChanging();

                // Replace existing content with new content.
                if ( _rightContent != null )
                {
                    Children.Remove( _rightContent );
                }

                _rightContent = value;

                if ( _rightContent != null )
                {
                    Children.Add( _rightContent );
                }

                if ( Parent != null )
                {
                    ConfigureContent();
                }

                OnPropertyChanged();
            }
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            // Layout bounds are applied when the view gets a parent, and again whenever a content
            // slot is set while a parent is attached.
            base.OnParentSet();

            if ( Parent != null )
            {
                ConfigureContent();
            }
        }

        /// <summary>
        /// Configure the layout for the current content.
        /// </summary>
        private void ConfigureContent()
        {
            // Clearing first and re-adding keeps each view exactly once in Children, no matter how
            // many times the parent is set.
            Clear();

            if ( LeftContent != null )
            {
                LeftContent.HorizontalOptions = LayoutOptions.Start;
                // PositionProportional with X 0 and Y 0.5 pins the view to the left edge and
                // centres it vertically, while AutoSize keeps its natural size.
                SetLayoutBounds( ( IView ) LeftContent, new Rect( 0, 0.5, AutoSize, AutoSize ) );
                SetLayoutFlags( ( IView ) LeftContent, AbsoluteLayoutFlags.PositionProportional );
                Add( LeftContent );
            }

            if ( RightContent != null )
            {
                RightContent.HorizontalOptions = LayoutOptions.End;
                // X 1 on a proportional position puts the view's right edge on the container's
                // right edge, because the proportion also applies to the view's own width.
                SetLayoutBounds( ( IView ) RightContent, new Rect( 1, 0.5, AutoSize, AutoSize ) );
                SetLayoutFlags( ( IView ) RightContent, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional );
                Add( RightContent );
            }

            // Centre content is added last, so it is drawn above the sides if they overlap.
            if ( CenterContent != null )
            {
                // X 0.5 centres against the full container width, not the space left between the
                // sides, which is how the middle stays centred whatever the sides' widths are.
                SetLayoutBounds( ( IView ) CenterContent, new Rect( 0.5, 0.5, AutoSize, AutoSize ) );
                SetLayoutFlags( ( IView ) CenterContent, AbsoluteLayoutFlags.PositionProportional );
                Add( CenterContent );
            }
        }

        #endregion
    }
}
