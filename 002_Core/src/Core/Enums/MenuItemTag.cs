namespace CORE.Enums
{
    /// <summary>
    /// Values are grouped by thousands: each top-level entry is a multiple of 1000, and its
    /// sub-items follow it.
    /// </summary>
    public enum MenuItemTag {
        /// <summary>
        /// Negative so it never collides with a real menu tag.
        /// </summary>
        None = -1,

        ChangePump = 1000,

        Reporting =  2000,
        NewReport = 2001,
        AllReports = 2002,

        Settings = 3000,
        UnitOfMeasure = 3001,
        Language = 3002,
        FilterDevice = 3003,
        ChangePin = 3004,
        Rename = 3005,

        GeneralInfo = 4000,
        DemoMode = 4001,
        PumpVersion = 4002,
        ChangeUserData = 4003,
        Version = 4004,

        UserManual = 5000,
        Website = 6000,
        ChangeUser = 7000
    }
}
