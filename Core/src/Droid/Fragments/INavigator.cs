/*
 * Contract for pushing and popping support-library fragments during navigation.
 */
namespace Droid.Fragments
{
    using Android.Support.V4.App;

    public interface INavigator
    {
        void PushFragment(Fragment fragment);
        void PopFragment();
    }
}
