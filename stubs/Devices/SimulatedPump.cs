// Stand-in of the circulating pump's Bluetooth side (the pump is hardware): its GAP name, the value
// characteristics c0d3ba21..37 answered from the pump's own state, and the ASCII command channel
// c0d3ba2a, where register 040 sets the mode, the padlock and the min/max frequency and the frame
// 02 len name chk 03 renames the pump. Values are encoded as the app's CharacteristicListener.Args
// decodes them: little-endian integers, IEEE-11073 SFLOAT for the measured values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.Bluetooth;
using Plugin.BLE.Simulation;

namespace Devices
{
    public class SimulatedPump : SimulatedDevice
    {
        public static readonly Guid ServiceId = Guid.Parse("a6f6a8e5-4ef6-47af-b108-fac27c878268");
        static readonly Guid GapService = Guid.Parse("00001800-0000-1000-8000-00805f9b34fb");
        static readonly Guid GapName = Guid.Parse("00002a00-0000-1000-8000-00805f9b34fb");
        static readonly Guid ReadWrite = Uuid(0x2a);

        const byte Power = 0x21, Volume = 0x22, Rotation = 0x23, Pressure = 0x24, ModeValue = 0x25, RealTime = 0x26,
            Energy = 0x27, Air = 0x28, ShutdownCount = 0x29, Blocks = 0x30, Voltages = 0x31, ModelValue = 0x32,
            RemoteStatus = 0x33, Serial = 0x34, ModelText = 0x35, AppStatus = 0x36, SpeedValue = 0x37;

        float _powerWatts = 100, _flowLitresPerHour = 1600;
        bool _airDetected, _remoteControlled;

        public SimulatedPump(Guid id, string name) : base(id, name)
        {
            NativeDevice = new BluetoothDevice(name);
            AddService(GapService).AddCharacteristic(GapName);
            var service = AddService(ServiceId);
            for (byte characteristic = Power; characteristic <= SpeedValue; characteristic++)
                if (characteristic <= ShutdownCount || characteristic >= Blocks)
                    service.AddCharacteristic(Uuid(characteristic), canUpdate: true);
            service.AddCharacteristic(ReadWrite, canWrite: true, canUpdate: true);
        }

        public static Guid Uuid(byte characteristic) => Guid.Parse($"c0d3ba{characteristic:x2}-2935-41a1-983b-0d940ac3251a");

        /// <summary>
        /// The registers of this pump model; a command to any other address is answered !ER404.
        /// </summary>
        public ISet<string> Registers { get; } = new HashSet<string> { "040" };

        /// <summary>
        /// Register 040's mode: 0 min/max (or remote control disabled), 16+i constant curve i,
        /// 32+i proportional curve i, 48 automatic.
        /// </summary>
        public int Mode { get; private set; } = 48;

        /// <summary>
        /// The min/max frequency, 75..232.
        /// </summary>
        public int Speed { get; private set; } = 150;

        public bool Padlock { get; private set; }

        public float PowerWatts { get => _powerWatts; set { _powerWatts = value; Changed(Power); } }

        public float FlowLitresPerHour { get => _flowLitresPerHour; set { _flowLitresPerHour = value; Changed(Volume); } }

        public float Rpm { get; } = 2400;

        public float HeadMetres { get; } = 3.5f;

        public bool AirDetected { get => _airDetected; set { _airDetected = value; Changed(Air); } }

        /// <summary>
        /// A remote frequency input drives the pump; the app then may not change mode or padlock.
        /// </summary>
        public bool RemoteControlled { get => _remoteControlled; set { _remoteControlled = value; Changed(RemoteStatus); } }

        public int WorkSeconds { get; } = 90061;

        public int EnergyWattHours { get; } = 1500;

        public int Shutdowns { get; } = 7;

        public string SerialNumber { get; } = "SN20190412";

        public string ModelName { get; } = "Pump 70";

        protected override byte[] OnRead(SimulatedCharacteristic characteristic)
        {
            if (characteristic.Id == GapName)
                return Encoding.ASCII.GetBytes(Name);
            // Answers on the command channel are notified, not kept for a later read.
            if (characteristic.Id == ReadWrite)
                return new byte[0];
            return Encode(characteristic.Id.ToByteArray()[0]);
        }

