namespace Core
{
    /// <summary>
    /// The truck-cover screens' typefaces (Montserrat), registered by AppBootstrapper; their ids follow
    /// CustomFonts' 0..9 so both apps' fonts live in the one FontManager.
    /// </summary>
    public enum Fonts
    {
        Regular = 10,
        Bold = 11,
        GOTHAM_MEDIUM = 12
    }
}
