using Android.Support.V7.App;
using Android.Widget;
using System;
using Android.Content;
using AndroidHUD;

namespace Droid.Dialogs
{
    /// <summary>
    /// A progress overlay backed by AndHUD; the dialog and bar fields are never assigned.
    /// </summary>
    public class ProgressLoading
    {
        private readonly AlertDialog _dialog;

        private ProgressBar _progressBar;

        private readonly Context _cntx;

        /// <summary>
        /// The getter reads the unassigned progress bar, so only the setter is usable.
        /// </summary>
        public int Progress
        {
            get => _progressBar.Progress;
            set
            {
                AndHUD.Shared.Show(_cntx, null, value);
                // Reaching exactly 100 closes the overlay; values past 100 leave it open.
                if (value == 100)
                    AndHUD.Shared.Dismiss(_cntx);
            }
        }

        public ProgressLoading(Context cntx)
        {
            _cntx = cntx;
        }

        public void Show()
        {
            AndHUD.Shared.Show(_cntx, null, 0);
        }

        public void Hide()
        {
            AndHUD.Shared.Dismiss(_cntx);
        }
    }
}

namespace Droid
{
    /// <summary>
    /// The screens' loader: a ProgressLoading over the activity.
    /// </summary>
    public static class Loading
    {
        public static void ShowLoadingView(Android.App.Activity activity) => new Dialogs.ProgressLoading(activity).Show();

        public static void HideLoadingView(Android.App.Activity activity) => new Dialogs.ProgressLoading(activity).Hide();
    }
}
