using CORE;
using System.Threading.Tasks;

namespace CoreBluetooth.Device
{
    /// <summary>
    /// The pump of the demo mode, with no Bluetooth behind it: Connect shows fixed sample
    /// readings, and each command is applied to its own Info as a pump would report it back.
    /// </summary>
    public class DemoPumpDevice : IPumpDevice
    {
        private string _name = TPump.Demo;

        public DemoPumpDevice()
        {
            Listener = new PumpListener();
            Info = new PumpInfo(Listener);
        }

        public bool IsDemo => true;

        public bool IsStarted { get; private set; }

        public bool IsPaused { get; private set; }

        public PumpListener Listener { get; }

        public PumpInfo Info { get; }

        public Task<bool> Connect()
        {
            if (Info.IsConnected) return Task.FromResult(false);

            Info.IsConnected = true;
            IsStarted = true;
            IsPaused = false;

            Info.Name = _name;
            Info.Model = EModel.ES60HL;
            Info.ModelName = Info.Model.GetName();
            Info.Mode = (PumpModeChartType) Command.RemoteControl.Auto;
            Info.Flow = Flow.FromLH(1500);
            Info.Head = Head.FromMCA(4);
            Info.Power = $"25 {THome.W}";
            Info.Rotation = $"2500 {THome.Rpm}";
            Info.Workhours = "1250h 30m 0s";
            Info.Energy = $"31.25 {THome.kWh}";
            Info.Shutdowns = "12";
            Info.RotorBlocks = "0";
            Info.StepLosses = "0";
            Info.UnderVolt = "0";
            Info.OverVolt = "0";

            return Task.FromResult(true);
        }

        public Task<bool> Disconnect()
        {
            Info.IsConnected = false;
            IsStarted = false;
            return Task.FromResult(true);
        }

        /// <summary>
        /// With no link to keep, a pause only marks the device as paused.
        /// </summary>
        public Task<bool> PauseConnexion()
        {
            if (!Info.IsConnected) return Task.FromResult(false);

            IsPaused = true;
            return Task.FromResult(true);
        }

        public Task<bool> ResumeConnexion()
        {
            var wasPaused = IsPaused;
            IsPaused = false;
            return Task.FromResult(wasPaused && Info.IsConnected);
        }

        public Task<bool> SetName(string name)
        {
            if (!Info.IsConnected || string.IsNullOrWhiteSpace(name)) return Task.FromResult(false);

            _name = name;
            Info.Name = name;
            return Task.FromResult(true);
        }

        public Task<bool> TooglePadlock()
        {
            if (Info.IsRemoteControlled) return Task.FromResult(false);

            if (Info.IsConnected) Info.IsPadlockOn = !Info.IsPadlockOn;
            return Task.FromResult(true);
        }

        /// <summary>
        /// The frequency a pump would run at is reported back as the speed, in min/max mode.
        /// </summary>
        public Task SetModeMinMax(int percent)
        {
            if (Info.IsConnected)
            {
                Info.Mode = PumpModeChartType.MinMax0;
                Info.MotorSpeed = Command.RemoteControl.GetMinMaxSelector(Command.RemoteControl.GetMinMax(percent));
            }

            return Task.CompletedTask;
        }

        public Task SetModeConstant(int curve) => SetMode(Command.RemoteControl.GetConstant(curve));

        public Task SetModeProportional(int curve) => SetMode(Command.RemoteControl.GetProportional(curve));

        public Task SetModeAutomatic() => SetMode(Command.RemoteControl.Auto);

        public Task SetModeDisable() => SetMode(Command.RemoteControl.Disable);

        /// <summary>
        /// The value written to register 040 is the mode the pump reports, e.g. 0x10 + curve is
        /// C16 + curve.
        /// </summary>
        private Task SetMode(int value)
        {
            if (Info.IsConnected) Info.Mode = (PumpModeChartType) value;
            return Task.CompletedTask;
        }
    }
}
