/*
 * Gives the Google Cast framework its options: a fixed receiver application ID and no additional
 * session providers.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Gms.Cast.Framework;
using Android.Runtime;

namespace IxroVo.Droid
{
    /// <summary>
    /// The registered Java name lets the Cast framework find and create this class.
    /// </summary>
    [Register("Rock/Mobile/Droid/CastOptionsProvider")]
    public class CastOptionsProvider : Java.Lang.Object, IOptionsProvider
    {
        public IList<SessionProvider> GetAdditionalSessionProviders(Context appContext)
        {
            return null;
        }

        public CastOptions GetCastOptions(Context appContext)
        {
            var builder = new CastOptions.Builder();
            builder.SetReceiverApplicationId("CC1AD845");
            return builder.Build();
        }
    }
}
