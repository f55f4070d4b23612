/*
 * Renames a connected BLE device and then writes a 25-character code to it one character frame at
 * a time, reporting progress through a callback. Rename runs three setup writes on a background
 * task, then WriteCode queues one frame per character and sends only the first. Each acknowledged
 * answer parsed in OnReceiveBytes makes OnNewAnswer send the next queued frame, so the queue, the
 * pending TaskCompletionSource and the progress callback are shared between the sending sequence
 * and the receive path. The returned task ends true when an acknowledgement arrives with the queue
 * empty, and false on a failed send, a negative acknowledgement, the timeout, an exception or a
 * disconnect.
 */
using CoreBluetooth.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.Screens;

namespace CoreBluetooth.Bluetooth
{
    public class BleRename : IReceiver
    {
        private Action<int, string> _update_progress;

        private const string TAG = "[BLE][Rename]";

        /// <summary>
        /// Progress bounds for the character frames: writing moves progress from 8 up to 98,
        /// leaving 100 for the final acknowledgement.
        /// </summary>
        private const int min = 8;
        private const int max = 98;

        private Queue<byte[]> _sendList = new Queue<byte[]>();
        private TaskCompletionSource<bool> _task;

        public IManager Manager { get; private set; }
        private Timer _rename_timer;

        /// <summary>
        /// Buffers bytes across notifications until a whole answer of Const.AnswerLenght bytes is
        /// available.
        /// </summary>
        List<byte> readBytes = new List<byte>();


        public BleRename(IManager manager)
        {
            Manager = manager;
        }

        public void OnDisconnect()
        {
            // Fails any pending rename, stops the timeout and drops partial answer bytes so a
            // later connection does not parse stale data.
            _task?.TrySetResult(false);
            _task = null;
            _rename_timer?.Dispose();
            _rename_timer = null;
            readBytes.Clear();
        }

        /// <summary>
        /// Resynchronises by dropping bytes before the first Const.End. When End is already at
        /// index 0 or absent the whole buffer goes, otherwise the same malformed bytes would be
        /// parsed again forever.
        /// </summary>
        private void ClearReadBytes()
        {
            var sindex = readBytes.IndexOf(Const.End);
            if (sindex > 0)
                readBytes.RemoveRange(0, sindex);
            else
                readBytes.Clear();
        }

        public void OnReceiveBytes(string uuid, byte[] bytes)
        {
            readBytes.AddRange(bytes);

            // Answers are consumed in arrival order; a resync can leave fewer than AnswerLenght
            // bytes, which ends the loop until more arrive.
            while (readBytes.Count >= Const.AnswerLenght)
            {
                var ans = new Answer(readBytes.GetRange(0, Const.AnswerLenght).ToArray());
                if (ans.FormatError)
                {
                    ClearReadBytes();
                    continue;
                }
                // OnNewAnswer is async void and not awaited, so later answers can be parsed before
                // the send it starts has finished.
                OnNewAnswer(ans);
                readBytes.RemoveRange(0, Const.AnswerLenght);
            }
        }

        private async void OnNewAnswer(Answer answer)
        {
            if (!answer.Ackok)
            {
                Manager.Listener.HideLoading();
                _task?.TrySetResult(false);
                return;
            }

            // An acknowledgement with nothing left queued confirms the last frame.
            if (!_sendList.Any())
            {
                _update_progress?.Invoke(100, TDroidScanner.Done);
                Manager.Listener.HideLoading();
                _task?.TrySetResult(true);
                return;
            }
            await Task.Delay(90);

            var res = await Send(_sendList.Dequeue());
            if (!res)
            {
                Manager.Listener.HideLoading();
                _task?.TrySetResult(false);
            }
        }


        /// <summary>
        /// Shared failure path; TrySetResult makes further calls harmless once the task has
        /// completed.
        /// </summary>
        void CloseAndFalse()
        {
            Manager.Listener.HideLoading();
            _rename_timer?.Dispose();
            _rename_timer = null;
            _task.TrySetResult(false);
        }

