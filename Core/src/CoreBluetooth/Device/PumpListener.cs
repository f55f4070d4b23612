/*
 * Gathers one SO<T> field per pump reading or flag, most created with a starting value. PumpInfo
 * writes to them through Update, and ConnexionState.Listener hands out the current device's
 * instance.
 */
using CORE;
using CORE.Extensions;
using CORE.Utilities;
using CORE.ViewModels;
using ReactiveUI;

namespace CoreBluetooth.Device
{
    public class PumpListener
    {
        /// <summary>
        /// DebugMessage, ErrorMessage and Toast get no starting value; of these, only DebugMessage
        /// is written by PumpInfo.
        /// </summary>
        public SO<string> DebugMessage = SO<string>.Create();
        public SO<string> ErrorMessage = SO<string>.Create();
        public SO<bool> LoadingState = SO<bool>.Create(false);
        public SO<string> Toast = SO<string>.Create();

        /// <summary>
        /// Starts true while PumpInfo's own connection field starts false; the two agree once
        /// PumpInfo.IsConnected is first set.
        /// </summary>
        public SO<bool> IsConnected = SO<bool>.Create(true);
        public SO<EModel> Model = SO<EModel>.Create(EModel.ES60HL);
        public SO<string> Name= SO<string>.Create("--");
        //Information
        public SO<PumpModeChartType> Mode = SO<PumpModeChartType>.Create(PumpModeChartType.MinMax0);
        public SO<string> Power = SO<string>.Create("--");
        public SO<string> Rotation = SO<string>.Create("--");
        public SO<string> Head = SO<string>.Create("--");
        public SO<string> Flow = SO<string>.Create("--");
        public SO<string> WorkTime = SO<string>.Create("--");
        public SO<string> Energy = SO<string>.Create("--");
        public SO<string> Shutdowns =SO<string>.Create("--");
        public SO<string> RotorBlocks = SO<string>.Create("--");
        public SO<string> StepLosses = SO<string>.Create("--");
        //Alarms
        public SO<bool> AirDetect = SO<bool>.Create(false);
        public SO<bool> IsRemoteControlled = SO<bool>.Create(false);

        public SO<string> UnderVolt = SO<string>.Create("--");
        public SO<string> OverVolt = SO<string>.Create("--");

        public SO<bool> IsPadlockOn = SO<bool>.Create(false);

        public SO<int> MotorSpeed = SO<int>.Create(100);

        public SO<string> ModelName = SO<string>.Create("--");
        public SO<string> SerialCode = SO<string>.Create("--");

        /// <summary>
        /// Set by PumpInfo.AddAlarms and ClearAlarms rather than by a property setter.
        /// </summary>
        public SO<bool> HaveAlarms = SO<bool>.Create(false);
    }
}
