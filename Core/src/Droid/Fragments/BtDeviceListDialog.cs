/*
 * A dialog fragment that scans for Bluetooth devices and lists them as DeviceWraper rows. A found
 * device replaces its row when its Id is already listed and is appended otherwise, and the empty
 * text hides on the first result. A tap stores the device's Id and Name through
 * TruckViewModel.SetDevice, dismisses, then runs onSelected. The scan starts once the view is
 * built; on view destruction it stops and both subscriptions are disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Core.Screens;
using Core.ViewModels;
using CoreBluetooth;
using CoreBluetooth.Bluetooth;
using Droid.Adapters;
using ReactiveUI;

namespace Droid.Fragments
{
    /// <summary>
    /// Lists the truck covers a scan finds; the picked one is stored as the device to add
    /// (TruckViewModel.SetDevice), then the dialog closes and runs onSelected.
    /// </summary>
    public class BtDeviceListDialog : DialogFragment
    {
        readonly Action _onSelected;
        readonly Scan _scan = new Scan();
        readonly CompositeDisposable _disposables = new CompositeDisposable();

        public BtDeviceListDialog(Context context, Action onSelected, bool cancelable)
        {
            _onSelected = onSelected;
            // Cancelable decides whether back or an outside tap may close the dialog.
            Cancelable = cancelable;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.DialogBtDeviceList, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            view.FindViewById<TextView>(Resource.Id.bt_title).Text = TBluetooth.Title;
            var empty = view.FindViewById<TextView>(Resource.Id.bt_empty);
            empty.Text = TBluetooth.EmptyList;

            var adapter = new RVDeviceAdapter(new List<DeviceWraper>());
            var list = view.FindViewById<RecyclerView>(Resource.Id.bt_list);
            list.SetLayoutManager(new LinearLayoutManager(Context));
            list.SetAdapter(adapter);

            // Device events move to the UI thread first, since they change the adapter and the
            // empty text.
            _scan.WhenDeviceFound.ObserveOn(RxApp.MainThreadScheduler).Subscribe(device =>
            {
                var item = new DeviceWraper { Name = device.Name, Device = device };
                // Matching on Id means a device reported again is replaced rather than listed
                // twice.
                if (adapter.DataSource.Any(d => d.Device.Id == device.Id))
                    adapter.Replace(item);
                else
                    adapter.Add(item, adapter.ItemCount);
                empty.Visibility = ViewStates.Gone;
            }).DisposeWith(_disposables);

            adapter.WhenItemClick().Subscribe(args =>
            {
                TruckViewModel.SetDevice(new TruckViewModel.Device { Adr = args.Item.Device.Id, Name = args.Item.Name });
                Dismiss();
                _onSelected?.Invoke();
            }).DisposeWith(_disposables);

            _scan.Start();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Stopping the scan here means no more devices arrive once the view and its adapter
            // are gone.
            _scan.Stop();
            _disposables.Dispose();
        }
    }
}
