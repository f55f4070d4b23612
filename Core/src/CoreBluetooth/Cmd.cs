/*
 * Holds the fixed five-byte command frames sent to the device and the register numbers that those
 * frames and the answers refer to. Each accessor returns the same static array on every call
 * rather than a copy, so callers must not write into it. Frames that begin with Const.C's value
 * have the form C, 0x0A, one varying byte, 0x00. Frames that begin with Const.V's value carry
 * three register numbers. Every frame ends with Const.End, the byte that Answer also expects at
 * index 4.
 */
#pragma warning disable

namespace CoreBluetooth
{
    public static class Cmd
    {
        /// <summary>
        /// The five control frames match in their first, second, fourth and fifth bytes and differ
        /// only in the third.
        /// </summary>
        private static readonly byte[] _stopAllCmds    = new byte[] { 0x43, 0x0A, 0x53, 0x00, 0x23 };
        private static readonly byte[] _open           = new byte[] { 0x43, 0x0A, 0x4F, 0x00, 0x23 };
        private static readonly byte[] _close          = new byte[] { 0x43, 0x0A, 0x4A, 0x00, 0x23 };
        private static readonly byte[] _vibrate        = new byte[] { 0x43, 0x0A, 0x58, 0x00, 0x23 };
        private static readonly byte[] _emergency      = new byte[] { 0x43, 0x0A, 0x50, 0x00, 0x23 };
        /// <summary>
        /// Read frames carry three register numbers from TP; _readStatus asks for 6, 7 and 29,
        /// which are Main_In_Status.R1_All, Main_In_Status.R2_All and ACT_cover_percent.
        /// </summary>
        private static readonly byte[] _readStatus     = new byte[] { 0x56, 0x06, 0x07, 0x1D, 0x23 };
        private static readonly byte[] _readFirmwareVersion   = new byte[] { 0x56, 0x0F, 0x0E, 0x0D, 0x23 };
        /// <summary>
        /// The open and close action reads ask for 56 to 58 and 60 to 62, matching Low, Mid and
        /// High of TP.ACT1_TotalAll.OPEN and CLOSE.
        /// </summary>
        private static readonly byte[] _readActionsOpen    = new byte[] { 0x56, 0x38, 0x39, 0x3A, 0x23 };
        private static readonly byte[] _readActionsClose   = new byte[] { 0x56, 0x3C, 0x3D, 0x3E, 0x23 };


        public static byte[] StopAllCmds() { return _stopAllCmds; }
        public static byte[] Open() { return _open; }
        public static byte[] Close() { return _close; }
        public static byte[] Vibrate() { return _vibrate; }
        public static byte[] EmergencyStop() { return _emergency; }
        public static byte[] ReadStatus() { return _readStatus; }
        /// <summary>
        /// StopRead returns the Const.ACKOK array itself, the same array that Answer matches for an
        /// acknowledgment, not a frame of its own.
        /// </summary>
        public static byte[] StopRead() { return Const.ACKOK; }
        public static byte[] ReadFirmwareVersion() { return _readFirmwareVersion; }
        public static byte[] ReadActionsOpen() { return _readActionsOpen; }
        public static byte[] ReadActionsClose() { return _readActionsClose; }

        /// <summary>
        /// Register numbers on the device. Multi-byte values take consecutive numbers ordered from
        /// low to high, as ACT1_Total does with 16, 17 and 18. The registers named empty sit next
        /// to them, and no frame here asks for them.
        /// </summary>
        public static class TP
        {
            public const byte App_In_SENS = 28;
            public const byte ACT_cover_percent = 29;

            /// <summary>
            /// Low, Mid and High sit at 16 to 18 with empty at 19. ACT2_StartMotTot and
            /// ACT3_VibraTot repeat this layout at 20 to 23 and 24 to 27, leaving 28 and 29 for
            /// App_In_SENS and ACT_cover_percent.
            /// </summary>
            public static class ACT1_Total
            {
                public const byte Low = 16;
                public const byte Mid = 17;
                public const byte High = 18;
                public const byte empty = 19;
            }
            public static class ACT1_TotalAll
            {
                public static class CLOSE
                {
                    public const byte Low = 60;
                    public const byte Mid = 61;
                    public const byte High = 62;
                }

                public static class OPEN
                {
                    public const byte Low = 56;
                    public const byte Mid = 57;
                    public const byte High = 58;
                }
            }
            public static class ACT2_StartMotTot
            {
                public const byte Low = 20;
                public const byte Mid = 21;
                public const byte High = 22;
                public const byte empty = 23;
            }
            public static class ACT3_VibraTot
            {
                public const byte Low = 24;
                public const byte Mid = 25;
                public const byte High = 26;
                public const byte empty = 27;
            }
            public static class App_In_Status
            {
                public const byte R1_All = 10;
                public const byte R2_All = 11;
            }
            /// <summary>
            /// Firmware version bytes at 12 to 15; read frame _readFirmwareVersion asks for 15,
            /// 14 and 13.
            /// </summary>
            public static class FWR
            {
                public const byte build = 12;
                public const byte release = 13;
                public const byte minor = 14;
                public const byte major = 15;
            }
            /// <summary>
            /// HW and LotNo are ten consecutive registers each, at 30 to 39 and 40 to 49, and SN
            /// adds five more at 50 to 54, so together they fill 30 to 54 with no gaps.
            /// </summary>
            public static class HW
            {
                public const byte _1 = 30;
                public const byte _2 = 31;
                public const byte _3 = 32;
                public const byte _4 = 33;
                public const byte _5 = 34;
                public const byte _6 = 35;
                public const byte _7 = 36;
                public const byte _8 = 37;
                public const byte _9 = 38;
                public const byte _10 = 39;
            }
            public static class LotNo
            {
                public const byte _1 = 40;
                public const byte _2 = 41;
                public const byte _3 = 42;
                public const byte _4 = 43;
                public const byte _5 = 44;
                public const byte _6 = 45;
                public const byte _7 = 46;
                public const byte _8 = 47;
                public const byte _9 = 48;
                public const byte _10 = 49;
            }
            public static class Main_In_Status
            {
                public const byte R1_All = 6;
                public const byte R2_All = 7;
            }
            public static class Main_Out_Status
            {

                public const byte R1_All = 8;
                public const byte R2_All = 9;
            }
            /// <summary>
            /// Pointer_Byte covers 0 and 1 and Value_Byte covers 2 to 5, the numbers below
            /// Main_In_Status at 6 and 7 and Main_Out_Status at 8 and 9.
            /// </summary>
            public static class Pointer_Byte
            {
                public const byte LO = 0;
                public const byte HI = 1;
            }
            public static class SN
            {
                public const byte _1 = 50;
                public const byte _2 = 51;
                public const byte _3 = 52;
                public const byte _4 = 53;
                public const byte _5 = 54;
            }
            public static class Value_Byte
            {
                public const byte LO = 2;
                public const byte ML = 3;
                public const byte MH = 4;
                public const byte HI = 5;
            }
        }
    }
}
