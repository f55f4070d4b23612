/*
 * Tests a BlePumpDevice against the simulated pump. Connected() reuses the device that
 * ConnexionState holds if it wraps that pump; otherwise it builds a new one and switches to it. It
 * then starts a connect when needed and polls Ready through TestSetup.Until. Each test sends a
 * command and checks both the simulated pump's own state and what the device's Listener reads
 * back. The pump and ConnexionState are shared between tests, so a test puts back whatever it
 * changes on the pump.
 */
using System.Threading.Tasks;
using CORE;
using CoreBluetooth;
using CoreBluetooth.Device;
using Devices;
using Xunit;
using static Ble.Tests.TestSetup;

namespace Ble.Tests
{
    public class PumpTests
    {
        static SimulatedPump Pump => SimulatedDevices.Pump;

        /// <summary>
        /// All four must hold: a device that is connected but still loading, or has no value
        /// handler yet, is not ready.
        /// </summary>
        static bool Ready(BlePumpDevice device) =>
            device.Info.IsConnected && device.IsStarted && !device.Listener.LoadingState.Current && device.ValueHandlers.Count > 0;

        /// <summary>
        /// The pump ConnexionState holds, connected, with its values read and notifications on.
        /// </summary>
        static async Task<BlePumpDevice> Connected()
        {
            // The pattern test also covers a null or non-pump device, and a pump device bound to
            // some other pump is replaced.
            if (!(ConnexionState.Device is BlePumpDevice device) || device.Device != Pump)
            {
                device = new BlePumpDevice(Pump);
                await ConnexionState.ChangeDevice(device);
            }
            if (!device.Info.IsConnected)
                _ = device.Connect();
            await Until(() => Ready(device), "the pump connected");
            return device;
        }

        [Fact]
        public async Task SetNameRenamesThePumpAndReconnects()
        {
            var device = await Connected();
            // Flips between two names, so the rename changes the name whatever an earlier run left
            // on the pump.
            var name = Pump.Name == "Boiler room" ? "Pump 4F2A" : "Boiler room";

            // the pump refuses an empty name
            Assert.False(await device.SetName(""));
            // A refused rename must leave the device connected and ready.
            Assert.True(Ready(device));

            Assert.True(await device.SetName(name));

            Assert.Equal(name, Pump.Name);
            await Until(() => device.Listener.Name.Current == name && Ready(device), "the new name read back");
        }

        [Fact]
        public async Task AnUnknownRegisterIsReported()
        {
            var device = await Connected();
            // Cleared first so that the wait below cannot match a message left over from an
            // earlier test.
            device.Listener.ErrorMessage.Update(null);
            // Without register "040" the pump cannot answer the mode command. The finally block
            // adds it back so later tests see the full pump.
            Pump.Registers.Remove("040");
            try
            {
                await device.SetModeAutomatic();
                await Until(() => device.Listener.ErrorMessage.Current == TPump.NoAddr, "the 404 answer reported");
            }
            finally
            {
                Pump.Registers.Add("040");
            }
        }
    }
}
