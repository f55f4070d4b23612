/*
 * Performs one-time Android start-up: core initialisation, registration of the regular and bold
 * fonts under their Core.Fonts ids, and installation of a Newtonsoft.Json-based converter as
 * JsonConvertor.Convertor.
 */
using Ralrarex.Droid.Utils;
using Newtonsoft.Json;

namespace Droid
{
    public static class AppBootstrapper
    {
        static bool _wasInit;
        public static void Initialize(Android.Content.Context context)
        {
            // The flag is set before any work runs, so every later call returns at once, even if
            // an earlier step threw.
            if (_wasInit) return;
            _wasInit = true;
                
                
            Core.AppBootstrapper.Initialize();
            FontManager.AddFromAssets((int)Core.Fonts.Regular, "Fonts/Montserrat-Regular.ttf");
            FontManager.AddFromAssets((int)Core.Fonts.Bold, "Fonts/Montserrat-Bold.ttf");
            JsonConvertor.Convertor = new JsonConvetor();
        }

        /// <summary>
        /// Delegates both directions to JsonConvert with its default settings.
        /// </summary>
        class JsonConvetor : IJSON
        {
            public T FromJSON<T>(string json)
            {
                return JsonConvert.DeserializeObject<T>(json);
            }

            public string ToJSON<T>(T obj)
            {
                return JsonConvert.SerializeObject(obj);
            }
        }
    }
}
