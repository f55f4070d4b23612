/*
 * Extension methods that style support-library alert dialogs. SetTitleWithFont works on the
 * builder before Create and swaps the default title for a padded TextView with a fixed font.
 * ShowWithTheme works on the created dialog: it shows it, sets its background and colours the
 * requested buttons blue.
 */
using System;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Utils;

namespace Droid.Extensions
{
    public static class AlertDialogExtensions
    {
        /// <summary>
        /// Shows the dialog before touching its window and buttons, since GetButton returns null
        /// until the dialog has been shown.
        /// </summary>
        public static void ShowWithTheme(this AlertDialog This, params int[] buttons)
        {
            This.Show();
            This.Window.SetBackgroundDrawableResource(Resource.Drawable.login_bg);

            // An empty buttons array sets the background but leaves every button's colour
            // unchanged.
            foreach (var button in buttons)
            {
                var b = This.GetButton(button);
                var color = ContextCompat.GetColor(This.Context, Resource.Color.blue).ToColor();
                b.SetTextColor(color);
            }
        }

        public static AlertDialog.Builder SetTitleWithFont(this AlertDialog.Builder This, Android.Content.Context context, String text)
        {
            // 22 dp: a 1.5 density screen gets a padding of 33 pixels.
            var ratio = context.Resources.DisplayMetrics.Density;
            var padding = (int)(ratio * 22);

            var title = new TextView(context);
            // Only the left and top edges are padded, so the title sits inset from the dialog
            // corner.
            title.SetPadding(padding, padding, 0, 0);
            title.Typeface = FontManager.Get(Ralrarex.Common.Fonts.OpenSans_Light);
            title.Text = text;
            // The size is in sp, so it follows the user's font scale, while the padding is
            // computed by hand from the density.
            title.SetTextSize(ComplexUnitType.Sp, 12);
            title.SetTextColor(new Color(94, 93, 99));

            This.SetCustomTitle(title);
            return This;
        }
    }
}
