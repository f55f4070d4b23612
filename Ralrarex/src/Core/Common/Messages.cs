namespace Ralrarex.Common
{
    /// <summary>
    /// Shared constants of the sign-in messages.
    /// </summary>
    public static class Messages
    {
        /// <summary>
        /// PIN lengths: an app user's PIN has 4 digits, an employee's (admin) 6.
        /// </summary>
        public static class Builder
        {
            public const int AppMinPinSize = 4;
            public const int EmployeeMinPinSize = 6;
        }
    }
}
