using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Droid.Fragments
{
    /// <summary>
    /// Shows one tutorial image whose drawable id is passed through the fragment arguments.
    /// </summary>
    public class TutorialFragment : BaseFragment
    {
        private const string ResourceId = "tutorial_fragment_resource_id";

        private ImageView Image {get; set;}

        public TutorialFragment()
        {
        }

        /// <summary>
        /// Use this factory; the id is kept in the Bundle so it survives fragment recreation.
        /// </summary>
        public static TutorialFragment CreateFragment(int imgId)
        {
            var frag = new TutorialFragment();
            var args = new Bundle();
            args.PutInt(ResourceId, imgId);
            frag.Arguments = args;
            return frag;
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.tutorial_fragment, container, false);
        }

        public override void SetupUserInterface()
        {
            base.SetupUserInterface();

            // A missing argument reads as 0.
            var resourceId = Arguments.GetInt(ResourceId );
            Image.SetImageResource(resourceId);
        }

        protected override void InjectViews()
        {
            Image = FindViewById<ImageView>(Resource.Id.image);
        }
    }
}
