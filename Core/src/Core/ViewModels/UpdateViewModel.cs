/*
 * Checks and installs firmware for the selected truck's device, covering the BLE module and the
 * Telranex firmware. CheckVersion loads server versions into a shared static VersionModel, then
 * reads the installed versions over BLE; IsUpToDate compares the two. Update runs the BLE OTA step
 * first, then reconnects and flashes Telranex through the bootloader. SetSubscriptionDisposables
 * must be called first so that completion and progress events from BleOTA and BleBootloader reach
 * the handlers that chain these steps. Progress is reported on a 0–100 scale across both steps,
 * and the run ends with WhenUpdateDone carrying the overall success.
 */
using ME.Leolin.Shortcutbadger;
using Android.App;
using Ralrarex.Core.Extensions;
using Core.Dto;
using Core.Extensions;
using Core.Model;
using CoreBluetooth;
using CoreBluetooth.Bluetooth;
using CoreBluetooth.Handlers;
using CoreBluetooth.Interfaces;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using VersionModel = Core.Model.VersionModel;

namespace Core.ViewModels
{
    public class UpdateViewModel : BaseViewModel
    {
        private readonly Services.IAppService _service = Locator.Current.GetService<Services.IAppService>();
        /// <summary>
        /// Static, so every UpdateViewModel shares one set of versions. Replacing Model, including
        /// with null after an empty server reply, affects all of them.
        /// </summary>
        public static VersionModel _Model = new VersionModel();
        private readonly Subject<bool> _subject_update_done = new Subject<bool>();
        private readonly Subject<int> _subject_update_progress = new Subject<int>();
        /// <summary>
        /// Firmware images keyed by relative URL, so a retried update does not download the same
        /// file again while this instance lives.
        /// </summary>
        private readonly Dictionary<string, byte[]> _bins = new Dictionary<string, byte[]>();
        private IConnexion _listener;
        private INotify _notify;
        /// <summary>
        /// Holds 0–2, the number of steps in the current run; InitProgress sets it and OnProgress
        /// uses it to scale progress.
        /// </summary>
        private int _updatesToRun;
        public VersionModel Model { get => _Model; private set => _Model = value; }

        /// <summary>
        /// A server version of "N/A" counts as up to date. So does a null Model, which means a
        /// failed or empty server check makes IsUpToDate true.
        /// </summary>
        private bool TelranexIsUpToDate => Model == null || Model.TelranexVersion == "N/A" || Model.TelranexVersion == Model.CurrentTelranexVersion;
        private bool BleIsUpToDate => Model == null || Model.BleVersion == "N/A" || Model.BleVersion == Model.CurrentBleVersion;
        public bool IsUpToDate => Model == null || (TelranexIsUpToDate && BleIsUpToDate);
        /// <summary>
        /// True only when both installed versions were read from the device.
        /// </summary>
        public bool HasFirmware => Model != null && Model.CurrentBleVersion != "N/A" && Model.CurrentTelranexVersion != "N/A";
        public bool HasServerData => Model != null && !String.IsNullOrEmpty(Model.BleFirmwareUrl) && !String.IsNullOrEmpty(Model.TelranexFirmwareUrl);
        public IObservable<bool> WhenUpdateDone => _subject_update_done.AsObservable();
        public IObservable<int> WhenUpdateProgressChanged => _subject_update_progress.AsObservable();

        private BleManager Manager => BleManager.Instance;
        private BleNormal Ble => BleManager.Instance.BleNormal;
        private BleBootloader Bootloader => BleManager.Instance.BleBootloader;
        private BleOTA OTA => BleManager.Instance.BleOTA;

        /// <summary>
        /// The server check runs first because it can replace Model. The installed versions are
        /// then written into the new object; the reverse order would lose them.
        /// </summary>
        public async Task<bool> CheckVersion()
        {
            await CheckServerVersion();
            await CheckLocalVersion();

            Debug($"[Update][BLE] Current Version:{Model?.CurrentBleVersion}");
            Debug($"[Update][BLE] Server Version:{Model?.BleVersion}");
            Debug($"[Update][Frm] Current Version:{Model?.CurrentTelranexVersion}");
            Debug($"[Update][Frm] Server Version:{Model?.TelranexVersion}");

            return IsUpToDate;
        }
        private Task<bool> CheckServerVersion() { return CheckFirmwareVersion(); }
               
