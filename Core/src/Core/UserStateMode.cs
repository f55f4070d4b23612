namespace CORE
{
    /// <summary>
    /// Declared order gives DemoWithoutLogin 0, Offline 1, Online 2; reordering changes stored
    /// values.
    /// </summary>
    public enum UserStateMode
    {
        /// <summary>
        /// Uses the demo without login.
        /// </summary>
        DemoWithoutLogin,
        /// <summary>
        /// Uses offline mode with login
        /// </summary>
        Offline,
        /// <summary>
        /// Uses online mode with login
        /// </summary>
        Online
    }
}
