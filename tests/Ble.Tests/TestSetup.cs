using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Devices;
using Xunit;

// The pump and the cover share one radio and the app's BLE classes keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ble.Tests
{
    static class TestSetup
    {
        [ModuleInitializer]
        internal static void Init()
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "ble-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("APP_DATA_DIR", dataDir);
            Environment.SetEnvironmentVariable("HOME", dataDir);
            SimulatedDevices.Register();
        }

        /// <summary>
        /// Waits until the condition holds; fails the test after the timeout.
        /// </summary>
        public static async Task Until(Func<bool> condition, string what, int timeoutMillis = 15000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMillis)
                    Assert.Fail("Timed out waiting for: " + what);
                await Task.Delay(20);
            }
        }
    }
}
