namespace Droid
{
    /// <summary>
    /// The app's typefaces as AppBootstrapperDroid registers them in the FontManager; the values are
    /// CORE.FontType's ids, so FontManager.Get(FontType.X) and Get((int)CustomFonts.X) give the same font.
    /// </summary>
    public enum CustomFonts
    {
        RobotoBold = CORE.FontType.RobotoBold,
        MyriadProCond = CORE.FontType.MyriadProCond,
        MyriadProBold = CORE.FontType.MyriadProBold,
        MyriadProRegular = CORE.FontType.MyriadProRegular,
        HelveticaneueltstdCn = CORE.FontType.HelveticaNeueLTStdCn,
        HelveticaneueltstdBdcn = CORE.FontType.HelveticaNeueLTStdBdCn,
        TstarProRegular = CORE.FontType.TSTARPRORegular,
        TstarProBold = CORE.FontType.TSTARPROBold,
        TstarProBMedium = CORE.FontType.TSTARPROMedium,
        TstarProHeadline = CORE.FontType.TSTARPROHeadline
    }
}

namespace Droid
{
    /// <summary>
    /// The pump screens' typefaces, read by FontManager.Get(Enum) from "Fonts/Jost-Medium.ttf" and so on.
    /// </summary>
    public enum TFont
    {
        GalanoGrotesqueBold,
        JostMedium,
        JostRegular
    }
}
