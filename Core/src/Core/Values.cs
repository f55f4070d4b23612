namespace CORE
{
    public static class Values
    {
        /// <summary>
        /// The privacy policy page the register screen links to.
        /// </summary>
        public static string GetPrivacy1Link() => "http://www.pumps.example/privacy";
    }
}
