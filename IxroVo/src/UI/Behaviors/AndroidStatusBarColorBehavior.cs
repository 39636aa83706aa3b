using System.ComponentModel;

namespace IxroVo.UI.Behaviors
{
	/// <summary>
	/// NOTE: This requires Android Utilities to work properly.
	/// </summary>
	public class AndroidStatusBarColorBehavior : Behavior<NavigationPage>
	{
		/// <summary>
		/// Both fields stay null when the behavior is attached off Android, so every later use
		/// checks _platform first.
		/// </summary>
		private NavigationPage _navigationPage;
		private IAndroidPlatformUtils _platform;

		protected override void OnAttachedTo( NavigationPage navigationPage )
		{
			base.OnAttachedTo( navigationPage );

			// Get the current AndroidUtils instance.
			_platform = AndroidUtils.Current;

			// If the platform is null, we are not running on Android.
			if ( _platform == null )
			{
				// Without a platform nothing is subscribed, and detaching then skips the
				// unsubscribe for the same reason.
				return;
			}

			// Store references to the parent page and subscribe to the BarBackgroundColor property changed event.
			_navigationPage = navigationPage;
			_navigationPage.PropertyChanged += NavigationPage_PropertyChanged;

			// Update the status bar color.
			this.UpdateStatusBarColor();
		}

		protected override void OnDetachingFrom( NavigationPage bindable )
		{
			base.OnDetachingFrom( bindable );

			if ( _platform != null )
			{
				// Unsubscribing keeps the page from holding this behavior alive after it is
				// detached.
				_navigationPage.PropertyChanged -= NavigationPage_PropertyChanged;
			}
		}

		private void UpdateStatusBarColor()
		{
			// A null or default bar color would reset the status bar, so the existing status bar
			// color is kept instead.
			if ( _navigationPage.BarBackgroundColor is null || _navigationPage.BarBackgroundColor.IsDefault() )
			{
				return;
			}
			
			_platform?.SetStatusBarColor( _navigationPage.BarBackgroundColor );
		}

		/// <summary>
		/// Both cases below share one handler, so any other property change is ignored.
		/// </summary>
		private void NavigationPage_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if ( e.PropertyName == "BarBackgroundColor" )
			{
				UpdateStatusBarColor();
			}

			// Also update the status bar when the page changes.
			if ( e.PropertyName == "CurrentPage" )
			{
				UpdateStatusBarColor();
			}
		}
	}
}
