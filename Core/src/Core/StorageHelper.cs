/*
 * Process-wide key-to-object store kept in static state. The dictionary is created lazily by
 * writing calls. It is set back to null when Pop empties it or ForceClear runs, so reads treat a
 * null dictionary as empty and return null. Add never overwrites, Update never inserts, and
 * AddOrUpdate does either.
 */
using CORE.Language;
using Splat;
using System.Collections.Generic;

namespace CORE
{
    public static class StorageHelper
    {
        private static Dictionary<string, object> _values;

        public static bool Add(string key, object value)
        {
            Init();
            // Example: Add("a", 1) returns true, then Add("a", 2) returns false and leaves 1
            // stored.
            if(_values.ContainsKey(key)) return false;

            _values.Add(key, value);
            return true;
        }

        public static void AddOrUpdate(string key, object value)
        {
            Init();
            if (_values.ContainsKey(key)) _values[key] = value;
            else _values.Add(key, value);
        }

        public static bool Update(string key, object value)
        {
            Init();
            if (!_values.ContainsKey(key)) return false;

            _values[key] = value;
            return true;
        }

        public static object Get(string key)
        {
            return _values == null || !_values.ContainsKey(key) ? null : _values[key];
        }

        public static object Pop(string key)
        {
            if (_values == null || !_values.ContainsKey(key)) return null;

            var val = _values[key];
            _values.Remove(key);
            // Pop returns null both for a missing key and for a key stored with a null value.
            Refresh();
            return val;
        }

        private static void Init()
        {
            if (_values == null) _values = new Dictionary<string, object>();
        }

        private static void Refresh()
        {
            if (_values.Count == 0) _values = null;
        }

        public static void ForceClear()
        {
            _values = null;
        }
    }
}
