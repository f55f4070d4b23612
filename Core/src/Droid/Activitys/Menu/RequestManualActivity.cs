/*
 * Sends a request for a cover's manual. The covers list shows one row per Covers entry, and taps
 * toggle row indexes in _checked. On Send, the text fields and each ticked cover's flag go into a
 * ManualDto for ManualViewModel.RequestManual. A dialog then confirms, and its OK closes the
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using Core.Dto;
using Core.Model;
using Core.Screens;
using Core.ViewModels;
using Droid.Activitys.Base;
using Droid.Adpaters;
using Droid.Extensions;
using Droid.Fragments;
using Rx.Extensions;

namespace Droid.Activitys.Menu
{
    /// <summary>
    /// Asks for the manual of a cover: its code, a name, the cover models (several may be ticked)
    /// and notes.
    /// </summary>
    [Activity(Label = "RequestManualActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RequestManualActivity : BaseMenuActivity<ManualViewModel>
    {
        /// <summary>
        /// Row position equals array index, and each Check sets the matching flag on the request.
        /// As a static initializer, the labels are read once when the class is first used, so a
        /// later language change does not update them.
        /// </summary>
        static readonly (string Label, Action<ManualDto> Check)[] Covers =
        {
            (TManual.RequestManual.CheckCabriole, dto => dto.c_cabriole = true),
            (TManual.RequestManual.CheckCabrioLight, dto => dto.c_cabrio_light = true),
            (TManual.RequestManual.CheckTendiLight, dto => dto.c_tendi_light = true),
            (TManual.RequestManual.CheckGaloppino, dto => dto.c_galoppino = true),
            (TManual.RequestManual.CheckTellOne, dto => dto.c_tell_one = true),
            (TManual.RequestManual.CheckIntermedio, dto => dto.c_intermedio = true),
            (TManual.RequestManual.CheckTarpAll, dto => dto.c_tarp_all = true),
            (TManual.RequestManual.CheckOverquick, dto => dto.c_overquick = true),
            (TManual.RequestManual.CheckRollWing, dto => dto.c_roll_wing = true),
            (TManual.RequestManual.CheckIntegro, dto => dto.c_integro = true),
            (TManual.RequestManual.CheckFlipTarp, dto => dto.c_flip_tarp = true),
            (TManual.RequestManual.CheckRailTarp, dto => dto.c_rail_tarp = true),
            (TManual.RequestManual.CheckScarrLab, dto => dto.c_scarr_lab = true),
            (TManual.RequestManual.CheckCoverTruck, dto => dto.c_cover_truck = true),
            (TManual.RequestManual.CheckCabrioBus, dto => dto.c_cabrio_bus = true),
        };

        /// <summary>
        /// Ticked row indexes. Tapping rows 2, 5, 2 leaves {5}, and Send then sets only
        /// c_intermedio.
        /// </summary>
        private readonly HashSet<int> _checked = new HashSet<int>();
        private RVStringAdapter _adapter;

        private EditText Code { get; set; }
        private EditText Name { get; set; }
        private EditText Notes { get; set; }
        private RecyclerView CoversList { get; set; }
        private Button Send { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityRequestManual);
        }

        protected override void InjectViews()
        {
            Code = FindViewById<EditText>(Resource.Id.CodeEditText);
            Name = FindViewById<EditText>(Resource.Id.NameEditText);
            Notes = FindViewById<EditText>(Resource.Id.NotesEditText);
            CoversList = FindViewById<RecyclerView>(Resource.Id.manual_covers_rv);
            Send = FindViewById<Button>(Resource.Id.SendButton);
        }

        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();
            // AllowMultipleRow lets the adapter mark several rows; which covers are sent comes
            // from _checked, not from the adapter.
            _adapter = new RVStringAdapter(Covers.Select(c => new Item { Label = c.Label }).ToList()) { AllowMultipleRow = true };
            CoversList.SetLayoutManager(new LinearLayoutManager(this));
            CoversList.SetAdapter(_adapter);

            ViewModel = new ManualViewModel();
            RegisterViewModel(ViewModel);
        }

        protected override void SetLang()
        {
            base.SetLang();
            MenuTitle.Text = TManual.RequestManual.Title;
            Code.SetHintCompat(TManual.RequestManual.Code);
            Name.SetHintCompat(TManual.RequestManual.Name);
            Notes.SetHintCompat(TManual.RequestManual.Notes);
            Send.Text = TManual.RequestManual.Send;
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();
            // Remove returns false when the index was not ticked, and only then is it added, so
            // each tap flips the row.
            _adapter.WhenItemClick()
                .Subscribe(args => { if (!_checked.Remove(args.Position)) _checked.Add(args.Position); })
                .DisposeWith(SubscriptionDisposables);
            Send.WhenClick(OnSendClick).DisposeWith(SubscriptionDisposables);
        }

        private async void OnSendClick()
        {
            // Empty fields are sent as they are; with nothing ticked, no cover flag is set.
            var dto = new ManualDto { cover_code = Code.Text, name = Name.Text, notes = Notes.Text };
            foreach (var i in _checked)
                Covers[i].Check(dto);
            await ViewModel.RequestManual(dto);
            // The dialog is shown after the awaited request completes, on the UI thread since the
            // continuation may run elsewhere.
            RunOnUiThread(() => new DefaultDialog.Builder()
                .SetImg(Resource.Drawable.check)
                .SetTitle(TManual.RequestManual.Sent)
                .SetButtonLeft(TGeneral.Ok, Finish)
                .Create()
                .Show(SupportFragmentManager, "dialog_app"));
        }
    }
}
