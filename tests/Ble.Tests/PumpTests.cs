using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using CORE;
using CoreBluetooth;
using CoreBluetooth.Device;
using Devices;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using ReactiveUI;
using Xunit;
using static Ble.Tests.TestSetup;

namespace Ble.Tests
{
    public class PumpTests
    {
        static SimulatedPump Pump => SimulatedDevices.Pump;

        static bool Ready(BlePumpDevice device) =>
            device.Info.IsConnected && device.IsStarted && !device.Listener.LoadingState.Current && device.ValueHandlers.Count > 0;

        /// <summary>
        /// The pump ConnexionState holds, connected, with its values read and notifications on.
        /// </summary>
        static async Task<BlePumpDevice> Connected()
        {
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
        public async Task ScannerFindsThePumpAndConnectBringsItsValues()
        {
            // The simulated radio advertises as soon as the scan starts, so the scanner's
            // subscription must be in place by then rather than scheduled on the task pool.
            var taskpool = RxApp.TaskpoolScheduler;
            RxApp.TaskpoolScheduler = ImmediateScheduler.Instance;
            IDevice advertised;
            try
            {
                var scanner = new BleScanner();
                var found = scanner.WhenDeviceFound.Where(d => d.Item2 == Pump.Name).Select(d => d.Item1).FirstAsync().ToTask();
                scanner.Start(null);
                advertised = await found.WaitAsync(TimeSpan.FromSeconds(10));
                scanner.Stop();
            }
            finally
            {
                RxApp.TaskpoolScheduler = taskpool;
            }

            var device = new BlePumpDevice(advertised);
            await ConnexionState.ChangeDevice(device);
            Assert.True(await device.Connect());

            var listener = ConnexionState.Listener;
            Assert.Equal(Pump.Name, listener.Name.Current);
            Assert.Equal($"100 {THome.W}", listener.Power.Current);
            Assert.Equal($"2400 {THome.Rpm}", listener.Rotation.Current);
            Assert.Equal(1600, device.Info.Flow.ToLH(), 1);
            Assert.Equal(3.5, device.Info.Head.ToMCA(), 1);
            Assert.Equal("25h 1m 1s", listener.WorkTime.Current);
            Assert.Equal($"1.5 {THome.kWh}", listener.Energy.Current);
            Assert.Equal(("7", "3", "1", "2", "0"), (listener.Shutdowns.Current, listener.RotorBlocks.Current, listener.StepLosses.Current, listener.UnderVolt.Current, listener.OverVolt.Current));
            Assert.Equal((EModel.ES70HL, "Pump 70", "SN20190412"), (listener.Model.Current, listener.ModelName.Current, listener.SerialCode.Current));
            Assert.Equal((PumpModeChartType)Pump.Mode, listener.Mode.Current);
            Assert.Equal(Command.RemoteControl.GetMinMaxSelector(Pump.Speed), listener.MotorSpeed.Current);
            Assert.Equal((false, Pump.Padlock, false), (listener.IsRemoteControlled.Current, listener.IsPadlockOn.Current, listener.AirDetect.Current));

            // Live: the pump's changes are notified.
            Pump.PowerWatts = 50;
            Pump.AirDetected = true;
            await Until(() => listener.Power.Current == $"50 {THome.W}" && listener.AirDetect.Current, "live power and air");
            Pump.PowerWatts = 100;
            Pump.AirDetected = false;
        }

        [Fact]
        public async Task ModeControlsChangeThePumpMode()
        {
            var device = await Connected();
            var steps = new (Func<Task> set, PumpModeChartType mode)[]
            {
                (() => device.SetModeConstant(2), PumpModeChartType.C18),
                (() => device.SetModeProportional(3), PumpModeChartType.P35),
                (() => device.SetModeDisable(), PumpModeChartType.MinMax0),
                (() => device.SetModeAutomatic(), PumpModeChartType.A48),
                (() => device.SetModeMinMax(100), PumpModeChartType.MinMax0),
            };
            foreach (var (set, mode) in steps)
            {
                await set();
                await Until(() => Pump.Mode == (int)mode && device.Listener.Mode.Current == mode, $"mode {mode}");
            }
            Assert.Equal(232, Pump.Speed);
        }

        [Fact]
        public async Task PadlockTogglesUnlessARemoteDrivesThePump()
        {
            var device = await Connected();
            var locked = Pump.Padlock;
            foreach (var expected in new[] { !locked, locked })
            {
                Assert.True(await device.TooglePadlock());
                await Until(() => Pump.Padlock == expected && device.Listener.IsPadlockOn.Current == expected, $"padlock {expected}");
            }

            Pump.RemoteControlled = true;
            try
            {
                await Until(() => device.Info.IsRemoteControlled, "remote controlled");
                Assert.False(await device.TooglePadlock());
                Assert.Equal(locked, Pump.Padlock);
            }
            finally
            {
                Pump.RemoteControlled = false;
            }
            await Until(() => !device.Info.IsRemoteControlled, "remote control off");
        }

        [Fact]
        public async Task SetNameRenamesThePumpAndReconnects()
        {
            var device = await Connected();
            var name = Pump.Name == "Boiler room" ? "Pump 4F2A" : "Boiler room";

            Assert.True(await device.SetName(name));

            Assert.Equal(name, Pump.Name);
            await Until(() => device.Listener.Name.Current == name && Ready(device), "the new name read back");
        }

        [Fact]
        public async Task DisconnectEndsTheLink()
        {
            var device = await Connected();

            ConnexionState.DisconnectIfConnected();

            await Until(() => !device.Listener.IsConnected.Current && Pump.State == DeviceState.Disconnected, "disconnected");
        }

        [Fact]
        public async Task AnUnknownRegisterIsReported()
        {
            var device = await Connected();
            device.Listener.ErrorMessage.Update(null);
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

        [Fact]
        public async Task ALostConnectionStopsTheCommands()
        {
            var device = await Connected();
            var mode = Pump.Mode;

            Pump.LoseConnection("Out of range");

            await Until(() => !device.Info.IsConnected, "the link lost");
            await device.SetModeConstant(mode == 20 ? 5 : 4);
            Assert.Equal(mode, Pump.Mode);
        }
    }
}
