/*
 * Shows action statistics for the selected truck as a graph plus totals, in one of several views
 * picked from a title list. The list position read from the launching intent, or chosen later in
 * the title dropdown, is cast straight to ActionsType and stored on a single ActionsViewModel.
 * After the model loads, ViewModelChanged redraws the screen from the view model's current state.
 * Month and year views page with Previous/Next, while the all-actions view lets the user pick
 * start and end dates through date pickers. The view model's WhenChanged stream, and the language
 * refresh once a view model exists, route through ViewModelChanged too.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Extensions;
using Core;
using Core.Model;
using Core.ViewModels;
using Droid.Activitys.Base;
using Droid.Adpaters;
using Droid.Fragments;
using FFImageLoading.Views;
using ReactiveUI;
using Rx.Extensions;
using Core.Screens;
using Core.Graph;
using Droid.Views.GraphView;

namespace Droid.Activitys.Menu
{
    ///<inheritdoc />
    [Activity(Label = "ActionsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActionsActivity : BaseMenuActivity
    {
        /// <summary>
        /// Intent extra key that carries the index of the view to open.
        /// </summary>
        public const string _title = "title";
        /// <summary>
        /// Index into TAction.Actions; the same number is cast to ActionsType, so the two orders
        /// must match.
        /// </summary>
        int _selectedTitle;

        private ActionsViewModel ViewModel { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A missing extra falls back to 0, the first title and the ActionsType with value 0.
            _selectedTitle = Intent.GetIntExtra(_title, 0);
            SetContentView(Resource.Layout.ActionsActivity);
        }

        protected override void BindViewModel()
        {
            base.BindViewModel();

            ViewModelChanged(ViewModel.Type);
        }

        protected override async void SetupUserInterface()
        {
            base.SetupUserInterface();

            // The view model is created here, so any code that reads ViewModel before this point
            // finds it null.
            ViewModel = new ActionsViewModel
            {
                Type = (ActionsType)_selectedTitle
            };

            // Registration happens before the await, so it is done even while the model is still
            // loading.
            RegisterViewModel(ViewModel);

            // The loading indicator covers only GetActionsModel; the fonts, labels and first
            // redraw below run after the load completes.
            Loading(true);
            await ViewModel.GetActionsModel();
            Loading(false);

            StartDayLabel.SetFont(Fonts.GOTHAM_MEDIUM);
            EndDayLabel.SetFont(Fonts.GOTHAM_MEDIUM);
            PreviousLabel.SetFont(Fonts.GOTHAM_MEDIUM);
            CurrentLabel.SetFont(Fonts.GOTHAM_MEDIUM);
            NextLabel.SetFont(Fonts.GOTHAM_MEDIUM);
            EngineValue.SetFont(Fonts.GOTHAM_MEDIUM);
            ActionsNrLabel.SetFont(Fonts.GOTHAM_MEDIUM);
            ActionsNrValue.SetFont(Fonts.GOTHAM_MEDIUM);
            ActionsNrOpenValue.SetFont(Fonts.GOTHAM_MEDIUM);
            ActionsNrCloseValue.SetFont(Fonts.GOTHAM_MEDIUM);

            SetTitleAction(TitleOpen, TitleClose);

            // Stays null when there is no TrucksData instance or no selected truck.
            EngineValue.Text = TruckViewModel.TrucksData.Instance?.SelectedTruck?.Name;

            ViewModelChanged(ViewModel.Type);
        }

        protected override void SetLang()
        {
            base.SetLang();

            MenuTitle.Text = TAction.Actions[_selectedTitle];
            EngineLabel.Text = TAction.Engine;
            ActionsNrLabel.Text = TAction.Total;

            // Guarded because the language can be set before SetupUserInterface has created the
            // view model.
            if (ViewModel != null)
                ViewModelChanged(ViewModel.Type);
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();

            // The dropdown yields the clicked item and its position; only the position is used, as
            // the new view index.
            _adapterTop
                .WhenItemClick()
                .Select(args => (args.Item, args.Position))
                .Subscribe(TitleItemClick)
                .DisposeWith(SubscriptionDisposables);

            ViewModel
                .WhenChanged
                .Subscribe(ViewModelChanged)
                .DisposeWith(SubscriptionDisposables);

            Previous
                .WhenClick(ViewModel.Previous)
                .DisposeWith(SubscriptionDisposables);
            Next
                .WhenClick(ViewModel.Next)
                .DisposeWith(SubscriptionDisposables);

            // Opens a date picker for the start of the all-actions period; the callback writes the
            // chosen date back to the view model.
            StartLL.WhenClick(() =>
            {
                // Without loaded data, Model may not hold a MinDate, so the tap does nothing.
                if (!ViewModel.HasData) return;

                DatePickerFragment frag = DatePickerFragment.NewInstance(
                    delegate (DateTime time)
                    {
                        ViewModel.StartDate = time;
                    },
                    ViewModel.StartDate, ViewModel.Model.MinDate, ViewModel.EndDate);
                frag.Show(FragmentManager, DatePickerFragment.TAG);
            })
                .DisposeWith(SubscriptionDisposables);
            EndLL.WhenClick(() =>
            {
                if (!ViewModel.HasData) return;

                DatePickerFragment frag = DatePickerFragment.NewInstance(
                    delegate (DateTime time)
                    {
                        ViewModel.EndDate = time;
                    },
                    ViewModel.EndDate, ViewModel.StartDate, DateTime.Now);
                frag.Show(FragmentManager, DatePickerFragment.TAG);
            })
                .DisposeWith(SubscriptionDisposables);
        }

        /// <summary>
        /// Called for every view-model change, so it rebuilds the whole screen from the current
        /// view-model state and not from a delta.
        /// </summary>
        private void ViewModelChanged(ActionsType type)
        {
            MenuTitle.Text = TAction.Actions[_selectedTitle];

            var data = ViewModel.GraphData;
            // The old graph is removed first so only one graph view is ever inside the frame.
            Graph.RemoveAllViews();
            Graph.AddView(new GraphView.Builder(this).SetData(data).Create());

            // An ActionsType other than Month, Year or AllActions gets only the new graph; the
            // panels and totals keep their previous values.
            switch (type)
            {
                case ActionsType.Month:
                case ActionsType.Year:
                    {
                        YearMonth.Visibility = ViewStates.Visible;
                        All.Visibility = ViewStates.Gone;

                        if (ViewModel.ShowPrevious)
                        {
                            Previous.Visibility = ViewStates.Visible;
                            PreviousLabel.Text = ViewModel.PreviousLabel;
                        }
                        else
                        {
                            Previous.Visibility = ViewStates.Gone;
                        }

                        CurrentLabel.Text = ViewModel.CurrentLabel;

                        // While a later period exists the sub-label is blanked; otherwise it names
                        // the current month or year and the Next button is hidden.
                        if (ViewModel.ShowNext)
                        {
                            CurrentSubLabel.Text = "";

                            Next.Visibility = ViewStates.Visible;
                            NextLabel.Text = ViewModel.NextLabel;
                        }
                        else
                        {
                            switch (type)
                            {
                                case ActionsType.Month:
                                    CurrentSubLabel.Text = TAction.CurrentMonth;
                                    break;
                                case ActionsType.Year:
                                    CurrentSubLabel.Text = TAction.CurrentYear;
                                    break;
                            }

                            Next.Visibility = ViewStates.Gone;
                        }

                        // Month and year totals come from the view model's own counters.
                        ActionsNrValue.Text = $"{ViewModel.Total}";
                        ActionsNrOpenValue.Text = $"{ViewModel.TotalOpen}";
                        ActionsNrCloseValue.Text = $"{ViewModel.TotalClose}";
                    }
                    break;

                case ActionsType.AllActions:
                    {
                        var (startDay, startMonthYear) = ViewModel.StartPeriodLabel;
                        StartDayLabel.Text = startDay;
                        StartMonthYearLabel.Text = startMonthYear;

                        var (endDay, endMonthYear) = ViewModel.EndPeriodLabel;
                        EndDayLabel.Text = endDay;
                        EndMonthYearLabel.Text = endMonthYear;

                        YearMonth.Visibility = ViewStates.Gone;
                        All.Visibility = ViewStates.Visible;

                        // Here the totals are summed from the graph items, e.g. items with Value 3
                        // and 5 show 8, so they always match the plotted range.
                        ActionsNrValue.Text = $"{data.Items.Sum(x => x.Value)}";
                        ActionsNrOpenValue.Text = $"{data.Items.Sum(x => x.ValueOpen)}";
                        ActionsNrCloseValue.Text = $"{data.Items.Sum(x => x.ValueClose)}";
                    }
                    break;
            }
        }

        private void Init()
        {
            // Setting Type on the existing view model, rather than creating a new one, keeps the
            // subscriptions from SetupReactiveSubscriptions alive.
            ViewModel.Type = (ActionsType)_selectedTitle;
        }

        private void TitleItemClick((Item Item, int Position) title)
        {
            // Reselecting the current entry does nothing, so no needless reload or redraw happens.
            if (_selectedTitle == title.Position)
                return;

            _selectedTitle = title.Position;

            Init();

            OnTitleClickClose();
        }

        private void TitleOpen()
        {
            // The dropdown lists every TAction.Actions entry, and its positions become ActionsType
            // values through _selectedTitle.
            var data = TAction.Actions.Select(t => new Item { Label = t, Data = t });
            ShowAdapterTop(data, _selectedTitle);
        }

        private void TitleClose()
        {
            HideAdapterTop();
        }

        private LinearLayout YearMonth { get; set; }
        private LinearLayout Previous { get; set; }
        private CardView Current { get; set; }
        private LinearLayout Next { get; set; }

        private TextView PreviousLabel { get; set; }
        private TextView CurrentLabel { get; set; }
        private TextView CurrentSubLabel { get; set; }
        private TextView NextLabel { get; set; }

        private LinearLayout All { get; set; }
        private CardView StartLL { get; set; }
        private CardView EndLL { get; set; }

        private TextView StartDayLabel { get; set; }
        private TextView StartMonthYearLabel { get; set; }
        private TextView EndDayLabel { get; set; }
        private TextView EndMonthYearLabel { get; set; }

        private TextView EngineLabel { get; set; }
        private TextView EngineValue { get; set; }

        private TextView ActionsNrLabel { get; set; }
        private TextView ActionsNrValue { get; set; }
        private TextView ActionsNrOpenValue { get; set; }
        private TextView ActionsNrCloseValue { get; set; }

        private FrameLayout Graph { get; set; }

        private TextView Blank { get; set; }

        /// <summary>
        /// Each property is bound once from the layout set in OnCreate; a missing ID leaves that
        /// property null.
        /// </summary>
        protected override void InjectViews()
        {
            YearMonth = FindViewById<LinearLayout>(Resource.Id.actions_act_year_month_ll);
            Previous = FindViewById<LinearLayout>(Resource.Id.actions_act_previous_ll);
            PreviousLabel = FindViewById<TextView>(Resource.Id.actions_act_previous_label_tv);
            Current = FindViewById<CardView>(Resource.Id.actions_act_current_ll);
            CurrentLabel = FindViewById<TextView>(Resource.Id.actions_act_current_label_tv);
            CurrentSubLabel = FindViewById<TextView>(Resource.Id.actions_act_current_sublabel_tv);
            Next = FindViewById<LinearLayout>(Resource.Id.actions_act_next_ll);
            NextLabel = FindViewById<TextView>(Resource.Id.actions_act_next_label_tv);

            All = FindViewById<LinearLayout>(Resource.Id.actions_act_all_ll);
            StartLL = FindViewById<CardView>(Resource.Id.actions_act_start_ll);
            StartDayLabel = FindViewById<TextView>(Resource.Id.actions_act_start_day_tv);
            StartMonthYearLabel = FindViewById<TextView>(Resource.Id.actions_act_start_month_tv);
            EndLL = FindViewById<CardView>(Resource.Id.actions_act_end_ll);
            EndDayLabel = FindViewById<TextView>(Resource.Id.actions_act_end_day_tv);
            EndMonthYearLabel = FindViewById<TextView>(Resource.Id.actions_act_end_month_tv);

            EngineLabel = FindViewById<TextView>(Resource.Id.actions_act_engine_label_tv);
            EngineValue = FindViewById<TextView>(Resource.Id.actions_act_engine_value_tv);

            ActionsNrLabel = FindViewById<TextView>(Resource.Id.actions_act_actions_nr_label_tv);
            ActionsNrValue = FindViewById<TextView>(Resource.Id.actions_act_actions_nr_value_tv);
            ActionsNrOpenValue = FindViewById<TextView>(Resource.Id.actions_act_actions_nr_open_value_tv);
            ActionsNrCloseValue = FindViewById<TextView>(Resource.Id.actions_act_actions_nr_close_value_tv);

            Graph = FindViewById<FrameLayout>(Resource.Id.actions_act_graph_fl);

            Blank = FindViewById<TextView>(Resource.Id.actions_act_blank_tv);
        }
    }
}
