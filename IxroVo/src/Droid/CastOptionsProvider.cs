/*
 * Supplies the Cast framework's configuration on Android: a fixed receiver application ID, plus
 * media options that turn off the framework's own media session.
 */
using Android.Content;
using Android.Gms.Cast.Framework.Media;
using Android.Runtime;

namespace IxroVo.Droid
{
    /// <summary>
    /// The Register attribute gives the class a fixed Java name, so the Java side can find it by
    /// that name.
    /// </summary>
    [Register( "Rock/Mobile/Droid/CastOptionsProvider" )]
    public class CastOptionsProvider : Java.Lang.Object, Android.Gms.Cast.Framework.IOptionsProvider
    {
        public IList<Android.Gms.Cast.Framework.SessionProvider> GetAdditionalSessionProviders( Context appContext )
        {
            // Returning null adds no session providers beyond the default Cast one.
            return null;
        }

        public Android.Gms.Cast.Framework.CastOptions GetCastOptions( Context appContext )
        {
            var builder = new CastMediaOptions.Builder();
            builder.SetMediaSessionEnabled( false );

            return new Android.Gms.Cast.Framework.CastOptions.Builder()
                .SetReceiverApplicationId( "CC1AD845" )
                .SetCastMediaOptions( builder.Build() )
                .Build();
        }
    }
}
