// Stand-in of the Bluetooth devices around the phone: one circulating pump and one truck cover,
// put in range of the simulated radio (Plugin.BLE replacement in stubs/Packages).
using System;
using Plugin.BLE.Simulation;

namespace Devices
{
    public static class SimulatedDevices
    {
        public static SimulatedPump Pump { get; private set; }

        public static SimulatedCover Cover { get; private set; }

        /// <summary>
        /// Puts a new pump and a new cover in range, unless the ones registered before are there.
        /// </summary>
        public static void Register()
        {
            var adapter = SimulatedBluetoothLE.Instance.Adapter;
            lock (adapter)
            {
                if (Pump != null)
                    return;
                Pump = new SimulatedPump(Guid.Parse("7a1c0000-0000-4000-8000-00000000a001"), "Pump 4F2A");
                Cover = new SimulatedCover(Guid.Parse("7a1c0000-0000-4000-8000-00000000c001"), "CR-7K2Q9");
                adapter.Register(Pump);
                adapter.Register(Cover);
            }
        }
    }
}
