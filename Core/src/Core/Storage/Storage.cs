using System.Collections.Generic;

namespace Core.Storage
{
    /// <summary>
    /// Process-wide in-memory key/value store; nothing is persisted and access is not synchronized.
    /// </summary>
    public static class Storage
    {
        /// <summary>
        /// Created lazily by Init and reset to null when emptied, so readers must handle null.
        /// </summary>
        private static Dictionary<string, object> _dec;

        private static bool Add(string key, object value)
        {
            Init();
            if (_dec.ContainsKey(key)) return false;
            
            _dec.Add(key, value);
            return true;
        }

        public static void AddOrUpdate(string key, object value)
        {
            Init();
            if (_dec.ContainsKey(key))
            {
                _dec[key] = value;
            }
            else
            {
                _dec.Add(key, value);
            }
        }

        private static bool Update(string key, object value)
        {
            Init();
            if (!_dec.ContainsKey(key)) return false;
            
            _dec[key] = value;
            return true;
        }

        /// <summary>
        /// A missing key or a value of the wrong type both give default(T) instead of throwing.
        /// </summary>
        public static T Get<T>(string key)
        {
            try
            {
                if (_dec == null || !_dec.ContainsKey(key)) return default(T);

                return (T)_dec[key];
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Removes the entry while reading it, so a second Pop for the same key returns default(T).
        /// </summary>
        public static T Pop<T>(string key)
        {
            try
            {
                if (_dec == null || !_dec.ContainsKey(key)) return default(T);

                var d = _dec[key];
                _dec.Remove(key);
                // Drops the dictionary once the last entry is removed.
                Refresh();

                return (T) d;
            }
            catch
            {
                return default(T);
            }
        }

        private static void Init()
        {
            _dec = _dec ?? new Dictionary<string, object>();
        }

        private static void Refresh()
        {
            if (_dec.Count == 0)
            {
                _dec = null;
            }
        }

        public static void ForceClear()
        {
            _dec = null;
        }
    }
}
