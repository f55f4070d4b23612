/*
 * Order screen for a cover whose code and name arrive as intent extras and are passed to
 * NewOrderViewModel. It reuses the base form and parts picker but limits the picker to one row,
 * and it adds a send button bound to the Send command. Code, date, name and parts fields are made
 * read-only in SetLang, so they change only through the date dialog, the picker or the view model.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Core;
using Core.Screens;
using Core.ViewModels.Assistant;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using Droid.Extensions;

namespace Droid.Activitys.Assistant
{
    [Activity(Label = "NewOrderActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewOrderActivity : AssistantActivity<NewOrderViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ActivityNewOrder);

            // GetStringExtra returns null for any extra the starting intent did not set.
            ViewModel = new NewOrderViewModel(Intent.GetStringExtra(CoverCodeExtra), Intent.GetStringExtra(CoverNameExtra));
            RegisterViewModel(ViewModel);
        }

        private bool _isInit;

        protected override async void SetLang()
        {
            base.SetLang();

            MenuTitle.Text = TNewOrder.Title;
            CodeEditText.SetHintCompat(TNewOrder.CoverCode);
            // A null KeyListener stops keyboard input while the field still takes clicks.
            CodeEditText.KeyListener = null;
            DateEditText.SetHintCompat(TNewOrder.Date);
            DateEditText.KeyListener = null;
            NameEditText.SetHintCompat(TNewOrder.NameNumber);
            NameEditText.KeyListener = null;
            PartsEditText.SetHintCompat(TNewOrder.Parts);
            PartsEditText.KeyListener = null;
            NotesEditText.SetHintCompat(TNewOrder.Notes);
            SendButton.Text = TGeneral.Send;
            RightToolbarButton.Text = TGeneral.Done;

            // The first SetLang call only sets texts; every later call also awaits ForceInitAsync
            // on the view model.
            if (ViewModel != null && _isInit)
            {
                await ViewModel.ForceInitAsync();
            }
            _isInit = true;
        }

        protected override void SetupUserInterface()
        {
            base.SetupUserInterface();

            // Set after base, overriding its multi-row default, so choosing a part replaces the
            // previous choice.
            _adapterTop.AllowMultipleRow = false;
            NotesEditText.SetMaxLines(Int32.MaxValue);
        }

        protected override void SetupReactiveSubscriptions()
        {
            base.SetupReactiveSubscriptions();

            this.BindCommand(ViewModel, vm => vm.Send, v => v.SendButton)
                .DisposeWith(SubscriptionDisposables);
        }

        private Button SendButton { get; set; }

        protected override void InjectViews()
        {
            base.InjectViews();

            CodeEditText = FindViewById<EditText>(Resource.Id.CodeEditText);
            DateEditText = FindViewById<EditText>(Resource.Id.DateEditText);
            DateImageButton = FindViewById<ImageButton>(Resource.Id.DateImageButton);
            NameEditText = FindViewById<EditText>(Resource.Id.NameEditText);
            PartsView = FindViewById(Resource.Id.AdapterTopColumnRV1);
            PartsEditText = FindViewById<EditText>(Resource.Id.PartsEditText);
            NotesEditText = FindViewById<EditText>(Resource.Id.NotesEditText);
            SendButton = FindViewById<Button>(Resource.Id.SendButton);
        }
    }
}
