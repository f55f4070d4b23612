/*
 * Drives one BLE device through the CReadWrite characteristic. Open, Close and Vibrate queue a
 * loop that resends the matching command every Const.SendInterval until _operation_type changes.
 * Incoming bytes are cut into fixed-length answers, and register reads are routed to the status,
 * firmware and cycle-counter parsers. After each send a one-shot 1.5 s timer is armed, and any
 * parsed answer cancels it. If the timer fires first, the mechanical-key state is raised and a
 * ping is sent; a valid ping-response frame then marks NoFirmware and asks the listener for an
 * update. Version and action-count queries return tasks that are completed by read callbacks, by 5
 * s timeouts or by OnDisconnect.
 */
using CoreBluetooth.Handlers;
using CoreBluetooth.Interfaces;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace CoreBluetooth.Bluetooth
{
    /// <summary>
    /// Each instance owns its parsers, receive buffers and timers, which OnDisconnect rebuilds,
    /// while the beep and vibrate subjects are static and shared.
    /// </summary>
    public class BleNormal : IReceiver, IDisposable
    {
        public IManager Manager { get; private set; }
        public MainInStatus MainInStatus { get; private set; }
        public CyclesCounter CyclesCounter { get; private set; }
        /// <summary>
        /// Collects the firmware version bytes from FWR reads; GetTelranexVersion resets it before
        /// each request and OnDisconnect replaces it.
        /// </summary>
        private Firmware firmware = new Firmware();
        public LastCmd LastCmd { get; private set; }

        /// <summary>
        /// Holds bytes for ping-response frames across calls. It is filled only while
        /// MechanicalKeyState is true, so it is separate from readBytes.
        /// </summary>
        private List<byte> _pingResponseBytes = new List<byte>();

        /// <summary>
        /// These subjects are static, so subscribers to WhenBeep and WhenVibrate get events from
        /// every BleNormal instance.
        /// </summary>
        private static Subject<OperationType> subject_beep = new Subject<OperationType>();
        private static Subject<OperationType> subject_vibrate = new Subject<OperationType>();
        public static IObservable<OperationType> WhenBeep => subject_beep.AsObservable();
        public static IObservable<OperationType> WhenVibrate => subject_vibrate.AsObservable();

        private System.Threading.Timer _mechanicalKeyTimer;
        private System.Threading.Timer _firmware_timeout_timer;
        private System.Threading.Timer _actions_timeout_timer;

        public bool MechanicalKeyState { get; set; }
        public enum OperationType
        {
            None = 0,
            Open = 1,
            Close = 2,
            Vibrate = 3
        }

        /// <summary>
        /// beep_count counts sends in the Open and Close loops and is not reset when a new
        /// operation starts. Starting from 5, it counts 4, 3, 2, 1, 0, -1 and beeps on the sixth
        /// send, then beeps every sixth send after that.
        /// </summary>
        private const int beep_count_max = 5;
        private int beep_count = beep_count_max;
        /// <summary>
        /// This is the loop condition of the Open, Close and Vibrate workers. Any other value ends
        /// the running loop after its current send and delay.
        /// </summary>
        private OperationType _operation_type;

        /// <summary>
        /// Ends any running loop and stops the timers, but, unlike OnDisconnect, it does not invoke
        /// the pending version or action callbacks.
        /// </summary>
        public void Dispose()
        {
            _mechanicalKeyTimer?.Dispose();
            _operation_type = OperationType.None;
            _firmware_timeout_timer?.Dispose();
            _actions_timeout_timer?.Dispose();
        }

        public BleNormal(IManager manager)
        {
            Manager = manager;
            MainInStatus = new MainInStatus(Manager);
            CyclesCounter = new CyclesCounter();
            LastCmd = new LastCmd(this);
        }

        /// <summary>
        /// Stops the repeat loops and all timers, completes a pending version or action read as
        /// timed out, and starts fresh parsers and empty receive buffers so no state carries over
        /// to the next connection.
        /// </summary>
        public void OnDisconnect()
        {
            _mechanicalKeyTimer?.Dispose();
            _mechanicalKeyTimer = null;
            _operation_type = OperationType.None;
            FirmwareCallBack?.Invoke("N/A");
            ActionsCallBack?.Invoke(-1, -1);
            _firmware_timeout_timer?.Dispose();
            _firmware_timeout_timer = null;
            _actions_timeout_timer?.Dispose();
            _actions_timeout_timer = null;

            MainInStatus = new MainInStatus(Manager);
            CyclesCounter = new CyclesCounter();
            LastCmd = new LastCmd(this);
            firmware = new Firmware();
            MechanicalKeyState = false;
            readBytes.Clear();
            _pingResponseBytes.Clear();
        }

        /// <summary>
        /// The timer is armed only when none is pending, so repeated sends do not push the 1500 ms
        /// deadline back. Any parsed answer cancels it through ResetMechanicalKeyTimer.
        /// </summary>
        public void StartMechanicalKeyTimer()
        {
            if (_mechanicalKeyTimer == null)
            {
                _mechanicalKeyTimer = new System.Threading.Timer(async _ =>
                {
                    // The timer disposes itself first, so the next Send_CReadWrite can arm a new
                    // one. The ping goes straight through Manager.Send, so sending it does not
                    // re-arm the timer.
                    _mechanicalKeyTimer?.Dispose();
                    _mechanicalKeyTimer = null;
                    if (Manager.LastCmd.NoFirmware)
                    {
                        return;
                    }
                    // If the key state is already raised, only the ping is repeated; otherwise the
                    // state is raised and reported once before the ping.
                    if (MechanicalKeyState) //answer not recieved yet
                    {
                        //try again
                        await Manager.Send(UUIDS.CReadWrite, Packet.Ping);
                    }
                    else
                    {
                        MechanicalKeyState = true;
                        Manager.Listener?.MechanicalKey(true);
                        await Manager.Send(UUIDS.CReadWrite, Packet.Ping);
                    }
                }, null, 1500, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Called for every parsed answer and for a valid ping response. It clears the key state
        /// and reports false to the listener.
        /// </summary>
        private void ResetMechanicalKeyTimer()
        {
            _mechanicalKeyTimer?.Dispose();
            _mechanicalKeyTimer = null;
            MechanicalKeyState = false;
            Manager.Listener?.MechanicalKey(false);
        }

        /// <summary>
        /// Returns null while fewer than 10 framed bytes are buffered, true for a ping-response
        /// frame whose CRC passes, and false when the CRC fails.
        /// </summary>
        private bool? IsPingResponse(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            _pingResponseBytes.AddRange(bytes);
            // Remove leading unknown bytes
            int index = _pingResponseBytes.IndexOf(Packet.StartByte);
            // With no start byte anywhere, the whole buffer is dropped, and the count check below
            // then returns null.
            if (index == -1)
            {
                _pingResponseBytes.Clear();
            }
            if (index > 0)
            {
                _pingResponseBytes.RemoveRange(0, index);
            }
            //am I complete ?
            if (_pingResponseBytes.Count < 10)
            {
                return null;
            }
            // A 0x5A not followed by 0xA7 does not start a reply: it is dropped and the search
            // goes on from the next 0x5A.
            if (_pingResponseBytes[1] != Packet.FramingPacketType.PingResponse)
            {
                _pingResponseBytes.RemoveAt(0);
                // The empty array adds nothing and only restarts the search on the bytes left in
                // the buffer.
                return IsPingResponse(new byte[0]);
            }

            // The 10 bytes are taken out of the buffer before the CRC check, so a frame with a bad
            // CRC is not tried again.
            byte[] frame = _pingResponseBytes.GetRange(0, 10).ToArray();
            _pingResponseBytes.RemoveRange(0, 10);

            if (!Packet.CheckCRC16(frame, 8, 9))
            {
                Manager.Listener?.Debug(" ERR CheckCRC16 #");
                return false;
            }
            Manager.Listener?.Debug(" <=PingResponse #");
            return true;
        }

        /// <summary>
        /// Calling Close, Vibrate, StopAllCmds, End or EmergencyStop ends this loop. The loop then
        /// emits a second vibrate event on its way out, so each Open or Close run gives a start
        /// event and an end event.
        /// </summary>
        public void Open()
        {
            _operation_type = OperationType.Open;

            ThreadPool.QueueUserWorkItem(async _ =>
            {
                subject_vibrate.OnNext(OperationType.Open);
                while (_operation_type == OperationType.Open)
                {
                    beep_count--;
                    if (beep_count < 0)
                    {
                        beep_count = beep_count_max;
                        subject_beep.OnNext(OperationType.Open);
                    }

                    await Send_CReadWrite(Cmd.Open());
                    await Task.Delay(Const.SendInterval);
                }
                subject_vibrate.OnNext(OperationType.Open);
            });
        }

        public void Close()
        {
            _operation_type = OperationType.Close;

            ThreadPool.QueueUserWorkItem(async _ =>
            {
                subject_vibrate.OnNext(OperationType.Close);
                while (_operation_type == OperationType.Close)
                {
                    beep_count--;
                    if (beep_count < 0)
                    {
                        beep_count = beep_count_max;
                        subject_beep.OnNext(OperationType.Close);
                    }

                    await Send_CReadWrite(Cmd.Close());
                    await Task.Delay(Const.SendInterval);
                }
                subject_vibrate.OnNext(OperationType.Close);
            });
        }

        /// <summary>
        /// Unlike Open and Close, this loop raises no beep or vibrate events.
        /// </summary>
        public void Vibrate()
        {
            _operation_type = OperationType.Vibrate;
            ThreadPool.QueueUserWorkItem(async _ =>
            {
                while (_operation_type == OperationType.Vibrate)
                {
                    await Send_CReadWrite(Cmd.Vibrate());
                    await Task.Delay(Const.SendInterval);
                }
            });
        }

        /// <summary>
        /// Changes _operation_type first, so a running loop stops sending before the stop command
        /// goes out.
        /// </summary>
        public async void StopAllCmds()
        {
            _operation_type = OperationType.None;
            await Send_CReadWrite(Cmd.StopAllCmds());
        }

        /// <summary>
        /// Ends the running loop locally without sending anything, then tells the listener the
        /// command has ended.
        /// </summary>
        public void End()
        {
            _operation_type = OperationType.None;
            Manager.Listener?.EndCmd();
        }

        public void EmergencyStop()
        {
            _operation_type = OperationType.None;
            ThreadPool.QueueUserWorkItem(async _ =>
            {
                await Send_CReadWrite(Cmd.EmergencyStop());
            });
        }

        /// <summary>
        /// Every command send goes through here, so each one arms the mechanical-key timer once the
        /// send has finished.
        /// </summary>
        public async Task Send_CReadWrite(byte[] bytes)
        {
            await Manager.Send(UUIDS.CReadWrite, bytes);
            StartMechanicalKeyTimer();
        }

        //is old data in readBytes
        private void ClearReadBytes()
        {
            // Drops the bytes in front of the first Const.End so a new answer can start there. For
            // example, an End byte at index 3 removes bytes 0 to 2. If End is at index 0 or not
            // present, the whole buffer is cleared.
            int index = readBytes.IndexOf(Const.End);
            if (index > 0 /*keep = 0 */)
            {
                readBytes.RemoveRange(0, index);
            }
            else
            {
                readBytes.Clear();
            }
        }

        private List<byte> readBytes = new List<byte>();
        /// <summary>
        /// Only CReadWrite data is handled. While the key state is raised, the same bytes feed both
        /// the ping-frame buffer and the answer buffer. Any exception in parsing or handling is
        /// swallowed.
        /// </summary>
        public void OnReceiveBytes(string uuid, byte[] bytes)
        {
            try
            {
                if (uuid == UUIDS.CReadWrite)
                {
                    readBytes.AddRange(bytes);
                    if (MechanicalKeyState)
                    {
                        var b = IsPingResponse(bytes);
                        if (b != null)
                        {
                            if (b == true)
                            {
                                // Setting NoFirmware makes later key-timer callbacks return
                                // without pinging again.
                                Manager.LastCmd.NoFirmware = true;
                                ResetMechanicalKeyTimer();
                                Manager.Listener?.ReqUpdate();
                            }
                            else
                            {
                                Manager.Listener?.MechanicalKey(true);
                            }
                        }
                    }

                    // Answers are taken from the front in Const.AnswerLenght chunks. Leftover
                    // bytes wait for the next notification.
                    while (readBytes.Count >= Const.AnswerLenght)
                    {
                        var answer = new Answer(readBytes.GetRange(0, Const.AnswerLenght).ToArray());
                        if (answer.FormatError) //is old data in readBytes; should not happen anymore, but we never know
                        {
                            ClearReadBytes();
                            continue;
                        }
                        OnNewAnswer(answer);
                        readBytes.RemoveRange(0, Const.AnswerLenght);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Any answer first cancels the key timer and resets the read-data timer. The checks then
        /// run in order: Error, Fault, Ackok, retry. Only a type R answer gets as far as the
        /// register dispatch.
        /// </summary>
        private async void OnNewAnswer(Answer answer)
        {
            ResetMechanicalKeyTimer();
            Manager.Listener?.Debug($"[BLE]<- Answer {answer.ToString()} ###");
            Manager.LastCmd.ResetReadDataTimer();


            if (answer.Error)
            {
                Manager.Listener?.Error(Core.Screens.TBluetooth.Error);
                return;
            }
            if (answer.Fault)
            {
                Manager.Listener?.Trouble();
                EndCmdIfDone();
                return;
            }
            if (answer.Ackok)
            {
                if (!Manager.LastCmd.NeedsAckok())
                {
                    EndCmdIfDone();
                }
                return;
            }
            if (Manager.LastCmd.ShouldRetry()) //ping comes back after repeating ack later packet; after firmware update
            {
                // Resends the stored C_Sent command instead of handling this answer.
                await Send_CReadWrite(Manager.LastCmd.C_Sent);
                return;
            }
            switch (answer.Type)
            {
                case Const.R:
                    // Bytes 1 to 3 of the read request are register addresses, and X, Y and Z are
                    // their values. If no read was recorded, a ReadStatus request is used as the
                    // layout. An address is skipped when it repeats the one before it, so {a, a,
                    // b} gives OnRead(a, X) and OnRead(b, Z).
                    byte[] req = Manager?.LastCmd?.R_Sent ?? Cmd.ReadStatus();
                    if (Manager?.LastCmd?.R_Sent != null)
                    {
                        // Busy and Clear run only when a read command was recorded on
                        // Manager.LastCmd.
                        Manager.LastCmd.Busy();
                        Manager.LastCmd.Clear();
                    }
                    OnRead(req[1], answer.X);
                    if (req[1] != req[2])
                    {
                        OnRead(req[2], answer.Y);
                    }
                    if (req[2] != req[3])
                    {
                        OnRead(req[3], answer.Z);
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes one register value by its address. Addresses not listed here are ignored.
        /// </summary>
        private async void OnRead(byte adr, byte val)
        {
            switch (adr)
            {
                case Cmd.TP.ACT_cover_percent:
                    Manager.Listener?.CoverPercent(val);
                    break;
                case Cmd.TP.Main_In_Status.R1_All:
                    // A value of zero raises the mechanical-key state at once and cancels the
                    // pending timer, without waiting for it to fire.
                    if (val == 0x00)
                    {
                        _mechanicalKeyTimer?.Dispose();
                        _mechanicalKeyTimer = null;
                        MechanicalKeyState = true;
                        Manager.Listener?.MechanicalKey(true);
                    }
                    else
                    {
                        MainInStatus.Handle_R1All(val);
                    }
                    break;
                case Cmd.TP.Main_In_Status.R2_All:
                    MainInStatus.Handle_R2All(val);
                    break;
                case Cmd.TP.FWR.build:
                case Cmd.TP.FWR.release:
                case Cmd.TP.FWR.minor:
                case Cmd.TP.FWR.major:
                    // Each firmware byte extends the version timeout to 5 s. The callback fires
                    // only when firmware.Handle reports the version complete.
                    ResetFirmwareTimeout();
                    if (firmware.Handle(adr, val))
                    {
                        FirmwareCallBack?.Invoke(firmware.Version);
                    }
                    break;
                case Cmd.TP.ACT1_TotalAll.OPEN.Low:
                case Cmd.TP.ACT1_TotalAll.OPEN.Mid:
                case Cmd.TP.ACT1_TotalAll.OPEN.High:
                case Cmd.TP.ACT1_TotalAll.CLOSE.Low:
                case Cmd.TP.ACT1_TotalAll.CLOSE.Mid:
                case Cmd.TP.ACT1_TotalAll.CLOSE.High:
                    ResetActionsTimeout();
                    // Handle returns true once the counts are complete. Counts of 0xFFFFFF (all 24
                    // bits set) are reported as 0.
                    if (CyclesCounter.Handle(adr, val))
                    {
                        int o = CyclesCounter.OpenActions;
                        int c = CyclesCounter.CloseActions;
                        o = o == 0xFFFFFF ? 0 : o;
                        c = c == 0xFFFFFF ? 0 : c;
                        ActionsCallBack?.Invoke(o, c);
                    }
                    else if (CyclesCounter.SendNext())
                    {
                        // When Handle is not yet done but SendNext is true, the close counts are
                        // requested after a 500 ms pause.
                        await Task.Delay(500);
                        await Send_CReadWrite(Cmd.ReadActionsClose());
                    }
                    break;

            }
        }

        /// <summary>
        /// A single slot, replaced by each GetTelranexVersion call and called with "N/A" on timeout
        /// or disconnect. TrySetResult ignores every call after the first, so later firmware reads
        /// do not change the result.
        /// </summary>
        private System.Action<string> FirmwareCallBack;
        private void ResetFirmwareTimeout()
        {
            // Does nothing when no version request is pending, because the timer exists only
            // between a request and its completion.
            if (_firmware_timeout_timer != null)
            {
                _firmware_timeout_timer.Change(5000, Timeout.Infinite); //reset timeout to 5s again
            }
        }
        /// <summary>
        /// Completes with the version string, or with "N/A" if 5 s pass after the last firmware
        /// byte or the link drops.
        /// </summary>
        public Task<string> GetTelranexVersion()
        {
            var task = new TaskCompletionSource<string>();
            ThreadPool.QueueUserWorkItem(async state =>
            {
                FirmwareCallBack = (v) =>
                {
                    _firmware_timeout_timer?.Dispose();
                    _firmware_timeout_timer = null;
                    task.TrySetResult(v);
                };
                // The timeout is armed before the request is sent, so the 5 s window includes the
                // send itself.
                _firmware_timeout_timer?.Dispose();
                _firmware_timeout_timer = new System.Threading.Timer(_ =>
                {
                    FirmwareCallBack?.Invoke("N/A");
                }, null, 5000 /*first time call in*/, Timeout.Infinite); //timeout
                firmware.Reset();
                await Send_CReadWrite(Cmd.ReadFirmwareVersion());
            });
            return task.Task;
        }
        /// <summary>
        /// Returns "N/A" when the manager has no BLE version.
        /// </summary>
        public string GetBleVersion()
        {
            return Manager.BleVersion ?? "N/A";
        }
        /// <summary>
        /// Same single-slot pattern as FirmwareCallBack. On timeout or disconnect it yields (-1,
        /// -1), which is not turned into 0.
        /// </summary>
        private System.Action<int, int> ActionsCallBack;
        private void ResetActionsTimeout()
        {
            if (_actions_timeout_timer != null)
            {
                _actions_timeout_timer.Change(5000, Timeout.Infinite); //reset timeout to 5s again
            }
        }
        /// <summary>
        /// Resets the counter, waits 500 ms and then reads the open counts. OnRead then requests
        /// the close counts, and the task completes with both, or with (-1, -1) on timeout or
        /// disconnect.
        /// </summary>
        public Task<(int open, int close)> GetActions()
        {
            var task = new TaskCompletionSource<(int, int)>();
            ThreadPool.QueueUserWorkItem(async state =>
            {
                ActionsCallBack = (open, close) =>
                {
                    _actions_timeout_timer?.Dispose();
                    _actions_timeout_timer = null;
                    task.TrySetResult((open, close));
                };
                _actions_timeout_timer?.Dispose();
                _actions_timeout_timer = new System.Threading.Timer(_ =>
                {
                    ActionsCallBack?.Invoke(-1, -1);
                }, null, 5000 /*first time call in*/, Timeout.Infinite); //timeout
                CyclesCounter.Reset();
                await Task.Delay(500);
                await Send_CReadWrite(Cmd.ReadActionsOpen());
            });
            return task.Task;
        }
        private void EndCmdIfDone()
        {
            // Used after Fault answers and after Ackok answers that LastCmd does not need. End
            // runs only when Manager.LastCmd reports the command finished.
            if (Manager.LastCmd.ShouldEndCmd())
            {
                End();
            }
        }
    }
}
