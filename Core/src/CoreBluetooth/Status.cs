/*
 * Device motion states, where None is zero and so is the default value.
 */
namespace CoreBluetooth
{
    public enum Status
    {
        None = 0,
        Open = 1,
        Close = 2,
        Vibrate = 3,
        EmergencyStop = 4
    }
}
