/*
 * Gives lazily loaded, process-wide instances of the settings and login data. The first access
 * reads the cache file, or creates an empty instance if there is none, and every later access
 * returns that same object.
 */
using Core.Storage.Data;

namespace Core.Storage
{
    public static class Settings
    {
        private static SettingsData _data;
        public static SettingsData Data
        {
            get
            {
                if (_data == null)
                {
                    // A new instance made here is not written to disk until its Save is called.
                    _data = Cache<SettingsData>.LoadFromCache() ?? new SettingsData();
                }

                return _data;
            }
        }
        
        private static LoginData _login;
        public static LoginData Login
        {
            get
            {
                if (_login == null)
                {
                    _login = Cache<LoginData>.LoadFromCache() ?? new LoginData();
                }

                return _login;
            }
        }
    }
}
