/*
 * Shared base for the assistant form screens: it binds the form views, which each subclass assigns
 * in InjectViews, to an AssistantViewModel and runs a parts picker in the top adapter. Opening the
 * picker swaps the toolbar logo for a done button. Row taps collect adapter positions in
 * sessionSelectedRows, and only the done button copies them onto each part's Selected flag. Back
 * or done closes the list again.
 */
using Android.App;
using Android.Views;
using Core;
using Core.Model;
using Core.ViewModels.Assistant;
using Droid.Activitys.Base;
using Droid.Adpaters;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Splat;
using Android.Widget;
using Ralrarex.Droid.Widgets;
using Rx.Extensions;
using static Ralrarex.Droid.Widgets.RVBaseAdapter<Core.Model.Item, Droid.Adpaters.RVStringAdapter.ViewHolder>;

namespace Droid.Activitys.Assistant
{
    public abstract class AssistantActivity<T> : BaseMenuActivity<T> where T : AssistantViewModel
    {
        private DatePickerDialog _datePicker;

        public const String CoverCodeExtra = "assistant_cover_code";
        public const String CoverNameExtra = "assistant_cover_name";

        private List<Item> items;

        protected EditText CodeEditText { get; set; }
        protected EditText NameEditText { get; set; }
        protected EditText DateEditText { get; set; }
        protected ImageButton DateImageButton { get; set; }
        protected View PartsView { get; set; }
        protected EditText PartsEditText { get; set; }
        protected EditText NotesEditText { get; set; }
        protected Button CommandButton { get; set; }

        public override void OnBackPressed()
        {
            // The done button is visible only while the parts list is open, so back then closes
            // the list without applying the taps, instead of leaving the screen.
            if (RightToolbarButton.Visibility == ViewStates.Visible)
            {
                HideRecyclerView();
                return;
            }
            base.OnBackPressed();
        }

        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();

            RightToolbarButton.SetTextColor(Colors.Yellow.ToNative());
            // Android's dialog months are zero based, so March is passed as 2. The picked date
            // goes to ViewModel.Date and comes back through the DateString binding.
            _datePicker = new DatePickerDialog(this, (sender, e) => ViewModel.Date = e.Date, DateTime.Now.Year, DateTime.Now.Month - 1, DateTime.Now.Day);

            _adapterTop.AllowMultipleRow = true;
            PartsEditText.SetMaxLines(Int32.MaxValue);
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();
            CodeEditText.Text = ViewModel.CoverCode;
            // Subclasses that never assign NameEditText leave it null, and this assignment is then
            // skipped.
            NameEditText?.Text = ViewModel.CoverName;
            PartsEditText.WhenClick(OpenRecyclerView).DisposeWith(SubscriptionDisposables);
            // _datePicker must already exist from SetupUserInterface, since its Show method is
            // captured here.
            DateImageButton.WhenClick(_datePicker.Show).DisposeWith(SubscriptionDisposables);
            _adapterTop.WhenItemClick().Subscribe(OnItemClick).DisposeWith(SubscriptionDisposables);
            RightToolbarButton.WhenClick(OnDoneClick).DisposeWith(SubscriptionDisposables);
            this.OneWayBind(ViewModel, vm => vm.DateString, v => v.DateEditText.Text).DisposeWith(SubscriptionDisposables);
            this.OneWayBind(ViewModel, vm => vm.PartsString, v => v.PartsEditText.Text).DisposeWith(SubscriptionDisposables);
            this.Bind(ViewModel, vm => vm.NotesString, v => v.NotesEditText.Text).DisposeWith(SubscriptionDisposables);
        }

        private async void OpenRecyclerView()
        {
            await ViewModel.InitAsync();
            Logo.Visibility = ViewStates.Gone;
            RightToolbarButton.Visibility = ViewStates.Visible;
            // After InitAsync completes, each part is wrapped with its name as label and the part
            // itself as Data, which OnDoneClick casts back by index. sessionSelectedRows persists
            // between openings, so earlier taps are marked again.
            items = ViewModel.PartsItems.Select(e => new Item() { Label = e.Name, Data = e }).ToList();
            ShowAdapterTop(items, sessionSelectedRows.ToArray());
        }

        private void HideRecyclerView()
        {
            Logo.Visibility = ViewStates.Visible;
            RightToolbarButton.Visibility = ViewStates.Gone;
            HideAdapterTop();
        }

        private List<int> sessionSelectedRows = new List<int>();

        private void OnItemClick(ItemClickEventArgs e)
        {
            // Single-row mode empties the list first: with [1], tapping 3 gives [3], and tapping 3
            // again still gives [3]. Multi-row taps toggle: [1] then 3 gives [1, 3], then 1 gives
            // [3].
            if (!_adapterTop.AllowMultipleRow)
            {
                sessionSelectedRows.Clear();
            }

            if (sessionSelectedRows.Contains(e.Position))
            {
                sessionSelectedRows.Remove(e.Position);
            }
            else
            {
                sessionSelectedRows.Add(e.Position);
            }
        }

        private void OnDoneClick()
        {
            // items stays null until the list has been opened once, and in that case done only
            // hides the list.
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    ((RegisterInterventionPartViewModel)items[i].Data).Selected = sessionSelectedRows.Contains(i);
                }
            }
            HideRecyclerView();
        }
    }
}
