using System;
using System.IO;
using Android.Content;
using Android.Util;
using Galvorio.Agconnect.Config;
using Galvorio.Hms.Push;

namespace Brilenor.Ems.Mobile.Droid
{
    public class HmsLazyInputStream : LazyInputStream
    {
        public HmsLazyInputStream(Context context) : base(context)
        {
        }

        /// <summary>
        /// Supplies agconnect-services.json from the app assets to the Galvorio config reader; gives
        /// null instead of throwing when it cannot be opened.
        /// </summary>
        public override Stream Get(Context context)
        {
            try
            {
                return context.Assets.Open("agconnect-services.json");
            }
            catch (System.Exception e)
            {
                Log.Error(e.ToString(), "Can't open agconnect file");
                return null;
            }
        }
    }
}
