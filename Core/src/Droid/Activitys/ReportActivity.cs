/*
 * Runs a multi-step Android form that fills the installation report held in a ReportModel, read
 * from StorageHelper under INFO, and submits it through ReportViewModel.TryNewReport. Phones show
 * the four sections one at a time (Page), and tablets show them in two pairs (TabletPage). Next
 * validates the fields and copies them into the shared _info; Back steps the page enum down and
 * leaves the activity when it reaches Back. After the general-info layout is measured, thumbnail
 * sizes and zoom scales are computed and location permission is checked. A granted permission
 * starts a one-shot GPS or network fix that is reverse-geocoded into the address field, and a
 * 10-second timer falls back to manual entry.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Utils;
using Droid.Extensions;
using Droid.Views;
using CORE;
using CORE.Extensions;
using CORE.Services;
using CORE.Services.Dto;
using CORE.ViewModels;
using Android.Runtime;
using System.Threading;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using System.Collections.Generic;
using Android.Support.V4.Content;
using Android;
using System.IO;
using Android.Graphics;
using Android.Text;
using Android.Content.Res;
using System.Text;
using Android.Provider;
using Android.Views.Animations;
using System.Collections;

namespace Droid.Activitys
{
    /// <summary>
    /// Declaring orientation and screen-size changes as handled here means a rotation does not
    /// recreate the activity. The current page, the attached photos and any pending location
    /// request therefore survive it.
    /// </summary>
    [Activity(Label = "ReportP1Activity", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ReportActivity : LocationActivity, ILocationListener
    {
        /// <summary>
        /// Key under which the caller must have stored the ReportModel in StorageHelper before this
        /// activity starts; OnCreate reads it back, and a value of any other type leaves _info
        /// null.
        /// </summary>
        public const string INFO = "report_info";

        /// <summary>
        /// Assigned only inside StartListening's background task, so StopListening does nothing
        /// until a location request has been made.
        /// </summary>
        LocationManager _locationManager;
        /// <summary>
        /// The report being edited; every page copies its fields in from here in Setup*Page and
        /// writes them back on Next or Save.
        /// </summary>
        ReportModel _info;
        /// <summary>
        /// Set by the first non-null fix. While it is null, StartListening keeps the address field
        /// and Next disabled and the no-location timer shows the fallback dialog.
        /// </summary>
        Location _currentLocation;
        /// <summary>
        /// The first geocoded address; once set, only results reported by the GPS provider may
        /// replace it.
        /// </summary>
        Android.Locations.Address _currentAddress;
        /// <summary>
        /// One-shot 10-second watchdog started by StartListening. It is disposed as soon as a fix,
        /// an address or a back-out arrives, so it fires only when no location came in time.
        /// </summary>
        System.Threading.Timer _noLocationTimer;

        // tablets
        TabletPage _currentTabletPage = TabletPage.GenInfo_ProdInfo;

        // phones
        Page _currentPage = Page.GenInfo;

        /// <summary>
        /// Zoom factors between a thumbnail card and the big card; these defaults are replaced by
        /// the measured ratio in the layout callback, for example 253/840 ≈ 0.301 down and 840/253
        /// ≈ 3.32 up.
        /// </summary>
        float _scaleUp = 3;
        float _scaleDown = 0.33f;
        /// <summary>
        /// Side in pixels of the big image and graph cards; 800 is used only until the layout
        /// callback measures rlInfoGen.
        /// </summary>
        int _w = 800;
        /// <summary>
        /// Attached photos in display order; index i always matches _imgs[i] and _cImgs[i], because
        /// DeleteImg repacks the slots from 0 after every removal.
        /// </summary>
        List<ImageViewModel> _results = new List<ImageViewModel>();
        /// <summary>
        /// Coordinates of the latest fix, or those restored from _info; IsValidGenInfo writes this
        /// value, possibly null, into the report.
        /// </summary>
        ReportGps _gps;
        string _date = DateTime.Now.ToString("yyMMddHHmmss");

        /// <summary>
        /// Parallel arrays of the three photo views and their cards, filled in OnCreateProdInfo so
        /// a slot can be reached by its index in _results.
        /// </summary>
        CustomImageView[] _imgs;
        CardView[] _cImgs;

        /// <summary>
        /// True on tablets, where two sections share one screen and navigation uses TabletPage
        /// instead of Page.
        /// </summary>
        public bool TwoPerPage => IsRuningOnTablet;

        /// <summary>
        /// Views are looked up first, then _info is loaded, because every Setup*Page reached
        /// through SetPage reads both. Permission is checked only after the first layout pass, once
        /// the card sizes are known.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ReportP1);

            InjectViews();

            // The as-cast yields null if the stored object is not a ReportModel; later page setup
            // dereferences _info without a check.
            _info = StorageHelper.Get(INFO) as ReportModel;
            rlBack.Click += delegate
            {
                OnBackPressed();
            };
            rlNext.Click += delegate
            {
                OnNextPressed();
            };
            rlSave.Click += RlSaveAlarmLog_Click;

            backButton.Click += delegate
            {
                OnBackPressed();
            };

            OnCreateGenInfo();

            OnCreateProdInfo();

            OnCreateValuesSettings();

            OnCreateAlarmLog();

            if (TwoPerPage)
            {
                SetPage(TabletPage.GenInfo_ProdInfo);
            }
            else
            {
                SetPage(Page.GenInfo);
            }

            // The permission result decides between starting the location request and going
            // straight to the manual-entry fallback dialog.
            PermisionRequested += delegate (bool granted)
            {
                if (granted)
                {
                    StartListening();
                }
                else
                {
                    NoLocation();
                }
            };

            // Sizes are derived from the shorter side of the general-info panel. Example with
            // density 2 and a 1000 px side: the big card gets 1000 - 160 = 840 px and each of the
            // three thumbnails gets (1000 - 240) / 3 = 253 px.
            rlInfoGen.OnLayout(() =>
            {
                var w = rlInfoGen.MeasuredWidth < rlInfoGen.MeasuredHeight
                                                                ? rlInfoGen.MeasuredWidth
                                                                : rlInfoGen.MeasuredHeight;
                _w = (int)(w - 80 * Resources.DisplayMetrics.Density);
                w = (int)((w - 120 * Resources.DisplayMetrics.Density) / 3f);
                cImg1.LayoutParameters.Height = w;
                cImg1.LayoutParameters.Width = w;
                cImg2.LayoutParameters.Height = w;
                cImg2.LayoutParameters.Width = w;
                cImg3.LayoutParameters.Height = w;
                cImg3.LayoutParameters.Width = w;

                cProdInfoCartBig.LayoutParameters.Width = _w;
                cProdInfoCartBig.LayoutParameters.Height = _w;
                // Spacer height that vertically centres a thumbnail-sized area within the big
                // card: 840/2 - 253/2 = 420 - 126 = 294 px with integer division.
                prodInfoCartBigView.LayoutParameters.Height = (_w / 2) - w / 2;

                cart.LayoutParameters.Height = w;
                cart.LayoutParameters.Width = w;
                cartBig.LayoutParameters.Height = _w;
                cartBig.LayoutParameters.Width = _w;

                try
                {
                    // The two scale factors are reciprocals. They drive the thumbnail-to-big and
                    // big-to-thumbnail ScaleAnimations in OnCreateProdInfo and
                    // OnCreateValuesSettings.
                    _scaleDown = (float)w / _w;
                    _scaleUp = (float)_w / w;
                }
                catch
                {
                    // ignored
                }

                // Runs inside the layout callback, so the location flow starts only once the view
                // has been measured.
                CheckPermision();
            });
        }

        void ShowLoading() => llLoading.Visibility = ViewStates.Visible;
        void HideLoading() => llLoading.Visibility = ViewStates.Gone;

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Pending location requests are removed whenever the activity is paused, so no callback
        /// reaches a paused activity.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            StopListening();
        }

        /// <summary>
        /// Back decrements the page enum by one instead of closing. For example, the phone ProdInfo
        /// (2) goes to GenInfo (1), and GenInfo goes to Back (0), which stops the timer and lets
        /// the base class close the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            if (TwoPerPage)
            {
                _currentTabletPage = (TabletPage)((int)_currentTabletPage - 1);
                if (_currentTabletPage == TabletPage.Back)
                {
                    _noLocationTimer?.Dispose();
                    _noLocationTimer = null;
                    base.OnBackPressed();
                    return;
                }
                else
                    SetPage(_currentTabletPage);
            }
            else
            {
                _currentPage = (Page)((int)_currentPage - 1);
                if (_currentPage == Page.Back)
                {
                    _noLocationTimer?.Dispose();
                    _noLocationTimer = null;
                    base.OnBackPressed();
                    return;
                }
                else
                    SetPage(_currentPage);
            }
        }

        /// <summary>
        /// Next either validates and advances or stays on the page. The photo URLs are collected on
        /// a pool thread, and _info plus the page switch are updated back on the UI thread.
        /// </summary>
        void OnNextPressed()
        {
            if (TwoPerPage)
            {
                switch (_currentTabletPage)
                {
                    case TabletPage.GenInfo_ProdInfo:
                        {
                            ShowLoading();

                            // Both tablet sections are committed in one step: general info must
                            // validate before the photos and installation id are saved and the
                            // second pair is shown.
                            if (IsValidGenInfo())
                            {
                                StopListening();
                                ThreadPool.QueueUserWorkItem(_ =>
                                {
                                    // Slots are filled contiguously from index 0, so reading the
                                    // first _results.Count image views yields the same URLs as
                                    // _results, in display order.
                                    var photoUrls = new List<string>();
                                    if (_results.Count > 0)
                                    {
                                        photoUrls.Add(img1.ViewModel.Url);
                                    }

                                    if (_results.Count > 1)
                                    {
                                        photoUrls.Add(img2.ViewModel.Url);
                                    }

                                    if (_results.Count > 2)
                                    {
                                        photoUrls.Add(img3.ViewModel.Url);
                                    }
                                    RunOnUiThread(() =>
                                    {
                                        HideLoading();
                                        _info.InstallationOverview = photoUrls;
                                        _info.InstallationId = installerId.Text;
                                        SetPage(TabletPage.ValuesSettings_AlarmLog);
                                    });
                                });

                            }
                            break;
                        }

                    case TabletPage.ValuesSettings_AlarmLog:
                        break;
                }
            }
            else
            {
                switch (_currentPage)
                {
                    case Page.GenInfo:
                        // The phone path also requires a non-empty address, and location updates
                        // stop only once the user has moved past this page.
                        if (IsValidGenInfo() && !string.IsNullOrEmpty(address.Text))
                        {
                            SetPage(Page.ProdInfo);
                            StopListening();
                        }
                        break;
                    case Page.ProdInfo:
                        ShowLoading();
                        ThreadPool.QueueUserWorkItem(_ =>
                        {
                            var photoUrls = new List<string>();
                            if (_results.Count > 0)
                            {
                                photoUrls.Add(img1.ViewModel.Url);
                            }

                            if (_results.Count > 1)
                            {
                                photoUrls.Add(img2.ViewModel.Url);
                            }

                            if (_results.Count > 2)
                            {
                                photoUrls.Add(img3.ViewModel.Url);
                            }
                            RunOnUiThread(() =>
                            {
                                HideLoading();
                                _info.InstallationOverview = photoUrls;
                                _info.InstallationId = installerId.Text;
                                SetPage(Page.ValuesSettings);
                            });
                        });
                        break;
                    case Page.ValuesSettings:
                        SetPage(Page.AlarmLog);
                        break;
                    case Page.AlarmLog:
                        break;
                }
            }

            // Queued on every branch, so a failed validation, which shows a toast and returns,
            // still removes the loading overlay.
            RunOnUiThread(() => HideLoading());
        }

        /// <summary>
        /// All three navigation buttons are disabled before switching. Each Setup*Page then
        /// re-enables only the buttons that apply to it, for example Next only on GenInfo and Save
        /// only on AlarmLog.
        /// </summary>
        void SetPage(Page page)
        {
            rlNext.Enabled = false;
            rlBack.Enabled = false;
            rlSave.Enabled = false;

            _currentPage = page;
            switch (page)
            {
                case Page.GenInfo:
                    rlInfoGen.Visibility = ViewStates.Visible;
                    rlInfoProd.Visibility = ViewStates.Gone;
                    rlValueSettings.Visibility = ViewStates.Gone;
                    rlAlarmLog.Visibility = ViewStates.Gone;

                    SetupGenInfoPage();

                    rlBack.Visibility = ViewStates.Gone;
                    rlNext.Visibility = ViewStates.Visible;
                    rlSave.Visibility = ViewStates.Gone;
                    break;

                case Page.ProdInfo:
                    rlInfoGen.Visibility = ViewStates.Gone;
                    rlInfoProd.Visibility = ViewStates.Visible;
                    rlValueSettings.Visibility = ViewStates.Gone;
                    rlAlarmLog.Visibility = ViewStates.Gone;

                    SetupProdInfoPage();

                    rlBack.Visibility = ViewStates.Visible;
                    rlNext.Visibility = ViewStates.Visible;
                    rlSave.Visibility = ViewStates.Gone;
                    break;

                case Page.ValuesSettings:
                    rlInfoGen.Visibility = ViewStates.Gone;
                    rlInfoProd.Visibility = ViewStates.Gone;
                    rlValueSettings.Visibility = ViewStates.Visible;
                    rlAlarmLog.Visibility = ViewStates.Gone;

                    SetupValuesSettingsPage();

                    rlBack.Visibility = ViewStates.Visible;
                    rlNext.Visibility = ViewStates.Visible;
                    rlSave.Visibility = ViewStates.Gone;
                    break;

                case Page.AlarmLog:
                    rlInfoGen.Visibility = ViewStates.Gone;
                    rlInfoProd.Visibility = ViewStates.Gone;
                    rlValueSettings.Visibility = ViewStates.Gone;
                    rlAlarmLog.Visibility = ViewStates.Visible;

                    SetupAlarmLogPage();

                    rlBack.Visibility = ViewStates.Visible;
                    rlNext.Visibility = ViewStates.Gone;
                    rlSave.Visibility = ViewStates.Visible;
                    break;
            }
        }

        /// <summary>
        /// The tablet version shows two sections at once and runs both of their setup methods. The
        /// buttons end up enabled as the union of what each section enables.
        /// </summary>
        void SetPage(TabletPage page)
        {
            rlNext.Enabled = false;
            rlBack.Enabled = false;
            rlSave.Enabled = false;

            _currentTabletPage = page;
            switch (page)
            {
                case TabletPage.GenInfo_ProdInfo:
                    rlInfoGen.Visibility = ViewStates.Visible;
                    rlInfoProd.Visibility = ViewStates.Visible;
                    rlValueSettings.Visibility = ViewStates.Gone;
                    rlAlarmLog.Visibility = ViewStates.Gone;

                    SetupGenInfoPage();
                    SetupProdInfoPage();

                    rlBack.Visibility = ViewStates.Gone;
                    rlNext.Visibility = ViewStates.Visible;
                    rlSave.Visibility = ViewStates.Gone;

                    break;

                case TabletPage.ValuesSettings_AlarmLog:
                    rlInfoGen.Visibility = ViewStates.Gone;
                    rlInfoProd.Visibility = ViewStates.Gone;
                    rlValueSettings.Visibility = ViewStates.Visible;
                    rlAlarmLog.Visibility = ViewStates.Visible;

                    SetupValuesSettingsPage();
                    SetupAlarmLogPage();

                    rlBack.Visibility = ViewStates.Visible;
                    rlNext.Visibility = ViewStates.Gone;
                    rlSave.Visibility = ViewStates.Visible;
                    break;
            }
        }

        /// <summary>
        /// Cancels any pending single-update request for both providers; before StartListening has
        /// run, _locationManager is null and the call does nothing.
        /// </summary>
        void StopListening()
        {
            _locationManager?.RemoveUpdates(this);
        }

        /// <summary>
        /// While no location is known, address entry and Next are blocked. Then a one-shot timer is
        /// armed (10 000 ms due time, period 0, so it never repeats), and the provider requests are
        /// made on a background task.
        /// </summary>
        Task StartListening()
        {
            if (_currentLocation == null)
            {
                address.IsEnabled = false;
                rlNext.Enabled = false;
            }

            _noLocationTimer?.Dispose();
            _noLocationTimer = new System.Threading.Timer(state =>
                                        {
                                            // The timer disposes itself first. If a fix has
                                            // arrived by now it does nothing; otherwise it shows
                                            // the no-location dialog and cancels the outstanding
                                            // requests.
                                            _noLocationTimer?.Dispose();
                                            _noLocationTimer = null;

                                            if (_currentLocation != null)
                                            {
                                                return;
                                            }

                                            NoLocation();
                                            StopListening();
                                        }, null, 10 * 1000, 0);

            return Task.Run(() =>
                     {
                         _locationManager = (LocationManager)GetSystemService(LocationService);
                         var enabled = _locationManager.IsProviderEnabled(LocationManager.GpsProvider);

                         if (enabled)
                         {
                             // GPS is asked only when enabled, but the network provider is always
                             // asked. Both deliver to this listener on the main looper, and the
                             // first fix that arrives cancels the other through StopListening.
                             _locationManager.RequestSingleUpdate(LocationManager.GpsProvider, this, MainLooper);
                         }
                         _locationManager.RequestSingleUpdate(LocationManager.NetworkProvider, this, MainLooper);
                     });
        }

        /// <summary>
        /// A null location is ignored and keeps any remaining request alive. A real fix is stored,
        /// all further updates are cancelled, and the coordinates are reverse-geocoded.
        /// </summary>
        public async void OnLocationChanged(Location location)
        {
            _noLocationTimer?.Dispose();
            _noLocationTimer = null;

            System.Console.WriteLine("<=== OnLocationChanged ===>");

            if (location == null)
            {
                return;
            }

            _currentLocation = location;
            StopListening();

            System.Console.WriteLine(string.Format("{0:f6},{1:f6}", _currentLocation.Latitude, _currentLocation.Longitude));
            await ReverseGeocodeCurrentLocation();
        }

        public void OnProviderDisabled(string provider)
        {
            System.Console.WriteLine("<=== OnProviderDisabled ===>");
        }

        public void OnProviderEnabled(string provider)
        {
            System.Console.WriteLine("<=== OnProviderEnabled ===>");
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
            System.Console.WriteLine("<=== OnStatusChanged ===>");
        }

        /// <summary>
        /// View references bound once by InjectViews from the ReportP1 layout; every page method
        /// assumes they are non-null.
        /// </summary>
        View backButton { get; set; }

        LinearLayout content { get; set; }

        TextView title { get; set; }

        LinearLayout rlInfoGen{ get; set; }

        TextView genInfo { get; set; }
        CustomEdit name { get; set; }
        CustomEdit date { get; set; }
        CustomEdit company { get; set; }
        CustomEdit address { get; set; }
        CustomEdit gps { get; set; }
        CustomEdit installer { get; set; }

        RelativeLayout rlInfoProd { get; set; }

        TextView prodInfo { get; set; }
        CustomEdit installerId { get; set; }

        TextView installerOverview { get; set; }
        LinearLayout rlPhoto { get; set; }
        TextView photo { get; set; }
        CustomImageView img1 { get; set; }
        CustomImageView img2 { get; set; }
        CustomImageView img3 { get; set; }
        CardView cImg1 { get; set; }
        CardView cImg2 { get; set; }
        CardView cImg3 { get; set; }
        CardView cProdInfoCartBig { get; set; }
        CustomImageView prodInfoCartBig { get; set; }
        View prodInfoCartBigView { get; set; }
        RelativeLayout rlValueSettings { get; set; }

        TextView valuesSettings { get; set; }
        CustomText worktime { get; set; }
        CustomText volume { get; set; }
        CustomText shutdowns { get; set; }
        CustomText pressure { get; set; }
        CustomText totalEnergy { get; set; }
        CustomText rotation { get; set; }
        CustomText operatingMode { get; set; }
        TextView graphHint { get; set; }
        CustomImageView graphImg { get; set; }
        CustomImageView graphImgBig { get; set; }
        CardView cart { get; set; }
        CardView cartBig { get; set; }
        CustomText power { get; set; }

        LinearLayout rlAlarmLog { get; set; }
        CustomEdit sendEmail { get; set; }

        CheckBox checkSendEmail { get; set; }
        CustomEdit notes { get; set; }

        LinearLayout rlBack { get; set; }
        TextView back { get; set; }

        LinearLayout rlNext { get; set; }
        TextView next { get; set; }

        LinearLayout rlSave { get; set; }
        TextView save { get; set; }

        LinearLayout llLoading { get; set; }

        /// <summary>
        /// All lookups must finish before SetFonts and SetLang run, because those two touch most of
        /// the views. The four mandatory general-info fields then get a non-empty check that
        /// IsValidGenInfo relies on.
        /// </summary>
        void InjectViews()
        {
            backButton = FindViewById(Resource.Id.back_button);
            content = FindViewById<LinearLayout>(Resource.Id.content);
            title = FindViewById<TextView>(Resource.Id.title);

            rlInfoGen = FindViewById<LinearLayout>(Resource.Id.rlInfo_Gen);
            genInfo = FindViewById<TextView>(Resource.Id.genInfo);
            name = FindViewById<CustomEdit>(Resource.Id.ceName);
            date = FindViewById<CustomEdit>(Resource.Id.ceDate);
            company = FindViewById<CustomEdit>(Resource.Id.ceComp);
            address = FindViewById<CustomEdit>(Resource.Id.ceAddr);
            gps = FindViewById<CustomEdit>(Resource.Id.ceGps);
            installer = FindViewById<CustomEdit>(Resource.Id.ceInst);

            rlInfoProd = FindViewById<RelativeLayout>(Resource.Id.rlInfo_Prod);
            prodInfo = FindViewById<TextView>(Resource.Id.prodInfo);
            installerId = FindViewById<CustomEdit>(Resource.Id.ceInstId);
            installerOverview = FindViewById<TextView>(Resource.Id.ceInstOver);
            rlPhoto = FindViewById<LinearLayout>(Resource.Id.rlPhoto);
            photo = FindViewById<TextView>(Resource.Id.tvPhoto);
            img1 = FindViewById<CustomImageView>(Resource.Id.img1);
            img2 = FindViewById<CustomImageView>(Resource.Id.img2);
            img3 = FindViewById<CustomImageView>(Resource.Id.img3);
            cImg1 = FindViewById<CardView>(Resource.Id.cImg1);
            cImg2 = FindViewById<CardView>(Resource.Id.cImg2);
            cImg3 = FindViewById<CardView>(Resource.Id.cImg3);
            cProdInfoCartBig = FindViewById<CardView>(Resource.Id.cProdInfoCartBig);
            prodInfoCartBig = FindViewById<CustomImageView>(Resource.Id.prodInfoCartBig);
            prodInfoCartBigView = FindViewById<View>(Resource.Id.prodInfoCartBigView);

            rlValueSettings = FindViewById<RelativeLayout>(Resource.Id.rlValue_Settings);
            valuesSettings = FindViewById<TextView>(Resource.Id.valuesSettings);
            worktime = FindViewById<CustomText>(Resource.Id.ceWorkTime);
            volume = FindViewById<CustomText>(Resource.Id.ceVol);
            shutdowns = FindViewById<CustomText>(Resource.Id.ceShut);
            pressure = FindViewById<CustomText>(Resource.Id.cePres);
            totalEnergy = FindViewById<CustomText>(Resource.Id.ceEnergy);
            rotation = FindViewById<CustomText>(Resource.Id.ceRot);
            operatingMode = FindViewById<CustomText>(Resource.Id.ceOpMod);
            graphHint = FindViewById<TextView>(Resource.Id.tvGraph);
            graphImg = FindViewById<CustomImageView>(Resource.Id.graphImg);
            graphImgBig = FindViewById<CustomImageView>(Resource.Id.graphImgBig);
            cart = FindViewById<CardView>(Resource.Id.cart);
            cartBig = FindViewById<CardView>(Resource.Id.cartBig);
            power = FindViewById<CustomText>(Resource.Id.cePow);

            rlAlarmLog = FindViewById<LinearLayout>(Resource.Id.rlAlarmLog);
            sendEmail = FindViewById<CustomEdit>(Resource.Id.ceSendEmail);
            checkSendEmail = FindViewById<CheckBox>(Resource.Id.cbSendEmail);
            notes = FindViewById<CustomEdit>(Resource.Id.ceNote);

            rlBack = FindViewById<LinearLayout>(Resource.Id.rlBack);
            back = FindViewById<TextView>(Resource.Id.tvBack);

            rlNext = FindViewById<LinearLayout>(Resource.Id.rlNext);
            next = FindViewById<TextView>(Resource.Id.tvNext);

            rlSave = FindViewById<LinearLayout>(Resource.Id.rlSaveAlarmLog);
            save = FindViewById<TextView>(Resource.Id.tvSaveAlarLog);

            llLoading = FindViewById<LinearLayout>(Resource.Id.llLoading);

            SetFonts();
            SetLang();

            name.IsValidCallback = IsNotNullOrEmpty;
            company.IsValidCallback = IsNotNullOrEmpty;
            address.IsValidCallback = IsNotNullOrEmpty;
            installer.IsValidCallback = IsNotNullOrEmpty;
        }

        private static bool IsNotNullOrEmpty(string arg) => !string.IsNullOrEmpty(arg);

        void SetFonts()
        {
            title.Typeface = FontManager.Get(FontType.TSTARPROHeadline);
            genInfo.Typeface = FontManager.Get(FontType.TSTARPROHeadline);
            prodInfo.Typeface = FontManager.Get(FontType.TSTARPROHeadline);
            installerOverview.Typeface = FontManager.Get(FontType.TSTARPRORegular);
            photo.Typeface = FontManager.Get(FontType.TSTARPRORegular);
            valuesSettings.Typeface = FontManager.Get(FontType.TSTARPROHeadline);
            graphHint.Typeface = FontManager.Get(FontType.TSTARPRORegular);
            checkSendEmail.Typeface = FontManager.Get(FontType.TSTARPROBold);

            back.Typeface = FontManager.Get(FontType.RobotoBold);
            next.Typeface = FontManager.Get(FontType.RobotoBold);
            save.Typeface = FontManager.Get(FontType.RobotoBold);
        }

        void SetLang()
        {
            title.Text = TReport.Title;

            genInfo.Text = TReport.GenInfo;
            name.Hint = TReport.Name;
            date.Hint = TReport.Date;
            company.Hint = TReport.Company;
            address.Hint = TReport.Address;
            gps.Hint = TReport.Gps;
            installer.Hint = TReport.Installer;

            prodInfo.Text = TReport.ProdInfo;
            installerId.Hint = TReport.InstallationId;
            installerOverview.Text = TReport.InstallationOverview;
            photo.Text = TReport.Photo;

            valuesSettings.Text = TReport.ValuesSettings;
            worktime.Hint = THome.WorkTimer;
            volume.Hint = CORE.TReport.Volume;
            shutdowns.Hint = THome.Shutdowns;
            pressure.Hint = CORE.TReport.Pressure;
            totalEnergy.Hint = THome.Energy;
            rotation.Hint = TReport.Rotation;
            operatingMode.Hint = TReport.OperatingMode;
            graphHint.Text = TReport.Graph;
            power.Hint = TReport.Power;

            sendEmail.Hint = TReport.SendEmail;
            checkSendEmail.Text = TReport.SendEmailCheck;
            notes.Hint = TReport.Notes;

            back.Text = TReport.Back;
            next.Text = TReport.Next;
            save.Text = TReport.Save;

            // The four measured-value fields are right-aligned, unlike the other read-only fields.
            volume.Gravity = GravityFlags.Right;
            pressure.Gravity = GravityFlags.Right;
            rotation.Gravity = GravityFlags.Right;
            power.Gravity = GravityFlags.Right;

        }

        #region GenInfo

        void OnCreateGenInfo()
        {
        }

        /// <summary>
        /// Fields are checked in a fixed order, and the first invalid one gets a toast and stops
        /// the check. Only when all four pass are the values, including the possibly null _gps,
        /// copied into _info.
        /// </summary>
        bool IsValidGenInfo()
        {
            if (!name.IsValid)
            {
                ShowToast(TReport.Name + " " + TRegister.Mandatory);
                return false;
            }

            if (!company.IsValid)
            {
                ShowToast(TReport.Company + " " + TRegister.Mandatory);
                return false;
            }

            if (!address.IsValid)
            {
                ShowToast(TReport.Address + " " + TRegister.Mandatory);
                return false;
            }

            if (!installer.IsValid)
            {
                ShowToast(TReport.Installer + " " + TRegister.Mandatory);
                return false;
            }

            _info.Name = name.Text;
            _info.Company = company.Text;
            _info.Address = address.Text;
            _info.Gps = _gps;
            _info.Installer = installer.Text;

            return true;
        }

        /// <summary>
        /// The report date is stamped once, on first display, and the date and GPS fields are
        /// read-only. A missing address or GPS shows the loading text until the location flow
        /// replaces it.
        /// </summary>
        void SetupGenInfoPage()
        {
            rlNext.Enabled = true;

            date.IsEnabled = false;
            if (_info.Date == null)
            {
                _info.Date = DateTime.Now;
            }

            date.Text = _info.Date.DateToString();
            name.Text = _info.Name;
            company.Text = _info.Company;
            if (string.IsNullOrEmpty(_info.Address))
            {
                address.Text = TAlert.Loading;
            }
            else
            {
                address.Text = _info.Address;
            }
            if (_info.Gps == null)
                gps.Text = TAlert.Loading;
            else
            {
                // Restoring _gps from the report keeps existing coordinates when IsValidGenInfo
                // writes _gps back, even if no new fix arrives.
                _gps = _info.Gps;
                gps.Text = _info.Gps.ToString();
            }
            gps.IsEnabled = false;
            installer.Text = _info.Installer;
        }

        /// <summary>
        /// Results from any provider may set the first address, but a later call replaces it only
        /// when it comes from GPS. An empty or null result list falls back to manual entry.
        /// </summary>
        void OnAddressChanged(string provider, IList<Android.Locations.Address> addressList)
        {
            if (_currentAddress != null)
            {
                if (provider != LocationManager.GpsProvider)
                    return;
            }

            if (addressList == null || addressList.Count < 1)
            {
                NoLocation();
                return;
            }

            _currentAddress = addressList[0];

            var str = new StringBuilder();
            // Non-empty address lines are joined with ", " and the country code is appended last.
            // For example, lines "Main St 1" and "Town" with a country name present become "Main
            // St 1, Town, " followed by the code.
            for (var i = 0; i <= _currentAddress.MaxAddressLineIndex; i++)
            {
                var line = _currentAddress.GetAddressLine(i);
                if (!string.IsNullOrEmpty(line))
                    str.Append(line).Append(", ");
            }

            if (_currentAddress.CountryName != null)
                str.Append(_currentAddress.CountryCode);

            // The text and the controls are updated on the UI thread; cancelling the timer here
            // keeps it from showing the no-location dialog after an address has been shown.
            RunOnUiThread(() =>
                          {
                              _noLocationTimer?.Dispose();
                              _noLocationTimer = null;

                              address.Text = str.ToString();
                              address.IsEnabled = true;
                              rlNext.Enabled = true;
                          });
        }

        /// <summary>
        /// The GPS field is refreshed from the latest fix before anything else, so coordinates
        /// appear even when no address can be resolved. Without a connection, a dialog is shown and
        /// the address field is cleared and enabled for typing.
        /// </summary>
        async Task ReverseGeocodeCurrentLocation()
        {
            if (_currentLocation != null)
            {
                _gps = new ReportGps
                {
                    Latitude = _currentLocation.Latitude,
                    Longitude = _currentLocation.Longitude
                };
            }
            gps.Text = _gps?.ToString();

            bool connected = await NetUtils.CheckForInternetConn();
            if (!connected)
            {
                RunOnUiThread(() =>
                {
                    var alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
                    alert.SetTitleWithFont(this, TAlert.Error);
                    alert.SetMessage(string.Format(TReport.NoInternet, Java.Lang.JavaSystem.GetProperty("line.separator")));
                    alert.SetPositiveButton(TAlert.Ok, (senderAlert, args) => { });
                    var ad = alert.Create();
                    ad.ShowWithTheme((int)DialogButtonType.Positive);

                    address.Text = "";
                    address.IsEnabled = true;
                    rlNext.Enabled = true;
                });
            }
            else
            {
                var geocoder = new Geocoder(this);
                IList<Android.Locations.Address> addressList = null;

                try
                {
                    // Requests up to 10 candidate addresses, of which OnAddressChanged uses only
                    // the first. Any geocoder failure is logged and handled like a missing
                    // location.
                    addressList = await geocoder.GetFromLocationAsync(_currentLocation.Latitude, _currentLocation.Longitude, 10);
                    OnAddressChanged(_currentLocation.Provider, addressList);
                }
                catch (Exception ex)
                {
                    DeviceLog.Log(ex);
                    NoLocation();
                }
            }
        }

        /// <summary>
        /// Shows an error dialog, then clears the GPS and address texts and enables address editing
        /// and Next, so the report can continue with a typed address. Any exception in this block
        /// is logged instead of propagating.
        /// </summary>
        void NoLocation()
        {
            RunOnUiThread(() =>
                          {
                              try
                              {
                                  var builder = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
                                  builder.SetTitleWithFont(this, TAlert.Error);
                                  builder.SetMessage(string.Format(TReport.NoLocation, Java.Lang.JavaSystem.GetProperty("line.separator")));
                                  builder.SetPositiveButton(TAlert.Ok, (senderAlert, args) => { });
                                  var ad = builder.Create();
                                  ad.ShowWithTheme((int)DialogButtonType.Positive);

                                  gps.Text = "";
                                  address.Text = "";
                                  address.IsEnabled = true;
                                  rlNext.Enabled = true;
                              }
                              catch (Exception ex)
                              {
                                  DeviceLog.Log(ex);
                              }
                          });
        }

        #endregion

        #region ProdInfo

        /// <summary>
        /// The next free photo slot is the current photo count: 0 for img1, 1 for img2, 2 for img3.
        /// </summary>
        int _imgsToFill => _results.Count;

        /// <summary>
        /// Wires the photo picker, long-press deletion and the zoom between a thumbnail and the big
        /// card. px, py and cim are captured locals shared by the open and close handlers.
        /// </summary>
        void OnCreateProdInfo()
        {
            _imgs = new[] { img1, img2, img3 };
            _cImgs = new[] { cImg1, cImg2, cImg3 };

            rlPhoto.Click += async delegate
                {
                    rlPhoto.Enabled = false;
                    await ShowFileChooserAsync();
                    rlPhoto.Enabled = true;
                };

            cImg1.LongClick += (sender, e) => DeleteImg(0);
            cImg2.LongClick += (sender, e) => DeleteImg(1);
            cImg3.LongClick += (sender, e) => DeleteImg(2);

            var px = 0f;
            var py = 0f;
            CardView cim = null;
            // Grows the big card from thumbnail size to full size around a pivot given as
            // fractions of its own size. Other cards stay disabled until the 500 ms animation
            // ends, and only then is the big card made visible.
            void Animar(CardView cImg, ImageViewModel model)
            {
                cim = cImg;
                cImg1.Enabled = false;
                cImg2.Enabled = false;
                cImg3.Enabled = false;
                cProdInfoCartBig.Enabled = false;
                prodInfoCartBig.ViewModel = model;
                cProdInfoCartBig.BringToFront();
                var anim = new ScaleAnimation(_scaleDown, 1, _scaleDown, 1, Dimension.RelativeToSelf, px, Dimension.RelativeToSelf, py)
                {
                    Duration = 500
                };
                anim.AnimationEnd += (sender, e) =>
                {
                    cImg1.Enabled = true;
                    cImg2.Enabled = true;
                    cImg3.Enabled = true;
                    cProdInfoCartBig.Enabled = true;
                    cProdInfoCartBig.Visibility = ViewStates.Visible;
                };
                cProdInfoCartBig.StartAnimation(anim);
            }

            // Each thumbnail sets its own pivot: left-middle (0, 0.5), centre (0.5, 0.5) or
            // right-middle (1, 0.5). The big card therefore appears to grow out of that
            // thumbnail's position.
            cImg1.Click += delegate
            {
                px = 0;
                py = 0.5f;
                Animar(cImg1, img1.ViewModel);
            };

            cImg2.Click += delegate
            {
                px = 0.5f;
                py = 0.5f;
                Animar(cImg2, img2.ViewModel);
            };

            cImg3.Click += delegate
            {
                px = 1;
                py = 0.5f;
                Animar(cImg3, img3.ViewModel);
            };

            // Closing hides the big card, clears its image and shrinks the last opened thumbnail
            // (cim) from _scaleUp back to its normal size. With py at 0.5, the pivot 1 - py is
            // also 0.5.
            cProdInfoCartBig.Click += (sender1, e1) =>
            {
                cImg1.Enabled = false;
                cImg2.Enabled = false;
                cImg3.Enabled = false;
                cProdInfoCartBig.Enabled = false;
                cProdInfoCartBig.Visibility = ViewStates.Gone;
                prodInfoCartBig.SetImageDrawable(null);
                cim.BringToFront();
                var anim = new ScaleAnimation(_scaleUp, 1, _scaleUp, 1, Dimension.RelativeToSelf, px, Dimension.RelativeToSelf, 1 - py)
                {
                    Duration = 500
                };
                anim.AnimationEnd += (sender, e) =>
                {
                    cImg1.Enabled = true;
                    cImg2.Enabled = true;
                    cImg3.Enabled = true;
                    cProdInfoCartBig.Enabled = true;
                };
                cim.StartAnimation(anim);
            };
        }

        void SetupProdInfoPage()
        {
            rlBack.Enabled = true;
            rlNext.Enabled = true;

            // The installation id is built from pump model and series on the first visit; an edit
            // is kept when the page is left with Next.
            if (string.IsNullOrEmpty(_info.InstallationId))
                _info.InstallationId = string.Format("{0}-{1}",_info.PumpModel,_info.PumpSerie);
            installerId.Text = _info.InstallationId;
            installerId.IsEnabled = true;
        }

        /// <summary>
        /// At most three photos are accepted, and a fourth attempt only shows a toast. A null image
        /// from the picker ends the call without changes.
        /// </summary>
        async Task ShowFileChooserAsync()
        {
            try
            {
                if (_imgsToFill > 2)
                {
                    Toast.MakeText(this, TReport.Max3img, ToastLength.Short).Show();
                    return;
                }

                // The picker task starts before the loading overlay is shown, and the file name is
                // stamped with the current time.
                var task = this.GetImageAsync($"img_{DateTime.Now.ToString("yyyyMd_HHms")}.png");

                ShowLoading();
                var image = await task;

                if (image == null)
                {
                    HideLoading();
                    return;
                }

                // The slot index is read before the photo is added to _results. For example, with
                // one photo already attached, img2 (index 1) is filled and the count becomes 2.
                _imgs[_imgsToFill].ViewModel = image;
                _cImgs[_imgsToFill].Visibility = ViewStates.Visible;
                _results.Add(image);

                // Keeps the loading overlay up for a further 400 ms before hiding it; the wait
                // runs off the UI thread.
                await Task.Run(() =>
                               {
                                   Thread.Sleep(400);
                               });
                HideLoading();
            }
            catch (Exception ex)
            {
                // Any failure is passed to OnError wrapped in an AppException, and the overlay is
                // hidden so the screen stays usable.
                OnError(new AppException(ex));
                HideLoading();
            }
        }

        /// <summary>
        /// A long press on an empty slot does nothing. Otherwise a confirmation dialog is shown,
        /// and the photo is removed only when the user accepts.
        /// </summary>
        void DeleteImg(int img)
        {
            if (img + 1 > _results.Count)
            {
                return;
            }

            var alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
            alert.SetTitleWithFont(this, TAlert.Confirm);
            alert.SetMessage(TReport.DeleteImg);
            alert.SetPositiveButton(TAlert.Ok, (senderAlert, args) =>
            {
                // On confirm, the photo file is deleted if present, and every slot is cleared and
                // hidden while keeping its space. The remaining photos are then re-laid from slot
                // 0, so deleting the first of three moves the other two into slots 0 and 1.
                if (File.Exists(_results[img].Url))
                {
                    File.Delete(_results[img].Url);
                }

                _results.RemoveAt(img);

                foreach (var cImg in _imgs)
                {
                    cImg.SetImageDrawable(null);
                }

                foreach (var cImg in _cImgs)
                {
                    cImg.Visibility = ViewStates.Invisible;
                }

                for (var i = 0; i < _results.Count; i++)
                {
                    _imgs[i].ViewModel = _results[i];
                    _cImgs[i].Visibility = ViewStates.Visible;
                }
            });

            alert.SetNegativeButton(TAlert.Cancel, (senderAlert, args) =>
            {
            });

            var ad = alert.Create();
            ad.ShowWithTheme((int)DialogButtonType.Positive, (int)DialogButtonType.Negative);
        }

        #endregion

        #region Values Settings

        /// <summary>
        /// Tapping the small graph card hides it and grows the big card from _scaleDown to full
        /// size, pivoted at the bottom-left corner (0, 1). Tapping the big card reverses the swap,
        /// and both cards stay disabled until the 500 ms animation ends.
        /// </summary>
        void OnCreateValuesSettings()
        {
            Touch.OnTouch(cart, () =>
            {
                cart.Enabled = false;
                cartBig.Enabled = false;

                cart.Visibility = ViewStates.Invisible;
                var animation = new ScaleAnimation(_scaleDown, 1, _scaleDown, 1
                                                   , Dimension.RelativeToSelf, 0, Dimension.RelativeToSelf, 1)
                {
                    Duration = 500
                };
                animation.AnimationEnd += (sender, e) =>
                {
                    cart.Enabled = true;
                    cartBig.Enabled = true;

                    cartBig.Visibility = ViewStates.Visible;
                };

                cartBig.StartAnimation(animation);
            }, false);

            Touch.OnTouch(cartBig, () =>
            {
                cart.Enabled = false;
                cartBig.Enabled = false;

                cartBig.Visibility = ViewStates.Gone;
                var animation = new ScaleAnimation(_scaleUp, 1, _scaleUp, 1
                               , Dimension.RelativeToSelf, 0, Dimension.RelativeToSelf, 1)
                {
                    Duration = 500
                };
                animation.AnimationEnd += (sender, e) =>
                {
                    cart.Enabled = true;
                    cartBig.Enabled = true;
                    cart.Visibility = ViewStates.Visible;
                };

                cart.StartAnimation(animation);
            }, false);
        }

        /// <summary>
        /// Copies the measured values from the report into read-only fields; the small and the big
        /// graph views show the same image model.
        /// </summary>
        void SetupValuesSettingsPage()
        {
            rlBack.Enabled = true;
            rlNext.Enabled = true;

            worktime.Text = _info.Worktime;
            volume.Text = _info.Volume;
            shutdowns.Text = _info.Shutdowns;
            pressure.Text = _info.Pressure;
            totalEnergy.Text = _info.TotalEnergy;
            rotation.Text = _info.Rotation;
            operatingMode.Text = _info.OperatingMode;
            var imgModel = _info.GetGraphImg();
            graphImg.ViewModel = imgModel;
            graphImgBig.ViewModel = imgModel;
            power.Text = _info.Power;
        }

        #endregion

        #region Alarm Log

        /// <summary>
        /// The e-mail field stays hidden until the send-e-mail box is checked, and the notes field
        /// accepts multi-line text.
        /// </summary>
        void OnCreateAlarmLog()
        {
            sendEmail.KeyboardType = KeyboardType.Email;
            sendEmail.Visibility = ViewStates.Gone;
            checkSendEmail.CheckedChange += delegate (object sender, CompoundButton.CheckedChangeEventArgs e)
             {
                 sendEmail.Visibility = e.IsChecked ? ViewStates.Visible : ViewStates.Gone;
             };

            notes.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
        }

        /// <summary>
        /// Save is disabled while the report is submitted. An address is stored only when the box
        /// is checked, otherwise an empty string. The activity closes only if the wrapped
        /// TryNewReport call returns true; on false, Save is enabled again.
        /// </summary>
        private async void RlSaveAlarmLog_Click(object sender, EventArgs e)
        {
            rlSave.Enabled = false;

            _info.SendEmail = checkSendEmail.Checked;
            if (_info.SendEmail)
                _info.Email = sendEmail.Text;
            else
                _info.Email = "";
            _info.Notes = notes.Text;

            var saved = await AppViewModel.Wrap(ReportViewModel.TryNewReport(_info));

            if (saved)
                Finish();

            rlSave.Enabled = true;
        }

        /// <summary>
        /// The last step enables Back and Save; Next is hidden here by SetPage.
        /// </summary>
        void SetupAlarmLogPage()
        {
            rlBack.Enabled = true;
            rlSave.Enabled = true;
        }

        #endregion

        /// <summary>
        /// The numeric values must stay consecutive and in step order, because OnBackPressed moves
        /// back by subtracting 1 and treats 0 (Back) as leaving the activity.
        /// </summary>
        enum Page
        {
            Back = 0,
            GenInfo = 1,
            ProdInfo = 2,
            ValuesSettings = 3,
            AlarmLog = 4,
        }

        /// <summary>
        /// Same scheme as Page for tablets: 1 and 2 are the two paired screens, and stepping below
        /// 1 leaves the activity.
        /// </summary>
        enum TabletPage
        {
            Back = 0,
            GenInfo_ProdInfo = 1,
            ValuesSettings_AlarmLog = 2,
        }
    }
}
