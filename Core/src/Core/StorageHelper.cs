using CORE.Language;
using Splat;
using System.Collections.Generic;

namespace CORE
{
    /// <summary>
    /// An in-memory key/value store, shared process-wide and lost on restart. The dictionary is
    /// created on first write and dropped when emptied.
    /// </summary>
    public static class StorageHelper
    {
        private static Dictionary<string, object> _dec;

        public static bool Add(string key, object value)
        {
            Init();
            // An existing key is left unchanged and false is returned.
            if(_dec.ContainsKey(key)) return false;

            _dec.Add(key, value);
            return true;
        }

        public static void AddOrUpdate(string key, object value)
        {
            Init();
            if (_dec.ContainsKey(key)) _dec[key] = value;
            else _dec.Add(key, value);
        }

        public static bool Update(string key, object value)
        {
            Init();
            if (!_dec.ContainsKey(key)) return false;

            _dec[key] = value;
            return true;
        }

        public static object Get(string key)
        {
            return _dec == null || !_dec.ContainsKey(key) ? null : _dec[key];
        }

        /// <summary>
        /// Reads and removes the entry in one step; an emptied store is released.
        /// </summary>
        public static object Pop(string key)
        {
            if (_dec == null || !_dec.ContainsKey(key)) return null;

            var val = _dec[key];
            _dec.Remove(key);
            Refresh();
            return val;
        }

        private static void Init()
        {
            if (_dec == null) _dec = new Dictionary<string, object>();
        }

        private static void Refresh()
        {
            if (_dec.Count == 0) _dec = null;
        }

        public static void ForceClear()
        {
            _dec = null;
        }
    }
}
