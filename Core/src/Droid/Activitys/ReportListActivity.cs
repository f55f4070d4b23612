/*
 * Shows reports in two screens. ReportListActivity fetches reports through ReportViewModel behind
 * a progress overlay, turns each into a Report row and binds the rows to a ListView through
 * ReportAdapter. ReportViewActivity takes a ReportModel out of StorageHelper, fills its fields and
 * up to three installation thumbnails, and sizes its cards once the content width is measured.
 * Tapping a thumbnail or the graph card plays a 500 ms scale animation between the small and large
 * card, using factors computed from those sizes. The involved cards stay disabled until the
 * animation ends.
 */
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidHUD;
using Ralrarex.Droid.Utils;
using CORE;
using CORE.Extensions;
using CORE.ViewModels;
using Droid.Adapters;
using Droid.Extensions;
using Droid.Views;
using FFImageLoading;
using FFImageLoading.Cache;

namespace Droid.Activitys
{
    /// <summary>
    /// Rotation and screen size changes are handled in place instead of recreating the activity, so
    /// OnCreate, and with it the report fetch, runs once per launch.
    /// </summary>
    [Activity(Label = "ReportListActivity", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ReportListActivity : BaseActivity
    {
        /// <summary>
        /// Set only after a successful fetch. It stays null when TryGetReports returns null.
        /// </summary>
        private ReportAdapter _adapter;

        /// <summary>
        /// OnCreate is a void override that Android cannot await, so it is async void. The views
        /// and the back button are set up synchronously before the first await, so going back works
        /// while reports load.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_report_list);

            // Must follow SetContentView, since the lookups search the layout it inflates.
            InjectViews();

            BackButton.Click += (sender, e) => { OnBackPressed(); };

            try
            {
                // The black mask covers the screen while the fetch runs. The finally block
                // dismisses it on every exit path, including the early return for a null list.
                AndHUD.Shared.Show(this, null, maskType: MaskType.Black);

                // Each progress report replaces the overlay with one that shows that progress
                // value.
                var list = await ReportViewModel.TryGetReports((progress) =>
                {
                    System.Console.WriteLine($"Progress{progress}");

                    AndHUD.Shared.Show(this, null, progress, MaskType.Black);
                });

                // A null result leaves the list without an adapter, so the screen shows only its
                // title.
                if (list == null)
                {
                    return;
                }

                // Each fetched item becomes a row. A null or empty name shows as "--", the date is
                // turned into text with DateToString, and the item itself is kept in Info.
                _adapter = new ReportAdapter(this, list.Select(item => new Report()
                {
                    Name = string.IsNullOrEmpty(item.Name) ? "--" : item.Name,
                    Date = item.Date.DateToString(),
                    Info= item
                }).ToList());

                listView.Adapter = _adapter;
            }
            finally
            {
                AndHUD.Shared.Dismiss(this);
            }
        }

        private TextView title { get; set; }
        private ListView listView { get; set; }
        private View BackButton { get; set; }
        private LinearLayout llLoading { get; set; }

        /// <summary>
        /// Looks up the views first, because SetFonts and SetLang write to the views found here.
        /// </summary>
        private void InjectViews()
        {
            title = FindViewById<TextView>(Resource.Id.title);
            listView = FindViewById<ListView>(Resource.Id.listView);

            llLoading = FindViewById<LinearLayout>(Resource.Id.llLoading);
            BackButton = FindViewById(Resource.Id.back);

            SetFonts();
            SetLang();
        }

        private void SetFonts()
        {
            title.Typeface = FontManager.Get(FontType.TSTARPROHeadline);
        }

        private void SetLang()
        {
            title.Text = TReport.AllReports;
        }
    }

    /// <summary>
    /// Rotation is handled in place here too. A rotation therefore does not rerun OnCreate, which
    /// would find the stored report already taken.
    /// </summary>
    [Activity(Label = "ReportViewActivity", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ReportViewActivity : BaseActivity
    {
        /// <summary>
        /// Scale factors between a thumbnail and its large card. The layout callback in OnCreate
        /// overwrites them with measured ratios, and each animation runs from its factor to 1.
        /// </summary>
        private float _scaleUp = 3.0f;
        private float _scaleDown = 0.33f;
        /// <summary>
        /// Side length of the large cards in pixels, recomputed from the measured content width.
        /// </summary>
        private int _w = 800;

        /// <summary>
        /// The report on screen, taken once from storage in OnCreate and read by SetData and the
        /// click handlers.
        /// </summary>
        private ReportModel _info;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_report_view);

            InjectViews();

            backButton.Click += (sender, e) => { OnBackPressed(); };

            // Pop takes the stored report out of storage, so a second OnCreate may get nothing;
            // with no report there is nothing to show and the screen closes.
            _info = StorageHelper.Pop(ReportActivity.INFO) as ReportModel;
            if (_info == null)
            {
                Finish();
                return;
            }

            // SetData runs before the layout callback that uses its result. The result is true
            // when at least one installation image exists, and only then are the thumbnails and
            // the large product card sized.
            var hasInstalltionImgs = SetData();

            // MeasuredWidth is zero until the view has been measured, so all sizing happens in
            // this callback rather than directly in OnCreate.
            content.OnLayout(() =>
             {
                 int w = content.MeasuredWidth;

                 // On a tablet only half the content width is used for the cards.
                 if (IsRuningOnTablet)
                 {
                     w /= 2;
                 }

                 // Large card side is the width minus 80 dp. Example: 1080 px at density 3 gives
                 // 1080 - 240 = 840 px.
                 _w = (int)(w - 80 * Resources.DisplayMetrics.Density);

                 // Thumbnail side is the width minus 120 dp, split three ways. With the same
                 // numbers, (1080 - 360) / 3 = 240 px.
                 w = (int)((w - 120 * Resources.DisplayMetrics.Density) / 3);

                 if (hasInstalltionImgs)
                 {
                     cImg1.LayoutParameters.Height = w;
                     cImg1.LayoutParameters.Width = w;

                     cImg2.LayoutParameters.Height = w;
                     cImg2.LayoutParameters.Width = w;

                     cImg3.LayoutParameters.Height = w;
                     cImg3.LayoutParameters.Width = w;

                     cProdInfoCartBig.LayoutParameters.Width = _w;
                     cProdInfoCartBig.LayoutParameters.Height = _w;

                     // Half the difference between the large and small sides: 840 / 2 - 240 / 2 =
                     // 300 px in the example.
                     prodInfoCartBigView.LayoutParameters.Height = _w / 2 - w / 2;
                 }

                 cart.LayoutParameters.Height = w;
                 cart.LayoutParameters.Width = w;

                 cartBig.LayoutParameters.Height = _w;
                 cartBig.LayoutParameters.Width = _w;

                 try
                 {
                     // In the example the card grows from 240 / 840 ≈ 0.29 of its size, and the
                     // thumbnail shrinks back from 840 / 240 = 3.5 times its size.
                     _scaleDown = (float)w / (float)_w;
                     _scaleUp = (float)_w / (float)w;
                 }
                 catch { }
             });

            // Pivot fractions and the last opened thumbnail, written by the thumbnail handlers and
            // read by the close handler of the large card.
            var px = 0.0f;
            var py = 0.0f;
            CardView cim = null;

            // The click handlers index this list by thumbnail position, 0 to 2, matching the slots
            // SetData fills from the same method.
            var list = _info.GetInstallationOverview();

            // Opens the large product card from a thumbnail. It shows bm, brings the card to the
            // front and scales it from thumbnail size to full size around the pivot (px, py). All
            // four cards stay disabled for the 500 ms, so a second tap cannot start an overlapping
            // animation. The card is made visible and re-enabled when the animation ends.
            void AnimateCart(CardView cImg, ImageViewModel bm)
            {
                cim = cImg;
                cImg1.Enabled = false;
                cImg2.Enabled = false;
                cImg3.Enabled = false;
                cProdInfoCartBig.Enabled = false;

                prodInfoCartBig.ViewModel = bm;

                cProdInfoCartBig.BringToFront();

                var anim = new ScaleAnimation(_scaleDown, 1, _scaleDown, 1, Dimension.RelativeToSelf, px, Dimension.RelativeToSelf, py)
                {
                    Duration = 500,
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

            // Pivot at the left edge and vertical middle, so the card seems to grow out of the
            // first thumbnail. The second thumbnail uses the center and the third the right edge.
            // SetData hides a thumbnail whose index is past the list's end.
            cImg1.Click += (sender, e) =>
              {
                  px = 0.0f;
                  py = 0.5f;

                  AnimateCart(cImg1, list[0]);
              };

            cImg2.Click += (sender, e) =>
              {
                  px = 0.5f;
                  py = 0.5f;
                  AnimateCart(cImg2, list[1]);
              };

            cImg3.Click += (sender, e) =>
              {
                  px = 1.0f;
                  py = 0.5f;
                  AnimateCart(cImg3, list[2]);
              };

            // Closes the large card. The card is hidden at once and its image cleared, and the
            // thumbnail kept in cim is brought to the front and scaled from scaleUp down to 1. It
            // thus appears to shrink back into place. With py at 0.5 for every thumbnail, 1 - py
            // is the same vertical pivot.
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
                      Duration = 500,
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

            // Graph thumbnail to large graph. The thumbnail turns invisible but keeps its space,
            // and the large card grows from thumbnail size anchored at its bottom-left corner
            // (pivot 0, 1).
            Touch.OnTouch(cart, () =>
            {
                cart.Enabled = false;
                cartBig.Enabled = false;

                cart.Visibility = ViewStates.Invisible;

                var anim = new ScaleAnimation(_scaleDown, 1, _scaleDown, 1, Dimension.RelativeToSelf, 0, Dimension.RelativeToSelf, 1)
                {
                    Duration = 500,
                };

                anim.AnimationEnd += (sender, e) =>
                {
                    cart.Enabled = true;
                    cartBig.Enabled = true;
                    cartBig.Visibility = ViewStates.Visible;
                };

                cartBig.StartAnimation(anim);
            }, false);

            // Reverse of the above. The large card leaves the layout with Gone, and the thumbnail
            // shrinks from scaleUp to 1 at the same corner, becoming visible again when done. Both
            // cards stay disabled during either animation.
            Touch.OnTouch(cartBig, () =>
            {
                cart.Enabled = false;
                cartBig.Enabled = false;

                cartBig.Visibility = ViewStates.Gone;

                var anim = new ScaleAnimation(_scaleUp, 1, _scaleUp, 1, Dimension.RelativeToSelf, 0, Dimension.RelativeToSelf, 1)
                {
                    Duration = 500,
                };

                anim.AnimationEnd += (sender, e) =>
                {
                    cart.Enabled = true;
                    cartBig.Enabled = true;
                    cart.Visibility = ViewStates.Visible;
                };

                cart.StartAnimation(anim);
            }, false);
        }

        /// <summary>
        /// Binds every report field to its view and fills up to three installation thumbnails.
        /// Returns true when there is at least one, which OnCreate uses to decide whether to size
        /// the image cards.
        /// </summary>
        private bool SetData()
        {
            // Empties the image loader's memory cache before the images below are bound.
            ImageCache.Instance.Clear();

            name.Text = _info.Name;
            date.Text = _info.Date.DateToString();
            company.Text = _info.Company;
            address.Text = _info.Address;
            // When Gps is null the field gets null text instead of throwing.
            gps.Text = _info.Gps?.ToString();
            installer.Text = _info.Installer;
            installerId.Text = _info.InstallationId;

            var list = _info.GetInstallationOverview();

            // Missing thumbnails use Invisible rather than Gone, which keeps the row's spacing. A
            // report with one image shows it in the first slot with two empty slots beside it.
            if (list.Count > 0)
            {
                cImg1.Visibility = ViewStates.Visible;
                img1.ViewModel = list[0];
            }
            else
            {
                cImg1.Visibility = ViewStates.Invisible;
            }

            if (list.Count > 1)
            {
                cImg2.Visibility = ViewStates.Visible;
                img2.ViewModel = list[1];
            }
            else
            {
                cImg2.Visibility = ViewStates.Invisible;
            }

            if (list.Count > 2)
            {
                cImg3.Visibility = ViewStates.Visible;
                img3.ViewModel = list[2];
            }
            else
            {
                cImg3.Visibility = ViewStates.Invisible;
            }

            worktime.Text = _info.Worktime;
            volume.Text = _info.Volume;
            shutdowns.Text = _info.Shutdowns;
            pressure.Text = _info.Pressure;
            totalEnergy.Text = _info.TotalEnergy;
            rotation.Text = _info.Rotation;
            operatingMode.Text = _info.OperatingMode;

            var graph = _info.GetGraphImg();

            // A null or empty graph address removes the graph thumbnail from the layout.
            cart.Visibility = string.IsNullOrEmpty(graph.Url) ? ViewStates.Gone : ViewStates.Visible;

            // The same model goes to both views, so the thumbnail and the large card show the same
            // graph.
            graphImg.ViewModel = graph;
            graphImgBig.ViewModel = graph;

            power.Text = _info.Power;

            // The address is shown in its own letter case only when SendEmail is set. Otherwise
            // the field and its bar are hidden but keep their space.
            if (_info.SendEmail)
            {
                email.TextAllCaps = false;
                email.Text = _info.Email;
            }
            else
            {
                email.Visibility = ViewStates.Invisible;
                emailBar.Visibility = ViewStates.Invisible;
            }

            notes.TextAllCaps = false;
            notes.Text = _info.Notes;

            return list.Count > 0;
        }

        #region VISTAS...

        private LinearLayout content { get; set; }
        private TextView title { get; set; }
        private TextView genInfo { get; set; }
        private CustomText name { get; set; }
        private CustomText date { get; set; }
        private CustomText company { get; set; }
        private CustomText address { get; set; }
        private CustomText gps { get; set; }
        private CustomText installer { get; set; }
        private TextView prodInfo { get; set; }
        private CustomText installerId { get; set; }
        private CustomImageView img1 { get; set; }
        private CustomImageView img2 { get; set; }
        private CustomImageView img3 { get; set; }
        private CardView cImg1 { get; set; }
        private CardView cImg2 { get; set; }
        private CardView cImg3 { get; set; }
        private CardView cProdInfoCartBig { get; set; }
        private CustomImageView prodInfoCartBig { get; set; }
        private View prodInfoCartBigView { get; set; }
        private TextView valuesSettings { get; set; }
        private CustomText worktime { get; set; }
        private CustomText volume { get; set; }
        private CustomText shutdowns { get; set; }
        private CustomText pressure { get; set; }
        private CustomText totalEnergy { get; set; }
        private CustomText rotation { get; set; }
        private CustomText operatingMode { get; set; }
        private TextView graphHint { get; set; }
        private CustomImageView graphImg { get; set; }
        private CustomImageView graphImgBig { get; set; }
        private CardView cart { get; set; }
        private CardView cartBig { get; set; }
        private CustomText power { get; set; }
        private LinearLayout rlAlarmLog { get; set; }
        private CustomText email { get; set; }
        private View emailBar { get; set; }
        private CustomText notes { get; set; }
        private View backButton { get; set; }
        /// <summary>
        /// Must follow SetContentView. SetFonts and SetLang run last because they write to the
        /// views found here.
        /// </summary>
        private void InjectViews()
        {
            backButton = FindViewById(Resource.Id.back);
            content = FindViewById<LinearLayout>(Resource.Id.content);
            title = FindViewById<TextView>(Resource.Id.title);
            genInfo = FindViewById<TextView>(Resource.Id.genInfo);
            name = FindViewById<CustomText>(Resource.Id.name);
            date = FindViewById<CustomText>(Resource.Id.date);
            company = FindViewById<CustomText>(Resource.Id.company);
            address = FindViewById<CustomText>(Resource.Id.address);
            gps = FindViewById<CustomText>(Resource.Id.gps);
            installer = FindViewById<CustomText>(Resource.Id.installer);
            prodInfo = FindViewById<TextView>(Resource.Id.prodInfo);
            installerId = FindViewById<CustomText>(Resource.Id.installerId);
            img1 = FindViewById<CustomImageView>(Resource.Id.img1);
            img2 = FindViewById<CustomImageView>(Resource.Id.img2);
            img3 = FindViewById<CustomImageView>(Resource.Id.img3);
            cImg1 = FindViewById<CardView>(Resource.Id.cImg1);
            cImg2 = FindViewById<CardView>(Resource.Id.cImg2);
            cImg3 = FindViewById<CardView>(Resource.Id.cImg3);
            cProdInfoCartBig = FindViewById<CardView>(Resource.Id.cProdInfoCartBig);
            prodInfoCartBig = FindViewById<CustomImageView>(Resource.Id.prodInfoCartBig);
            prodInfoCartBigView = FindViewById<View>(Resource.Id.prodInfoCartBigView);
            valuesSettings = FindViewById<TextView>(Resource.Id.valuesSettings);
            worktime = FindViewById<CustomText>(Resource.Id.worktime);
            volume = FindViewById<CustomText>(Resource.Id.volume);
            shutdowns = FindViewById<CustomText>(Resource.Id.shutdowns);
            pressure = FindViewById<CustomText>(Resource.Id.pressure);
            totalEnergy = FindViewById<CustomText>(Resource.Id.totalEnergy);
            rotation = FindViewById<CustomText>(Resource.Id.rotation);
            operatingMode = FindViewById<CustomText>(Resource.Id.operatingMode);
            graphHint = FindViewById<TextView>(Resource.Id.graphHint);
            graphImg = FindViewById<CustomImageView>(Resource.Id.graphImg);
            graphImgBig = FindViewById<CustomImageView>(Resource.Id.graphImgBig);
            cart = FindViewById<CardView>(Resource.Id.cart);
            cartBig = FindViewById<CardView>(Resource.Id.cartBig);
            power = FindViewById<CustomText>(Resource.Id.power);
            rlAlarmLog = FindViewById<LinearLayout>(Resource.Id.rlAlarmLog);
            email = FindViewById<CustomText>(Resource.Id.email);
            emailBar = FindViewById<View>(Resource.Id.emailBar);
            notes = FindViewById<CustomText>(Resource.Id.notes);

            SetFonts();
            SetLang();
        }

        private void SetFonts()
        {
            title.Typeface = FontManager.Get(FontType.TSTARPROHeadline);
            genInfo.Typeface = FontManager.Get(FontType.TSTARPROHeadline);
            prodInfo.Typeface = FontManager.Get(FontType.TSTARPROHeadline);
            valuesSettings.Typeface = FontManager.Get(FontType.TSTARPROHeadline);
            graphHint.Typeface = FontManager.Get(FontType.TSTARPRORegular);
        }

        /// <summary>
        /// Field titles are set as hints on the CustomText views. Volume, pressure, rotation and
        /// power are also aligned to the end.
        /// </summary>
        private void SetLang()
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
            valuesSettings.Text = TReport.ValuesSettings;
            worktime.Hint = TReport.Worktime;
            volume.Hint = TReport.Volume;
            shutdowns.Hint = TReport.Shutdowns;
            pressure.Hint = TReport.Pressure;
            totalEnergy.Hint = TReport.TotalEnergy;
            rotation.Hint = TReport.Rotation;
            operatingMode.Hint = TReport.OperatingMode;
            graphHint.Text = TReport.Graph;
            power.Hint = TReport.Power;
            email.Hint = TReport.SendEmail;
            notes.Hint = TReport.Notes;

            volume.Gravity = GravityFlags.End;
            pressure.Gravity = GravityFlags.End;
            rotation.Gravity = GravityFlags.End;
            power.Gravity = GravityFlags.End;
        }
        #endregion
    }
}
