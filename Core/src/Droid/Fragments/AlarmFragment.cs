using System;
using System.Reactive.Disposables;
using CORE;
using CORE.Language;
using Screens = CORE.Language.Screens;
using CORE.ViewModels;
using CoreBluetooth.Device;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Utils;
using ReactiveUI;
using ReactiveUI.Android.Support;

namespace Droid.Fragments
{
    /// <summary>
    /// Lists the device alarms with a back button to leave the screen.
    /// </summary>
    public class AlarmFragment : BaseHomeFragment
    {
        private View _backButton;
        private TextView _titleTextView;
        private RecyclerView _recyclerView;

        private readonly Adapter _adapter;

        /// <summary>
        /// The adapter is built at construction time, so it binds to whatever alarm list the device
        /// holds at that moment.
        /// </summary>
        public AlarmFragment()
        {
            _adapter = new Adapter(ConnexionState.Device.Info.Alarms);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.alarm_fragment, container, false);
        }

        protected override void InjectViews()
        {
            _backButton = FindViewById(Resource.Id.image_back);
            _titleTextView = FindViewById<TextView>(Resource.Id.text_title);
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.recycler);
            _titleTextView.Typeface = FontManager.Get(FontType.TSTARPROBold);
        }

        public override void SetupUserInterface()
        {
            base.SetupUserInterface();

            // configure recyclerview
            _recyclerView.HasFixedSize = true;
            _recyclerView.SetLayoutManager(new LinearLayoutManager(Context));
            _recyclerView.SetAdapter(_adapter);

            _backButton.Click += (sender, e) => { Navigator.PopFragment(); };
            // Tied to the view, so it outlives pause and ends with the view.
            LanguageManager.WhenLanguageChange.Subscribe(_ => SetLanguage()).DisposeWith(ViewDisposable);
        }

        private void SetLanguage()
        {
            _titleTextView.Text = Screens.TAlarms.Title;
        }

        /// <summary>
        /// The reactive adapter follows changes to the backing list on its own.
        /// </summary>
        private class Adapter : ReactiveRecyclerViewAdapter<AlarmViewModel>
        {
            public Adapter(IReadOnlyReactiveList<AlarmViewModel> backingList) : base(backingList)
            {
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var view = LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.alarm_item, parent, false);
                return new Holder(view);
            }
        }

        /// <summary>
        /// Binds the description as title and the code as status text.
        /// </summary>
        public class Holder : ReactiveRecyclerViewViewHolder<AlarmViewModel>
        {
            private TextView TitleTextView { get; set; }
            private TextView StatusTextView { get; set; }

            public Holder(View view) : base(view)
            {
                TitleTextView = view.FindViewById<TextView>(Resource.Id.text_title);
                StatusTextView = view.FindViewById<TextView>(Resource.Id.text_status);
                TitleTextView.Typeface = FontManager.Get(FontType.TSTARPROBold);
                StatusTextView.Typeface = FontManager.Get(FontType.TSTARPROHeadline);

                this.OneWayBind(ViewModel, vm => vm.Description, v => v.TitleTextView.Text);
                this.OneWayBind(ViewModel, vm => vm.Code, v => v.StatusTextView.Text);
            }
        }
    }
}
