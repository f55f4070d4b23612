/*
 * Tracks the device's input state from two status bytes and reports changes to the manager's
 * listener. Handle_R1All reads emergency stop and the manual open, close and vibrate bits, and
 * Handle_R2All reads the RF ones. Each handler keeps its own flags, but the Open, Close and
 * Vibrate values reported combine both sources. After updating the flags, each handler recomputes
 * StatusType. Restore replays the current state to a listener that attaches later.
 */
using CoreBluetooth.Interfaces;

namespace CoreBluetooth.Handlers
{
    public class MainInStatus
    {
        public StatusType StatusType { get; private set; }
        /// <summary>
        /// Holds the last status sent through StatusUpdated and, together with StatusState, is used
        /// to drop repeats; because it has a public setter, writing it changes what counts as a
        /// repeat.
        /// </summary>
        public Status Status { get; set; }
        public bool StatusState { get; private set; }

        private bool _EmergencyStop = false;

        /// <summary>
        /// Setting this directly sends no notification; the next Handle_R1All compares the incoming
        /// bit with the value that was written.
        /// </summary>
        public bool EmergencyStop
        {
            get => _EmergencyStop;
            set => _EmergencyStop = value;
        }

        private bool Manual_Open = false;
        private bool Manual_Close = false;
        private bool Manual_Vibrate = false;

        private bool RF_Open = false;
        private bool RF_Close = false;
        private bool RF_Vibrate = false;

        private bool Open => Manual_Open || RF_Open;
        private bool Close => Manual_Close || RF_Close;
        private bool Vibrate => Manual_Vibrate || RF_Vibrate;

        private bool Manual => Manual_Open || Manual_Close || Manual_Vibrate;
        private bool RF => RF_Open || RF_Close || RF_Vibrate;

        public IManager Manager { get; private set; }

        public MainInStatus(IManager manager)
        {
            Manager = manager;
        }

        /// <summary>
        /// Unlike StatusUpdated, this notifies on every call even when the type is unchanged, so
        /// each handled byte produces one StatusTypeUpdate when a listener is set.
        /// </summary>
        private void StatusChanged(StatusType type)
        {
            StatusType = type;
            Manager.Listener?.StatusTypeUpdate(type);
        }

        /// <summary>
        /// Only the last pair is remembered, so (Open, true) after (Close, true) is sent, but a
        /// second (Open, true) right after the first is dropped even if it came from the other
        /// source.
        /// </summary>
        private void StatusUpdated(Status type, bool state)
        {
            if (Status == type && state == StatusState)
                return;

            Status = type;
            StatusState = state;
            Manager.Listener?.StatusUpdate(type, state);
        }

        /// <summary>
        /// Sends only the states that are currently on; a listener gets no call for an action that
        /// is off.
        /// </summary>
        public void Restore(IConnexion listener)
        {
            if (StatusType != StatusType.None && listener != null)
                listener.StatusTypeUpdate(StatusType);

            if (EmergencyStop && listener != null)
                listener.StatusUpdate(Status.EmergencyStop, true);

            if (Open && listener != null)
                listener.StatusUpdate(Status.Open, true);

            if (Close && listener != null)
                listener.StatusUpdate(Status.Close, true);

            if (Vibrate && listener != null)
                listener.StatusUpdate(Status.Vibrate, true);
        }

        public void Handle_R1All(byte b)
        {
            // Example: b = 0xC4 sets emergency stop, manual open and manual vibrate; with bit 0x20
            // clear, manual close is off.
            bool emergencyStop = ((b & 0x80) != 0);
            bool manualOpen = ((b & 0x40) != 0);
            bool manualClose = ((b & 0x20) != 0);
            bool manualVibrate = ((b & 0x4) != 0);

            if (EmergencyStop != emergencyStop)
            {
                EmergencyStop = emergencyStop;
                StatusUpdated(Status.EmergencyStop, EmergencyStop);
            }

            if (Manual_Open != manualOpen)
            {
                Manual_Open = manualOpen;
                // Reports the combined Open, so clearing the manual bit still reports true while
                // RF_Open is set.
                StatusUpdated(Status.Open, Open);
            }

            if (Manual_Close != manualClose)
            {
                Manual_Close = manualClose;
                StatusUpdated(Status.Close, Close);
            }

            if (Manual_Vibrate != manualVibrate)
            {
                Manual_Vibrate = manualVibrate;
                StatusUpdated(Status.Vibrate, Vibrate);
            }

            // RF is checked before Manual, so the type is RF when both sources are active; the RF
            // flags used here come from the last Handle_R2All call.
            if (RF)
            {
                StatusChanged(StatusType.RF);
                return;
            }
            if (Manual)
            {
                StatusChanged(StatusType.Manual);
                return;
            }
            StatusChanged(StatusType.None);
        }

        public void Handle_R2All(byte b)
        {
            // Bit 0x20 means RF close here but manual close in the R1 byte, so each byte must go
            // to its matching handler.
            bool rfClose = ((b & 0x20) != 0);
            bool rfOpen = ((b & 0x10) != 0);
            bool rfVibrate = ((b & 0x8) != 0);

            if (RF_Close != rfClose)
            {
                RF_Close = rfClose;
                StatusUpdated(Status.Close, Close);
            }

            if (RF_Open != rfOpen)
            {
                RF_Open = rfOpen;
                StatusUpdated(Status.Open, Open);
            }

            if (RF_Vibrate != rfVibrate)
            {
                RF_Vibrate = rfVibrate;
                StatusUpdated(Status.Vibrate, Vibrate);
            }

            if (RF)
            {
                StatusChanged(StatusType.RF);
                return;
            }
            if (Manual)
            {
                StatusChanged(StatusType.Manual);
                return;
            }
            StatusChanged(StatusType.None);
        }
    }
}
