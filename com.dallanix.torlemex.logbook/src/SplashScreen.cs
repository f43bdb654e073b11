/*
 * Launcher activity that shows the SplashScreen layout while MvvmCross setup runs; NoHistory drops
 * it from the back stack afterwards.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using MvvmCross.Droid.Views;

namespace com.dallanix.torlemex.logbook
{
    [Activity(Label = "TorleMex", MainLauncher = true, Icon = "@drawable/rtappicon", NoHistory = true)]
    public class SplashScreen : MvxSplashScreenActivity
    {
        public SplashScreen() : base(Resource.Layout.SplashScreen)
        {
        }
    }
}
