/*
 * Opens the Android Bluetooth settings screen; NewTask is needed because the activity is started
 * from the application context rather than from an activity.
 */
using Android.Content;

namespace CoreBluetooth
{
    public static class Utils
    {
        public static void OpenOrEnableBleSettings()
        {
            var intent = new Intent("android.settings.BLUETOOTH_SETTINGS");
            intent.SetFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

    }
}
