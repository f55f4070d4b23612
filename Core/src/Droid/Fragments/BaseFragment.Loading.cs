/*
 * Hides the activity's loading view through the shared Loading helper.
 */
namespace Droid.Fragments
{
    public abstract partial class BaseFragment
    {
        public void HideLoading() => Loading.HideLoadingView(Activity);
    }
}
