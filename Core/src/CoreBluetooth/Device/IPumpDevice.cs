/*
 * Contract for a pump device: demo, started and paused flags, its listener and info are read-only,
 * while connecting, pausing, renaming, padlock toggling and mode changes all run asynchronously;
 * those returning Task<bool> yield a bool result, whereas the mode setters return plain Tasks with
 * no value.
 */
using System.Threading.Tasks;

namespace CoreBluetooth.Device
{
    public interface IPumpDevice {
        bool IsDemo
        {
            get;
        }
        bool IsStarted
        {
            get;
        }
        bool IsPaused
        {
            get;
        }

        PumpListener Listener {
            get;
        }

        PumpInfo Info {
            get;
        }


        Task<bool> Connect ();
        Task<bool> Disconnect ();

        Task<bool> PauseConnexion();
        Task<bool> ResumeConnexion();

        Task<bool> SetName(string name);


        Task<bool> TooglePadlock();

        Task SetModeMinMax(int percent);
        Task SetModeConstant(int curve);
        Task SetModeProportional(int curve);
        Task SetModeAutomatic();
        Task SetModeDisable();
    }
}
