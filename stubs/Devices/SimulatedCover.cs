// Stand-in of the truck cover's controller and its Bluetooth module (hardware). On c0d3ba2a it
// answers the 5-byte frames: "V a b c #" reads three registers ("R x y z #"), "C 0A action 00 #"
// opens, closes, vibrates (one step per frame while the button is held, ACKOK when the move
// ends), stops all or stops in emergency, "C address value 00 #" writes a register (ACKOK). Control
// c0d3ba21 switches to the app (00), the KBOOT bootloader (01, image flashed through c0d3ba2a) or
// renaming (02, the next ASCII write on c0d3ba2a is the new name). The OTA service takes a BLE
// image: control 00 restarts the module into DFU (the link drops), 00 again starts the upload on
// the data characteristic, 03 ends it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Bluetooth;
using Plugin.BLE.Simulation;

namespace Devices
{
    public class SimulatedCover : SimulatedDevice
    {
        public enum Motion
        {
            None,
            Open,
            Close,
            Vibrate
        }

        enum ControlMode
        {
            App,
            Bootloader,
            Rename
        }

        static readonly Guid ReadWrite = Guid.Parse("c0d3ba2a-2935-41a1-983b-0d940ac3251a");
        static readonly Guid Control = Guid.Parse("c0d3ba21-2935-41a1-983b-0d940ac3251a");
        static readonly Guid OtaControl = Guid.Parse("f7bf3564-fb6d-4e53-88a4-5e37e0326063");
        static readonly Guid OtaData = Guid.Parse("984227f3-34fc-4045-a5d0-2c581f81a153");
        static readonly byte[] Ackok = Encoding.ASCII.GetBytes("ACKOK");
        static readonly byte[] Error = Encoding.ASCII.GetBytes("ERROR");
        static readonly byte[] Fault = Encoding.ASCII.GetBytes("FAULT");
        const int Step = 10;

        readonly object _gate = new object();
        readonly byte[] _registers = new byte[256];
        readonly List<byte> _bootloaderBytes = new List<byte>();
        readonly List<byte> _flashing = new List<byte>();
        readonly List<byte> _uploading = new List<byte>();
        ControlMode _mode;
        string _newName;
        int _expectedBytes;
        bool _uploadStarted;

        public SimulatedCover(Guid id, string name) : base(id, name)
        {
            NativeDevice = new BluetoothDevice(name);
            AddService(Guid.Parse("0000180a-0000-1000-8000-00805f9b34fb"))
                .AddCharacteristic(Guid.Parse("00002a24-0000-1000-8000-00805f9b34fb"), value: Encoding.ASCII.GetBytes("V.1.4.2"));
            var service = AddService(Guid.Parse("a6f6a8e5-4ef6-47af-b108-fac27c878268"));
            service.AddCharacteristic(ReadWrite, canWrite: true, canUpdate: true);
            service.AddCharacteristic(Control, canRead: false, canWrite: true);
            var ota = AddService(Guid.Parse("1d14d6ee-fd63-4fa1-bfa4-8f47b42119f0"));
            ota.AddCharacteristic(OtaControl, canRead: false, canWrite: true);
            ota.AddCharacteristic(OtaData, canRead: false, canWrite: true);
            // Firmware version 1.2.3 at registers 0F (major), 0E (minor), 0D (release).
            _registers[0x0F] = 1;
            _registers[0x0E] = 2;
            _registers[0x0D] = 3;
        }

        /// <summary>
        /// How far the truck is covered: 100 closed, 0 open.
        /// </summary>
        public int CoverPercent { get; private set; } = 100;

        public Motion Moving { get; private set; }

        public bool EmergencyStopped { get; private set; }

        /// <summary>
        /// A motor fault: every move is answered FAULT.
        /// </summary>
        public bool Faulty { get; set; }

        /// <summary>
        /// The controller won't enter its bootloader: the control write 01 fails.
        /// </summary>
        public bool RefusesBootloader { get; set; }

        /// <summary>
        /// The bootloader answers every data packet NAK.
        /// </summary>
        public bool NaksData { get; set; }

        /// <summary>
        /// The radio remote's buttons as register 07 shows them: 0x20 close, 0x10 open, 0x08 vibrate.
        /// </summary>
        public byte RemoteButtons { get; set; }

        public int OpenCount { get; private set; } = 1520;

        public int CloseCount { get; private set; } = 1517;

        /// <summary>
        /// The 25 characters of registers 1E..36 (hardware, lot and serial numbers).
        /// </summary>
        public string Code => Encoding.ASCII.GetString(_registers, 0x1E, 25);

        /// <summary>
        /// The controller's last image written through the bootloader.
        /// </summary>
        public byte[] FirmwareImage { get; private set; }

        /// <summary>
        /// The Bluetooth module's last image uploaded through OTA.
        /// </summary>
        public byte[] BleImage { get; private set; }

