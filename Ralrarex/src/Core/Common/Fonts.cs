namespace Ralrarex.Common
{
    /// <summary>
    /// The library's own typefaces; FontManager.Get reads each from the asset file named after it
    /// ("Fonts/OpenSans-Bold.ttf" for OpenSans_Bold).
    /// </summary>
    public enum Fonts
    {
        OpenSans_Light,
        OpenSans_Regular,
        OpenSans_SemiBold,
        OpenSans_Bold
    }
}
