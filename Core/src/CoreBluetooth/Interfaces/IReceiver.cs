/*
 * Callbacks that receive bytes tagged with a characteristic UUID, plus a disconnect notice.
 */
namespace CoreBluetooth.Interfaces
{
    public interface IReceiver
    {
        void OnReceiveBytes(string uuid, byte[] bytes);

        void OnDisconnect();
    }
}
