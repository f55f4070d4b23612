using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The app keeps its language, settings and services in static state, as on a phone: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    /// <summary>
    /// Settings, caches and downloads of the app go to a fresh folder for this test run.
    /// </summary>
    static class TestSetup
    {
        public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("APP_DATA_DIR", DataDir);
            Environment.SetEnvironmentVariable("HOME", DataDir);
        }
    }
}
