using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using CORE;
using CORE.Language;
using CoreBluetooth.Device;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using Ralrarex.Droid.Utils;
using Droid.Adapter;
using Fragment = Android.Support.V4.App.Fragment;
using ProgressBar = Android.Widget.ProgressBar;
using Style = Android.Graphics.Paint.Style;
using String = System.String;
using Switch = Android.Widget.Switch;
using static CORE.Language.LanguageManager;
using Button = Android.Widget.Button;

namespace Droid.Fragments
{
    /// <summary>
    /// Shows the graphics and diagnostics child fragments: side by side on tablets, in a swipeable
    /// pager on phones.
    /// </summary>
    public class HomeFragment : PumpFragment
    {
        private TextView _txtVolume;
        private TextView _txtPressure;
        private TextView _txtPower;
        private TextView _txtRotation;

        private readonly List<(string, Fragment)> _items;
        private ViewPager _viewPager;
        private ViewpagerTab _tabGraphics;
        private ViewpagerTab _tabDiagnostics;
        private ViewpagerTab _tabData;

        /// <summary>
        /// Wraps a tab layout whose text child becomes the label and whose other child becomes the
        /// underline shown only when selected.
        /// </summary>
        class ViewpagerTab
        {
            private readonly TextView _textView;
            private readonly View _lineView;
            private bool _selected;

            public ViewpagerTab(View view)
            {
                Root = view;
                // The root must be a ViewGroup holding a TextView and another view, or the cast
                // and HandleState fail.
                var parent = view as ViewGroup;
                for (var i = 0; i < parent.ChildCount; i++)
                {
                    var child = parent.GetChildAt(i);
                    switch (child)
                    {
                        case TextView textView:
                            _textView = textView;
                            break;
                        // Matches any non-TextView child; if several exist, the last one wins.
                        case View line:
                            _lineView = line;
                            break;
                    }
                }
                HandleState();
            }

            public View Root { get; }

            public string Text
            {
                get => _textView.Text;
                set => _textView.Text = value;
            }

            public bool Selected
            {
                get => _selected;
                set
                {
                    // Skipping unchanged values avoids redundant view updates.
                    if (_selected == value)
                    {
                        return;
                    }
                    _selected = value;
                    HandleState();
                }
            }

