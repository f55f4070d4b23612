// Stand-in of Android.Graphics (Xamarin.Android): colours, typefaces, bitmaps and drawables as plain values
// (no pixels are drawn; images are kept by their resource id or file path so the screen can name them).
using System;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(int r, int g, int b) : this(255, r, g, b) { }
        public Color(int a, int r, int g, int b) { argb = (a & 255) << 24 | (r & 255) << 16 | (g & 255) << 8 | (b & 255); }
        public int ToArgb() => argb;
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static implicit operator int(Color color) => color.argb;
        public override string ToString() => "#" + ((uint)argb).ToString("X8");
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string name) { Name = name; }
        public string Name { get; }
        public static Typeface Default { get; } = new Typeface("default");
        public static Typeface CreateFromAsset(Content.Res.AssetManager assets, string path) => new Typeface(path);
        public override string ToString() => Name;
    }

    /// <summary>An image: the drawable it came from or the file it was read from.</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(string source) { Source = source; }
        internal string Source { get; }
        public override string ToString() => Source;
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Content.Res.Resources resources, int id) => new Bitmap(Phone.ResourceName(id));
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style { }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(string source) { Source = source; }
        internal string Source { get; }
        public override string ToString() => Source;
    }
}
