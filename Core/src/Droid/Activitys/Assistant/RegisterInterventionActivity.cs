/*
 * Intervention form for a cover, built on the shared assistant form and its multi-row parts
 * picker. It adds a service field two-way bound to ServiceName and a save button bound to the Save
 * command. The view model reports the save result through OnSave. On success the screen opens the
 * intervention list for the truck currently selected in TruckViewModel.TrucksData, not for the
 * intent's cover. No name field is looked up here, so the base's name assignment is skipped.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core;
using Core.Screens;
using Core.ViewModels;
using Core.ViewModels.Assistant;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using Droid.Extensions;

namespace Droid.Activitys.Assistant
{
    [Activity(Label = "RegisterInterventionActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterInterventionActivity : AssistantActivity<RegisterInterventionViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ActivityRegisterIntervention);

            ViewModel = new RegisterInterventionViewModel(Intent.GetStringExtra(CoverCodeExtra), Intent.GetStringExtra(CoverNameExtra));
            // OnSave receives the save result from the view model; a false result leaves the user
            // on this form.
            ViewModel.OnSave = OnSave;
            RegisterViewModel(ViewModel);
        }

        private bool _isInit;

        protected override async void SetLang()
        {
            base.SetLang();

            MenuTitle.Text = TRegisterIntervention.Title;
            CodeEditText.SetHintCompat(TRegisterIntervention.CoverCode);
            CodeEditText.KeyListener = null;
            DateEditText.SetHintCompat(TRegisterIntervention.Date);
            DateEditText.KeyListener = null;
            PartsEditText.SetHintCompat(TRegisterIntervention.Parts);
            PartsEditText.KeyListener = null;
            ServiceEditText.SetHintCompat(TViewInterventions.Service);
            NotesEditText.SetHintCompat(TNewOrder.Notes);
            CommandButton.Text = TGeneral.Save;
            RightToolbarButton.Text = TGeneral.Done;

            if(ViewModel != null && _isInit)
            {
                await ViewModel.ForceInitAsync();
            }
            _isInit = true;
        }

        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();
            NotesEditText.SetMaxLines(Int32.MaxValue);
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();

            this.Bind(ViewModel, vm => vm.ServiceName, v => v.ServiceEditText.Text)
                .DisposeWith(SubscriptionDisposables);

            this.BindCommand(ViewModel, vm => vm.Save, v => v.CommandButton)
                .DisposeWith(SubscriptionDisposables);
        }

        private void OnSave(bool success)
        {
            if(!success) return;
            Intent i = new Intent(this, typeof(RegisterInterventionListActivity));
            // ClearTop finishes any activities above an existing list activity in the task and
            // brings the list forward, so back from the list does not return to this form.
            i.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            if(SetCoverData(i, CoverCodeExtra, CoverNameExtra))
            {
                StartActivity(i);
            }
        }

        private bool SetCoverData(Intent intent, string extraCodeId, string extraNameId)
        {
            var code = TruckViewModel.TrucksData.Instance.SelectedTruck?.Code;
            var name = TruckViewModel.TrucksData.Instance.SelectedTruck?.Name;
            // An empty or missing code or name, including when no truck is selected, shows the
            // general error toast and returns false, so OnSave opens nothing.
            if(string.IsNullOrEmpty(code) || string.IsNullOrEmpty(name))
            {
                ShowToast(TGeneral.GeneralError);
                return false;
            }
            // These are the same extra keys this form was started with, so the list receives the
            // cover in the same shape.
            intent.PutExtra(extraCodeId, code);
            intent.PutExtra(extraNameId, name);
            return true;
        }

        private EditText ServiceEditText { get; set; }

        protected override void InjectViews()
        {
            base.InjectViews();

            CodeEditText = FindViewById<EditText>(Resource.Id.CodeEditText);
            DateEditText = FindViewById<EditText>(Resource.Id.DateEditText);
            DateImageButton = FindViewById<ImageButton>(Resource.Id.DateImageButton);
            PartsView = FindViewById(Resource.Id.AdapterTopColumnRV1);
            PartsEditText = FindViewById<EditText>(Resource.Id.PartsEditText);
            ServiceEditText = FindViewById<EditText>(Resource.Id.ServiceEditText);
            NotesEditText = FindViewById<EditText>(Resource.Id.NotesEditText);
            // The save button is exposed through the base's CommandButton, whose text SetLang
            // sets.
            CommandButton = FindViewById<Button>(Resource.Id.SaveButton);
        }
    }
}