            private void HandleState()
            {
                _textView.Selected = Selected;
                _lineView.Visibility = Selected ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        private ImageView _alarmImageView;

        private bool ShowAlarmWarning
        {
            get => _alarmImageView.Visibility == ViewStates.Visible;
            set => _alarmImageView.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// The list must hold at least two entries: index 0 is graphics and index 1 is diagnostics.
        /// </summary>
        public HomeFragment(List<(string, Fragment)> fragments)
        {
            _items = fragments;
        }

        /// <summary>
        /// With this constructor the item list stays null, so setup would fail on either layout.
        /// </summary>
        public HomeFragment()
        {
        }

        public HomeFragment(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.home_fragment, container, false);
        }

        protected override void InjectViews()
        {
            // The tablet layout holds live reading fields, while the phone layout holds a pager
            // instead.
            if (IsTablet)
            {
                _txtVolume = FindViewById<TextView>(Resource.Id.txt_volume);
                _txtPressure = FindViewById<TextView>(Resource.Id.txt_pressure);
                _txtPower = FindViewById<TextView>(Resource.Id.txt_power);
                _txtRotation = FindViewById<TextView>(Resource.Id.txt_rotation);
                // Typeface TSTARPROMedium from FontManager is used for all four live readings.
                _txtVolume.Typeface = FontManager.Get(FontType.TSTARPROMedium);
                _txtPressure.Typeface = FontManager.Get(FontType.TSTARPROMedium);
                _txtPower.Typeface = FontManager.Get(FontType.TSTARPROMedium);
                _txtRotation.Typeface = FontManager.Get(FontType.TSTARPROMedium);
            }
            else
            {
                _viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
            }
        }

        public override void SetupUserInterface()
        {
            base.SetupUserInterface();

            _tabGraphics = new ViewpagerTab(FindViewById(Resource.Id.tab_param));
            _tabDiagnostics = new ViewpagerTab(FindViewById(Resource.Id.tab_diag));
            _alarmImageView = FindViewById<ImageView>(Resource.Id.image_alarm);
            _alarmImageView.Visibility = ViewStates.Gone;

            if (IsTablet)
            {
                InitTablet();
            }
            else
            {
                InitPhone();
            }

            // Tied to the view, so it lives beyond pause and ends with the view.
            WhenLanguageChange.Subscribe(_ => SetLanguage()).DisposeWith(ViewDisposable);
        }

        public void SetUnitFromSettings()
        {
            if (IsTablet)
            {
                _txtVolume.Text = ConnexionState.Device.Info.Flow.ToString();
                _txtPressure.Text = ConnexionState.Device.Info.Head.ToString();
            }
        }

        /// <summary>
        /// Page 0 is graphics; on tablets both panes are always visible, so there is nothing to
        /// switch.
        /// </summary>
        public void GraphicsTab()
        {
            if (IsTablet)
            {
                return;
            }

            _viewPager.SetCurrentItem(0, true);
        }

        public void DiagnosisTab()
        {
            if (IsTablet)
            {
                return;
            }

            _viewPager.SetCurrentItem(1, true);
        }


        private void SetLanguage()
        {
            // The realtime data tab only exists on tablets.
            if (IsTablet)
            {
                _tabData.Text = THome.RealtimeData;
            }

            _tabGraphics.Text = THome.Graphics;
            _tabDiagnostics.Text = THome.Diagnosis;
        }

        public override void SetupReactiveSubscription(System.Reactive.Disposables.CompositeDisposable disp)
        {
            base.SetupReactiveSubscription(disp);

            // The alarm icon follows the listener's alarm flag while the fragment is resumed.
            ConnexionState.Listener.HaveAlarms.WhenUpdated.Subscribe(showAlarm => { ShowAlarmWarning = showAlarm; })
                .DisposeWith(disp);
            if (IsTablet)
            {
                ConnexionState.Device.Listener.Flow.WhenUpdated.Subscribe(value => { _txtVolume.Text = value; })
                    .DisposeWith(disp);
                ConnexionState.Device.Listener.Head.WhenUpdated.Subscribe(value => { _txtPressure.Text = value; })
                    .DisposeWith(disp);
                ConnexionState.Device.Listener.Power.WhenUpdated.Subscribe(value => { _txtPower.Text = value; })
                    .DisposeWith(disp);
                ConnexionState.Device.Listener.Rotation.WhenUpdated.Subscribe(value => { _txtRotation.Text = value; })
                    .DisposeWith(disp);
            }

        }

        /// <summary>
        /// Mirrors the pager position onto the tab underlines; positions other than 0 and 1 change
        /// nothing.
        /// </summary>
        private void SetCurrentTab()
        {
            if (IsTablet)
            {
                return;
            }

            switch (_viewPager.CurrentItem)
            {
                case 0:
                    _tabGraphics.Selected = true;
                    _tabDiagnostics.Selected = false;
                    break;
                case 1:
                    _tabGraphics.Selected = false;
                    _tabDiagnostics.Selected = true;
                    break;
            }
        }

        private void InitTablet()
        {
            _tabData = new ViewpagerTab(FindViewById(Resource.Id.tab_time)){Selected = true};

            // Both tabs are marked selected because both panes are visible at once on tablets.
            _tabGraphics.Selected = true;
            _tabDiagnostics.Selected = true;

            // Puts the child fragments straight into their containers, in the order graphics then
            // diagnostics.
            ChildFragmentManager.BeginTransaction()
                .Replace(Resource.Id.frag_param, _items[0].Item2)
                .Replace(Resource.Id.frag_diag, _items[1].Item2)
                .Commit();

            SetUnitFromSettings();
        }

        private void InitPhone()
        {
            _viewPager.Adapter = new ViewPagerAdapter(_items, ChildFragmentManager);
            // Keeps the tab highlight in sync when the user swipes.
            _viewPager.PageSelected += (sender, e) => SetCurrentTab();

            _tabGraphics.Root.Click += (sender, e) => _viewPager.SetCurrentItem(0, true);
            _tabDiagnostics.Root.Click += (sender, e) => _viewPager.SetCurrentItem(1, true);

            // Sets the initial highlight, since PageSelected does not fire for the starting page.
            SetCurrentTab();
        }
    }
}
