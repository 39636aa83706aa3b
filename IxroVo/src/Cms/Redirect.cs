using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Microsoft.Maui.Graphics;

namespace IxroVo.Cms
{
    /// <summary>
    /// A control that will redirect the application to a different page.
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.View" />
    public class Redirect : View
    {
        public static readonly BindableProperty PageGuidProperty = BindableProperty.Create( nameof( PageGuid ), typeof( Guid? ), typeof( Redirect ), null, BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets the page unique identifier.
        /// </summary>
        /// <value>
        /// The page unique identifier.
        /// </value>
        [TypeConverter( typeof( GuidConverter ) )]
        public Guid? PageGuid
        {
            get => ( Guid? ) GetValue( PageGuidProperty );
            set => SetValue( PageGuidProperty, value );
        }

        public static readonly BindableProperty QueryStringProperty = BindableProperty.Create( nameof( QueryString ), typeof( string ), typeof( Redirect ), null, BindingMode.TwoWay );

        /// <summary>
        /// Gets or sets the query string.
        /// </summary>
        /// <value>
        /// The query string.
        /// </value>
        public string QueryString
        {
            get => ( string ) GetValue( QueryStringProperty );
            set => SetValue( QueryStringProperty, value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the redirect has been sent.
        /// This must be internal because the renderer must access it.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the redirect has been sent; otherwise, <c>false</c>.
        /// </value>
        internal bool RedirectSent { get; set; }

        /// <summary>
        /// Called when a property is changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );
        }

        /// <summary>
        /// When overridden, allows application developers to customize
        /// behavior immediately after the Handler property changes.
        /// </summary>
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            // A non-null Handler means the view now has a platform view, which is the point at
            // which the redirect is allowed to fire.
            if ( Handler != null )
            {
                var pageView = this.GetRockPageView();

                if ( pageView != null )
                {
                    // Without a PageGuid nothing happens. RedirectSent limits this to one
                    // redirect, even when the handler is attached again.
                    if ( PageGuid.HasValue && !RedirectSent )
                    {
                        // The flag is set before calling Redirect, so a handler change caused by
                        // the navigation itself cannot send a second redirect.
                        RedirectSent = true;

                        pageView.Redirect( PageGuid.Value, QueryString );
                    }
                }
            }
        }
    }
}
