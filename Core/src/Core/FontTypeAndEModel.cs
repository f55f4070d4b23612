/*
 * Holds integer font identifiers, which are passed to FontManager.Get elsewhere, and the EModel
 * enumeration, where None sits at -1, outside the zero-based model values.
 */
using CoreBluetooth.Device;

namespace CORE
{
    public static class FontType
    {
        public const int RobotoBold = 0;

        public const int MyriadProCond = 1;
        public const int MyriadProBold = 2;
        public const int MyriadProRegular = 3;

        public const int HelveticaNeueLTStdCn = 4;
        public const int HelveticaNeueLTStdBdCn = 5;

        public const int TSTARPRORegular = 6;
        public const int TSTARPROBold = 7;
        public const int TSTARPROMedium = 8;
        public const int TSTARPROHeadline = 9;
    }

    public enum EModel
    {
        None = -1,
        ES60HL = 0,
        ES70HL = 1,
        ES40HL = 2,
    }
}
