// Stand-in for Xamarin.Firebase.Iid's FirebaseInstanceId: the app's registration token, which the device gives.
namespace Firebase.Iid
{
    public partial class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token => Android.Device.FcmToken;
    }
}
