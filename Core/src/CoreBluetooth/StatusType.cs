/*
 * Open method values passed to IConnexion.StatusTypeUpdate, where zero means None.
 */
namespace CoreBluetooth
{
    public enum StatusType
    {
        None = 0,
        Manual = 1,
        RF = 2
    }
}
