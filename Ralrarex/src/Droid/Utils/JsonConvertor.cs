/*
 * Holds a replaceable, process-wide IJSON serializer in a static property; the default instance
 * throws NotImplementedException on both calls, so assign a real one before converting.
 */
using System;

namespace Ralrarex.Droid.Utils
{
    public interface IJSON
    {
        T FromJSON<T>(string json);
        string ToJSON<T>(T obj);
    }




    public static class JsonConvertor
    {
        private class InternalJson : IJSON
        {
            public T FromJSON<T>(string json) {
                throw new NotImplementedException();
            }

            public string ToJSON<T>(T obj) {
                throw new NotImplementedException();
            }
        }




        public static IJSON Convertor { get; set; } = new InternalJson();
    }
}
