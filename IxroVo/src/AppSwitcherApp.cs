/*
 * Hosts an app-switcher form as a page and exposes its launch and reset actions as page events.
 * The constructor binds a new AppSwitcherView to the Model instance, then relays the view's two
 * click events with the page as sender. The nested model keeps three two-way string properties.
 * Any change to any of them reruns one validation routine that sets IsValid, so bound UI can react
 * to whether the form is complete.
 */
using System;

using Microsoft.Maui.Controls;
using Mopups.Pages;
using Mopups.Services;

namespace IxroVo
{
    public class AppSwitcherApp : ContentPage
    {
        #region Events

        public event EventHandler LaunchAppClick;

        public event EventHandler ResetDataClick;

        #endregion

        #region Properties

        public AppSwitcherModel Model { get; } = new AppSwitcherModel();

        #endregion

        #region Constructors

        public AppSwitcherApp()
        {
            var appSwitcher = new AppSwitcherView
            {
                BindingContext = Model
            };

            // Re-raising swaps the sender from the view to this page and drops the view's event
            // args, so subscribers see only the page.
            appSwitcher.LaunchAppClick += ( s, e ) => LaunchAppClick?.Invoke( this, EventArgs.Empty );

            appSwitcher.ResetDataClick += ( s, e ) => ResetDataClick?.Invoke( this, EventArgs.Empty );

            Content = appSwitcher;
        }

        #endregion

        #region Nested Types

        public class AppSwitcherModel : BindableObject
        {
            /// <summary>
            /// Each change, whether from code or a two-way binding, triggers
            /// ValidationPropertyChanged, which casts the bindable to AppSwitcherModel before
            /// revalidating.
            /// </summary>
            public static BindableProperty AppIdProperty = BindableProperty.Create( nameof( AppId ), typeof( string ), typeof( AppSwitcherView ), defaultBindingMode: BindingMode.TwoWay, propertyChanged: ValidationPropertyChanged );

            public static BindableProperty ApiUrlProperty = BindableProperty.Create( nameof( ApiUrl ), typeof( string ), typeof( AppSwitcherView ), defaultBindingMode: BindingMode.TwoWay, propertyChanged: ValidationPropertyChanged );

            public static BindableProperty ApiKeyProperty = BindableProperty.Create( nameof( ApiKey ), typeof( string ), typeof( AppSwitcherView ), defaultBindingMode: BindingMode.TwoWay, propertyChanged: ValidationPropertyChanged );

            private bool _isValid = false;

            private static void ValidationPropertyChanged( BindableObject bindable, object oldValue, object newValue )
            {
                ( ( AppSwitcherModel ) bindable ).UpdateIsValid();
            }

            public AppSwitcherModel()
            {
                // Sets the initial state from the default values: with AppId unset the int parse
                // fails, so IsValid stays false and no change is raised.
                UpdateIsValid();
            }

            public string AppId
            {
                get { return ( string ) GetValue( AppIdProperty ); }
                set { SetValue( AppIdProperty, value ); }
            }

            public string ApiUrl
            {
                get { return ( string ) GetValue( ApiUrlProperty ); }
                set { SetValue( ApiUrlProperty, value ); }
            }

            public string ApiKey
            {
                get { return ( string ) GetValue( ApiKeyProperty ); }
                set { SetValue( ApiKeyProperty, value ); }
            }

            public bool IsValid
            {
                get
                {
                    return _isValid;
                }

                private set
                {
                    // Notifications fire only on an actual flip, so revalidating after every
                    // keystroke does not repeatedly notify bindings.
                    if ( _isValid != value )
                    {
                        OnPropertyChanging( nameof( IsValid ) );
                        _isValid = value;
                        OnPropertyChanged( nameof( IsValid ) );
                    }
                }
            }

            private void UpdateIsValid()
            {
                // Checks run in order and stop at the first failure: AppId "42" passes while "4.2"
                // fails, ApiUrl must be absolute so "api/v1" fails, and ApiKey must not be blank.
                if ( !int.TryParse( AppId, out int _ ) )
                {
                    IsValid = false;
                    return;
                }

                if ( !Uri.TryCreate( ApiUrl, UriKind.Absolute, out Uri uri ) )
                {
                    IsValid = false;
                    return;
                }

                if ( ApiKey.IsNullOrWhiteSpace() )
                {
                    IsValid = false;
                    return;
                }

                IsValid = true;
            }
        }

        #endregion
    }
}
