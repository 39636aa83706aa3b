/*
 * Extends the CommunityToolkit expander with four bindable properties for expand and collapse
 * animation length and easing. They default to 250 and Linear and bind one way. Nothing in this
 * class reads them.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace IxroVo.Cms
{
    /// <summary>
    /// Marks Content as the content property, so a child element written inside the expander in
    /// XAML is assigned to Content.
    /// </summary>
    [ContentProperty( "Content" )]
    public class Expander : CommunityToolkit.Maui.Views.Expander
    {
        public uint ExpandAnimationLength
        {
            get => ( uint ) GetValue( ExpandAnimationLengthProperty );
            set => SetValue( ExpandAnimationLengthProperty, value );
        }

        public uint CollapseAnimationLength
        {
            get => ( uint ) GetValue( CollapseAnimationLengthProperty );
            set => SetValue( CollapseAnimationLengthProperty, value );
        }

        public Easing ExpandAnimationEasing
        {
            get => ( Easing ) GetValue( ExpandAnimationEasingProperty );
            set => SetValue( ExpandAnimationEasingProperty, value );
        }

        public Easing CollapseAnimationEasing
        {
            get => ( Easing ) GetValue( CollapseAnimationEasingProperty );
            set => SetValue( CollapseAnimationEasingProperty, value );
        }

        /// <summary>
        /// The default is written as 250u because the getter casts the stored value to uint.
        /// </summary>
        public static BindableProperty ExpandAnimationLengthProperty
            = BindableProperty.Create( "ExpandAnimationLength", typeof( uint ), typeof( Expander ), 250u, BindingMode.OneWay );

        public static BindableProperty CollapseAnimationLengthProperty
            = BindableProperty.Create( "CollapseAnimationLength", typeof( uint ), typeof( Expander ), 250u, BindingMode.OneWay );

        public static BindableProperty ExpandAnimationEasingProperty
            = BindableProperty.Create( "ExpandAnimationEasing", typeof( Easing ), typeof( Expander ), Easing.Linear, BindingMode.OneWay );

        public static BindableProperty CollapseAnimationEasingProperty
            = BindableProperty.Create( "CollapseAnimationEasing", typeof( Easing ), typeof( Expander ), Easing.Linear, BindingMode.OneWay );

        public Expander()
        {
        }
    }
}
