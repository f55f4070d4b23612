/*
 * Shared protocol constants: timeout and interval values, the fixed answer length and end byte,
 * lead bytes, single-byte control values, and the three fixed reply frames that Answer matches.
 */
namespace CoreBluetooth
{
    public static class Const
    {
        public const int BtTimeout = 15000;
        public const int OTABegin = 3000;
        public const int OTATimeout = 15000;
        /// <summary>
        /// Evaluates to 300000, twenty times BtTimeout.
        /// </summary>
        public const int ManagerTimeout = 5 * 60 * 1000;
        public const int ScanTimeout = 20000;

        public const int RenameTimeout = 15000;

        public const int BootloaderTimeout = 15000;
        public const int TimeOut = 5000;
        public const int SendInterval = 90;
        /// <summary>
        /// Answer accepts a data frame only when its length equals this value and the byte at index
        /// 4 equals End.
        /// </summary>
        public const int AnswerLenght = 5;
        public const byte End = 0x23;
        public const byte V = 0x56;
        public const byte R = 0x52;
        public const byte C = 0x43;
        public const byte L = 0x4C;
        public const byte M = 0x4D;

        public static class Control
        {
#pragma warning disable
            public static byte[] AppMode = new byte[] { 0x00 };
            public static byte[] Bootloader = new byte[] { 0x01 };
            public static byte[] Rename = new byte[] { 0x02 };
#pragma warning restore


        }

        public static class OTA
        {
            /// <summary>
            /// OTA.Control.AppMode is 0x03 while the outer Control.AppMode is 0x00, so the two
            /// Control classes are not interchangeable.
            /// </summary>
            public static class Control
            {
#pragma warning disable
                public static byte[] Update = new byte[] { 0x00 };
                public static byte[] AppMode = new byte[] { 0x03 };
#pragma warning restore
            }
        }

        public static byte[] ACKOK = new byte[] { 0x41, 0x43, 0x4B, 0x4F, 0x4B };
        public static byte[] ERROR = new byte[] { 0x45, 0x52, 0x52, 0x4F, 0x52 };
        public static byte[] FAULT = new byte[] { 0x46, 0x41, 0x55, 0x4C, 0x54 };
    }
}