        public Task<bool> Rename(string code, Action<int, string> update_progress)
        {
            _update_progress = update_progress;
            _task = new TaskCompletionSource<bool>();
            Manager.Listener.ShowLoading();

            Task.Run(async () =>
            {
                try
                {
                    // The name takes the last five characters, so a code ending in ABCDE gives
                    // CR-ABCDE; a code shorter than five throws here and the catch reports false.
                    var name = "CR-" + code.Substring(code.Length - 5, 5);

                    _rename_timer?.Dispose();
                    // Fires once after Const.RenameTimeout, since a period of 0 disables repeats,
                    // and fails the rename if it is still pending.
                    _rename_timer = new Timer(_ =>
                    {
                        CloseAndFalse();
                    }, null, Const.RenameTimeout, 0);

                    if (!Manager.IsConnected)
                    {
                        Manager.Listener.Debug($"{TAG} Connexion not started ###");
                        CloseAndFalse();
                        return;
                    }

                    // The three setup writes report 0, 2, 4 and 6 before the character frames
                    // start at min.
                    _update_progress.Invoke(0, TDroidScanner.ChangingName);

                    Manager.Listener?.Debug($"{TAG} CControl_Rename #");
                    var res = await Manager.Send(UUIDS.CControl, Const.Control.Rename);
                    if (!res)
                    {
                        Manager.Listener.Debug($"{TAG} ERR CControl_Rename #");
                        CloseAndFalse();
                        return;
                    }
                    _update_progress.Invoke(2, TDroidScanner.ChangingName);

                    // name 
                    Manager.Listener?.Debug($"{TAG} changing name #");
                    res = await Manager.Send(UUIDS.CReadWrite, Encoding.ASCII.GetBytes(name));
                    if (!res)
                    {
                        Manager.Listener.Debug($"{TAG} ERR changing name #");
                        CloseAndFalse();

                        return;
                    }
                    _update_progress.Invoke(4, TDroidScanner.ChangingName);


                    // Control mode app
                    Manager.Listener?.Debug($"{TAG} CControl_AppMode #");
                    res = await Manager.Send(UUIDS.CControl, Const.Control.AppMode);
                    if (!res)
                    {
                        Manager.Listener.Debug($"{TAG} ERR CControl_AppMode #");
                        CloseAndFalse();
                        return;
                    }
                    _update_progress.Invoke(6, TDroidScanner.ChangingName);

                    // On success this returns after only the first frame; the result comes later
                    // from OnNewAnswer.
                    res = await WriteCode(code);
                    if (!res)
                    {
                        Manager.Listener.HideLoading();
                        _task.TrySetResult(false);
                        return;
                    }
                }
                catch
                {
                    CloseAndFalse();
                }
            });
            return _task.Task;
        }

        private async Task<bool> WriteCode(string code)
        {
            Manager.Listener?.Debug($"{TAG} WriteCode #");

            if (code.Length != 25)
            {
                Manager.Listener.ShowToast(TDroidScanner.CodeLengthErr);
                return false;
            }
            _update_progress.Invoke(min, TDroidScanner.Write);

            // One frame per character: 'C', address 0x1e plus the position, the character, 0x00,
            // and '#' as terminator. Only the first frame is sent here; each later one is sent
            // when the previous is acknowledged. Frames a failed rename left are dropped first.
            _sendList.Clear();
            for (int i = 0; i < 25; i++)
                _sendList.Enqueue(new byte[] { Const.C, (byte)(Cmd.TP.HW._1 + i), (byte)code[i], 0x00, Const.End });

            var res = await Send(_sendList.Dequeue());
            return res;
        }

        private async Task<bool> Send(byte[] bytes)
        {
            var sent = await Manager.Send(UUIDS.CReadWrite, bytes);
            if (!sent)
            {
                Manager.Listener.Debug($"{TAG} ERR CReadWrite #");
                return false;
            }
            // Progress uses the frames still queued after the dequeue: the first frame leaves 24,
            // giving 1 * 90 / 25 + 8 = 11 with integer division, and the last leaves 0, giving 98.
            _update_progress.Invoke(((25 - _sendList.Count) * (max - min) / 25) + min, SendMsg(bytes[1]));
            return true;
        }

        string SendMsg(byte adr)
        {
            // Chooses the progress label from the frame's address byte, comparing it against the
            // last HW and LotNo addresses in turn.
            if (adr <= Cmd.TP.HW._10) return TDroidScanner.WriteHW;
            if (adr <= Cmd.TP.LotNo._10) return TDroidScanner.WriteLotNo;
            return TDroidScanner.WriteSN;
        }
    }
}
