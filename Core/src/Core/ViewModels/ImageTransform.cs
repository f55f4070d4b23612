/*
 * Image transform choices; None is zero and so the default.
 */
namespace CORE.ViewModels
{
    public enum ImageTransform
    {
        None,
        RoundCorner,
        Circle
    }
}
