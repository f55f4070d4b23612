/*
 * Runs a firmware update over BLE as a state machine driven by OnState and by the connection
 * callbacks this class receives as an IConnexion. Start checks the byte buffer, initialises the
 * manager with this object and moves through Init to Connect; the Connected callback then advances
 * to a check for the OTA service and the write of the update command on the control
 * characteristic. If the link drops in that state the run restarts from Init; if it holds for
 * Const.OTABegin, the file is streamed in blocks on the data characteristic, and End writes the
 * app-mode command and stops BLE. A watchdog timer, pushed back by every state change and progress
 * update, fails the run when nothing happens for Const.OTATimeout, and every outcome is reported
 * through Done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using CoreBluetooth.Handlers;
using CoreBluetooth.Interfaces;

namespace CoreBluetooth.Bluetooth
{
    public class BleOTA : IConnexion, IReceiver
    {
        private const string TAG = "[BLE][OTA]";

        /// <summary>
        /// Emits the outcome each time Done runs: true after End, false on any failure or on the
        /// watchdog.
        /// </summary>
        public IObservable<bool> WhenUpdateDone => _subject_update_done.AsObservable();
        /// <summary>
        /// Emits 0 to 100 during a run, and -1 when Done reports failure.
        /// </summary>
        public IObservable<int> WhenUpdateProgressUpdated => _subject_update_progress_updated.AsObservable();
        private readonly Subject<bool> _subject_update_done = new Subject<bool>();
        private readonly Subject<int> _subject_update_progress_updated = new Subject<int>();

        public bool InProgress { get; private set; } = false;
        public int Progress { get; private set; } = 0;
        /// <summary>
        /// Stays null until the first Done, then holds the result of the last run.
        /// </summary>
        public bool? IsDone { get; set; } = null;

        /// <summary>
        /// One-shot watchdog created in Start and nulled by Done, so ResetTimeout does nothing once
        /// a run has ended.
        /// </summary>
        Timer _update_timer = null;
        /// <summary>
        /// Delay between the update command and the upload; Disconnected disposes it so a dropped
        /// link does not also start the upload.
        /// </summary>
        Timer _beginTimer = null;
        /// <summary>
        /// Length of the file as given to Start; _file shrinks during the upload, so this is the
        /// fixed base for the percentage.
        /// </summary>
        int _file_count = 0;

        /// <summary>
        /// Manager listener captured in Start; the forwarded IConnexion events below go to it.
        /// </summary>
        IConnexion _inner_listener;
        List<byte> _file = new List<byte>();
        public IManager Manager { get; private set; }
        public IConnexion Listener { get { return Manager.Listener; } }
        Notify _notify;

        /// <summary>
        /// Read by the Connected and Disconnected callbacks to decide whether an event advances,
        /// restarts or fails the run.
        /// </summary>
        State _currentState;

        public BleOTA(IManager manager)
        {
            Manager = manager;
        }

        public void OnDisconnect()
        {

        }

        enum State
        {
            None,
            Init,
            Connect,
            Connected,
            ResetToDFU,
            Begin,
            UploadWithRsp,
            UploadWithoutRsp,
            End
        }

        public void Start(List<byte> file, INotify notify)
        {
            // Built before the empty-file check because the Done call there reaches SetProgress,
            // which calls _notify.Update.
            _notify = new Notify(notify);

            if (file == null || file.Count == 0)
            {
                Listener.Error(Core.Screens.TUpdate.UpdateFaild);
                Done(false);
                return;
            }

            Listener.ShowLoading();

            _inner_listener = Manager.Listener;
            _file = file;
            _file_count = _file.Count;

            Manager.Init(this, Type.Normal);
            InProgress = true;
            Manager.LastCmd.ReadData = false;
            OnState(State.Init);

            // Disposing any earlier watchdog keeps a second Start from leaving two timers; period
            // 0 makes the callback fire once.
            _update_timer?.Dispose();
            _update_timer = new Timer((_) =>
            {
                Done(false);
            }, null, Const.OTATimeout, 0);
        }

        void ResetTimeout()
        {
            // Restarts the full Const.OTATimeout countdown.
            if (_update_timer != null)
            {
                _update_timer.Change(Const.OTATimeout, 0);
            }
        }

        /// <summary>
        /// Failed-write budget for the current block, reset to 3 on each successful write.
        /// </summary>
        int send_try = 0;

        void Done(bool success)
        {
            _update_timer?.Dispose();
            _update_timer = null;
            Listener.HideLoading();
            InProgress = false;
            IsDone = success;
            // SetProgress ignores a value equal to the current one, so a success that already
            // reached 100 is not reported twice.
            SetProgress(success ? 100 : -1);
            Console.WriteLine($"{TAG} Done={success} #");
            _subject_update_done?.OnNext(success);

            // Runs on both outcomes, after observers have been told.
            BleManager.Pause();
        }

        /// <summary>
        /// async void, so callers do not wait: Init, Connected and Begin chain straight into the
        /// next state, while Connect and ResetToDFU end and wait for a callback or a timer.
        /// </summary>
        async void OnState(State state)
        {
            ResetTimeout();
            _currentState = state;

            switch (state)
            {
                case State.Init:
                    // Init is entered again after the restart from ResetToDFU; the upload has not
                    // started then, so the buffer is still whole.
                    if (_file.Any() == false)
                    {
                        Listener?.Debug($"{TAG} Error, DFU file read failed");
                        Done(false);
                        break;
                    }

                    SetProgress(0);
                    OnState(State.Connect);
                    break;

                case State.Connect:
                    Listener?.Debug($"{TAG} Connecting...");

                    // Success does not move the state on here; the Connected callback does that
                    // while the state is still Connect.
                    var ok = await BleManager.Resume(this, Manager.Device, Type.Normal, true);
                    if (!ok)
                    {
                        Listener?.Debug($"{TAG} Error, Not Connected");
                        Done(false);
                        break;
                    }

                    break;

                case State.Connected:
                    Listener?.Debug($"{TAG} Connected");

                    if (!Manager.HasOTAService)
                    {
                        Listener?.Debug($"{TAG} Error, no valid OTA characteristics found");
                        Done(false);
                        break;
                    }

                    Listener?.Debug($"{TAG} Restarting target.");
                    OnState(State.ResetToDFU);
                    break;

                case State.ResetToDFU:
                    // What follows depends on the link: a drop in this state makes Disconnected
                    // restart from Init, and each new connection repeats this write.
                    bool isUpdateSent = await Manager.Send(UUIDS.BLE.C_OTA_Control, Const.OTA.Control.Update);
                    if (isUpdateSent == false)
                    {
                        Listener?.Debug($"{TAG} Error,[ResetToDFU], characteristic write failed");
                        Done(false);
                        break;
                    }

                    _beginTimer?.Dispose();
                    // Fires once on a thread-pool thread after Const.OTABegin unless Disconnected
                    // disposes it first.
                    _beginTimer = new Timer((_) =>
                    {
                        OnState(State.Begin);
                    }, null, Const.OTABegin, 0);
                    break;

                case State.Begin:
                    Listener?.Debug($"{TAG} DFU mode...");
                    Listener?.Debug($"{TAG} OTA DFU - write with response");
                    OnState(State.UploadWithoutRsp);
                    break;

                case State.UploadWithoutRsp:
                    SendDfuBlock();
                    break;

                // Disconnected ignores this state, so the link loss caused by BleManager.Stop
                // below does not fail the run.
                case State.End:
                    Listener?.ShowLoading();
                    Listener?.Debug($"{TAG} Finishing DFU block...");

                    var isAppModeSent = await Manager.Send(UUIDS.BLE.C_OTA_Control, Const.OTA.Control.AppMode);
                    if (isAppModeSent == false)
                    {
                        Listener?.Debug($"{TAG} Error,[End], characteristic write failed");
                        Done(false);
                        break;
                    }

                    await Task.Delay(1000);

                    await BleManager.Stop();
                    await Task.Delay(1000);

                    SetProgress(100);
                    Done(true);
                    break;
            }
        }

        /// <summary>
        /// Bytes per write on the data characteristic, and the milliseconds waited after each
        /// write.
        /// </summary>
        int packet_size = 55;
        int packet_delay = 5;

        void SetProgress(int progress)
        {
            // The watchdog is pushed back even when the value is unchanged, so small blocks that
            // do not move the percentage still keep the run alive.
            ResetTimeout();

            // Suppresses repeats, e.g. consecutive blocks of a large file that both round down to
            // 3.
            if (Progress == progress)
            {
                return;
            }

            // Observers are notified on the caller's thread, in the order the values are set.
            Progress = progress;
            _subject_update_progress_updated?.OnNext(progress);
            _notify.Update(progress);
            Console.WriteLine($"{TAG} Progress={progress}]");
        }

        /// <summary>
        /// Consumes _file from the front one block at a time and moves to End only once it is
        /// empty; a 1000-byte file goes as 18 blocks of 55 bytes and one of 10.
        /// </summary>
        async void SendDfuBlock()
        {
            send_try = 3;

            while (_file.Any())
            {
                // A run Done has ended (watchdog or dropped link) sends nothing more and does not
                // reach End.
                if (!InProgress)
                    return;

                var size = _file.Count > packet_size ? packet_size : _file.Count;
                var data = _file.GetRange(0, size).ToArray();
                _file.RemoveRange(0, size);
                var rsp = await Manager.Send(UUIDS.BLE.C_OTA_Data, data);
                await Task.Delay(packet_delay);

                // Integer percentage of bytes taken off the buffer: after the first 55 bytes of
                // 1000, (1000 - 945) * 100 / 1000 = 5.
                var progress = (_file_count - _file.Count) * 100 / _file_count;
                SetProgress(progress);

                if (rsp)
                {
                    send_try = 3;
                    continue;
                }

                send_try--;
                if (send_try > 0)
                {
                    // The failed block goes back to the front, so the next pass resends the same
                    // bytes; three failed writes in a row, with no success between them, end the
                    // run.
                    _file.InsertRange(0, data);
                    Listener?.Debug($"{TAG} Retry,SendDfuBlock, characteristic write failed");
                    await Task.Delay(packet_delay);
                    continue;
                }

                Listener?.Debug($"{TAG} Error,SendDfuBlock, characteristic write failed");
                Done(false);
                return;
            }

            OnState(State.End);
        }

        #region Event
        /// <summary>
        /// The IConnexion members below forward to _inner_listener, except the connection
        /// callbacks, which drive the state machine, and the empty ones.
        /// </summary>
        void IConnexion.ShowToast(string msg)
        {
            _inner_listener?.ShowToast(msg);
        }

        void IConnexion.Error(string err)
        {
            // Errors are passed on as Debug messages, not as Error.
            _inner_listener?.Debug(err);
        }

        void IConnexion.ShowLoading()
        {
            _inner_listener?.ShowLoading();
        }

        void IConnexion.HideLoading()
        {
            _inner_listener?.HideLoading();
        }

        void IConnexion.Connected(string fw)
        {
            // Only a connection made while waiting in Connect advances the run; in other states
            // the callback is ignored.
            switch (_currentState)
            {
                case State.Connect:
                    OnState(State.Connected);
                    break;
            }
        }

        void IConnexion.Disconnected()
        {
            // Cancelled before the switch so a drop during the ResetToDFU wait cannot also start
            // the upload.
            _beginTimer?.Dispose();
            _beginTimer = null;

            // A drop during ResetToDFU starts a new connection from Init; Connect and End ignore
            // it; in every other state, including the upload, it fails the run.
            switch (_currentState)
            {
                case State.ResetToDFU:
                    _inner_listener?.Debug($"{TAG} Reconnecting...");
                    OnState(State.Init);
                    break;
                case State.Connect:
                case State.End:
                    break;

                default:
                    _inner_listener?.Debug($"{TAG} Error, Connection closed");
                    Done(false);
                    break;
            }
        }

        void IConnexion.ReqUpdate()
        {

        }

        void IConnexion.MechanicalKey(bool off)
        {
            _inner_listener?.MechanicalKey(off);
        }

        void IConnexion.Trouble()
        {
            _inner_listener?.Trouble();
        }

        void IConnexion.EndCmd()
        {
            _inner_listener?.EndCmd();
        }

        void IConnexion.StatusTypeUpdate(StatusType type)
        {
            _inner_listener?.StatusTypeUpdate(type);
        }

        void IConnexion.StatusUpdate(Status status, bool val)
        {
            _inner_listener?.StatusUpdate(status, val);
        }

        void IConnexion.CoverPercent(int percent)
        {
            _inner_listener?.CoverPercent(percent);
        }

        void IConnexion.Debug(string msg)
        {
            _inner_listener?.Debug(msg);
        }

        void IReceiver.OnReceiveBytes(string uuid, byte[] bytes)
        {
            
        }
        #endregion
    }
}
