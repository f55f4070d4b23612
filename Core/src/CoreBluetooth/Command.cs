using CORE;
using CoreBluetooth.Extensions;
using System;
using System.Text;

namespace CoreBluetooth {
    /// <summary>
    /// Builds ASCII command frames of the form "!" + opcode + address, an optional "#value", and a
    /// closing carriage return.
    /// </summary>
    public static class Command {

        #region READ INSTRUCTION !RIxxx<CR>
        /// <summary>
        /// Read value in Integer format - 8 bit (some information may be greater)
        /// </summary>
        /// <param name="adr">Address of an integer parameter memory</param>
        /// <returns></returns>        
        public static byte[] RI(string adr)
            => BuildCmd($"!RI{adr}\r");

        /// <summary>
        /// Read value in string format - 16 characters
        /// </summary>
        /// <param name="adr">Address of a string parameter memory</param>
        /// <returns></returns>        
        public static byte[] RS(string adr)
            => BuildCmd($"!RS{adr}\r");

        #endregion

        #region WRITE INSTRUCTION !WIxxx#iiiii<CR>
        /// <summary>
        /// Rewrite value in Integer format - 8 bit (some information may be greater)
        /// </summary>
        /// <param name="adr">Address of an integer parameter memory</param>
        /// <param name="val">New parameter value to be set</param>
        /// <returns></returns>        
        public static byte[] WI(string adr, int val)
            => BuildCmd($"!WI{adr}#{val.StringFormated(5)}\r");

        /// <summary>
        /// Rewrite value in string format - 16 characters
        /// </summary>
        /// <param name="adr">Address of a string parameter memory</param>
        /// <param name="val">New parameter value to be set</param>
        /// <returns></returns>        
        public static byte[] WS(string adr, string val)
           => BuildCmd($"!WS{adr}#{val.StringFormated(15)}\r");

        #endregion

        #region READ/WRITE Bit instruction !WBxxx<CR>!WBxxx#v<CR>
        /// <summary>
        /// Read value in Bit
        /// </summary>
        /// <param name="adr">Address</param>
        /// <returns></returns>
        public static byte[] RB(string adr)
            => BuildCmd($"!RB{adr}\r");

        /// <summary>
        /// Sends the reset command with no address.
        /// </summary>
        public static byte[] ResetPump() => BuildCmd("!RES\r");



        public static class FW  {

            public const string Adr = "000";

            /// <summary>
            /// Return pump code from fw code
            /// </summary>
            /// <param name="FWCode"></param>
            /// <returns></returns>
            public static EModel GetPumpModel(string FWCode) {
                // The pump model is the byte at index 5 of the firmware code; fewer than 6 bytes
                // throws.
                var dat = Encoding.UTF8.GetBytes(FWCode);
                var idx = (int)dat[5];
                return (EModel)idx;
            }
        }


        public static class RemoteControl {
            public const string Adr = "040";

           // MinMax Freq Max = 232 Hz, Set freq Max = 100
           // MinMax Freq Min = 75 Hz, Set freq Min = 0
            private const double PumpFreqMax = 232;
            private const double PumpFreqMin = 75;
            private const double SetFreqMax = 100;
            private const double SetFreqMin = 0;

            public const int Disable = 0x00;
            public const int Lock = 0x01;
            public const int Unlock = 0x02;
            public const int Constant = 0x10;
            public const int Proportional = 0x20;
            public const int Auto = 0x30;

            /// <summary>
            /// Maps a pump frequency to a 0..100 setting and returns -1 outside 75..232 Hz; for
            /// example 150 Hz gives (75 × 100 / 157) = 47.8, rounded to 48.
            /// </summary>
            public static int GetMinMaxSelector(int value) {
                if (value > PumpFreqMax) return -1;
                if (value < PumpFreqMin) return -1;
                var v = (value - PumpFreqMin) * SetFreqMax / (PumpFreqMax - PumpFreqMin);
                if (v > SetFreqMax) v = SetFreqMax;
                if (v < SetFreqMin) v = SetFreqMin;
                return (int)Math.Round(v);
            }

            /// <summary>
            /// Inverse of GetMinMaxSelector, clamped to 75..232 Hz; for example 48 gives 48 × 157 /
            /// 100 + 75 = 150.36, rounded to 150.
            /// </summary>
            public static int GetMinMax(int selector) {
                if (selector > SetFreqMax) return (int)PumpFreqMax;
                if (selector < SetFreqMin) return (int)PumpFreqMin;
                var v = selector * (PumpFreqMax - PumpFreqMin) / SetFreqMax + PumpFreqMin;
                if (v > PumpFreqMax) v = PumpFreqMax;
                if (v < PumpFreqMin) v = PumpFreqMin;
                  
                return (int)Math.Round(v);
            }

            /// <summary>
            /// Constant-mode codes are 0x10 plus the index, so index 2 gives 0x12.
            /// </summary>
            public static int GetConstant(int index) => Constant + index;

            public static int GetProportional(int index) => Proportional + index;
        }
        #endregion


        #region  Private Helpers
        /// <summary>
        /// Logs each command to the console before encoding it.
        /// </summary>
        static byte[] BuildCmd(string cmd) {
            Console.WriteLine($"W: {cmd}");
            return Encoding.ASCII.GetBytes(cmd);
        }
        #endregion
    }
}
