using System;
using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Cms
{
    /// <summary>
    /// Class LogoutParameters.
    /// </summary>
    /// <seealso cref="Microsoft.Maui.Controls.BindableObject" />
    /// <seealso cref="Microsoft.Maui.Controls.Xaml.IMarkupExtension" />
    /// <seealso cref="Microsoft.Maui.Controls.Xaml.IMarkupExtension{IxroVo.Cms.LogoutParameters}" />
    public class LogoutParameters : BindableObject, IMarkupExtension<LogoutParameters>
    {
        #region Bindable Properties

        /// <summary>
        /// The reload page property.
        /// </summary>
        public static readonly BindableProperty ReloadPageProperty =
            BindableProperty.Create( nameof( ReloadPage ), typeof( bool ), typeof( LogoutParameters ), default( bool ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="LogoutParameters"/> is reload page.
        /// </summary>
        /// <value><c>true</c> if reload page; otherwise, <c>false</c>.</value>
        public bool ReloadPage
        {
            // Defaults to false, so the current page is not reloaded unless a page sets this to
            // true.
            get { return ( bool ) GetValue( ReloadPageProperty ); }
            set { SetValue( ReloadPageProperty, value ); }
        }

        /// <summary>
        /// The page unique identifier property.
        /// </summary>
        public static readonly BindableProperty PageGuidProperty =
            BindableProperty.Create( nameof( PageGuid ), typeof( Guid? ), typeof( LogoutParameters ), default( Guid? ), BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the Guid of the page that should be shown after logging out.
        /// </summary>
        /// <value>The page unique identifier.</value>
        [TypeConverter( typeof( Utilities.NullableGuidTypeConverter ) )]
        public Guid? PageGuid
        {
            // Defaults to null, meaning no page was given to show after logging out. The type
            // converter lets XAML supply the Guid as text.
            get { return ( Guid? ) GetValue( PageGuidProperty ); }
            set { SetValue( PageGuidProperty, value ); }
        }

        #region IMarkupExtension<LogoutParameters>

        /// <summary>
        /// Returns an <see cref="LogoutParameters"/>.
        /// </summary>
        /// <param name="serviceProvider">An <see cref="IServiceProvider" /> instance that can be used to retrive another service.</param>
        /// <returns>An <see cref="LogoutParameters"/> object (or an object that the assigned property can accept).</returns>
        public LogoutParameters ProvideValue( IServiceProvider serviceProvider )
        {
            // Returns the same instance, so both the attribute values and any nested Parameters
            // entries reach the command unchanged.
            return this;
        }

        /// <summary>
        /// Gets the parameters provided via nested element notation.
        /// </summary>
        /// <value>The parameters.</value>
        public List<Parameter> Parameters { get; } = new List<Parameter>();

        /// <summary>
        /// Explicit non-generic implementation used by the XAML loader; it forwards so both paths
        /// return this same object.
        /// </summary>
        object IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ( this as IMarkupExtension<LogoutParameters> ).ProvideValue( serviceProvider );
        }

        #endregion

        #endregion
    }
}
