/*
 * Keeps an in-memory, process-wide map from string keys to objects that is never written to disk.
 * AddOrUpdate puts values in, Get reads them, and Pop reads and removes them. The map is created
 * on the first write and dropped when Pop empties it or ForceClear is called, so reads must handle
 * it being null.
 */
using System.Collections.Generic;

namespace Core.Storage
{
    public static class Storage
    {
        private static Dictionary<string, object> _values;

        private static bool Add(string key, object value)
        {
            Init();
            if (_values.ContainsKey(key)) return false;
            
            _values.Add(key, value);
            return true;
        }

        public static void AddOrUpdate(string key, object value)
        {
            Init();
            if (_values.ContainsKey(key))
            {
                _values[key] = value;
            }
            else
            {
                _values.Add(key, value);
            }
        }

        private static bool Update(string key, object value)
        {
            Init();
            if (!_values.ContainsKey(key)) return false;
            
            _values[key] = value;
            return true;
        }

        public static T Get<T>(string key)
        {
            try
            {
                if (_values == null || !_values.ContainsKey(key)) return default(T);

                // If the stored value does not cast to T, the InvalidCastException is caught and
                // default(T) is returned; for example, a boxed int read with Get<long> returns 0.
                return (T)_values[key];
            }
            catch
            {
                return default(T);
            }
        }

        public static T Pop<T>(string key)
        {
            try
            {
                if (_values == null || !_values.ContainsKey(key)) return default(T);

                var d = _values[key];
                _values.Remove(key);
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
            _values = _values ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Setting the map back to null once it is empty lets Init create a new one on the next
        /// write.
        /// </summary>
        private static void Refresh()
        {
            if (_values.Count == 0)
            {
                _values = null;
            }
        }

        public static void ForceClear()
        {
            _values = null;
        }
    }
}
