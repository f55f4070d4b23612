using System;
using System.Threading.Tasks;

namespace CoreBluetooth.Helpers
{
    /// <summary>
    /// The pump code's name for CoreBluetooth.Handlers.UI.
    /// </summary>
    public static class UI
    {
        public static Task<bool> Run(Action action) => Handlers.UI.Run(action);
    }
}
