/*
 * Runs a firmware update over BLE as a state machine driven by the device's replies. FlashTelranex
 * switches the device into its bootloader through the control characteristic, then pings once a
 * second until a ping response arrives. Notifications on the read/write characteristic collect in
 * a buffer, and ReceiveBytes cuts them into frames for OnAnswer. OnAnswer moves through erase,
 * WriteMemory, chunked WriteData with a device Ack for each chunk, and Reset, sending the next
 * command from inside each handler. The byte queue, the current chunk, retry counters and two
 * timers are shared between thread-pool callbacks and notification handlers. Progress goes out
 * through two subjects and the Notify wrapper, and Done ends every run that got past the early
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Core.Extensions;
using CoreBluetooth.Handlers;
using CoreBluetooth.Interfaces;

namespace CoreBluetooth.Bluetooth
{
    /// <summary>
    /// The manager forwards characteristic updates here through IReceiver, but only while its
    /// CurrentType is Bootloader.
    /// </summary>
    public class BleBootloader : IReceiver
    {
        private const bool DEBUG_MODE = false;
        private const string TAG = "[BLE][Bootloader]";
        /// <summary>
        /// Data-phase progress is scaled into 6..97. The fixed steps set in CurrentState use 2 to 5
        /// and 98, so the two ranges never overlap.
        /// </summary>
        private const int Min_Write_Data_Progress = 6;
        private const int Max_Write_Data_Progress = 97;
        /// <summary>
        /// Payload bytes taken from the image for each WriteData command. The whole command packet
        /// is then cut into BlePacketSize writes.
        /// </summary>
        private const int UpdatePacketSize = 234;

        private const int BlePacketSize = 30;

        private readonly Subject<bool> _subject_bootloader_done = new Subject<bool>();
        private readonly Subject<int> _subject_bootloader_progress_updated = new Subject<int>();
        /// <summary>
        /// Receive buffer. Notification fragments pile up here until ReceiveBytes can cut a whole
        /// frame from its front.
        /// </summary>
        private readonly List<byte> readBytes = new List<byte>();

        /// <summary>
        /// One-shot watchdog that calls CloseAndFalse after Const.BootloaderTimeout. Each Send
        /// pushes the deadline back through ResetTimeout.
        /// </summary>
        private Timer _flash_telranex_timer;
        /// <summary>
        /// Repeating timer that resends Ping until a valid ping response disposes it.
        /// </summary>
        private Timer _flash_telranex_ping;

        private Stopwatch _sw;
        /// <summary>
        /// Padded image size captured in WriteMemory. It is the denominator of data-phase progress
        /// and stays 0 until WriteMemory runs.
        /// </summary>
        private int _flash_data_count;
        /// <summary>
        /// Padded image still to send. WriteData removes chunks from its front, and a Nak puts the
        /// last chunk back.
        /// </summary>
        private List<byte> _flash_data = new List<byte>();
        /// <summary>
        /// The chunk most recently sent, kept so that a Nak can resend exactly the same bytes.
        /// </summary>
        private byte[] _writeData;
        private int _writeDataTrys = 5;

        /// <summary>
        /// Payload gathered from Data frames while in ReadData. It is cleared when a
        /// ReadMemoryResponse arrives.
        /// </summary>
        private readonly List<byte> _readData = new List<byte>();

        private Notify _notify;

        public IObservable<bool> WhenBootloaderDone =>
            _subject_bootloader_done.AsObservable();

        public IObservable<int> WhenBootloaderProgressUpdated =>
            _subject_bootloader_progress_updated.AsObservable();

        public bool InProgress { get; private set; }
        public int Progress { get; private set; }

        /// <summary>
        /// Stays null until Done runs, and OnDisconnect sets it back to null. It has a public
        /// setter, so outside code can change it too.
        /// </summary>
        public bool? IsDone { get; set; }

        /// <summary>
        /// Ping ticks left before the run fails. Ping sets it back to 10.
        /// </summary>
        private int _ping_trys_left = 10;

        private BootloaderState _currentState;
        private BootloaderState _nextState;

        /// <summary>
        /// Setting the same state again does nothing, so each fixed progress step is reported only
        /// when the state is first entered. For example, WriteData is set again for every chunk but
        /// reports 5 only once, and after that the Ack-driven values of 6 and up are not pulled
        /// back to 5.
        /// </summary>
        private BootloaderState CurrentState
        {
            get => _currentState;
            set
            {
                if (_currentState == value) return;
                _currentState = value;
                switch (_currentState)
                {
                    case BootloaderState.Ping:
                        ProgressUpdated(2);
                        break;
                    case BootloaderState.FlashEraseRegion:
                        ProgressUpdated(3);
                        break;
                    case BootloaderState.WriteMemory:
                        ProgressUpdated(4);
                        break;
                    case BootloaderState.WriteData:
                        ProgressUpdated(5);
                        break;
                    case BootloaderState.Reset:
                        ProgressUpdated(98);
                        break;
                }
            }
        }

        public IManager Manager { get; private set; }

        public BleBootloader(IManager manager)
        {
            Manager = manager;
        }

        /// <summary>
        /// Only bytes from the read/write characteristic are parsed. Values from any other
        /// characteristic are ignored.
        /// </summary>
        public void OnReceiveBytes(string uuid, byte[] b)
        {
            if (uuid == UUIDS.CReadWrite)
                ReceiveBytes(b);
        }

        /// <summary>
        /// Clears all per-run state, so a later FlashTelranex starts with five write retries, an
        /// empty buffer and no running timers.
        /// </summary>
        public void OnDisconnect()
        {
            _flash_telranex_timer?.Dispose();
            _flash_telranex_timer = null;
            _flash_telranex_ping?.Dispose();
            _flash_telranex_ping = null;
            // The backing fields are written directly, bypassing the CurrentState setter, so the
            // reset reports no progress.
            _currentState = BootloaderState.None;
            _nextState = BootloaderState.None;
            InProgress = false;
            Progress = 0;
            IsDone = null;
            _sw?.Stop();
            readBytes?.Clear();
            _flash_data?.Clear();
            _flash_data_count = 0;
            _writeData = null;
            _writeDataTrys = 5;
        }

        /// <summary>
        /// Switches the manager's routing to Bootloader while keeping its current listener, so
        /// notifications reach this instance. It also clears any leftover receive bytes.
        /// </summary>
        private void Init()
        {
            Manager.Init(Manager.Listener, Type.Bootloader);
            CurrentState = BootloaderState.None;
            readBytes.Clear();
        }

        /// <summary>
        /// Does nothing when no watchdog exists, that is, before FlashTelranex creates one or after
        /// Done disposes it.
        /// </summary>
        private void ResetTimeout()
        {
            _flash_telranex_timer?.Change(Const.BootloaderTimeout, 0);
        }

        /// <summary>
        /// Ends a run: stops the watchdog, reports 100 or -1, emits on WhenBootloaderDone and then
        /// schedules the manager's delayed disconnect.
        /// </summary>
        private void Done(bool success)
        {
            _flash_telranex_timer?.Dispose();
            _flash_telranex_timer = null;

            // Two seconds later, on a pool thread, AppMode is written to the control
            // characteristic after success and failure alike. A failed write is only logged.
            ThreadPool.QueueUserWorkItem(async _ =>
            {
                await Task.Delay(2000);
                Manager.Listener?.Debug($"{TAG} CControl_AppMode #");
                var ok = await Manager.Send(UUIDS.CControl, Const.Control.AppMode);
                if (!ok) Manager.Listener?.Debug($"{TAG} Error writing reseting control #");
            });

            Manager.Listener?.HideLoading();
            InProgress = false;
            IsDone = success;
            ProgressUpdated(success ? 100 : -1);
            Manager.Listener?.Debug($"{TAG} Done={success} #");
            _subject_bootloader_done?.OnNext(success);

            // Pause only arms the manager's disconnect timer, so the connection stays open until
            // Const.ManagerTimeout passes.
            BleManager.Pause();
        }

        /// <summary>
        /// Drops a value equal to the current Progress. Observers are told on the caller's thread,
        /// so they see the values in the order they were set.
        /// </summary>
        private void ProgressUpdated(int progress)
        {
            if (Progress == progress) return;
            Progress = progress;
            _subject_bootloader_progress_updated?.OnNext(progress);
            // _notify is created at the start of FlashTelranex, so progress can only be reported
            // once a run has begun.
            _notify.Update(progress);
            Manager.Listener?.Debug($"{TAG} P={progress} #");
        }

        /// <summary>
        /// Serves as the watchdog's callback and as the failure path before the ping phase starts.
        /// </summary>
        private void CloseAndFalse()
        {
            _flash_telranex_timer?.Dispose();
            _flash_telranex_timer = null;
            Done(false);
        }

        /// <summary>
        /// Returns at once, and all the work runs on the thread pool. The caller learns the outcome
        /// from WhenBootloaderDone and the progress stream.
        /// </summary>
        public void FlashTelranex(byte[] bytes, INotify notify)
        {
            ThreadPool.QueueUserWorkItem(async _ =>
            {
                _notify = new Notify(notify);
                ProgressUpdated(0);
                // These early failures report -1 and emit done=false directly instead of calling
                // Done. So no AppMode command is sent, no pause is scheduled and IsDone stays
                // unchanged.
                if (!Manager.HasAppService)
                {
                    Manager.Listener?.Debug($"{TAG} ERR HasAppService #");
                    ProgressUpdated(-1);
                    _subject_bootloader_done?.OnNext(false);
                    return;
                }

                if (bytes == null)
                {
                    Manager.Listener?.Debug($"{TAG} ERR bytes=null #");
                    ProgressUpdated(-1);
                    _subject_bootloader_done?.OnNext(false);
                    return;
                }
                InProgress = true;
                Init();
                _flash_data.Clear();
                // Example of the padding below: a 1001-byte image gets three 0xFF bytes and
                // becomes 1004 bytes, and an empty array stays empty.
                _flash_data.AddRange(bytes);
                //Prevent the bootloader from hanging
                while (_flash_data.Count % 4 != 0)
                    _flash_data.Add(0xff);
                _flash_telranex_timer?.Dispose();
                // The watchdog starts before the connection check, so it covers the bootloader
                // switch, the 3 s wait and the ping phase.
                _flash_telranex_timer = new Timer(_ => CloseAndFalse(), null, Const.BootloaderTimeout, 0); //15s 
                if (!Manager.IsConnected)
                {
                    Manager.Listener?.Debug($"{TAG} ERR IsConnected #");
                    CloseAndFalse();
                    return;
                }

                Manager.Listener?.Debug($"{TAG} CControl_Bootloader #");
                // Asks the device to reboot into the bootloader. If this write fails, the run
                // ends there as a failure and no ping is sent.
                var ok = await Manager.Send(UUIDS.CControl, Const.Control.Bootloader);
                if (!ok)
                {
                    Manager.Listener?.Debug($"{TAG} ERR CControl_Bootloader #");
                    CloseAndFalse();
                    return;
                }
                await Task.Delay(3000); //3s for update CControl
                Ping();
            });
        }

        /// <summary>
        /// Every outgoing write goes through here, so each write restarts the watchdog. The 10 ms
        /// delay spaces out consecutive writes, so a packet cut into eight BLE writes waits at
        /// least 80 ms in delays.
        /// </summary>
        public async Task<bool> Send(byte[] bytes)
        {
            ResetTimeout();
            await Task.Delay(10);
            var ok = await Manager.Send(UUIDS.CReadWrite, bytes);
            return ok;
        }

        /// <summary>
        /// Frame parser. It appends new bytes, discards everything before the first start byte, and
        /// sizes the frame by its type byte: 10 bytes for a ping response, 2 for Ack or Nak, and 6
        /// plus the length field for Command or Data. An incomplete frame stays in the buffer until
        /// more bytes arrive.
        /// </summary>
        private void ReceiveBytes(byte[] bytes = null)
        {
            void GetAnwer(byte[] answer)
            {
                OnAnswer(answer);
                // Parsing repeats while at least two bytes remain, so several frames in one
                // notification are all handled. OnAnswer is async void, so this can go on before
                // that answer's sends have finished.
                if (readBytes.Count > 1)
                    ReceiveBytes();
            }

            if (bytes != null)
                readBytes.AddRange(bytes);
            byte[] packet;
            var answerStart = readBytes.IndexOf(Packet.StartByte); //Packet start
            if (answerStart == -1) return;
            if (answerStart > 0)
                readBytes.RemoveRange(0, answerStart);
            // The type byte is needed before the frame length can be known, so a lone start byte
            // waits for more bytes.
            if (readBytes.Count == 1) return;
            var answerType = readBytes[1];
            // An unknown type byte means the 0x5A was not a frame start: it is dropped and
            // parsing goes on from the next 0x5A.
            switch (answerType)
            {
                case Packet.FramingPacketType.PingResponse: //PingResponse
                    if (readBytes.Count < 10) return;
                    packet = readBytes.GetRange(0, 10).ToArray();
                    readBytes.RemoveRange(0, 10);
                    GetAnwer(packet);
                    break;

                case Packet.FramingPacketType.Ack: //Ack
                case Packet.FramingPacketType.Nak: //Nak
                    // At least 2 bytes are present here, because a buffer holding only the start
                    // byte returned above.
                    packet = readBytes.GetRange(0, 2).ToArray();
                    readBytes.RemoveRange(0, 2);
                    GetAnwer(packet);
                    break;

                case Packet.FramingPacketType.Command: //Command
                case Packet.FramingPacketType.Data: //Data
                    if (readBytes.Count < 4) return;
                    // The payload length comes from bytes 2 and 3. For example, a length of 12
                    // means the parser waits until 18 bytes are buffered.
                    var length = readBytes[2].ToNumber(readBytes[3]);
                    if (readBytes.Count < 6 + length) return;
                    packet = readBytes.GetRange(0, 6 + length).ToArray();
                    readBytes.RemoveRange(0, 6 + length);
                    GetAnwer(packet);
                    break;

                default:
                    readBytes.RemoveAt(0);
                    ReceiveBytes();
                    break;
            }
        }

        /// <summary>
        /// Handles one complete frame according to its type and CurrentState. Each branch sends the
        /// device's next expected command, so the device's replies drive the sequence forward.
        /// </summary>
        private async void OnAnswer(byte[] answer)
        {
            var answerType = answer[1];
            switch (answerType)
            {
                case Packet.FramingPacketType.PingResponse: //PingResponse
                    if (!answer.CheckCRC16(8, 9))
                    {
                        Manager.Listener?.Debug($"{TAG} ERR CheckCRC16 #");
                        return;
                    }

                    // Any ping response with a valid CRC stops the ping timer, even outside the
                    // Ping state. Only in the Ping state does it go on to the erase step.
                    _flash_telranex_ping?.Dispose();
                    _flash_telranex_ping = null;
                    if (CurrentState != BootloaderState.Ping)
                    {
                        Manager.Listener?.Debug($"{TAG} <= !PingResponse #");
                        return;
                    }

                    Manager.Listener?.Debug($"{TAG} <=PingResponse #");
                    var okErase = await FlashEraseRegion();
                    if (!okErase)
                    {
                        Manager.Listener?.Debug($"{TAG} ERR FlashEraseRegion #");
                        return;
                    }
                    break;

                case Packet.FramingPacketType.Nak: //Nak
                    Manager.Listener.Debug($"{TAG} <=Nak #");
                    switch (CurrentState)
                    {
                        case BootloaderState.WriteData when _writeData != null && _writeDataTrys > 0:
                            // Each chunk gets five resends; the counter is set back to 5 only
                            // when a chunk is acknowledged, so a sixth Nak ends the run.
                            _writeDataTrys--;
                            // The rejected chunk goes back to the front of the queue, so WriteData
                            // takes the same bytes again.
                            _flash_data.InsertRange(0, _writeData);
                            var ok = await WriteData();
                            if (!ok)
                                Manager.Listener.Debug($"{TAG} ERR WriteData #");
                            break;
                        // A Nak in any other state, or once the resends are used up, fails the
                        // run.
                        default:
                            Done(false);
                            break;
                    }
                    break;

                case Packet.FramingPacketType.Ack: //Ack
                    Manager.Listener.Debug($"{TAG} <=Ack #");
                    switch (CurrentState)
                    {
                        case BootloaderState.WriteData:
                            _writeDataTrys = 5;
                            // Scales the share of the image already sent into 6..97. For example,
                            // with 2340 bytes queued and 1170 left, 1170*91/2340 = 45, plus 6
                            // gives 51. When the queue is empty the result is 97.
                            var progress = ((_flash_data_count - _flash_data.Count) * (Max_Write_Data_Progress - Min_Write_Data_Progress) /
                                            _flash_data_count) + Min_Write_Data_Progress;
                            ProgressUpdated(progress);
                            // When the queue is empty nothing more is sent here. The device's
                            // WriteMemory GenericResponse then leads to Reset.
                            if (_flash_data.Count > 0)
                            {
                                var ok = await WriteData();
                                if (!ok)
                                    Manager.Listener.Debug($"{TAG} ERR WriteData #");
                            }
                            break;
                    }

                    break;

                case Packet.FramingPacketType.Data: //DataResponse
                    switch (CurrentState)
                    {
                        case BootloaderState.ReadData:
                            // Keeps only the payload after the 6-byte frame header.
                            _readData.AddRange(answer.ToList().GetRange(6, answer.Count() - 6));
                            var ok = await Ack();
                            if (!ok)
                                Manager.Listener.Debug($"{TAG} ERR Ack #");
                            break;
                    }

                    break;

                case Packet.FramingPacketType.Command: //CommandResponse
                    Manager.Listener.Debug($"{TAG} <=Command: #");
                    if (!answer.CheckCRC16(4, 5))
                    {
                        Manager.Listener?.Debug($"{TAG} ERR CheckCRC16 #");
                        return;
                    }

                    if (answer.Count() < 7) //fail if too less byte
                    {
                        Manager.Listener?.Debug($"{TAG} ERR Lenght #");
                        return;
                    }

                    switch (answer[6])
                    {
                        case Packet.ResponseTag.GenericResponse: //GenericResponse
                            Manager.Listener.Debug($"{TAG}   <=GenericResponse: #");
                            if (answer.Count() < 18) //fail if too less byte
                            {
                                Manager.Listener?.Debug($"{TAG} ERR Lenght #");
                                return;
                            }
                            // Status and command tag are each built from four bytes, at offsets 10
                            // and 14.
                            var status = answer[10].ToNumber(answer[11], answer[12], answer[13]);
                            var cmdTag = answer[14].ToNumber(answer[15], answer[16], answer[17]);
                            // Any status other than Success has already ended the run through
                            // Done(false).
                            if (OnError(status)) return;

                            switch (cmdTag)
                            {
                                //Verifies that flash is erased in range specified.
                                case Packet.CommandTag.FlashEraseRegion: //FlashEraseRegion
                                    Manager.Listener.Debug($"{TAG}     <=FlashEraseRegion ]#");
                                    // After the erase is confirmed, the response is acknowledged
                                    // and WriteMemory announces the image size.
                                    var okAck = await Ack();
                                    if (!okAck)
                                    {
                                        Manager.Listener.Debug($"{TAG}   ERR Ack #");
                                        return;
                                    }
                                    var okMemory = await WriteMemory();
                                    if (!okMemory)
                                        Manager.Listener.Debug($"{TAG}   ERR WriteMemory #");
                                    break;

                                case Packet.CommandTag.ReadMemory: //ReadMemory
                                    switch (CurrentState)
                                    {
                                        case BootloaderState.ReadData:
                                            Manager.Listener.Debug($"{TAG}     <=ReadData #");
                                            var ok2 = await Ack();
                                            if (!ok2)
                                            {
                                                Manager.Listener.Debug($"{TAG}   ERR Ack #");
                                                return;
                                            }
                                            Manager.Listener.Debug($"{TAG} [ReadMemory => {_readData.ToStr()}]#");
                                            switch (_nextState)
                                            {
                                                case BootloaderState.FlashEraseRegion:
                                                    var ok3 = await WriteMemory();
                                                    if (!ok3) Manager.Listener.Debug($"{TAG}   ERR WriteMemory #");
                                                    break;
                                                case BootloaderState.Reset:
                                                    var ok4 = await Reset();
                                                    if (!ok4) Manager.Listener.Debug($"{TAG}   ERR Reset #");
                                                    break;
                                                case BootloaderState.WriteMemory:
                                                    var ok5 = await WriteMemory();
                                                    if (!ok5) Manager.Listener.Debug($"{TAG}   ERR Reset #");
                                                    break;
                                            }
                                            break;
                                    }
                                    break;

                                //Fills blocks of flash memory with specified data.
                                case Packet.CommandTag.WriteMemory: //WriteMemory
                                    switch (CurrentState)
                                    {
                                        // In the WriteData state this response closes the data
                                        // phase: the response is acknowledged, and Reset then
                                        // calls Done.
                                        case BootloaderState.WriteData:
                                            Manager.Listener.Debug($"{TAG}     <=WriteData #");
                                            _sw.Stop();
                                            Manager.Listener?.Debug($"Elipsed time {_sw.ElapsedMilliseconds}");
                                            var ok1 = await Ack();
                                            if (!ok1)
                                            {
                                                Manager.Listener.Debug($"{TAG}   ERR Ack #");
                                                return;
                                            }
                                            var ok2 = await Reset();
                                            if (!ok2)
                                                Manager.Listener.Debug($"{TAG}   ERR Reset #");
                                            break;

                                        default:
                                            Manager.Listener.Debug($"{TAG}    <=WriteMemory #");
                                            // The first WriteMemory response starts the data phase,
                                            // the timer that measures it and the first chunk's
                                            // five resends.
                                            _sw = new Stopwatch();
                                            _sw.Start();
                                            _writeDataTrys = 5;
                                            var ok = await Ack();
                                            if (!ok)
                                            {
                                                Manager.Listener.Debug($"{TAG}   ERR Ack #");
                                                return;
                                            }
                                            var ok3 = await WriteData();
                                            if (!ok3)
                                                Manager.Listener.Debug($"{TAG}   ERR WriteData #");
                                            break;
                                    }

                                    break;

                                //Resets the bootloader. After the bootloader acknowledges the command and sends an Ack, it reconfigures the device using the options provided in the bootloader configuration data structure in flash.
                                case Packet.CommandTag.Reset: //Reset
                                    Manager.Listener.Debug($"{TAG}     <=Reset ]#");
                                    // The Reset response is only acknowledged, because Done
                                    // already ran when the Reset write was sent.
                                    var ok6 = await Ack();
                                    if (!ok6)
                                        Manager.Listener.Debug($"{TAG}   ERR Ack #");
                                    break;

                                default:
                                    Manager.Listener.Debug($"{TAG}     <=??? {answer.ToStr()} ]#");
                                    break;
                            }
                            break;

                        case Packet.ResponseTag.ReadMemoryResponse: //ReadMemoryResponse
                            Manager.Listener.Debug($"{TAG}   <=ReadMemoryResponse: #");
                            // Entering ReadData here lets the Data frames that follow be collected
                            // into the freshly cleared buffer.
                            CurrentState = BootloaderState.ReadData;
                            _readData.Clear();
                            var okRead = await Ack();
                            if (!okRead)
                                Manager.Listener.Debug($"{TAG} ERR Ack #");
                            break;

                        default:
                            Manager.Listener.Debug($"{TAG}   <=??? {answer.ToStr()} ]#");
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false only for Success. Every other status, named below or not, ends the run
        /// with Done(false) and returns true so the caller stops. Known codes are also logged.
        /// </summary>
        private bool OnError(int status)
        {
            switch (status)
            {
                case Packet.Status.Success:
                    return false;
                case Packet.Status.FlashAccessError:
                    Manager.Listener.Error("FlashAccessError");
                    break;
                case Packet.Status.FlashAddressError:
                    Manager.Listener.Error("FlashAddressError");
                    break;
                case Packet.Status.FlashAlignmentError:
                    Manager.Listener.Error("FlashAlignmentError");
                    break;
                case Packet.Status.FlashCommandFailure:
                    Manager.Listener.Error("FlashCommandFailure");
                    break;
                case Packet.Status.FlashProtectionViolation:
                    Manager.Listener.Error("FlashProtectionViolation");
                    break;
                case Packet.Status.MemoryRangeInvalid:
                    Manager.Listener.Error("MemoryRangeInvalid");
                    break;
            }
            Done(false);
            return true;
        }

        private async Task<bool> ReadMemory()
        {
            Manager.Listener.Debug($"{TAG}  =>ReadMemory #");
            CurrentState = BootloaderState.ReadMemory;
            var ok = await Send(Packet.ReadMemory());
            return ok;
        }

        /// <summary>
        /// Sends Ping at once and then every second. The counter drops from 10 and Done(false) runs
        /// on the tick where it goes below zero, so at most ten pings go out and the run fails
        /// about 10 s after the first one.
        /// </summary>
        private void Ping()
        {
            Manager.Listener.Debug($"{TAG}  =>Ping #");
            _ping_trys_left = 10;
            CurrentState = BootloaderState.Ping;
            //Try writing Ping until receiving PingResponse
            _flash_telranex_ping?.Dispose();
            _flash_telranex_ping = new Timer(async _ =>
                {
                    _ping_trys_left--;
                    if (_ping_trys_left < 0)
                    {
                        _flash_telranex_ping?.Dispose();
                        _flash_telranex_ping = null;
                        Done(false);
                        return;
                    }
                    var ok = await Send(Packet.Ping);
                    if(!ok) Manager.Listener.Debug($"{TAG} ERR Ping #");
                }, null, 0, 1000
            );
        }

        /// <summary>
        /// The state is set before the write so that the reply is matched against FlashEraseRegion.
        /// </summary>
        private async Task<bool> FlashEraseRegion()
        {
            Manager.Listener.Debug($"{TAG} =>FlashEraseRegion ]#");
            CurrentState = BootloaderState.FlashEraseRegion;
            var ok = await Send(Packet.FlashEraseRegion());
            return ok;
        }

        private async Task<bool> Ack()
        {
            Manager.Listener.Debug($"{TAG} =>Ack ]#");
            var ok = await Send(Packet.Ack);
            return ok;
        }

        private async Task<bool> WriteMemory()
        {
            Manager.Listener.Debug($"{TAG} =>WriteMemory ]#");
            CurrentState = BootloaderState.WriteMemory;
            // The size is captured before any chunk is removed. The same value is announced to the
            // device and later divides the progress.
            _flash_data_count = _flash_data.Count;
            var ok = await Send(Packet.WriteMemory(_flash_data.Count));
            return ok;
        }

        private void WriteDataTimer()
        {
        }

        /// <summary>
        /// Takes the next chunk from the front of the queue and sends it as one WriteData packet.
        /// The device's Ack or Nak, handled in OnAnswer, decides whether the next chunk or a resend
        /// follows.
        /// </summary>
        private async Task<bool> WriteData()
        {
            Manager.Listener.Debug($"{TAG} =>WriteData ]#");
            CurrentState = BootloaderState.WriteData;
            // Takes up to 234 bytes. A shorter last chunk is sent as it is; the 4-byte padding is
            // added in FlashTelranex.
            var bytesToWrite = _flash_data.Count < UpdatePacketSize ? _flash_data.Count : UpdatePacketSize;
            _writeData = _flash_data.GetRange(0, bytesToWrite).ToArray();
            _flash_data.RemoveRange(0, bytesToWrite);
            var packet = Packet.WriteData(_writeData).ToList();
            var ok = await WriteDataPacket(packet);
            WriteDataTimer();
            return ok;
        }

        /// <summary>
        /// Sends the packet as BLE writes of at most 30 bytes, in order, so 240 bytes go out as
        /// eight writes. It returns false at the first failed write and does not send the
        /// remainder.
        /// </summary>
        private async Task<bool> WriteDataPacket(List<byte> bytes)
        {
            while (bytes.Count > 0)
            {
                var bytesToWrite = bytes.Count < BlePacketSize ? bytes.Count : BlePacketSize;
                var data = bytes.GetRange(0, bytesToWrite).ToArray();
                bytes.RemoveRange(0, bytesToWrite);
                if (!await Send(data))
                    return false;
            }
            return true;
        }

        private async Task<bool> Reset()
        {
            Manager.Listener.Debug($"{TAG} =>Reset ]#");
            // Entering Reset reports progress 98 before the write is sent.
            CurrentState = BootloaderState.Reset;
            var ok = await Send(Packet.Reset());
            // The run is successful only if the Reset write went out.
            Done(ok);
            return ok;
        }
    }
}
