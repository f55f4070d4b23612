/*
 * Runs the home screen of a Bluetooth cover controller for the selected truck. Touch handlers on
 * the cover, uncover, auxiliary and stop buttons send open, close, vibrate and emergency-stop
 * commands through BleNormal. The IConnexion callbacks from the Bluetooth layer drive the UI:
 * connection panels, the progress bar, status cards, arrow animations and the truck shake.
 * OnResume starts BleManager and TryConnect. The first CoverPercent after each Connected runs
 * CheckUpdatesAndActions. The press flags, _resetCmd, _checkUpdates, _first_answer and
 * emergencyStop are shared between the click handlers and the callbacks and decide which device
 * events are acted on.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using CoreBluetooth;
using CoreBluetooth.Bluetooth;
using CoreBluetooth.Interfaces;
using Ralrarex.Droid.Anim.Views;
using System.Reactive.Disposables;
using Droid.Extensions;
using Rx.Extensions;
using Core.Extensions;
using Ralrarex.Droid.Extensions;
using System.Linq;
using Core.Enums;
using Core.Services;
using Core.ViewModels;
using System.Threading.Tasks;
using Android.Support.V4.App;
using Droid.Adpaters;
using Droid.Activitys.Base;
using Droid.Fragments;
using Android.Graphics;
using Plugin.Vibrate;
using System.Threading;
using Core.Storage;
using Android.Media;
using Rx;
using System.Reactive.Linq;
using Core.Model;
using Core;
using CoreBluetooth.Handlers;
using Ralrarex.Droid.Widgets;

namespace Droid.Activitys.Menu
{
    /// <summary>
    /// Implements IConnexion so the Bluetooth layer can report back to this screen; most callbacks
    /// route their view changes through RunOnUiThread.
    /// </summary>
    [Activity(Label = "HomeActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class HomeActivity : BaseMenuActivity, IConnexion
    {
        #region VIEWS

        /// <summary>
        /// Shared by the ScaleTouchEffect and ViewPressed, so resetting a button by hand undoes
        /// exactly the pressed look the touch effect applied.
        /// </summary>
        private const float alpha = 0.8f;
        private const float scale = 0.8f;
        /// <summary>
        /// Set by OnStopClick and cleared by OnStopPressedClick; OnPause skips ResetCmd while it is
        /// true, so leaving the screen does not clear an active emergency stop.
        /// </summary>
        private bool emergencyStop;
        /// <summary>
        /// Picks the shake direction in StartVibrate; it is created in SetupUserInterface.
        /// </summary>
        private Random _random;
        /// <summary>
        /// The single timer behind the truck shake; StartVibrate replaces it and StopVibrate
        /// disposes it, so shakes never stack.
        /// </summary>
        private Timer _animateTimer;
        private ImageView TruckImg { get; set; }
        private TextView Truck { get; set; }
        private ImageView Uncover { get; set; }
        private ImageView Cover { get; set; }
        private TextView Auxiliary { get; set; }
        private TextView Warning { get; set; }
        private ImageView Stop { get; set; }
        private ImageView StopPressed { get; set; }
        private LinearLayout YellowLL { get; set; }
        private TextView YellowText { get; set; }
        private LinearLayout GreenLL { get; set; }
        private TextView GreenText { get; set; }
        private RelativeLayout ProgressLy { get; set; }
        private ImageView ProgressImg { get; set; }
        private RelativeLayout TruckRl { get; set; }
        private ImageView NextImg { get; set; }
        private ImageView BackImg { get; set; }
        private LinearLayout NextCard { get; set; }
        private ImageView ManualImg { get; set; }
        private ImageView RfImg { get; set; }
        private LinearLayout NoBtLy { get; set; }
        private TextView NoBtTitle { get; set; }
        private TextView NoBtMsg { get; set; }
        private ImageView ImgRefresh { get; set; }
        private LinearLayout BtOffKeyLL { get; set; }
        private TextView BtOffKeyTitle { get; set; }
        private TextView BtOffKeyMsg { get; set; }
        private LinearLayout GrayLL { get; set; }
        #endregion
        #region VIEWMODELS
        private UpdateViewModel UpdateViewModel { get; set; }
        private TruckViewModel ViewModel { get; set; }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Both getters read BleManager.Instance on every access and cache nothing, so callers see
        /// whatever instance is current, including after NewDevice calls ReInstantiate.
        /// </summary>
        private BleManager Manager { get { return BleManager.Instance; } }
        private BleNormal Ble { get { return BleManager.Instance.BleNormal; } }
        #endregion 
        #region ACTIVITY /////////////////////////////////////////////////////////////////////

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Keeps the display awake for as long as this activity's window is shown.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            SetContentView(Resource.Layout.HomeCover);
        }

        /// <summary>
        /// Every id must exist in the HomeCover layout set in OnCreate. YellowText is bound to
        /// tv_cover and GreenText to tv_uncover; the yellow panel shows during an emergency stop
        /// and the green one otherwise.
        /// </summary>
        protected override void InjectViews()
        {
            TruckImg = FindViewById<ImageView>(Resource.Id.img_truck);
            Truck = FindViewById<TextView>(Resource.Id.tv_truck);
            Uncover = FindViewById<ImageView>(Resource.Id.img_uncover);
            Cover = FindViewById<ImageView>(Resource.Id.img_cover);
            Auxiliary = FindViewById<TextView>(Resource.Id.tv_auxiliary);
            Warning = FindViewById<TextView>(Resource.Id.tv_warning);
            Stop = FindViewById<ImageView>(Resource.Id.img_stop);
            StopPressed = FindViewById<ImageView>(Resource.Id.img_stop_pressed);
            YellowLL = FindViewById<LinearLayout>(Resource.Id.ll_yellow);
            YellowText = FindViewById<TextView>(Resource.Id.tv_cover);
            GreenLL = FindViewById<LinearLayout>(Resource.Id.ll_green);
            GreenText = FindViewById<TextView>(Resource.Id.tv_uncover);
            ProgressLy = FindViewById<RelativeLayout>(Resource.Id.ly_progress);
            ProgressImg = FindViewById<ImageView>(Resource.Id.img_progress);
            TruckRl = FindViewById<RelativeLayout>(Resource.Id.rl_truck);
            NextImg = FindViewById<ImageView>(Resource.Id.img_next);
            BackImg = FindViewById<ImageView>(Resource.Id.img_back);
            NextCard = FindViewById<LinearLayout>(Resource.Id.next_card);
            ManualImg = FindViewById<ImageView>(Resource.Id.img_wire);
            RfImg = FindViewById<ImageView>(Resource.Id.img_rf);
            NoBtLy = FindViewById<LinearLayout>(Resource.Id.ly_no_bt);
            NoBtTitle = FindViewById<TextView>(Resource.Id.tv_title);
            NoBtMsg = FindViewById<TextView>(Resource.Id.tv_msg);
            ImgRefresh = FindViewById<ImageView>(Resource.Id.img_refresh);
            BtOffKeyLL = FindViewById<LinearLayout>(Resource.Id.ly_key);
            BtOffKeyTitle = FindViewById<TextView>(Resource.Id.tv_title_key);
            BtOffKeyMsg = FindViewById<TextView>(Resource.Id.tv_msg_key);
            GrayLL = FindViewById<LinearLayout>(Resource.Id.ly_gray);
        }

        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();

            UpdateViewModel = new UpdateViewModel();
            ViewModel = new TruckViewModel();
            RegisterViewModel(ViewModel);

            ViewModel.Update();

            Truck.Text = _selectedDevice?.Label ?? Core.Screens.TGeneral.NotConnected;

            // Hooks the truck picker: MiniTruckOpen fills the list and MiniTruckClose hides it.
            SetMiniTruckAction(MiniTruckOpen, MiniTruckClose);

            _random = new Random();
        }

        /// <summary>
        /// Every subscription is added to SubscriptionDisposables, so all are released together
        /// with it.
        /// </summary>
        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();
            var effect = new ScaleTouchEffect { Alpha = alpha, Scale = scale };
            var longTouchEffect = new DefaultLongTouchEffect { InnerEffect = effect };

            // Cover, Uncover and Auxiliary use press and release handlers: a command starts on
            // press, and OnClickRelease clears the press flags and may stop it.
            Cover.WhenTouch(OnCoverClick, OnClickRelease, effect)
                .DisposeWith(SubscriptionDisposables);

            Uncover.WhenTouch(OnUncoverClick, OnClickRelease, effect)
                .DisposeWith(SubscriptionDisposables);

            Auxiliary.WhenTouch(OnAuxiliaryClick, OnClickRelease, effect)
                .DisposeWith(SubscriptionDisposables);

            Stop.WhenTouch(() => OnStopClick(), effect)
                .DisposeWith(SubscriptionDisposables);

            // Leaving the emergency stop goes through StopPressed, which is wrapped in
            // DefaultLongTouchEffect, unlike the plain Stop button.
            StopPressed.WhenTouch(() => OnStopPressedClick(), longTouchEffect)
                .DisposeWith(SubscriptionDisposables);

            // Refresh only resets the stop display locally (onlyDesign true) and then reconnects
            // through NewDevice; it uses no touch effect.
            ImgRefresh.WhenTouch(() => { OnStopPressedClick(true); NewDevice(); }, (IClickableView)null)
                .DisposeWith(SubscriptionDisposables);

            _adapterTop.WhenItemClick()
                .Select(args => args.Item)
                .Subscribe(MiniTruckItemClick)
                .DisposeWith(SubscriptionDisposables);

            // Both players are created once per subscription setup and disposed with the
            // subscriptions; open_mp plays for OperationType.Open and close_mp for
            // OperationType.Close.
            var open_mp = MediaPlayer.Create(this, Resource.Raw.camer_door);
            open_mp.DisposeWith(SubscriptionDisposables);
            var close_mp = MediaPlayer.Create(this, Resource.Raw.camera_door_close);
            close_mp.DisposeWith(SubscriptionDisposables);

            BleNormal.WhenBeep.Subscribe(type =>
            {
                // The Sound login setting mutes both the beep and, below, the phone vibration.
                if (!Core.Storage.Settings.Login.Sound)
                    return;
                if (type == BleNormal.OperationType.Open)
                    open_mp?.Start();
                if (type == BleNormal.OperationType.Close)
                    close_mp?.Start();
            }).DisposeWith(SubscriptionDisposables);

            BleNormal.WhenVibrate.Subscribe(_ =>
            {
                if (!Core.Storage.Settings.Login.Sound)
                    return;
                if (CrossVibrate.Current.CanVibrate)
                {
                    CrossVibrate.Current.Vibration();
                }
            }).DisposeWith(SubscriptionDisposables);
        }

        /// <summary>
        /// Sets the bar width to percent of the measured width, using integer division: 37 percent
        /// of 400 px gives 14800 / 100 = 148 px. At 100 it uses MatchParent, so the bar fills even
        /// before layout, when MeasuredWidth is still 0.
        /// </summary>
        private void SetCoverPercent(int percent)
        {
            var newWidth = (percent * ProgressLy.MeasuredWidth) / 100;
            var progress_lp = ProgressImg.LayoutParameters as RelativeLayout.LayoutParams;
            progress_lp.Width = percent == 100 ? RelativeLayout.LayoutParams.MatchParent : newWidth;
            ProgressImg.LayoutParameters = progress_lp;
        }

        private TruckText _truckTextType;
        private Timer _truckTextTimer;
        /// <summary>
        /// Marshals to the UI thread, and asking for the type already shown does nothing. None
        /// stops the blinking, restores the truck label and asks to enable buttons. Calibration and
        /// Trouble show uppercase text and start one 500 ms timer that toggles visibility to make
        /// the text blink. That timer is kept when switching between the two. Calibration asks to
        /// enable the motion buttons and Trouble disables them.
        /// </summary>
        private void SetTruckText(TruckText truckType)
        {
            RunOnUiThread(() =>
            {
                if (_truckTextType == truckType)
                    return;
                _truckTextType = truckType;
                switch (truckType)
                {
                    case TruckText.None:
                        _truckTextTimer?.Dispose();
                        _truckTextTimer = null;
                        Truck.Text = _selectedDevice?.Label ?? Core.Screens.TGeneral.NotConnected;
                        Truck.Visibility = ViewStates.Visible;
                        SetBtnsEnable(true);
                        return;
                    case TruckText.Calibration:
                        Truck.Text = Core.Screens.THome.Calibration.ToUpper();
                        SetBtnsEnable(true);
                        break;
                    case TruckText.Trouble:
                        Truck.Text = Core.Screens.THome.Trouble.ToUpper();
                        SetBtnsEnable(false);
                        break;
                }
                if (_truckTextTimer == null)
                {
                    _truckTextTimer = new Timer(_ =>
                    {
                        RunOnUiThread(() => { Truck.Visibility = Truck.Visibility == ViewStates.Visible ? ViewStates.Invisible : ViewStates.Visible; });
                    }, null, 0, 500);
                }
            });
        }

        /// <summary>
        /// Applies or removes the pressed alpha and scale by hand; OnPause and EndCmd use it to
        /// restore the buttons outside the touch effect.
        /// </summary>
        private void ViewPressed(View view, bool pressed)
        {
            if(pressed)
            {
                view.Alpha = alpha;
                view.ScaleX = scale;
                view.ScaleY = scale;
            }
            else
            {
                view.Alpha = 1;
                view.ScaleX = 1;
                view.ScaleY = 1;
            }
        }

        /// <summary>
        /// Every 200 ms it vibrates for 200 ms and nudges TruckRl by 3 px on each axis, direction
        /// chosen at random. For example, draws of 0 then 1 give (-3, 3). Each tick resets the
        /// translation to 0 first, so the offset never builds up.
        /// </summary>
        private void StartVibrate()
        {
            var tp = TimeSpan.FromMilliseconds(200);
            _animateTimer?.Dispose();
            _animateTimer = null;
            _animateTimer = new Timer(_ =>
            {
                if (CrossVibrate.Current.CanVibrate)
                {
                    CrossVibrate.Current.Vibration(tp);
                }

                RunOnUiThread(() =>
                {
                    TruckRl.TranslationX = 0;
                    TruckRl.TranslationY = 0;
                    var posX = _random.Next(0, 2) == 0 ? -3 : 3;
                    var posY = _random.Next(0, 2) == 0 ? -3 : 3;
                    TruckRl.Animate().SetDuration(200).TranslationX(posX).TranslationY(posY).Start();
                });
            }, null, 0, 200);
        }

        private void StopVibrate()
        {
            _animateTimer?.Dispose();
            _animateTimer = null;
        }

        /// <summary>
        /// Setting true starts the arrow loop. Setting false only clears the flag; the running pass
        /// then hides the arrow when it ends.
        /// </summary>
        private bool _animate_next;
        private bool AnimateNext
        {
            get { return _animate_next; }
            set
            {
                _animate_next = value;
                if (value)
                    StartAnimateNext();
            }
        }

        /// <summary>
        /// Slides NextImg 125 dp to the right over 500 ms; 125 dp at density 2 is 250 px. The end
        /// action jumps back to 0 and repeats while _animate_next is set.
        /// </summary>
        private void StartAnimateNext()
        {
            NextImg.Visibility = ViewStates.Visible;
            NextImg.Animate().TranslationX(Resources.DisplayMetrics.Density * 125)
                    .SetDuration(500).WithEndAction(new Java.Lang.Runnable(() => {
                                                        if (!_animate_next)
                                                            NextImg.Visibility = ViewStates.Invisible;
                                                        else
                                                        {
                                                            NextImg.TranslationX = 0;
                                                            StartAnimateNext();
                                                        }
                                                    })).Start();
        }

        private bool _animate_back;
        private bool AnimateBack
        {
            get { return _animate_back; }
            set 
            {
                _animate_back = value;
                if (value)
                    StartAnimateBack();
            }
        }

        /// <summary>
        /// Mirror of StartAnimateNext: the arrow slides 125 dp to the left and repeats while
        /// _animate_back is set.
        /// </summary>
        private void StartAnimateBack()
        {
            BackImg.Visibility = ViewStates.Visible;
            BackImg.Animate().TranslationX(- Resources.DisplayMetrics.Density * 125)
                           .SetDuration(500).WithEndAction(new Java.Lang.Runnable(() => {
                                                if (!_animate_back)
                                                    BackImg.Visibility = ViewStates.Invisible;
                                                else
                                                {
                                                    BackImg.TranslationX = 0;
                                                    StartAnimateBack();
                                                }
                           })).Start();
        }

        /// <summary>
        /// Stops and recreates the Bluetooth manager, refreshes the label and resets the stop
        /// display locally. It then waits 500 ms and runs TryConnect against the currently selected
        /// truck.
        /// </summary>
        private async void NewDevice()
        {
            await BleManager.Stop();
            BleManager.ReInstantiate();
            Truck.Text = _selectedDevice?.Label ?? Core.Screens.TGeneral.NotConnected;
            OnStopPressedClick(true);
            await Task.Delay(500);
            TryConnect();
        }

        #endregion

        #region MINI TRUCK

        /// <summary>
        /// Wraps ViewModel.Data.SelectedTruck. The getter builds a new Item on each read, so
        /// callers compare by Label, not by reference. The setter keeps Data only when it is a
        /// TruckModel; anything else, or null, clears the selection.
        /// </summary>
        private Item _selectedDevice
        {
            get
            {
                if (ViewModel.Data.SelectedTruck != null)
                    return new Item { Label = ViewModel.Data.SelectedTruck.Name, Data = ViewModel.Data.SelectedTruck };
                else
                    return null;
            }
            set
            {
                ViewModel.Data.SelectedTruck = value?.Data == null ? null : value.Data as TruckModel;
            }
        }

        /// <summary>
        /// Picking the truck already selected (same Label) only closes the picker; any other pick
        /// selects it and reconnects.
        /// </summary>
        private void MiniTruckItemClick(Item device)
        {
            OnMiniTruckClickClose();
            if (_selectedDevice != null && _selectedDevice.Label == device.Label)
            {
                
                return;
            }
            _selectedDevice = device;
            if (_selectedDevice != null)
                NewDevice();
        }

        /// <summary>
        /// The selected index marks the current truck in the list. The removal callback deletes the
        /// truck at that index and then reconnects through NewDevice.
        /// </summary>
        private void MiniTruckOpen()
        {
            var items = ViewModel.Data.Trucks.Select(t => new Item { Label = t.Name, Data = t });
            var selectedIndex = items.GetIndexOfItem(_selectedDevice);
            
            ShowAdapterTop(items, selectedIndex, async(index) => 
                                                { await ViewModel.RemoveTruck(index);
                                                    NewDevice(); 
                                                });
        }

        private void MiniTruckClose()
        {
            HideAdapterTop();
        }

        #endregion

        #region CLICKS

        /// <summary>
        /// Starts true and is set true by every press. EndCmd sets it false, so the next release
        /// skips StopAllCmds once and re-arms. Trace: press Cover sets true, the device sends
        /// EndCmd and it becomes false, release calls ResetCmd, which sets it true and returns.
        /// </summary>
        private bool _resetCmd = true;
        private void ResetCmd()
        {
            if(!_resetCmd)
            {
                _resetCmd = true;
                return;
            }

            // StopAllCmds runs on a thread-pool thread; afterwards the shake is stopped and the
            // four buttons are re-enabled on the UI thread.
            ThreadPool.QueueUserWorkItem(_ => 
            {
                Ble.StopAllCmds();
                RunOnUiThread(() => 
                {
                    StopVibrate();
                    Cover.Enabled = true;
                    Uncover.Enabled = true;
                    Auxiliary.Enabled = true;
                    Stop.Enabled = true;
                });
            });
        }

        /// <summary>
        /// While any press flag is set, StatusTypeUpdate and the Close and Open status animations
        /// are ignored; Vibrate status is ignored only while the auxiliary flag is set.
        /// </summary>
        private bool _uncover_pressed = false;
        private bool _cover_pressed = false;
        private bool _aux_pressed = false;

        private void OnClickRelease()
        {
            _aux_pressed = false;
            _uncover_pressed = false;
            _cover_pressed = false;
            ResetCmd();
        }

        /// <summary>
        /// Cover sends Ble.Close and Uncover sends Ble.Open. The pressed button stays enabled while
        /// the others are disabled until the release or EndCmd.
        /// </summary>
        private void OnCoverClick()
        {
            _cover_pressed = true;
            _resetCmd = true;
            RunOnUiThread(() => 
            {
                Uncover.Enabled = false;
                Auxiliary.Enabled = false;
                Stop.Enabled = false;
                Ble.Close();
            });
        }

        private void OnUncoverClick()
        {
            _uncover_pressed = true;
            _resetCmd = true;
            RunOnUiThread(() =>
            {
                Cover.Enabled = false;
                Auxiliary.Enabled = false;
                Stop.Enabled = false;
                Ble.Open();
            });
        }

        /// <summary>
        /// Starts the local shake right away and asks the device to vibrate.
        /// </summary>
        private void OnAuxiliaryClick()
        {
            _aux_pressed = true;
            _resetCmd = true;
            RunOnUiThread(() =>
            {
                StartVibrate();
                Cover.Enabled = false;
                Uncover.Enabled = false;
                Stop.Enabled = false;
                Ble.Vibrate();
            });
        }

        /// <summary>
        /// Records the emergency stop both here and in Ble.MainInStatus and locks all motion
        /// buttons. With onlyDesign true no command is sent; StatusUpdate uses that when the device
        /// itself reports the stop.
        /// </summary>
        private void OnStopClick(bool onlyDesign = false)
        {
            emergencyStop = true;
            _resetCmd = true;
            RunOnUiThread(() =>
            {
                StopPressed.Visibility = ViewStates.Visible;
                Stop.Visibility = ViewStates.Gone;

                Cover.Enabled = false;
                Uncover.Enabled = false;
                Auxiliary.Enabled = false;
                Stop.Enabled = false;

                Ble.MainInStatus.Status = Status.None;
                Ble.MainInStatus.EmergencyStop = true;

                if (!onlyDesign)
                    Ble.EmergencyStop();
                YellowLL.Visibility = ViewStates.Visible;
                GreenLL.Visibility = ViewStates.Gone;
            });
        }

        private void OnStopPressedClick(bool onlyDesign = false)
        {
            emergencyStop = false;
            _resetCmd = true;
            RunOnUiThread(() =>
            {
                Ble.MainInStatus.Status = Status.None;
                Ble.MainInStatus.EmergencyStop = false;

                if (!onlyDesign)
                    ResetCmd();
                StopPressed.Visibility = ViewStates.Gone;
                Stop.Visibility = ViewStates.Visible;

                Cover.Enabled = true;
                Uncover.Enabled = true;
                Auxiliary.Enabled = true;
                Stop.Enabled = true;

                YellowLL.Visibility = ViewStates.Gone;
                GreenLL.Visibility = ViewStates.Visible;

            });
        }

        /// <summary>
        /// Disabling always applies. Enabling is refused while an emergency stop is recorded or the
        /// status type is not None. The Stop button is never touched here.
        /// </summary>
        private void SetBtnsEnable(bool enable)
        {
            if (enable && (Ble.MainInStatus.EmergencyStop || Ble.MainInStatus.StatusType != StatusType.None))
                return;

            RunOnUiThread(() =>
            {
                Cover.Enabled = enable;
                Uncover.Enabled = enable;
                Auxiliary.Enabled = enable;
            });
        }

        /// <summary>
        /// Unlike SetBtnsEnable, it has no guard and also covers Stop and StopPressed.
        /// </summary>
        private void AllBtnsEnable(bool enable)
        {
            RunOnUiThread(() =>
            {
                Cover.Enabled = enable;
                Uncover.Enabled = enable;
                Auxiliary.Enabled = enable;
                Stop.Enabled = enable;
                StopPressed.Enabled = enable;
            });
        }

        protected override void SetLang()
        {
            base.SetLang();
            MenuTitle.Text = Core.Screens.THome.Title;
            Auxiliary.Text = Core.Screens.THome.Auxiliary;
            Warning.Hint = Core.Screens.THome.Warning;
            YellowText.Text = Core.Screens.THome.Yellow;
            GreenText.Text = Core.Screens.THome.Green;
            Truck.SetFont(Core.Services.Font.Medium);

            NoBtTitle.Text = Core.Screens.TGeneral.Attention;
            NoBtMsg.Text = Core.Screens.THome.Dialog.NoBt;
            BtOffKeyTitle.Text = Core.Screens.TGeneral.Attention;
            BtOffKeyMsg.Text = Core.Screens.THome.Dialog.BtKeyOff;
        }

        #endregion
        /////////////////////////////////////////////////////////////////////////  ACTIVITY

        #region LIFECYCLE

        protected override void OnResume()
        {
            base.OnResume();
            // Passes this activity to BleManager for the Normal type. If a link is already up, the
            // firmware warning is refreshed; the stored status is then restored, pending actions
            // are sent, and a fresh connect is tried.
            BleManager.Instance.Init(this, CoreBluetooth.Type.Normal);

            if (Manager != null && Manager.IsConnected)
            {
                OnHasBleFirmware(Manager.HasAppService);
            }

            if (Manager != null && Ble != null && Ble.MainInStatus != null)
            {
                Ble.MainInStatus.Restore(this);
            }

            Core.ActionsManager.SendActions();

            TryConnect();
        }

        /// <summary>
        /// Clears any pressed look and stops a running command unless an emergency stop is active.
        /// It then ends the arrow loops, which hide after their current pass, stops the shake,
        /// hides the status card and pauses Bluetooth.
        /// </summary>
        protected override void OnPause() 
        {
            base.OnPause();
            ViewPressed(Cover, false);
            ViewPressed(Uncover, false);
            ViewPressed(Auxiliary, false);

            if (!emergencyStop)
            {
                ResetCmd();
            }
            AnimateBack = false;
            AnimateNext = false;
            StopVibrate();
            NextCard.Visibility = ViewStates.Gone;
            BleManager.Pause();
        }

        /// <summary>
        /// Resets the UI to a neutral state: full bar, reading paused, buttons disabled and panels
        /// hidden. With no device or an empty Guid it shows the gray panel and stops Bluetooth.
        /// Otherwise it connects by CoverName and shows the no-Bluetooth panel on failure. Buttons
        /// are re-enabled after the attempt either way.
        /// </summary>
        private async void TryConnect()
        {
            SetCoverPercent(100);
            Manager.LastCmd.ReadData = false;
            AllBtnsEnable(false);
            var device = TruckViewModel.SelectedTruck?.Device;

            SetTruckText(TruckText.None);
            Truck.Text = _selectedDevice?.Label ?? Core.Screens.TGeneral.NotConnected;
            BtOffKeyLL.Visibility = ViewStates.Gone;
            NextCard.Visibility = ViewStates.Gone;
            NoBtLy.Visibility = ViewStates.Gone;
            if (device == null || device == Guid.Empty)
            {
                GrayLL.Visibility = ViewStates.Visible;
                await BleManager.Stop();
                return;
            }
            else
                GrayLL.Visibility = ViewStates.Gone;

            // On success this loading is cleared in IConnexion.Connected; on failure it is cleared
            // below.
            Loading(true, 1);

            var connected = await BleManager.Resume(this, new CoreBluetooth.Bluetooth.Device(TruckViewModel.SelectedTruck.CoverName), CoreBluetooth.Type.Normal);
            if (!connected)
            {
                NoBtLy.Visibility = ViewStates.Visible;

                Loading(false, 1);
            }
            AllBtnsEnable(true);
        }


        private bool _checkUpdates;
        /// <summary>
        /// While _checkUpdates is true, status updates and the mechanical key warning are ignored,
        /// reading data is paused and the motion buttons are locked, as a motion's status replies
        /// would be taken for the counters' replies. All are restored at the end.
        /// </summary>
        private async Task CheckUpdatesAndActions()
        {
            _checkUpdates = true;
            Manager.LastCmd.ReadData = false;
            SetBtnsEnable(false);
            Loading(true, 1);
            // When CheckVersion returns false, the dialog appears if the cover has no firmware or
            // internet is available. Its message depends on HasFirmware. It can't be dismissed by
            // back or an outside touch, and the later button is added only when firmware exists.
            var hasUpdate = await UpdateViewModel.CheckVersion();
            if (!hasUpdate)
            {
                if (!UpdateViewModel.HasFirmware || Core.Services.Utils.HaveInternet())
                {
                    try
                    {
                        var builder = new DefaultDialog.Builder()
                            .SetImg(Resource.Drawable.firmware)
                            .SetMessage(UpdateViewModel.HasFirmware ? Core.Screens.TUpdate.NewUpdateAvailable : Core.Screens.TUpdate.NoFirmware)
                            .SetButtonLeft(Core.Screens.TUpdate.UpdateNow, () =>
                                {
                                    if (!Core.Services.Utils.HaveInternet())
                                    {
                                        ShowToast(Core.Screens.TGeneral.NoNet);
                                        return;
                                    }
                                    var intent = new Android.Content.Intent(this, typeof(UpdateActivity));
                                    // The has_update extra is set true for UpdateActivity.
                                    intent.PutExtra("has_update", true);
                                    this.StartNewActivity(intent);
                                })
                            .SetDismissOnOutsideTouch(false)
                            .SetDismissOnBack(false);

                        if (UpdateViewModel.HasFirmware)
                            builder.SetButtonRight(Core.Screens.TUpdate.UpdateLater, null);

                        var dialog = builder.Create();
                        dialog.Show(SupportFragmentManager, "dialog_app");
                    }
                    catch (Exception e)
                    {
                        // A failure building or showing the dialog is only logged; the flow still
                        // reads actions and restores the state below.
                        Core.AppBootstrapper.LogEx(e);
                    }
                }
            }

            // Stored actions are read from the cover only when the reported version is known and
            // neither of these two strings.
            if (UpdateViewModel.Model != null && UpdateViewModel.Model.CurrentTelranexVersion != "1.1.0"
                && UpdateViewModel.Model.CurrentTelranexVersion != "N/A")
            {

                // Reads the pair of commands the cover holds for open and close and hands both to
                // ActionsManager.
                var (openCommand, closeCommand) = await Ble.GetActions();

                await ActionsManager.AddOpenCloseActions(openCommand, closeCommand);
            }


            // Restores what the start of the method suspended and clears the mechanical key state.
            Loading(false, 1);
            Manager.LastCmd.ReadData = true;
            _checkUpdates = false;
            SetBtnsEnable(true);
            Manager.BleNormal.MechanicalKeyState = false;
        }

        /// <summary>
        /// Used as a guard by the warnings and by Disconnected. When no truck with a non-empty
        /// device Guid is selected, it stops loading, disables every button, hides the warning
        /// panels and returns false.
        /// </summary>
        private bool HasDevice()
        {
            if (ViewModel.Data.SelectedTruck == null || ViewModel.Data.SelectedTruck.Device == Guid.Empty)
            {
                Loading(false);
                AllBtnsEnable(false);
                BtOffKeyLL.Visibility = ViewStates.Gone;
                BtOffKeyLL.Visibility = ViewStates.Gone;
                NoBtLy.Visibility = ViewStates.Gone;
                return false;
            }
            return true;
        }

        #endregion

        #region IConnexion

        void IConnexion.ShowToast(string msg)
        {
            ShowToast(msg);
        }

        void IConnexion.Error(string err)
        {
            // Stops the loading indicator before showing the error, so a failed operation does not
            // leave it spinning.
            Loading(false);
            ShowToast(err);
            Console.WriteLine("ERROR:" + err);
        }

        void IConnexion.ShowLoading()
        {
            Loading(true);
        }

        void IConnexion.HideLoading()
        {
            Loading(false);
        }

        /// <summary>
        /// The BtOffKeyLL panel is shared with the no-firmware message, so its text is compared to
        /// hide it only when it shows the key warning. The warning appears only when the key is off
        /// outside an update check and while connected with a device and the app service.
        /// </summary>
        private void OnMechanicalKey(bool off)
        {
            if (_checkUpdates || !off)
            {
                if (BtOffKeyMsg.Text == Core.Screens.THome.Dialog.BtKeyOff)
                    BtOffKeyLL.Visibility = ViewStates.Gone;
                return;
            }

            if (!BleManager.Instance.IsConnected)
                return;

            if (!HasDevice())
                return;

            if (!Manager.HasAppService)
                return;

            BtOffKeyLL.Visibility = ViewStates.Visible;
            BtOffKeyMsg.Text = Core.Screens.THome.Dialog.BtKeyOff;
        }

        /// <summary>
        /// Shows the no-firmware message in the shared panel, or hides the panel only when it shows
        /// that message.
        /// </summary>
        private void OnHasBleFirmware(bool hasBle)
        {
            if (!HasDevice())
                return;

            if (hasBle)
            {
                if (BtOffKeyMsg.Text == Core.Screens.THome.Dialog.NoBleFirmware)
                    BtOffKeyLL.Visibility = ViewStates.Gone;
            }
            else
            {
                BtOffKeyLL.Visibility = ViewStates.Visible;
                BtOffKeyMsg.Text = Core.Screens.THome.Dialog.NoBleFirmware;
            }
        }

        /// <summary>
        /// Resets the key and firmware flags and re-arms _first_answer, so the next CoverPercent
        /// runs CheckUpdatesAndActions. Without the app service it stops Bluetooth and leaves the
        /// buttons disabled.
        /// </summary>
        async void IConnexion.Connected(string fw)
        {
            Manager.BleNormal.MechanicalKeyState = false;
            Manager.LastCmd.NoFirmware = false;

            _first_answer = true;

            Loading(false, 1);

            if (!BleManager.Instance.HasAppService)
            {
                await BleManager.Stop();
                return;
            }

            AllBtnsEnable(true);

            Manager.LastCmd.ReadData = true;

            RunOnUiThread(() =>
            {
                NoBtLy.Visibility = ViewStates.Gone;
                OnMechanicalKey(false);
                OnHasBleFirmware(Manager.HasAppService);
            });
        }

        /// <summary>
        /// Shows the no-Bluetooth panel and disables the buttons, unless HasDevice finds no device,
        /// in which case HasDevice has already reset the panels.
        /// </summary>
        void IConnexion.Disconnected()
        {
            Loading(false, 1);

            RunOnUiThread(() =>
            {
                if (!HasDevice())
                    return;

                AllBtnsEnable(false);
                Loading(false);
                NoBtLy.Visibility = ViewStates.Visible;
                OnMechanicalKey(false);
            });
        }

        async void IConnexion.ReqUpdate()
        {
            // Runs the update and actions check through UI.Run, the same path CoverPercent uses on
            // its first reply.
            await UI.Run(async () => { await CheckUpdatesAndActions(); });
        }

        void IConnexion.MechanicalKey(bool off)
        {
            RunOnUiThread(() =>
            {
                Loading(false);
                OnMechanicalKey(off);
            });
        }

        void IConnexion.Trouble()
        {
            SetTruckText(TruckText.Trouble);
        }

        #region Response

        /// <summary>
        /// The device finished a command. _resetCmd is set false so the release that follows does
        /// not send StopAllCmds; the shake is stopped and the buttons are restored.
        /// </summary>
        void IConnexion.EndCmd()
        {
            _resetCmd = false;
            RunOnUiThread(() =>
            {
                StopVibrate();
                ViewPressed(Cover, false);
                ViewPressed(Uncover, false);
                ViewPressed(Auxiliary, false);

                Cover.Enabled = true;
                Uncover.Enabled = true;
                Auxiliary.Enabled = true;
                Stop.Enabled = true;

            });
        }

        /// <summary>
        /// Dropped during the update check or while a button is held. Manual and RF lock the motion
        /// buttons and show the card with the matching icon; None asks SetBtnsEnable to unlock them
        /// and hides the card.
        /// </summary>
        void IConnexion.StatusTypeUpdate(StatusType type)
        {
            if (_checkUpdates)
                return;

            if (_cover_pressed || _uncover_pressed || _aux_pressed)
                return;

            RunOnUiThread(() =>
            {
                switch (type)
                {
                    case StatusType.None:
                        SetBtnsEnable(true);
                        NextCard.Visibility = ViewStates.Gone;
                        break;
                    case StatusType.Manual:
                        SetBtnsEnable(false);
                        NextCard.Visibility = ViewStates.Visible;
                        ManualImg.Visibility = ViewStates.Visible;
                        RfImg.Visibility = ViewStates.Invisible;
                        break;
                    case StatusType.RF:
                        SetBtnsEnable(false);
                        NextCard.Visibility = ViewStates.Visible;
                        ManualImg.Visibility = ViewStates.Invisible;
                        RfImg.Visibility = ViewStates.Visible;
                        break;
                }
            });
        }

        void IConnexion.StatusUpdate(Status status, bool value)
        {
            if (_checkUpdates)
                return;

            RunOnUiThread(() =>
            {
                switch (status)
                {
                    // Mirrors a stop reported by the device with onlyDesign true, so the UI
                    // follows it without sending a command back.
                    case Status.EmergencyStop:
                        if (value)
                            OnStopClick(true);
                        else
                            OnStopPressedClick(true);
                        break;
                    case Status.Close:
                        if (_cover_pressed || _uncover_pressed || _aux_pressed)
                            return;
                        // Close drives the forward arrow and Open the back arrow; returning here
                        // leaves only this lambda.
                        AnimateNext = value;
                        break;
                    case Status.Open:
                        if (_cover_pressed || _uncover_pressed || _aux_pressed)
                            return;
                        AnimateBack = value;
                        break;
                    case Status.Vibrate:
                        // While the auxiliary button is held, the shake is already under local
                        // control.
                        if(_aux_pressed)
                            return;
                        if (value)
                            StartVibrate();
                        else
                            StopVibrate();
                        break;
                }
            });
        }

        /// <summary>
        /// Starts true and is set true again by every Connected, so the check runs once per
        /// connection.
        /// </summary>
        private bool _first_answer = true;
        /// <summary>
        /// The first reply waits for CheckUpdatesAndActions before anything else. 255 shows the
        /// blinking Calibration text and stops there; any other value shows the label. Values
        /// outside 0 to 100 leave the bar alone, for example -1 or 255, while 42 sets the bar to 42
        /// percent.
        /// </summary>
        async void IConnexion.CoverPercent(int percent)
        {
            if (_first_answer)
            {
                _first_answer = false;
                await UI.Run(async () => { await CheckUpdatesAndActions(); });
            }

            SetTruckText(percent == 255 ? TruckText.Calibration : TruckText.None);
            if (percent < 0 || percent > 100)
                return;

            RunOnUiThread(() =>
            {
                SetCoverPercent(percent);
            });
        }

        /// <summary>
        /// Debug messages from the Bluetooth layer are ignored on this screen.
        /// </summary>
        void IConnexion.Debug(string msg)
        {
        }
        #endregion

        #endregion
    }
}
