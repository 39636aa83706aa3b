/*
 * Provides an attached CornerRadius property that keeps a RoundedCornerRoutingEffect on a View
 * exactly while its radius is above zero. Setting the value runs the change handler, which checks
 * whether such an effect is already in the view's Effects and then adds or removes one to match
 * the new radius.
 */
using System.Linq;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace IxroVo.UI.Effects
{
    public static class SimpleRoundedCornerEffect
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached( "SimpleRoundedCornerEffect.CornerRadius", typeof( double ), typeof( SimpleRoundedCornerEffect ), 0.0, BindingMode.OneWay, null, OnCornerRadiusPropertyChanged );

        public static double GetCornerRadius( BindableObject bindable )
        {
            return (double)bindable.GetValue( CornerRadiusProperty );
        }

        public static void SetCornerRadius( BindableObject bindable, double value )
        {
            bindable.SetValue( CornerRadiusProperty, value );
        }

        private static void OnCornerRadiusPropertyChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if ( !( bindable is View view ) )
                return;

            var hasAnyCornerRadius = HasAnyCornerRadius( bindable );

            var hadAnyCornerRadius = view.Effects.FirstOrDefault( e => e is RoundedCornerRoutingEffect ) != null;

            // For example, going from 0 to 8 adds the effect, 8 to 4 leaves it in place, and 4 to
            // 0 or to a negative value removes it. Checking the existing effects keeps a second
            // one from being added.
            if ( hasAnyCornerRadius && !hadAnyCornerRadius )
            {
                view.Effects.Add( new RoundedCornerRoutingEffect() );
            }

            else if ( !hasAnyCornerRadius && hadAnyCornerRadius )
            {
                view.Effects.Remove( view.Effects.FirstOrDefault( e => e is RoundedCornerRoutingEffect ) );
            }
        }

        static bool HasAnyCornerRadius( BindableObject bindable )
        {
            return
                GetCornerRadius( bindable ) > 0;
        }

        public class RoundedCornerRoutingEffect : RoutingEffect
        {
            public RoundedCornerRoutingEffect()
            {
            }
        }
    }
}
