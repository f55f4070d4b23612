using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.App;
using Android.Graphics;

namespace Ralrarex.Droid.Utils
{
    /// <summary>
    /// The library's Montserrat typefaces, read like Ralrarex.Common.Fonts from "Fonts/Montserrat-Bold.ttf" and so on.
    /// </summary>
    public enum Font
    {
        MontserratLight,
        MontserratRegular,
        MontserratBold
    }

    /// <summary>
    /// Typefaces read from the app's assets: the app registers its own under int ids; an enum font is read on
    /// first use from the asset file named after it.
    /// </summary>
    public static class FontManager
    {
        static readonly Dictionary<int, Typeface> _fonts = new Dictionary<int, Typeface>();
        static readonly Dictionary<Enum, Typeface> _namedFonts = new Dictionary<Enum, Typeface>();

        public static void AddFromAssets(int id, string path)
        {
            _fonts[id] = Typeface.CreateFromAsset(Application.Context.Assets, path);
        }

        public static void Add(int id, string path) => AddFromAssets(id, path);

        /// <summary>
        /// An id nobody registered gives the default typeface.
        /// </summary>
        public static Typeface Get(int id) => _fonts.TryGetValue(id, out var typeface) ? typeface : Typeface.Default;

        /// <summary>
        /// OpenSans_SemiBold is read from "Fonts/OpenSans-SemiBold.ttf", MontserratBold from "Fonts/Montserrat-Bold.ttf".
        /// </summary>
        public static Typeface Get(Enum font)
        {
            if (!_namedFonts.TryGetValue(font, out var typeface))
            {
                var name = font.ToString();
                var family = name.Contains('_') ? name.Replace('_', '-') : Regex.Replace(name, "(?<=[a-z])(?=[A-Z][a-z]*$)", "-");
                typeface = _namedFonts[font] = Typeface.CreateFromAsset(Application.Context.Assets, $"Fonts/{family}.ttf");
            }
            return typeface;
        }
    }
}
