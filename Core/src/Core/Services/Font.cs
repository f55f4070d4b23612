namespace Core.Services
{
    /// <summary>
    /// The cover home's typefaces, read by FontManager from the asset named after each.
    /// </summary>
    public enum Font
    {
        Medium
    }
}
