/*
 * Command error codes kept as strings, so any comparison is textual, not numeric.
 */
namespace CoreBluetooth
{
    public static class CmdError
    {
        public const string None = "000";

        public const string NotFound = "404";
        public const string FormatError = "999";

        public const string Err = "1";
    }
}
