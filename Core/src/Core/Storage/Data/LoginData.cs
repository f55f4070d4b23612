/*
 * Holds the stored sign-in fields and writes the whole object to its own cache file whenever they
 * are replaced or cleared.
 */
namespace Core.Storage.Data
{
    public class LoginData
    {
        public string Email { get; set; }
        public string Pin { get; set; }
        public bool Remember { get; set; }
        public bool Sound { get; set; }

        /// <summary>
        /// Replace and Clear both end here, so their changes are written at once; setting a
        /// property directly does not save.
        /// </summary>
        public void Save()
        {
            Cache<LoginData>.WriteToCache(this);
        }

        public void Replace(string email, string pin, bool remember, bool sound)
        {
            Email = email;
            Pin = pin;
            Remember = remember;
            Sound = sound;

            Save();
        }

        public void Clear()
        {
            Email = null;
            Pin = null;
            Remember = false;
            Sound = false;

            Save();
        }
    }
}
