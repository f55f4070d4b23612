/*
 * Runs a five-page tutorial: a pager of image fragments with tab indicators, plus title,
 * description, skip and next controls bound to TutorialViewModel. The view model gets the drawable
 * ids as objects together with SetResultAndFinish as its finish callback, and the adapter reads
 * the ids back from its Items. The current page is bound both ways, and _eventPageChange keeps a
 * page change made in the pager from being pushed back into the pager. Finishing clears the
 * ShowTutorial setting and returns Result.Ok.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Utils;
using Droid.Fragments;
using ReactiveUI;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using IReactiveObjectExtensions = ReactiveUI.IReactiveObjectExtensions;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;

namespace Droid.Activitys
{
    [Activity(Label = "TutorialActivity", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class TutorialActivity : BaseActivity<CORE.ViewModels.TutorialViewModel>
    {
        public const int RESULT = 99;
        private bool _eventPageChange;

        private class PagerAdapter : FragmentStatePagerAdapter
        {
            private readonly int[] _resources;
            public PagerAdapter(int[] resources, FragmentManager fm) : base(fm) { _resources = resources; }

            public override int Count => _resources.Length;

            /// <summary>
            /// Count is the number of drawable ids, so each id gets one page, and each page's
            /// fragment is built from the id at that position.
            /// </summary>
            public override Fragment GetItem(int position) => TutorialFragment.CreateFragment(_resources[position]);
        }

        private int _currentPage;

        /// <summary>
        /// Setup runs in OnPostCreate, after OnCreate has finished, and the view model is assigned
        /// before the bindings are declared.
        /// </summary>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_tutorial);
            InjectViews();
            ViewModel = new CORE.ViewModels.TutorialViewModel(new object[] { Resource.Drawable.tutorial_1, Resource.Drawable.tutorial_2, Resource.Drawable.tutorial_3, Resource.Drawable.tutorial_4, Resource.Drawable.tutorial_5 }, SetResultAndFinish);

            ViewPager.PageSelected += (sender, e) =>
            {
                // The flag marks the change as coming from the pager, so the CurrentPage setter
                // records the page without moving the pager again.
                _eventPageChange = true;
                CurrentPage = e.Position;
                _eventPageChange = false;
            };
            
            // Items must hold boxed ints, as passed in above, or the cast throws.
            ViewPager.Adapter = new PagerAdapter(ViewModel.Items.Cast<int>().ToArray(), SupportFragmentManager);
            TabsLayout.SetupWithViewPager(ViewPager);
            
            // The view model starts at the pager's current page, so both sides of the two-way
            // binding begin with the same value.
            ViewModel.CurrentPage = ViewPager.CurrentItem;
            this.WhenActivated(disp =>
            {
                this.Bind(ViewModel, vm => vm.CurrentPage, v => v.CurrentPage).DisposeWith(disp);
                this.OneWayBind(ViewModel, vm => vm.PageTitle, v => v.TitleTextView.Text).DisposeWith(disp);
                this.OneWayBind(ViewModel, vm => vm.PageDescription, v => v.DescriptionTextView.Text).DisposeWith(disp);
                this.OneWayBind(ViewModel, vm => vm.NextActionVisible, v => v.NextActionVisibile).DisposeWith(disp);
                this.OneWayBind(ViewModel, vm => vm.SkipText, v => v.SkipButton.Text).DisposeWith(disp);
                this.BindCommand(ViewModel, vm => vm.SkipCommand, v => v.SkipButton).DisposeWith(disp);
                this.BindCommand(ViewModel, vm => vm.NextCommand, v => v.NextButton).DisposeWith(disp);
            });
        }

        private int CurrentPage
        {
            get => _currentPage;
            set
            {
                if (!_eventPageChange)
                {
                    // If the pager already shows this page, the setter returns before
                    // RaiseAndSetIfChanged. Example: when a binding sets 2 while the pager shows
                    // 0, the pager animates to page 2 and _currentPage becomes 2.
                    if (ViewPager.CurrentItem == value) return;
                    ViewPager.SetCurrentItem(value, true);
                }
                IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref _currentPage, value);
            }
        }

        private bool NextActionVisibile
        {
            get => NextButton.Visibility == ViewStates.Visible;
            // Hidden uses Invisible rather than Gone, so the button keeps its space in the layout.
            set { NextButton.Visibility = value ? ViewStates.Visible : ViewStates.Invisible; }
        }

        private void SetResultAndFinish()
        {
            // The stored ShowTutorial flag is cleared before Result.Ok is returned to the calling
            // activity.
            CORE.Storage.Settings.ShowTutorial = false;
            SetResult(Result.Ok);
            Finish();
        }

        #region Injections

#pragma warning disable CS0169, CS0649
        ViewPager ViewPager { get; set; }
        TextView TitleTextView { get; set; }
        TextView DescriptionTextView { get; set; }
        Button SkipButton { get; set; }
        TabLayout TabsLayout { get; set; }
        ImageButton NextButton { get; set; }
#pragma warning restore CS0169, CS0649

        private void InjectViews()
        {
            ViewPager = FindViewById<ViewPager>(Resource.Id.activity_tutorial_pager);
            TitleTextView = FindViewById<TextView>(Resource.Id.activity_tutorial_title);
            DescriptionTextView = FindViewById<TextView>(Resource.Id.activity_tutorial_description);
            SkipButton = FindViewById<Button>(Resource.Id.activity_tutorial_skip);
            TabsLayout = FindViewById<TabLayout>(Resource.Id.activity_tutorial_tablayout);
            NextButton = FindViewById<ImageButton>(Resource.Id.activity_tutorial_action);
            // SetFonts uses the views found above, so it must run after them.
            SetFonts();
        }

        private void SetFonts()
        {
            TitleTextView.Typeface = FontManager.Get(Ralrarex.Droid.Utils.Font.MontserratBold);
            DescriptionTextView.Typeface = FontManager.Get(Ralrarex.Droid.Utils.Font.MontserratLight);
        }

        #endregion
    }
}