        public bool InDfu { get; private set; }

        protected override bool OnWrite(SimulatedCharacteristic characteristic, byte[] data)
        {
            lock (_gate)
            {
                if (data.Length == 0)
                    return false;
                if (characteristic.Id == Control)
                    return SetMode(data[0]);
                if (characteristic.Id == OtaControl)
                    return OnOtaControl(data[0]);
                if (characteristic.Id == OtaData)
                {
                    if (!_uploadStarted)
                        return false;
                    _uploading.AddRange(data);
                    return true;
                }
                switch (_mode)
                {
                    case ControlMode.Bootloader:
                        OnBootloaderBytes(data);
                        break;
                    case ControlMode.Rename:
                        // Only a printable name is taken.
                        if (data.All(b => b >= 0x20 && b < 0x7F))
                            _newName = Encoding.ASCII.GetString(data);
                        break;
                    default:
                        OnFrame(data);
                        break;
                }
                return true;
            }
        }

        bool SetMode(byte control)
        {
            switch (control)
            {
                case 0x00:
                    if (_mode == ControlMode.Rename && _newName != null)
                    {
                        Name = _newName;
                        NativeDevice = new BluetoothDevice(_newName);
                    }
                    _newName = null;
                    _mode = ControlMode.App;
                    return true;
                case 0x01:
                    if (RefusesBootloader)
                        return false;
                    _bootloaderBytes.Clear();
                    _mode = ControlMode.Bootloader;
                    return true;
                case 0x02:
                    _mode = ControlMode.Rename;
                    return true;
                default:
                    return false;
            }
        }

        bool OnOtaControl(byte control)
        {
            if (control == 0x00 && !InDfu)
            {
                // The module restarts into DFU mode and the link drops once the write is answered.
                InDfu = true;
                Task.Run(async () =>
                {
                    await Task.Delay(300);
                    LoseConnection();
                });
                return true;
            }
            if (control == 0x00)
            {
                _uploading.Clear();
                _uploadStarted = true;
                return true;
            }
            if (control == 0x03 && _uploadStarted)
            {
                BleImage = _uploading.ToArray();
                _uploadStarted = false;
                InDfu = false;
                return true;
            }
            return false;
        }

        void OnFrame(byte[] frame)
        {
            // The KBOOT ping the app probes with: only a controller without firmware answers it.
            if (frame.Length == 2 && frame[0] == 0x5A)
                return;
            if (frame.Length != 5 || frame[4] != 0x23)
            {
                Reply(Error);
                return;
            }
            switch (frame[0])
            {
                case 0x56:
                    Reply(Status(frame[1], frame[2], frame[3]));
                    break;
                case 0x43 when frame[1] == 0x0A:
                    OnCommand(frame[2]);
                    break;
                case 0x43:
                    _registers[frame[1]] = frame[2];
                    Reply(Ackok);
                    break;
                default:
                    Reply(Error);
                    break;
            }
        }

        void OnCommand(byte action)
        {
            switch (action)
            {
                case 0x53: // S: stop all, also ends an emergency stop
                    Moving = Motion.None;
                    EmergencyStopped = false;
                    Reply(Ackok);
                    break;
                case 0x50: // P: emergency stop
                    Moving = Motion.None;
                    EmergencyStopped = true;
                    Reply(Ackok);
                    break;
                case 0x4F: // O
                    Move(Motion.Open);
                    break;
                case 0x4A: // J
                    Move(Motion.Close);
                    break;
                case 0x58: // X
                    Move(Motion.Vibrate);
                    break;
                default:
                    Reply(Error);
                    break;
            }
        }

        void Move(Motion motion)
        {
            if (EmergencyStopped)
            {
                Reply(Error);
                return;
            }
            if (Faulty)
            {
                Moving = Motion.None;
                Reply(Fault);
                return;
            }

            var end = motion == Motion.Open ? 0 : 100;
            if (motion != Motion.Vibrate && CoverPercent == end)
            {
                Moving = Motion.None;
                Reply(Ackok);
                return;
            }

            // The app resends a held command every ~90 ms: a movement starts from standstill.
            if (Moving != motion)
            {
                Moving = motion;
                if (motion == Motion.Open) OpenCount++;
                if (motion == Motion.Close) CloseCount++;
            }
            if (motion != Motion.Vibrate)
                CoverPercent = Math.Max(0, Math.Min(100, CoverPercent + (motion == Motion.Open ? -Step : Step)));
            Reply(Status(0x06, 0x07, 0x1D));
            if (motion != Motion.Vibrate && CoverPercent == end)
            {
                Moving = Motion.None;
                Reply(Ackok);
            }
        }

        byte[] Status(byte x, byte y, byte z) => new byte[] { 0x52, Read(x), Read(y), Read(z), 0x23 };

