/*
 * Modes passed to IManager.Init and exposed as CurrentType, where zero means Normal.
 */
namespace CoreBluetooth
{
    public enum Type
    {
        Normal = 0,
        Rename = 1,
        Bootloader = 2
    }
}
