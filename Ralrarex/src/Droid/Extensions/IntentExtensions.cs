using Android.Content;
using Ralrarex.Droid.Utils;

namespace Ralrarex.Droid.Extensions
{
    public enum DataType
    {
        Serializable
    }

    public static class IntentExtensions
    {
        /// <summary>
        /// Puts an object into the intent as an extra; Serializable writes it as JSON.
        /// </summary>
        public static Intent SetData(this Intent intent, string key, object data, DataType type) => intent.PutExtra(key, JsonConvertor.Convertor.ToJSON(data));

        public static T GetData<T>(this Intent intent, string key, DataType type) => JsonConvertor.Convertor.FromJSON<T>(intent.GetStringExtra(key));
    }
}
