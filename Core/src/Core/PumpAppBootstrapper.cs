/*
 * Runs one-time startup: language setup first, then registration of the Service implementation
 * with Splat's locator. Repeat calls return at once.
 */
using CORE.Language;
using CORE.Services;
using Splat;

namespace CORE
{
    public static class AppBootstrapper
    {
        private static bool _isInitialized;
        public static void Initialize()
        {
            if (_isInitialized) return;
            // The flag is set before the work, so a failure inside it is not retried by a later
            // call.
            _isInitialized = true;

            LanguageManager.Init();

            RegisterServices();
        }

        private static void RegisterServices()
        {
            // Application
            Locator.CurrentMutable.Register(() => new Service(), typeof(IService));
        }
    }
}
