/*
 * Supplies fixed texts for the device scanner flow: status labels, a scan prompt, a rename action
 * and progress messages for writing hardware, lot and serial data. Unlike the other screen text
 * classes, every property returns a hard-coded literal and does not read LanguageManager, so these
 * texts stay the same whatever language is selected.
 */
namespace Core.Screens
{
    public static class TDroidScanner
    {
        public static string Done => "Done";
        public static string Fail => "Fail";
        public static string SearchDevice => "Cerca Device";
        public static string Device => "Device:";
        public static string NotConnected => "Non connesso";
        public static string Disconnect => "Disconnetti";
        public static string ScanCode => "Leggi il codice";
        public static string Code => "Codice:";
        public static string NotScanned => "Non letto";
        public static string ChangeName => "Cambia nome";
        /// <summary>
        /// The 25 appears only in the message text; nothing in this class checks a length.
        /// </summary>
        public static string CodeLengthErr => "Code length mmust be 25!";
        public static string ChangingName => "Changing name";
        public static string Write => "Writing data";
        public static string WriteHW => "Writing hardware and revision";
        public static string WriteLotNo => "Writing lot number";
        public static string WriteSN => "Writing serial number";
    }
}
