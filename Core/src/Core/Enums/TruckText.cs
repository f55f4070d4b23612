namespace Core.Enums
{
    /// <summary>
    /// What the cover home's truck label shows: the truck's name, or a blinking calibration or
    /// trouble notice.
    /// </summary>
    public enum TruckText
    {
        None,
        Calibration,
        Trouble
    }
}
