using CORE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Text;
using System.Threading.Tasks;

namespace CoreBluetooth.Device
{
    /// <summary>
    /// Passes every value a characteristic notifies to one handler, decoded through Args.
    /// </summary>
    public class CharacteristicListener
    {
        private readonly ICharacteristic _characteristic;
        private readonly Action<Args> _action;

        private CharacteristicListener(ICharacteristic characteristic, Action<Args> action)
        {
            _characteristic = characteristic;
            _action = action;
        }

        /// <summary>
        /// Subscribes to the characteristic's notifications; null when it can't notify or the
        /// subscription fails. size (1, 2, 4 or 32) is the width of the value the handler reads;
        /// Args decodes the bytes it gets, so size only documents the characteristic.
        /// </summary>
        public static async Task<CharacteristicListener> Create(ICharacteristic characteristic, Action<Args> action, int size)
        {
            if (characteristic == null || !characteristic.CanUpdate) return null;

            var listener = new CharacteristicListener(characteristic, action);
            characteristic.ValueUpdated += listener.OnValueUpdated;

            try
            {
                await characteristic.StartUpdatesAsync();
                return listener;
            }
            catch (Exception e)
            {
                characteristic.ValueUpdated -= listener.OnValueUpdated;
                DeviceLog.Log(e);
                return null;
            }
        }

        public async void StopUpdates()
        {
            _characteristic.ValueUpdated -= OnValueUpdated;

            try
            {
                await _characteristic.StopUpdatesAsync();
            }
            catch (Exception)
            {
                // Called on disconnect too, when the link is already gone: nothing is left to stop.
            }
        }

        private void OnValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            try
            {
                _action?.Invoke(new Args(e.Characteristic.Value));
            }
            catch (Exception exception)
            {
                DeviceLog.Log(exception);
            }
        }

        /// <summary>
        /// One value as the pump sends it: little-endian numbers; bytes missing from a short value
        /// read as 0.
        /// </summary>
        public class Args
        {
            private readonly byte[] _bytes;

            public Args(byte[] bytes)
            {
                _bytes = bytes ?? new byte[0];
            }

            /// <summary>
            /// ASCII text with any NUL padding kept; PumpInfo and Answer trim it.
            /// </summary>
            public string StringValue => Encoding.ASCII.GetString(_bytes);

            /// <summary>
            /// IEEE-11073 16-bit SFLOAT: a signed 4-bit exponent (high nibble) and a signed 12-bit
            /// mantissa, value = mantissa × 10^exponent; e.g. 0x0184 gives 388, 0xF07B gives 12.3.
            /// </summary>
            public float SFloatValue
            {
                get
                {
                    var raw = ByteAt(0) | ByteAt(1) << 8;
                    var mantissa = raw & 0x0FFF;
                    var exponent = raw >> 12;
                    if (mantissa >= 0x0800) mantissa -= 0x1000;
                    if (exponent >= 0x8) exponent -= 0x10;
                    return (float) (mantissa * Math.Pow(10, exponent));
                }
            }

            public int Int32Value => ByteAt(0) | ByteAt(1) << 8 | ByteAt(2) << 16 | ByteAt(3) << 24;

            /// <summary>
            /// The first of two Int16 in a 4-byte value (bytes 0-1); also the whole of a 2-byte one.
            /// </summary>
            public short Int16LeftValue => (short) (ByteAt(0) | ByteAt(1) << 8);

            /// <summary>
            /// The second of two Int16 in a 4-byte value (bytes 2-3).
            /// </summary>
            public short Int16RightValue => (short) (ByteAt(2) | ByteAt(3) << 8);

            public sbyte Int8Value => (sbyte) ByteAt(0);

            private int ByteAt(int index) => index < _bytes.Length ? _bytes[index] : 0;
        }
    }
}