        /// <summary>
        /// Always completes with false, so the result carries no meaning. It also clears the app
        /// badge.
        /// </summary>
        private Task<bool> CheckLocalVersion()
        {
            var task = new TaskCompletionSource<bool>();
            System.Threading.ThreadPool.QueueUserWorkItem(async _ =>
            {
                Model?.CurrentTelranexVersion = await Ble.GetTelranexVersion();
                Model?.CurrentBleVersion = Ble.GetBleVersion();
                SetBadge(true);
                task.TrySetResult(false);
            });
            return task.Task;
        }
        public void SetSubscriptionDisposables(System.Reactive.Disposables.CompositeDisposable disposable)
        {
            // An error on any stream counts as failure: done streams report false, and progress
            // streams report -1.
            Bootloader.WhenBootloaderDone.Subscribe(OnTelranexUpdateDone, ex => { OnTelranexUpdateDone(false); }).DisposeWith(disposable);
            Bootloader.WhenBootloaderProgressUpdated.Subscribe(p => { OnProgress(p, false); }, ex => { OnProgress(-1, false); }).DisposeWith(disposable);
            OTA.WhenUpdateDone.Subscribe(OnBleUpdateDone, ex => { OnBleUpdateDone(false); }).DisposeWith(disposable);
            OTA.WhenUpdateProgressUpdated.Subscribe(p => { OnProgress(p, true); }, ex => { OnProgress(-1, true); }).DisposeWith(disposable);
        }
        /// <summary>
        /// BLE goes first when both components need updating; Telranex then follows from
        /// OnBleUpdateDone rather than from here.
        /// </summary>
        public void Update(IConnexion listener, INotify notify)
        {
            _listener = listener;
            _notify = notify;

            Debug("[Update] Started");
            // Must run before either step starts so that OnProgress already knows whether two
            // steps share the scale.
            InitProgress();

            if (!BleIsUpToDate)
            {
                Debug("[Update][BLE] Started");
                BleUpdate(_notify);
            }
            else if (!TelranexIsUpToDate)
            {
                Debug("[Update][Frm] Started");
                TelranexUpdate(_notify);
            }
            else
            {
                Debug("[Update] Done");
                _subject_update_progress.OnNext(100);
                _subject_update_done.OnNext(true);
            }
        }
        private void InitProgress()
        {
            _updatesToRun = 0;
            if (!BleIsUpToDate) _updatesToRun++;
            if (!TelranexIsUpToDate) _updatesToRun++;
        }
        private void OnProgress(int p, bool from_ble)
        {
            // With two steps, BLE progress 60 becomes 30 and bootloader progress 60 becomes 80.
            // With one step, progress passes through unchanged.
            p = _updatesToRun == 2 ? p / 2 + (from_ble ? 0 : 50) : p;
            _subject_update_progress.OnNext(p);
            Debug($"[Update] Progress:{p}");
        }
        /// <summary>
        /// The download runs on the thread pool, and the manager is put in Normal mode before OTA
        /// starts. A failed download passes null to OTA.Start.
        /// </summary>
        private void BleUpdate(INotify notify)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(_ => {
                byte[] data = GetBleFirmware();
                Manager.Init(_listener, CoreBluetooth.Type.Normal);
                OTA.Start(data?.ToList(), notify);
            });
        }
        private void TelranexUpdate(INotify notify)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(async _ => {
                byte[] data = GetTelranexFirmware();
                // Without a selected truck or device id, the run ends with failure before anything
                // is flashed.
                var device = TruckViewModel.SelectedTruck;
                if (device == null || device.Device == Guid.Empty)
                {
                    _subject_update_done.OnNext(false);
                    return;
                }
                // Reconnects to the device in bootloader mode before flashing.
                var result = await BleManager.Resume(_listener, new Device(TruckViewModel.SelectedTruck.CoverName), CoreBluetooth.Type.Bootloader, false);
                Bootloader.FlashTelranex(data, notify);
            });
        }
        /// <summary>
        /// Records the new BLE version on success, clears OTA.IsDone and reconnects in normal mode.
        /// It then either chains the Telranex step or finishes the run.
        /// </summary>
        private async void OnBleUpdateDone(bool success)
        {
            if (success) Model.CurrentBleVersion = Model.BleVersion;
            OTA.IsDone = null;

            var device = TruckViewModel.SelectedTruck;
            if (device == null || device.Device == Guid.Empty)
            {
                Debug("[Update] Fail (device == null || device.Device == Guid.Empty)");
                _subject_update_done.OnNext(false);
                return;
            }
            var result = await BleManager.Resume(_listener, new Device(TruckViewModel.SelectedTruck.CoverName), CoreBluetooth.Type.Normal, false);

            // Telranex runs only if it is outdated and BLE succeeded; a BLE failure ends the whole
            // run with false.
            if (!TelranexIsUpToDate & success)
            {
                Debug("[Update][BLE] Done");
                // A one-second pause separates the normal-mode reconnect from the bootloader
                // reconnect in TelranexUpdate.
                await Task.Delay(1000);
                TelranexUpdate(_notify);
            }
            else
            {
                Debug("[Update] Done");
                _subject_update_progress.OnNext(100);
                _subject_update_done.OnNext(success);
            }
        }
        private async void OnTelranexUpdateDone(bool success)
        {
            // Storing the server version as current makes TelranexIsUpToDate true for later
            // checks.
            if (success) Model.CurrentTelranexVersion = Model.TelranexVersion;
            Bootloader.IsDone = null;

            await Task.Delay(500);
            var device = TruckViewModel.SelectedTruck;
            if (device == null || device.Device == Guid.Empty)
            {
                Debug("[Update] Fail (device == null || device.Device == Guid.Empty)");
                _subject_update_done.OnNext(false);
                return;
            }
            // Reconnects in normal mode only after a successful flash; a failure reports straight
            // away.
            if (success)
            {
                var result = await BleManager.Resume(_listener, new Device(TruckViewModel.SelectedTruck.CoverName), CoreBluetooth.Type.Normal, false);
            }
            Debug("[Update] Done");
            _subject_update_progress.OnNext(100);
            _subject_update_done?.OnNext(success);
        }
        /// <summary>
        /// Maps only the first entry of the server reply. An empty reply sets Model to null, while
        /// an error leaves Model unchanged; both complete false.
        /// </summary>
        private Task<bool> CheckFirmwareVersion()
        {
            var task = new TaskCompletionSource<bool>();
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                _service.CheckFirmwareVersion().ParseResp().CommandWrapper(ex =>
                {
                    task.TrySetResult(false);
                },dispose: (bool i) => { }).Subscribe(rsp => {
                    if (rsp == null || rsp.Count == 0)
                    {
                        Model = null;
                        task.TrySetResult(false);
                        return;
                    }
                    Model = rsp[0].Map<VersionModel>();
                    task.TrySetResult(true);
                });
            });
            return task.Task;
        }
        private byte[] GetTelranexFirmware() { return DownloadBin(Model.TelranexFirmwareUrl); }
        private byte[] GetBleFirmware() { return DownloadBin(Model.BleFirmwareUrl); }
        /// <summary>
        /// Returns cached bytes when present. Otherwise it downloads from the server base given by
        /// Constants.OnServer plus the relative URL. Any exception returns null and caches nothing,
        /// so a later call tries again.
        /// </summary>
        private byte[] DownloadBin(string url)
        {
            try
            {
                if (_bins.ContainsKey(url))
                {
                    Console.WriteLine("##### Already downloaded");
                    return _bins[url];
                }
                var fullUrl = Constants.OnServer("https://firmware.example/") + url;
                using (var webClient = new System.Net.WebClient())
                {
                    byte[] data = webClient.DownloadData(fullUrl);
                    Console.WriteLine("##### Downloaded");
                    _bins.Add(url, data);
                    return data;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }
        /// <summary>
        /// Runs on the UI thread. Hiding removes the launcher badge count; otherwise the badge is
        /// set to 1.
        /// </summary>
        public async void SetBadge(bool hide)
        {
            await UI.Run(() =>
            {
                if (hide)
                {
                    ShortcutBadger.RemoveCount(Application.Context);
                }
                else
                {
                    ShortcutBadger.ApplyCount(Application.Context, 1);
                }
            });
        }
    }
}
