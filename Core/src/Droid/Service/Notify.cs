/*
 * Shows the progress of an update as a single system notification. Start builds the notification
 * at 0 of 100 and posts it. Update re-posts it with a new progress value. Done or Error swap the
 * text, remove the bar and clear the manager, which ends the session. Update, Done and Error do
 * nothing before Start, and also after the session has ended. After Done or Error, a new Start
 * builds a fresh notification. Every method logs exceptions through Core.AppBootstrapper.LogEx
 * instead of rethrowing.
 */
using Android.App;
using Android.Graphics;
using Android.OS;

namespace Droid.Service
{
    using Core;
    using Core.Screens;
    using CoreBluetooth.Interfaces;

    using Droid;

    public class Notify : INotify
    {
        /// <summary>
        /// Every post uses this ID, so each one replaces the shown notification instead of adding
        /// another.
        /// </summary>
        private const int notificationID = 0;

        private Notification.Builder _notificationBuilder;
        private NotificationManager _notificationManager;
        public void Start()
        {
            try
            {
                // A session already in progress is left as is. Done and Error null the manager, so
                // a later Start passes this check and rebuilds.
                if (_notificationBuilder != null && _notificationManager != null) return;
                
                _notificationBuilder = new Notification.Builder(Application.Context)
                                       .SetContentTitle("Telranex")
                                       .SetContentText(TUpdate.UpdateInProgress)
                                       .SetProgress(100, 0, false)
                                       .SetSmallIcon(Resource.Mipmap.notification)
                                       .SetLargeIcon(BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.ic_launcher));

                // Supported in Android 5.0
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    // Equals the value of Notification.CategoryProgress.
                    _notificationBuilder.SetCategory("progress");
                }

                _notificationManager = Application.Context.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager;
                _notificationManager.Notify(notificationID, _notificationBuilder.Build());
            }
            catch (System.Exception e)
            {
                Core.AppBootstrapper.LogEx(e);
            }
        }

        public void Update(int progress)
        {
            try
            {
            if (_notificationBuilder == null || _notificationManager == null) return;

            // The bar is out of 100; for example, 40 draws it 40% full.
            _notificationBuilder.SetProgress(100, progress, false);
            _notificationManager.Notify(notificationID, _notificationBuilder.Build());
        }
            catch (System.Exception e)
            {
                Core.AppBootstrapper.LogEx(e);
            }
        }

        public void Done()
        {
            try
            {
            if (_notificationBuilder == null || _notificationManager == null) return;

            // A maximum of 0 removes the progress bar from the notification.
            _notificationBuilder.SetContentText(TUpdate.UpdateCompleted).SetProgress(0, 0, false);
            _notificationManager.Notify(notificationID, _notificationBuilder.Build());

            // Ends the session, so further Update, Done or Error calls are ignored until Start
            // runs again.
            _notificationManager = null;
        }
            catch (System.Exception e)
            {
                Core.AppBootstrapper.LogEx(e);
            }
        }

        public void Error()
        {
            try
            {
            if (_notificationBuilder == null || _notificationManager == null) return;

            // Also replaces the large icon with the grey launcher image.
            _notificationBuilder.SetContentText(TUpdate.UpdateFaild).SetProgress(0, 0, false).SetLargeIcon(BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.ic_launcher_gray));
            _notificationManager.Notify(notificationID, _notificationBuilder.Build());

            _notificationManager = null;
        }
            catch (System.Exception e)
            {
                Core.AppBootstrapper.LogEx(e);
            }
        }
    }
}
