/*
 * Accepts broadcasts and ignores them, since OnReceive has an empty body.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Provider;
using Android.Telephony;

namespace evroren.smartsms
{
    public class Calls : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
        }
    }
}
