using System;

namespace CORE
{
    /// <summary>
    /// Error log of the device: each exception is written to the standard error stream.
    /// </summary>
    public static class DeviceLog
    {
        public static void Log(Exception ex)
        {
            Console.Error.WriteLine($"[{DateTime.Now:HH:mm:ss}] {ex}");
        }
    }
}
