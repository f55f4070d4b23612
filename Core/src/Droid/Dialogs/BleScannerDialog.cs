/*
 * A dialog that lists the devices a BleScanner finds and hands back the one that is tapped. Each
 * found device becomes an Item whose Data holds the device and whose label is the scanner's name,
 * and it is appended at the end. A tap dismisses first, then passes Data, cast to IDevice, to
 * onDevice.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Android.App;
using Android.Support.V7.Widget;
using Android.Widget;
using Core.Model;
using CoreBluetooth;
using Droid.Adpaters;
using Plugin.BLE.Abstractions.Contracts;
using ReactiveUI;

namespace Droid
{
    /// <summary>
    /// Lists the pumps a BleScanner scan finds (the demo pump first); a tap closes it and hands the
    /// device on. Back closes it only when allowClose.
    /// </summary>
    public class BleScannerDialog : Dialog
    {
        readonly BleScanner _scanner = new BleScanner();
        readonly RVStringAdapter _adapter = new RVStringAdapter(new List<Item>());

        public BleScannerDialog(Activity activity, Action<IDevice> onDevice, bool allowClose) : base(activity)
        {
            SetContentView(Resource.Layout.dialog_ble_scanner);
            // With allowClose false, back and outside taps don't dismiss, so the user leaves by
            // picking a device.
            SetCancelable(allowClose);
            FindViewById<TextView>(Resource.Id.title).Text = CORE.TPump.Bluetooth;
            var list = FindViewById<RecyclerView>(Resource.Id.recycler);
            list.SetLayoutManager(new LinearLayoutManager(activity));
            list.SetAdapter(_adapter);
            _adapter.WhenItemClick().Subscribe(e =>
            {
                Dismiss();
                onDevice(e.Item.Data as IDevice);
            });
            _scanner.WhenDeviceFound.ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(found => _adapter.Add(new Item { Label = found.Item2, Data = found.Item1 }, _adapter.ItemCount));
        }

        protected override void OnStart()
        {
            // Each start begins with an empty list, so rows from an earlier showing are dropped
            // before scanning again.
            _adapter.Clear();
            _scanner.Start(null);
        }

        protected override void OnStop() => _scanner.Stop();
    }
}
