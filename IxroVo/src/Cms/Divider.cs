/*
 * A BoxView that always gets the "divider" class when its parent is set, plus one thickness class
 * picked by the Thickness string. The value "default" and any unmatched value add only the base
 * class.
 */
using Microsoft.Maui.Controls;

namespace IxroVo.Cms
{
    /// <summary>
    /// Divider like on https://material.io/guidelines/components/dividers.html
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.BoxView" />
    public class Divider : BoxView
    {
        public string Thickness
        {
            get => ( string ) GetValue( ThicknessProperty );
            set => SetValue( ThicknessProperty, value );
        }

        public static readonly BindableProperty ThicknessProperty
            = BindableProperty.Create( "Type", typeof( string ), typeof( Divider ), "default", BindingMode.TwoWay );

        protected override void OnParentSet()
        {
            base.OnParentSet();

            this.AddCssClass( "divider" );

            // Matching is exact and case-sensitive, so "thick" adds no thickness class.
            switch ( Thickness )
            {
                case "Thick":
                    this.AddCssClass( "divider-thick" );
                    break;
                case "Thicker":
                    this.AddCssClass( "divider-thicker" );
                    break;
                case "Thickest":
                    this.AddCssClass( "divider-thickest" );
                    break;
            }
        }
    }
}
