// Stand-in of the device's user: starts the app on the phone stand-in and passes the user's commands to it, one
// per line from standard input or a file, printing the screen after each.
using System;
using System.IO;
using System.Reflection;
using Android;

namespace Host
{
    public static class Program
    {
        /// <summary>Host [path/to/Droid.dll] [commands-file]: the app defaults to Droid.dll beside the host.</summary>
        public static int Main(string[] args)
        {
            var appPath = args.Length > 0 && args[0].EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? args[0] : Path.Combine(AppContext.BaseDirectory, "Droid.dll");
            var commandsPath = args.Length > 0 && !args[0].EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? args[0] : args.Length > 1 ? args[1] : null;
            if (!File.Exists(appPath))
            {
                Console.Error.WriteLine($"No app at {appPath}. Usage: Host [path/to/Droid.dll] [commands-file]");
                return 2;
            }
            // The pump and the truck cover the user has nearby, advertising on the phone's Bluetooth.
            Devices.SimulatedDevices.Register();
            var app = Assembly.LoadFrom(Path.GetFullPath(appPath));
            var phone = Phone.Start(app);
            Console.WriteLine(phone.Screen());
            using var input = commandsPath != null ? new StreamReader(commandsPath) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Run(line));
            }
            return 0;
        }
    }
}
