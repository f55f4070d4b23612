/*
 * Menu item identifiers grouped by thousands: each top-level entry takes a multiple of 1000 and
 * its sub-entries follow it in steps of one, while None is -1 so it never collides with a real
 * tag.
 */
namespace CORE.Enums
{
    public enum MenuItemTag {
        None = -1,

        ChangePump = 1000,

        Reporting =  2000,
        NewReport = 2001,
        AllReports = 2002,

        /// <summary>
        /// Settings already uses 3001 through 3009, so its next sub-entry would take 3010.
        /// </summary>
        Settings = 3000,
        UnitOfMeasure = 3001,
        Language = 3002,
        FilterDevice = 3003,
        ChangePin = 3004,
        Rename = 3005,
        AddNewEngine = 3006,
        Sound = 3007,
        TermsConds = 3008,
        ChangeUsername = 3009,

        GeneralInfo = 4000,
        DemoMode = 4001,
        PumpVersion = 4002,
        ChangeUserData = 4003,
        Version = 4004,

        UserManual = 5000,
        Website = 6000,
        ChangeUser = 7000,

        Home = 8000,

        Manual = 9000,
        MyManuals = 9001,
        RequestManual = 9002,

        News = 10000,

        Assistance = 11000,
        Helpline = 11001,
        Centers = 11002,
        Order = 11003,

        RegisterIntervention = 12000,
        NewItervention = 12001,
        ViewIterventions = 12002,

        Actions = 13000,
        Month = 13001,
        Year = 13002,
        All = 13003,

        Update = 14000,
        Logout = 15000
    }
}
