using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Splat;
using CORE;
using CORE.Storage;
using Ralrarex.Droid.Utils;

namespace Droid.Dialogs
{
    /// <summary>
    /// Full-screen dialog that shows the instruction image for the current language.
    /// </summary>
    public class InfoDialog : DialogFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A no-title full-screen theme makes the image cover the whole display.
            SetStyle(StyleNormal, global::Android.Resource.Style.ThemeBlackNoTitleBarFullscreen);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.dialog, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var img = view.FindViewById<ImageView>(Resource.Id.image_content);
            // Any language not listed falls back to the English image.
            switch (Settings.CurrentLanguage)
            {
                case THome.Lang.IT:
                    img.SetImageResource(Resource.Drawable.image_instructions_it);
                    break;
                case THome.Lang.DE:
                    img.SetImageResource(Resource.Drawable.image_instructions_de);
                    break;
                case THome.Lang.PL:
                    img.SetImageResource(Resource.Drawable.image_instructions_pl);
                    break;
                case THome.Lang.CZ:
                    img.SetImageResource(Resource.Drawable.image_instructions_cz);
                    break;
                case THome.Lang.FR:
                    img.SetImageResource(Resource.Drawable.image_instructions_fr);
                    break;
                case THome.Lang.ES:
                    img.SetImageResource(Resource.Drawable.image_instructions_es);
                    break;
                case THome.Lang.EN:
                default:
                    img.SetImageResource(Resource.Drawable.image_instructions_en);
                    break;
            }

            var btn = view.FindViewById<View>(Resource.Id.btn_close);
            // Dismisses the dialog when the close button is touched.
            btn.OnTouch(Dismiss);
        }
    }
}
