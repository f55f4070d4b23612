/*
 * Asks for coarse and fine location permission at run time and reports the outcome through
 * PermisionRequested, which carries true only when both are granted. CheckPermision is the entry
 * point, and on a demo device its explanation dialog comes first. RequestLocationPermissions
 * answers at once when both permissions are already held. Otherwise it shows a rationale dialog or
 * goes to the system prompt, whose answer arrives in OnRequestPermissionsResult. Attach handlers
 * before calling CheckPermision, because the event can fire during that call.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Widget;
using Ralrarex.Droid.Utils;
using CoreBluetooth.Device;
using CORE;
using Droid.Extensions;
using System;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace Droid.Activitys
{
    [Activity(Label = "LocationActivity")]
    public class LocationActivity : BaseActivity
    {
        /// <summary>
        /// Tag sent with the system request and compared in OnRequestPermissionsResult, so that
        /// results of other requests made by this activity are not taken as the location answer.
        /// </summary>
        public const int MY_PERMISSIONS_REQUEST_LOCATION = 1234;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// When an exception is caught in the request or result path, it is logged and the event is
        /// not raised.
        /// </summary>
        public event Action<bool> PermisionRequested;

        /// <summary>
        /// On a demo device the dialog offers only OK, and pressing it starts the request.
        /// Elsewhere the request starts without a dialog.
        /// </summary>
        public void CheckPermision() {

            if (ConnexionState.Device.IsDemo)
            {
                var alertBuilder = new AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
                alertBuilder.SetTitleWithFont(this, TLocation.Location);
                alertBuilder.SetMessage(TLocation.PermissionsMsg);
                alertBuilder.SetPositiveButton(TAlert.Ok, (sender, e) =>
                {
                    RequestLocationPermissions();
                });

                var alert = alertBuilder.Create();
                alert.ShowWithTheme((int)DialogButtonType.Positive);
            }
            else {
                RequestLocationPermissions();
            }
        }

        /// <summary>
        /// first is true on the initial pass. It is false when re-entered from the rationale
        /// dialog's OK button, which skips the rationale check and goes straight to the system
        /// prompt, so the rationale is not shown twice in a row.
        /// </summary>
        private void RequestLocationPermissions(bool first=true) {
            try
            {
                // Both permissions must be held. Holding only one counts as not granted and leads
                // to a request for both.
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessCoarseLocation)
                               == Android.Content.PM.Permission.Granted && ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation)
                               == Android.Content.PM.Permission.Granted)
                {
                    PermisionRequested?.Invoke(true);
                }
                else
                {
                    if (first)
                    {
                        // Android asks for a rationale after the user has denied a permission
                        // without choosing not to be asked again. Either permission needing one is
                        // enough to show the dialog.
                        if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.AccessCoarseLocation) ||
                            ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.AccessFineLocation))
                        {
                            // Show an explanation to the user *asynchronously* -- don't block
                            // this thread waiting for the user's response! After the user
                            // sees the explanation, try again to request the permission.
                            var alertBuilder = new AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
                            alertBuilder.SetTitleWithFont(this, TLocation.Location);
                            alertBuilder.SetMessage(TLocation.PermissionsMsg);
                            alertBuilder.SetPositiveButton(TAlert.Ok, (sender, e) =>
                            {
                                if (first)
                                {
                                    RequestLocationPermissions(false);
                                }
                                else
                                {
                                    PermisionRequested?.Invoke(false);
                                }
                            });
                            // Cancel ends the flow with false without reaching the system prompt.
                            alertBuilder.SetNegativeButton(TAlert.Cancel, (sender, e) =>
                            {
                                PermisionRequested?.Invoke(false);
                            });

                            var alert = alertBuilder.Create();
                            alert.ShowWithTheme((int)DialogButtonType.Positive, (int)DialogButtonType.Negative);
                        }
                        else
                        {
                            // No explanation needed; request the permission
                            ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation },
                                               MY_PERMISSIONS_REQUEST_LOCATION);
                        }
                    }
                    else
                    {
                        // Second pass: the rationale has been shown, so the system prompt for both
                        // permissions follows.
                        ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation },
                                               MY_PERMISSIONS_REQUEST_LOCATION);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                DeviceLog.Log(ex);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            try
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

                // Results with another request code go only to the base class.
                if (requestCode == MY_PERMISSIONS_REQUEST_LOCATION)
                {
                    if (CheckPermissions(grantResults))
                    {
                        PermisionRequested?.Invoke(true);
                    }
                    else
                    {
                        PermisionRequested?.Invoke(false);
                    }
                }
            }
            catch (Exception ex)
            {
                DeviceLog.Log(ex);
            }
        }

        /// <summary>
        /// Returns true only if the array is non-empty and every entry is Granted, so [Granted,
        /// Denied] gives false. An empty array, which Android delivers when the permission dialog
        /// is interrupted, also gives false.
        /// </summary>
        private bool CheckPermissions(Permission[] list)
        {
            if (list == null || list.Length == 0) {
                return false;
            }

            foreach (var item in list)
            {
                if (item != Android.Content.PM.Permission.Granted) {
                    return false;
                }
            }

            return true;
        }
    }
}
