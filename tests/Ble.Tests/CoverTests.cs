using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Core.Screens;
using CoreBluetooth;
using CoreBluetooth.Bluetooth;
using CoreBluetooth.Interfaces;
using Devices;
using Xunit;
using static Ble.Tests.TestSetup;

namespace Ble.Tests
{
    public class CoverTests
    {
        static SimulatedCover Cover => SimulatedDevices.Cover;

        static BleNormal Ble => BleManager.Instance.BleNormal;

        /// <summary>
        /// Connects (or keeps the link to) the cover as the cover's screens do, with a listener
        /// that records what the app is told.
        /// </summary>
        static async Task<Recorder> Connected(CoreBluetooth.Type type = CoreBluetooth.Type.Normal)
        {
            var recorder = new Recorder();
            Assert.True(await BleManager.Resume(recorder, new Device(Cover.Name), type));
            return recorder;
        }

        [Fact]
        public async Task VibrateRunsUntilStopAllCmds()
        {
            await Connected();

            Ble.Vibrate();
            await Until(() => Cover.Moving == SimulatedCover.Motion.Vibrate, "vibrating");
            Ble.StopAllCmds();
            await Until(() => Cover.Moving == SimulatedCover.Motion.None, "stopped");
        }

        [Fact]
        public async Task TheCoversErrorAndFaultAnswersAreReported()
        {
            var recorder = await Connected();

            // a move during an emergency stop is answered ERROR
            Ble.EmergencyStop();
            await Until(() => Cover.EmergencyStopped, "the emergency stop");
            Ble.Close();
            await Until(() => recorder.Has("error " + TBluetooth.Error), "the ERROR answer reported");
            Ble.StopAllCmds();
            await Until(() => !Cover.EmergencyStopped, "the emergency stop released");

            Cover.Faulty = true;
            try
            {
                Ble.Close();
                await Until(() => recorder.Has("trouble") && recorder.Has("end"), "the FAULT answer reported");
            }
            finally
            {
                Cover.Faulty = false;
            }
        }

        [Fact]
        public async Task APingReplyWhileTheKeyIsActiveRequestsTheUpdate()
        {
            var recorder = await Connected();
            try
            {
                // no answer came for 1.5 s; then, in one notification, the late status answer of
                // the cover at 90 % (0x5A) and the ping reply of a controller without firmware
                Ble.MechanicalKeyState = true;
                BleManager.Instance.Characteristic_ValueUpdated(UUIDS.CReadWrite,
                    new byte[] { 0x52, 0x01, 0x00, 0x5A, 0x23, 0x5A, 0xA7, 0x00, 0x02, 0x01, 0x50, 0x00, 0x00, 0xAA, 0xEA });
                await Until(() => recorder.Has("update requested"), "the update requested");
            }
            finally
            {
                BleManager.Instance.LastCmd.NoFirmware = false;
                Ble.MechanicalKeyState = false;
            }
        }

        [Fact]
        public async Task VersionsAreReadFromTheCover()
        {
            await Connected();

            Assert.Equal("1.2.3", await Ble.GetTelranexVersion());
            Assert.Equal("1.4.2", Ble.GetBleVersion());

            // the link drops while a read waits for its answer
            Cover.LoseConnection();
            await Until(() => !BleManager.Instance.IsConnected, "the link lost");
            var version = Ble.GetTelranexVersion();
            await Task.Delay(200);
            Ble.OnDisconnect();
            Assert.Equal("N/A", await version.WaitAsync(TimeSpan.FromSeconds(2)));
        }

