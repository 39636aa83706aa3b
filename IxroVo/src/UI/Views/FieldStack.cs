using System.Collections.ObjectModel;
using System;
using System.Linq;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System.Collections.Specialized;
using System.Collections.Generic;

using IxroVo.ExtensionMethods;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A simple stack layout container that will provide visual separation between
    /// each child item in the stack. This is meant to be combined with field controls
    /// and similar items to create a form like layout.
    /// </summary>
    [ContentProperty( nameof( Fields ) )]
    public class FieldStack : VerticalStackLayout
    {
        #region Bindable Properties

        /// <summary>
        /// Backing bindable property for <see cref="BorderColor"/>.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create( nameof( BorderColor ),
                typeof( Color ), typeof( FieldStack ),
                defaultValue: Color.FromArgb( "#c1c1c1" ), BindingMode.OneWay );

        /// <summary>
        /// Backing bindable property for <see cref="BorderWidth"/>.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create( nameof( BorderWidth ),
                typeof( double ), typeof( FieldStack ),
                defaultValue: 1.0, BindingMode.OneWay,
                validateValue: ( bindable, value ) => ( double ) value >= 0.0 );


        /// <summary>
        /// Backing bindable property for <see cref="CornerRadius"/>.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create( nameof( CornerRadius ),
                typeof( double ), typeof( FieldStack ),
                defaultValue: 4.0, BindingMode.OneWay,
                validateValue: ( bindable, value ) => ( double ) value >= 0.0 );

        #endregion

        #region Fields

        /// <summary>
        /// Contains all the fields that are interlaced to provide visual separation.
        /// </summary>
        protected ObservableCollection<View> _fields = new ObservableCollection<View>();

        #endregion

        #region Properties

        /// <summary>
        /// Contains all visual components to be shown in this layout.
        /// </summary>
        public IList<View> Fields => _fields;

        /// <summary>
        /// Gets or sets the border stroke color.
        /// </summary>
        public Color BorderColor
        {
            get => ( Color ) GetValue( BorderColorProperty );
            set => SetValue( BorderColorProperty, value );
        }

        /// <summary>
        /// Gets or sets the width of the border.
        /// </summary>
        public double BorderWidth
        {
            get => ( double ) GetValue( BorderWidthProperty );
            set => SetValue( BorderWidthProperty, value );
        }

        /// <summary>
        /// Gets or sets the corner radius of the overall shape.
        /// </summary>
        public double CornerRadius
        {
            get => ( double ) GetValue( CornerRadiusProperty );
            set => SetValue( CornerRadiusProperty, value );
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Create a new instance of <see cref="FieldStack"/>.
        /// </summary>
        public FieldStack()
        {
            this.AddCssClass( "form-field-stack" );
            // The "form-field-stack" class is added before the card styling is applied.
            this.StyleDefaultCard();

            _fields.CollectionChanged += Fields_CollectionChanged;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when a new field has been added and items need to be inserted
        /// with separators.
        /// </summary>
        /// <param name="sender">The collection that sent the notification.</param>
        /// <param name="e">The event arguments.</param>
        private void Fields_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Move is ignored, so reordering Fields does not reorder the children on screen.
            if ( e.Action == NotifyCollectionChangedAction.Move )
            {
                // We don't do any moves.
                return;
            }

            // Removed fields are taken out first, and new ones are then added at the end of
            // Children.
            if ( e.OldItems != null )
            {
                for ( var i = 0; i < e.OldItems.Count; i++ )
                {
                    Remove( ( View ) e.OldItems[i] );
                }
            }

            if ( e.NewItems != null )
            {
                for ( var i = 0; i < e.NewItems.Count; i++ )
                {
                    // Adding the stack to itself would create a cycle in the visual tree, so it is
                    // rejected.
                    if ( e.NewItems[i] == this )
                    {
                        throw new InvalidOperationException( "Can not add self to own child collection." );
                    }

                    Add( ( View ) e.NewItems[i] );
                }
            }

            // Remove any item from the childen that are also not in our
            // managed collection.
            foreach ( var item in this.Where( c => !Fields.Contains( c ) ).ToList() )
            {
                Remove( item );
            }

            // Create our top edge border.
            var topEdge = new BoxView
            {
                Color = Colors.Transparent
            };
            topEdge.SetBinding( VisualElement.HeightRequestProperty, new Binding( nameof( BorderWidth ), source: this ) );
            // The top edge is transparent and only reserves BorderWidth of space. It goes in at
            // index 0, which shifts each field i to index 2i + 1.
            Insert( 0, topEdge );

            // Create our line views divider.
            for ( var i = 0; i < Fields.Count - 1; i++ )
            {
                var lineView = new BoxView();

                lineView.SetBinding( BoxView.ColorProperty, new Binding( nameof( BorderColor ), source: this ) );
                lineView.SetBinding( VisualElement.HeightRequestProperty, new Binding( nameof( BorderWidth ), source: this ) );
                // A divider follows its field's visibility, so a hidden field leaves no stray line
                // behind it.
                lineView.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( Microsoft.Maui.Controls.View.IsVisible ), source: Fields[i] ) );

                // With the top edge at 0 and field i at 2i + 1, index 2i + 2 falls right after
                // that field. For example, with three fields the children run edge, f0, line, f1,
                // line, f2, and no line follows the last field.
                Insert( i * 2 + 2, lineView );
            }

            // Create our bottom edge border.
            var bottomEdge = new BoxView
            {
                Color = Colors.Transparent
            };
            bottomEdge.SetBinding( VisualElement.HeightRequestProperty, new Binding( nameof( BorderWidth ), source: this ) );
            Add( bottomEdge );
        }

        #endregion
    }
}
