/*
 * Saves one object of type T as a JSON file and reads it back, one file per type, named after the
 * type's short name in the cache directory. WriteToCache and LoadFromCache set up their
 * serializers the same way (JavaScript-style dates, nulls left out), so whatever one writes the
 * other can read. Delete removes the file and retries on failure. Errors from writing or loading
 * are rethrown to the caller.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Core.Storage
{
    public static class Cache<T>
    {
        private static string path => Constants.CachePath + "/" + typeof(T).Name;

        public static void WriteToCache(T obj)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                using (var sw = new StreamWriter(path))
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    var serializer = new JsonSerializer();
                    serializer.Converters.Add(new JavaScriptDateTimeConverter());
                    // Null members are left out of the JSON, so on load they keep whatever the
                    // type's initializers give them instead of being set to null.
                    serializer.NullValueHandling = NullValueHandling.Ignore;
                    serializer.Serialize(writer, obj);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static T LoadFromCache()
        {
            try
            {
                // A missing file gives default(T), which is null for class types; Settings turns
                // that null into a new instance.
                if (!File.Exists(path))
                    return default(T);
                using (var file = File.OpenText(path))
                {
                    var serializer = new JsonSerializer();
                    serializer.Converters.Add(new JavaScriptDateTimeConverter());
                    serializer.NullValueHandling = NullValueHandling.Ignore;
                    return (T)serializer.Deserialize(file, typeof(T));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// After each failed attempt the method retries at once with one fewer retry left. With the
        /// default of 3, the delete is tried up to four times before the last exception is
        /// rethrown. A missing file is not an error.
        /// </summary>
        public static void Delete(int retriesLeft = 3)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }                
            }
            catch (Exception ex)
            {
                if (retriesLeft > 0)
                {
                    Delete(retriesLeft - 1);
                }
                else
                {
                    throw ex;
                }
            }
        }

        private static bool FileInUse()
        {
            try
            {
                // FileMode.Open throws IOException both when another handle locks the file and
                // when the file is missing, because FileNotFoundException is an IOException, so
                // both cases return true.
                using (new FileStream(path, FileMode.Open))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }

}