        [Fact]
        public async Task OtaStartUploadsTheImage()
        {
            var recorder = await Connected();

            // no image (its download failed): the update fails at once
            var failed = BleManager.Instance.BleOTA.WhenUpdateDone.FirstAsync().ToTask();
            BleManager.Instance.BleOTA.Start(null, recorder);
            Assert.False(await failed.WaitAsync(TimeSpan.FromSeconds(5)));

            var image = Enumerable.Range(0, 300).Select(i => (byte)(i * 3)).ToArray();
            var done = BleManager.Instance.BleOTA.WhenUpdateDone.FirstAsync().ToTask();

            BleManager.Instance.BleOTA.Start(image.ToList(), recorder);

            Assert.True(await done.WaitAsync(TimeSpan.FromSeconds(30)));
            Assert.Equal(image, Cover.BleImage);

            // the link drops during the upload: the failure is the one result
            recorder = await Connected();
            var results = new List<bool>();
            using (BleManager.Instance.BleOTA.WhenUpdateDone.Subscribe(success => { lock (results) results.Add(success); }))
            using (BleManager.Instance.BleOTA.WhenUpdateProgressUpdated.Where(p => p > 0 && p < 100).Take(1).Subscribe(_ => Cover.LoseConnection()))
            {
                BleManager.Instance.BleOTA.Start(Enumerable.Repeat((byte)0x42, 3000).ToList(), recorder);
                await Until(() => { lock (results) return results.Count > 0; }, "the upload ended", 30000);
                await Task.Delay(1000);
                lock (results) Assert.Equal(new[] { false }, results);
            }
        }

        static BleBootloader Bootloader => BleManager.Instance.BleBootloader;

        /// <summary>
        /// Flashes the image into the cover's controller and waits for the result, then for the app
        /// to switch the cover back to app mode (2 s after the end).
        /// </summary>
        static async Task<bool> Flash(byte[] image, Recorder recorder)
        {
            var done = Bootloader.WhenBootloaderDone.FirstAsync().ToTask();
            Bootloader.FlashTelranex(image, recorder);
            var success = await done.WaitAsync(TimeSpan.FromSeconds(30));
            await Task.Delay(2500);
            return success;
        }

        [Fact]
        public async Task FlashTelranexWritesTheImageAndReportsAFailedStepAsFailure()
        {
            var recorder = await Connected();
            var image = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();

            // a status answer of the cover at 90 % (0x5A) comes in after the switch to the bootloader
            var flashed = Flash(image, recorder);
            await Until(() => Bootloader.InProgress, "the flash started");
            await Task.Delay(200);
            BleManager.Instance.Characteristic_ValueUpdated(UUIDS.CReadWrite, new byte[] { 0x52, 0x01, 0x00, 0x5A, 0x23 });
            Assert.True(await flashed);
            Assert.Equal(image, Cover.FirmwareImage);

            // the bootloader keeps refusing a chunk
            Cover.NaksData = true;
            try
            {
                Assert.False(await Flash(image, recorder));
            }
            finally
            {
                Cover.NaksData = false;
            }

            // the link drops just before the reset
            using (Bootloader.WhenBootloaderProgressUpdated.Where(p => p == 98).Subscribe(_ => Cover.LoseConnection()))
                Assert.False(await Flash(image, recorder));
            recorder = await Connected();

            // the controller won't enter its bootloader: no ping follows the failure
            Cover.RefusesBootloader = true;
            try
            {
                Assert.False(await Flash(image, recorder));
            }
            finally
            {
                Cover.RefusesBootloader = false;
            }
            await Task.Delay(1000);
            Assert.Equal(-1, Bootloader.Progress);
        }