        protected override bool OnWrite(SimulatedCharacteristic characteristic, byte[] data)
        {
            if (characteristic.Id != ReadWrite)
                return false;
            if (data.Length > 0 && data[0] == 0x02)
            {
                if (!Rename(data))
                    Notify(ReadWrite, Encoding.ASCII.GetBytes("!ER999\r"));
                return true;
            }
            Notify(ReadWrite, Encoding.ASCII.GetBytes(Execute(Encoding.ASCII.GetString(data))));
            return true;
        }

        /// <summary>
        /// "!WI" + address + "#" + five digits + "\r", answered with the command itself or "!ER" + code.
        /// </summary>
        string Execute(string command)
        {
            if (command.Length < 7 || command[0] != '!' || !command.EndsWith("\r"))
                return "!ER999\r";
            var address = command.Substring(3, 3);
            if (!Registers.Contains(address))
                return "!ER404\r";
            if (command.Substring(1, 2) != "WI" || command[6] != '#' || !int.TryParse(command.Substring(7).TrimEnd('\r'), out var value))
                return "!ER999\r";
            return Apply(value) ? command : "!ER1\r";
        }

        bool Apply(int value)
        {
            if (value == 1 || value == 2)
            {
                Padlock = value == 1;
                Changed(AppStatus);
                return true;
            }
            if (value == 0 || (75 <= value && value <= 232))
            {
                if (value != 0)
                {
                    Speed = value;
                    Changed(SpeedValue);
                }
                Mode = 0;
                Changed(ModeValue);
                return true;
            }
            if ((16 <= value && value <= 24) || (32 <= value && value <= 40) || (48 <= value && value <= 54))
            {
                Mode = value;
                Changed(ModeValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 02, length, the name, 0xFF xor the length and each name byte, 03.
        /// </summary>
        bool Rename(byte[] frame)
        {
            if (frame.Length < 5 || frame[1] != frame.Length - 4 || frame[frame.Length - 1] != 0x03)
                return false;
            var name = frame.Skip(2).Take(frame[1]).ToArray();
            if (frame[frame.Length - 2] != name.Aggregate((byte)(0xFF ^ frame[1]), (check, b) => (byte)(check ^ b)))
                return false;
            Name = Encoding.ASCII.GetString(name);
            NativeDevice = new BluetoothDevice(Name);
            Notify(GapName, name);
            return true;
        }

        void Changed(byte characteristic) => Notify(Uuid(characteristic), Encode(characteristic));

        byte[] Encode(byte characteristic)
        {
            switch (characteristic)
            {
                case Power: return SFloat(PowerWatts * 3.88);
                case Volume: return SFloat(FlowLitresPerHour / 16.0);
                case Rotation: return SFloat(Rpm * 7.876 / 60);
                case Pressure: return SFloat(HeadMetres * 10.0);
                case ModeValue: return SFloat(Mode);
                case RealTime: return BitConverter.GetBytes(WorkSeconds);
                case Energy: return BitConverter.GetBytes(EnergyWattHours);
                case Air: return new[] { (byte)(AirDetected ? 1 : 0) };
                case ShutdownCount: return BitConverter.GetBytes(Shutdowns);
                case Blocks: return new byte[] { 3, 0, 1, 0 };
                case Voltages: return new byte[] { 2, 0, 0, 0 };
                case ModelValue: return new byte[] { 1 };
                // 12 is the RIF status "no remote control".
                case RemoteStatus: return SFloat(RemoteControlled ? 1 : 12);
                case Serial: return Encoding.ASCII.GetBytes(SerialNumber.PadRight(32, '\0'));
                case ModelText: return Encoding.ASCII.GetBytes(ModelName.PadRight(32, '\0'));
                case AppStatus: return new[] { (byte)(Padlock ? 1 : 0) };
                case SpeedValue: return BitConverter.GetBytes((short)Speed);
                default: return new byte[0];
            }
        }

        /// <summary>
        /// IEEE-11073 16-bit SFLOAT, little-endian: 4-bit exponent, 12-bit mantissa, both signed.
        /// </summary>
        static byte[] SFloat(double value)
        {
            var exponent = 0;
            while (Math.Abs(value) > 2047 && exponent < 7)
            {
                value /= 10;
                exponent++;
            }
            while (exponent > -8 && Math.Abs(value * 10) <= 2047 && Math.Abs(value - Math.Round(value)) > 1e-6)
            {
                value *= 10;
                exponent--;
            }
            var raw = (exponent & 0xF) << 12 | ((int)Math.Round(value) & 0xFFF);
            return new[] { (byte)raw, (byte)(raw >> 8) };
        }
    }
}