        byte Read(byte address)
        {
            switch (address)
            {
                // 0x01 the mechanical key is on (0x00 would be off), 0x80 emergency stop.
                case 0x06: return (byte)(0x01 | (EmergencyStopped ? 0x80 : 0));
                case 0x07: return RemoteButtons;
                case 0x1D: return (byte)CoverPercent;
                case 0x38: case 0x39: case 0x3A: return (byte)(OpenCount >> 8 * (address - 0x38));
                case 0x3C: case 0x3D: case 0x3E: return (byte)(CloseCount >> 8 * (address - 0x3C));
                default: return _registers[address];
            }
        }

        /// <summary>
        /// KBOOT framing: 5A A6 ping; 5A A1/A2 acks; 5A A4 (command) or A5 (data), length and
        /// CRC-16 (XMODEM) little-endian, then the payload. Each good packet is acknowledged, a bad
        /// one is answered NAK.
        /// </summary>
        void OnBootloaderBytes(byte[] data)
        {
            _bootloaderBytes.AddRange(data);
            while (true)
            {
                var start = _bootloaderBytes.IndexOf(0x5A);
                if (start < 0)
                {
                    _bootloaderBytes.Clear();
                    return;
                }
                _bootloaderBytes.RemoveRange(0, start);
                if (_bootloaderBytes.Count < 2)
                    return;
                var type = _bootloaderBytes[1];
                if (type != 0xA4 && type != 0xA5)
                {
                    _bootloaderBytes.RemoveRange(0, type == 0xA6 || type == 0xA1 || type == 0xA2 ? 2 : 1);
                    // Ping response: protocol 2.1 'P', options 0.
                    if (type == 0xA6)
                        Reply(WithCrc(new byte[] { 0x5A, 0xA7, 0x00, 0x02, 0x01, 0x50, 0x00, 0x00 }, 8));
                    continue;
                }
                if (_bootloaderBytes.Count < 6)
                    return;
                var length = _bootloaderBytes[2] | _bootloaderBytes[3] << 8;
                if (_bootloaderBytes.Count < 6 + length)
                    return;
                var packet = _bootloaderBytes.GetRange(0, 6 + length).ToArray();
                _bootloaderBytes.RemoveRange(0, 6 + length);
                var payload = packet.Skip(6).ToArray();
                if (Crc16(packet.Take(4).Concat(payload)) != (packet[4] | packet[5] << 8) || NaksData && type == 0xA5)
                {
                    Reply(new byte[] { 0x5A, 0xA2 });
                    continue;
                }
                Reply(new byte[] { 0x5A, 0xA1 });
                if (type == 0xA5)
                {
                    _flashing.AddRange(payload);
                    if (_flashing.Count >= _expectedBytes)
                        Reply(GenericResponse(0, 0x04));
                    continue;
                }
                OnBootloaderCommand(payload);
            }
        }

        void OnBootloaderCommand(byte[] command)
        {
            var tag = command[0];
            switch (tag)
            {
                case 0x02: // FlashEraseRegion
                    Reply(GenericResponse(0, tag));
                    break;
                case 0x04: // WriteMemory: address, byte count; the data packets follow
                    _expectedBytes = BitConverter.ToInt32(command, 8);
                    _flashing.Clear();
                    Reply(GenericResponse(0, tag));
                    break;
                case 0x0B: // Reset: the controller starts the image written
                    Reply(GenericResponse(0, tag));
                    FirmwareImage = _flashing.ToArray();
                    _mode = ControlMode.App;
                    break;
                default: // kStatus_UnknownCommand
                    Reply(GenericResponse(10000, tag));
                    break;
            }
        }

        static byte[] GenericResponse(int status, byte tag)
        {
            var payload = new byte[] { 0xA0, 0x00, 0x00, 0x02 }.Concat(BitConverter.GetBytes(status)).Concat(BitConverter.GetBytes((int)tag)).ToArray();
            var header = new byte[] { 0x5A, 0xA4, (byte)payload.Length, 0x00 };
            var crc = Crc16(header.Concat(payload));
            return header.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).Concat(payload).ToArray();
        }

        static byte[] WithCrc(byte[] frame, int at)
        {
            var crc = Crc16(frame);
            return frame.Take(at).Concat(new[] { (byte)crc, (byte)(crc >> 8) }).Concat(frame.Skip(at)).ToArray();
        }

        /// <summary>
        /// CRC-16 XMODEM: polynomial 0x1021, initial 0.
        /// </summary>
        static int Crc16(IEnumerable<byte> bytes)
        {
            var crc = 0;
            foreach (var b in bytes)
            {
                crc ^= b << 8;
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (crc << 1 ^ 0x1021) & 0xFFFF : crc << 1 & 0xFFFF;
            }
            return crc;
        }

        void Reply(byte[] bytes) => Notify(ReadWrite, bytes);
    }
}