        [Fact]
        public async Task RenameWritesTheNameAndTheCode()
        {
            var serial = Cover.Name == "CR-5M3X8" ? "7K2Q9" : "5M3X8";
            var code = "HW12345678LT87654321" + serial;
            await Connected(CoreBluetooth.Type.Rename);

            // the link drops midway through the code
            var dropped = 0;
            Assert.False(await BleManager.Instance.BleRename.Rename(code, (progress, text) =>
            {
                if (progress >= 20 && Interlocked.Exchange(ref dropped, 1) == 0)
                    Task.Run(async () => { await Task.Delay(40); Cover.LoseConnection(); });
            }).WaitAsync(TimeSpan.FromSeconds(20)));

            await Connected(CoreBluetooth.Type.Rename);
            var progresses = new List<int>();
            Assert.True(await BleManager.Instance.BleRename.Rename(code, (progress, text) => { lock (progresses) progresses.Add(progress); }));

            Assert.Equal(("CR-" + serial, code), (Cover.Name, Cover.Code));
            // the progress of this rename's frames alone
            lock (progresses) Assert.All(progresses, p => Assert.InRange(p, 0, 100));
        }

        [Fact]
        public async Task GuidFinderFindsTheCoverByNameAndLeavesLaterScansAlone()
        {
            Assert.Equal(Cover.Id, await GuidFinder.Find(Cover.Name));

            // a name no device has: the search gives up after 20 s, its scan left running when the
            // first search's timer ends
            await Task.Delay(2000);
            var missing = GuidFinder.Find("CR-00000");
            await Task.Delay(19000);
            Assert.True(Plugin.BLE.CrossBluetoothLE.Current.Adapter.IsScanning);
            Assert.Equal(Guid.Empty, await missing);

            // a scan after it goes on past the first device
            var scanner = new BleScanner();
            var names = new List<string>();
            using (scanner.WhenDeviceFound.Subscribe(found => { lock (names) names.Add(found.Item2); }))
            {
                scanner.Start(null);
                try
                {
                    await Until(() => { lock (names) return names.Contains(SimulatedDevices.Pump.Name) && names.Contains(Cover.Name); }, "both devices found");
                }
                finally
                {
                    scanner.Stop();
                }
            }
        }

        [Fact]
        public async Task ALostConnectionIsReportedAndResumeConnectsAgain()
        {
            var recorder = await Connected();

            Cover.LoseConnection();

            await Until(() => recorder.Has("disconnected") && !BleManager.Instance.IsConnected, "the link lost");

            // a reconnect slower than the 15 s watchdog is given up, and stays given up
            Cover.ConnectDelay = 16000;
            try
            {
                Assert.False(await BleManager.Resume(recorder, new Device(Cover.Name), CoreBluetooth.Type.Normal));
            }
            finally
            {
                Cover.ConnectDelay = 0;
            }
            recorder.Clear();
            await Task.Delay(2000);
            Assert.False(BleManager.Instance.IsConnected || recorder.Has("connected"));

            Assert.True(await BleManager.Resume(recorder, new Device(Cover.Name), CoreBluetooth.Type.Normal));
        }

        /// <summary>
        /// The app's side of the link: records each callback as a line.
        /// </summary>
        sealed class Recorder : IConnexion, INotify
        {
            readonly List<string> _lines = new List<string>();

            public bool Has(string line)
            {
                lock (_lines) return _lines.Contains(line);
            }

            public void Clear()
            {
                lock (_lines) _lines.Clear();
            }

            void Add(string line)
            {
                lock (_lines) _lines.Add(line);
            }

            public void ShowToast(string msg) => Add("toast " + msg);
            public void Error(string err) => Add("error " + err);
            public void ShowLoading() { }
            public void HideLoading() { }
            public void Connected(string fw) => Add("connected");
            public void Disconnected() => Add("disconnected");
            public void MechanicalKey(bool off) { }
            public void ReqUpdate() => Add("update requested");
            public void Trouble() => Add("trouble");
            public void EndCmd() => Add("end");
            public void StatusTypeUpdate(StatusType type) => Add("type " + type);
            public void StatusUpdate(Status status, bool value) => Add($"{status} {value}");
            public void CoverPercent(int percent) => Add("percent " + percent);
            public void Debug(string msg) { }
            void INotify.Start() { }
            void INotify.Error() => Add("notify error");
            void INotify.Update(int progress) { }
            void INotify.Done() => Add("notify done");
        }
    }
}
