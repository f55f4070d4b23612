/*
 * Builds the side drawer menu as a vertical list of MenuItemView rows, some of which open a
 * drop-down of sub-items, and turns each tap into navigation, a dialog or a session action.
 * Initialize inflates the layout, adds the rows to Content and wires every row and sub-item to
 * OnItemClick; SetLang later rewrites their labels. OnItemClick first calls SetSelected to
 * highlight the tapped entry, then branches on its tag, using the activity passed to
 * SetBaseActivity to open screens, show dialogs and close the drawer. Entries that need a truck or
 * pump go through IsEnteredWithoutConnecting, GetIsTopActivity and SetCoverData before an activity
 * starts. SetBaseActivity must be called before any tap, because most branches and the delayed
 * deselection dereference that activity.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;
using CORE.Enums;
using Core.ViewModels;
using CoreBluetooth.Bluetooth;
using Droid.Activitys;
using Droid.Activitys.Assistant;
using Droid.Activitys.Base;
using Droid.Activitys.Menu;
using Droid.Activitys.User;
using Droid.Extensions;
using Droid.Fragments;
using Java.Lang;
using Plugin.CurrentActivity;
using Splat;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using HomeActivity = Droid.Activitys.Menu.HomeActivity;

namespace Droid.Views
{
    /// <summary>
    /// The menu layout is inflated into this LinearLayout, and the rows are added to the inner
    /// Content layout rather than directly to this view.
    /// </summary>
    public class MenuView : LinearLayout
    {
        /// <summary>
        /// Found by InjectViews from the inflated layout; it must be set before Initialize adds any
        /// row, and row order in it is the order of the AddView calls.
        /// </summary>
        private LinearLayout Content { get; set; }
        /// <summary>
        /// Top-level rows built once in Initialize and kept so that SetSelected can highlight or
        /// open them and SetLang can relabel them; they stay null when the view is built in the
        /// layout editor.
        /// </summary>
        private MenuItemView Home;
        private MenuItemView Settings;
        private MenuItemView Language;
        private MenuItemView Manual;
        private MenuItemView News;
        private MenuItemView Assistance;
        private MenuItemView Register;
        private MenuItemView Actions;
        private MenuItemView Update;
        private MenuItemView Logout;
        private MenuItemView Reporting;
        /// <summary>
        /// Optional fragments passed in through SetBaseActivity; each use is null-conditional, so
        /// menus hosted without them still work but skip the unit refresh and leave the report
        /// working point empty.
        /// </summary>
        private PumpGraphicsFragment _graphFragment;
        private HomeFragment _homeFragment;
        /// <summary>
        /// Host activity used for dialogs, navigation, toasts, closing the drawer and marshalling
        /// the deselect timer back to the UI thread.
        /// </summary>
        private BaseMenuActivity _context;
        /// <summary>
        /// The three standard Android view constructors (code, inflation from XML, inflation with a
        /// style) all end in Initialize, so the rows exist however the view is created.
        /// </summary>
        public MenuView(Context context) : base(context)
        {
            Initialize();
        }

        public MenuView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public MenuView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Called by the hosting activity after construction, because the inflation constructors
        /// cannot receive these objects; calling it again replaces all three references, and
        /// omitted fragments become null.
        /// </summary>
        public void SetBaseActivity(BaseMenuActivity context, PumpGraphicsFragment graphFragment = null, HomeFragment homeFragment = null)
        {
            _context = context;
            _graphFragment = graphFragment;
            _homeFragment = homeFragment;
        }

        void SetupReactiveObservables()
        {
        }

        /// <summary>
        /// Backing field for the single highlighted row; at most one row is selected and open at a
        /// time.
        /// </summary>
        private MenuItemView _currentSelected;
        /// <summary>
        /// Setting a row deselects and closes the previous one before selecting and opening the new
        /// one; assigning the same row again closes and then reopens it, and assigning null just
        /// clears the highlight.
        /// </summary>
        private MenuItemView CurrentSelected
        {
            get => _currentSelected;
            set
            {
                if (_currentSelected != null)
                {
                    _currentSelected.IsSelected = false;
                    _currentSelected.CloseDropDown();
                }

                _currentSelected = value;
                if (_currentSelected != null)
                {
                    _currentSelected.IsSelected = true;
                    _currentSelected.OpenDropDown();
                }
            }
        }

        /// <summary>
        /// Maps a tag to a highlight. Parent rows with a drop-down toggle open or closed and return
        /// at once, so they stay open; every other tag highlights its row or sub-item and then
        /// falls through to a timer that clears the highlight 600 ms later.
        /// </summary>
        public void SetSelected(MenuItemTag tag)
        {
            switch (tag)
            {
                // None returns before the timer is created, so the timer's own call to
                // SetSelected(None) does not schedule another timer.
                case MenuItemTag.None:
                    CurrentSelected = null;
                    return;
                case MenuItemTag.Home:
                    CurrentSelected = Home;
                    break;
                // Toggle: tapping Settings while it is open closes it, otherwise it becomes the
                // selected row and its drop-down opens.
                case MenuItemTag.Settings:
                    if (Settings.IsSelected)
                        CurrentSelected = null;
                    else
                        CurrentSelected = Settings;
                    return;
                // Sub-items only mark the entry inside the Settings drop-down; CurrentSelected is
                // left unchanged, so the parent stays open until the timer clears the selection.
                case MenuItemTag.AddNewEngine:
                case MenuItemTag.ChangePin:
                case MenuItemTag.Sound:
                case MenuItemTag.TermsConds:
                case MenuItemTag.ChangeUsername:
                case MenuItemTag.UnitOfMeasure:
                case MenuItemTag.ChangeUserData:
                    Settings.SelectDropDown(tag);
                    break;
                case MenuItemTag.Language:
                    CurrentSelected = Language;
                    break;
                case MenuItemTag.Manual:
                    if (Manual.IsSelected)
                        CurrentSelected = null;
                    else
                        CurrentSelected = Manual;
                    return;
                case MenuItemTag.MyManuals:
                case MenuItemTag.RequestManual:
                    Manual.SelectDropDown(tag);
                    break;
                case MenuItemTag.News:
                    CurrentSelected = News;
                    break;
                case MenuItemTag.Assistance:
                    if (Assistance.IsSelected)
                        CurrentSelected = null;
                    else
                        CurrentSelected = Assistance;
                    return;
                case MenuItemTag.Helpline:
                case MenuItemTag.Centers:
                case MenuItemTag.Order:
                    Assistance.SelectDropDown(tag);
                    break;
                case MenuItemTag.RegisterIntervention:
                    if (Register.IsSelected)
                        CurrentSelected = null;
                    else
                        CurrentSelected = Register;
                    return;
                case MenuItemTag.NewItervention:
                case MenuItemTag.ViewIterventions:
                    Register.SelectDropDown(tag);
                    break;
                case MenuItemTag.Actions:
                    if (Actions.IsSelected)
                        CurrentSelected = null;
                    else
                        CurrentSelected = Actions;
                    return;
                case MenuItemTag.Month:
                case MenuItemTag.Year:
                case MenuItemTag.All:
                    Actions.SelectDropDown(tag);
                    break;
                case MenuItemTag.Reporting:
                    if (Reporting.IsSelected)
                        CurrentSelected = null;
                    else
                        CurrentSelected = Reporting;
                    return;
                case MenuItemTag.NewReport:
                case MenuItemTag.AllReports:
                    Reporting.SelectDropDown(tag);
                    break;
                case MenuItemTag.Update:
                    CurrentSelected = Update;
                    break;
                case MenuItemTag.Logout:
                    CurrentSelected = Logout;
                    break;
            }

            // Declared as null first so the lambda can capture the variable and dispose of its own
            // timer; the due time is 600 ms and the period Infinite, so the callback runs once. It
            // runs on a thread-pool thread, hence RunOnUiThread for the view change.
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer((obj) =>
            {
                _context.RunOnUiThread(() =>
                {
                    SetSelected(MenuItemTag.None);
                });
                timer.Dispose();
            }, null, 600, Timeout.Infinite);
        }

        /// <summary>
        /// async void handler for every row and sub-item. The highlight is set before the action,
        /// so a tap shows feedback even when a guard below stops the action with a dialog or a
        /// toast.
        /// </summary>
        private async void OnItemClick(MenuItemTag tag)
        {
            SetSelected(tag);

            switch (tag)
            {
                // When the user is already on the target screen, only the drawer is closed;
                // otherwise a new activity is started. The same pattern is used for
                // ChangeUsername, MyManuals and RequestManual.
                case MenuItemTag.Home:
                    if (_context is HomeActivity)
                        _context.CloseDrawerMenu();
                    else
                        _context.StartNewActivity(typeof(HomeActivity));
                    break;
                case MenuItemTag.AddNewEngine:
                    // The Bluetooth device list dialog gets a callback that opens AccessActivity;
                    // the "btList" string is the fragment tag it is shown under.
                    BtDeviceListDialog dialog = new BtDeviceListDialog(_context, () =>
                    {
                        _context.StartActivity(typeof(AccessActivity));
                    }, true);
                    dialog.Show(_context.SupportFragmentManager, "btList");
                    break;
                case MenuItemTag.ChangePin:
                    _context.StartNewActivity(typeof(ChangePinActivity));
                    break;
                case MenuItemTag.Sound:
                    // The dialog index is derived from the stored flag: Sound true preselects
                    // index 0 (Enable), false preselects index 1 (Disable).
                    int selected = Core.Storage.Settings.Login.Sound ? 0 : 1;
                    AlertDialog selectSoundDialog = new AlertDialog.Builder(_context)
                        .SetTitle(Core.Screens.TSoundAndVibration.Message)
                        .SetSingleChoiceItems(new string[] { Core.Screens.TGeneral.Enable, Core.Screens.TGeneral.Disable }, selected, (sender, e) =>
                        {
                            // Only the local index changes while the user picks; nothing is saved
                            // until OK, and Cancel drops the choice.
                            selected = e.Which;
                        })
                        .SetPositiveButton(Core.Screens.TGeneral.Ok, (sender, e) =>
                        {
                            // Index 0 means enabled, so picking Disable (1) while sound is on
                            // gives newVal false, which differs from the stored true and triggers
                            // ChangeSound; confirming the unchanged value makes no call.
                            var newVal = selected == 0;
                            if (newVal != Core.Storage.Settings.Login.Sound)
                                new ChangeDataViewModel().ChangeSound(newVal);
                        })
                        .SetNegativeButton(Core.Screens.TGeneral.Cancel, (sender, e) =>
                        {
                        })
                        .Create();

                    selectSoundDialog.Show();
                    break;
                case MenuItemTag.TermsConds:
                    // The drawer is closed before the terms request so the PDF opens over the
                    // current screen.
                    _context.CloseDrawerMenu();
                    RegisterViewModel m = new RegisterViewModel();
                    m.GetTerms(() =>
                    {
                        // The link is read inside the callback, after GetTerms has run, and not
                        // before the request.
                        string link = Core.Storage.Settings.Data.TermsAndConditionsLink;
                        // A null or empty link gives a toast and no intent.
                        if (string.IsNullOrEmpty(link))
                        {
                            _context.ShowToast(Core.Screens.TGeneral.CouldntOpenPdf);
                            return;
                        }
                        // A view intent with the PDF MIME type; NoHistory keeps the viewer out of
                        // the back stack, and the chooser lets the user pick the app.
                        var pdfIntent = new Intent(Intent.ActionView);
                        pdfIntent.SetDataAndType(Android.Net.Uri.Parse(link), "application/pdf");
                        pdfIntent.SetFlags(ActivityFlags.NoHistory);
                        var chooser = Intent.CreateChooser(pdfIntent, Core.Screens.TGeneral.OpenWith);
                        // When no app can handle the intent, the ActivityNotFoundException is
                        // caught and the same could-not-open toast is shown.
                        try { _context.StartActivity(chooser); }
                        catch (ActivityNotFoundException) { _context.ShowToast(Core.Screens.TGeneral.CouldntOpenPdf); }
                    }, "");
                    break;
                case MenuItemTag.ChangeUsername:
                    if (_context is ChangeUsernameActivity)
                        _context.CloseDrawerMenu();
                    else
                        _context.StartNewActivity(typeof(ChangeUsernameActivity));
                    break;
                case MenuItemTag.UnitOfMeasure:
                    // The volume unit, then the pressure unit; each is written on OK and the fragments
                    // then show the values in the chosen units.
                    int volume = (int)CORE.Storage.Settings.CurrentVolumeUnit - 1;
                    // The volume index is the stored enum value minus one and is written back as
                    // index plus one: a stored unit with value 3 preselects index 2, and picking
                    // index 4 stores the unit with value 5. The six labels must stay in the enum's
                    // order.
                    new AlertDialog.Builder(_context)
                        .SetTitle(CORE.TReport.Volume)
                        .SetSingleChoiceItems(new string[] { TUnit.TVolume.LH, TUnit.TVolume.LM, TUnit.TVolume.LS, TUnit.TVolume.M3H, TUnit.TVolume.GPM, TUnit.TVolume.FT3MIN }, volume, (sender, e) => volume = e.Which)
                        .SetPositiveButton(Core.Screens.TGeneral.Ok, (sender, e) =>
                        {
                            // The volume unit is saved on the first OK even if the second dialog
                            // is cancelled.
                            CORE.Storage.Settings.CurrentVolumeUnit = (TUnit.TVolume.Units)(volume + 1);
                            // Unlike volume, the pressure enum value is used directly as the
                            // index, with no offset, in both directions.
                            int pressure = (int)CORE.Storage.Settings.CurrnetPressureUnit;
                            new AlertDialog.Builder(_context)
                                .SetTitle(CORE.TReport.Pressure)
                                .SetSingleChoiceItems(new string[] { TUnit.TPressure.MCA, TUnit.TPressure.FT, TUnit.TPressure.LBFFT2, TUnit.TPressure.PSI, TUnit.TPressure.BAR, TUnit.TPressure.MBAR }, pressure, (s2, e2) => pressure = e2.Which)
                                .SetPositiveButton(Core.Screens.TGeneral.Ok, (s2, e2) =>
                                {
                                    // Saved before the fragments are told to reload, so they read
                                    // the new pressure unit as well as the volume unit saved
                                    // earlier.
                                    CORE.Storage.Settings.CurrnetPressureUnit = (TUnit.TPressure.Units)pressure;
                                    _graphFragment?.SetUnitFromSettings();
                                    _homeFragment?.SetUnitFromSettings();
                                })
                                .SetNegativeButton(Core.Screens.TGeneral.Cancel, (s2, e2) => { })
                                .Create().Show();
                        })
                        .SetNegativeButton(Core.Screens.TGeneral.Cancel, (sender, e) => { })
                        .Create().Show();
                    break;
                case MenuItemTag.ChangeUserData:
                    // The FROM_HOME extra is set to true so RegisterActivity is opened for editing
                    // the user's details from the menu.
                    var userIntent = new Intent(Context, typeof(RegisterActivity));
                    userIntent.PutExtra("FROM_HOME", true);
                    _context.StartNewActivity(userIntent);
                    break;
                case MenuItemTag.NewReport:
                    // The report starts from the connected pump's values and graph and the user's company and installer.
                    var info = CoreBluetooth.Device.ConnexionState.Device?.Info;
                    var user = CORE.Storage.Settings.User;
                    // The model is stored under ReportActivity.INFO before the activity starts.
                    // With no connected device an empty ReportModel is stored, so company and
                    // installer are also left out; flow and head are turned into strings and may
                    // be null.
                    CORE.StorageHelper.AddOrUpdate(ReportActivity.INFO, info == null ? new CORE.ReportModel() : new CORE.ReportModel
                    {
                        Company = user?.Company ?? "", Installer = user?.Installer ?? "", WorkingPoint = _graphFragment?.GetReportWorkingPoint() ?? "",
                        PumpName = info.Name, PumpModel = info.ModelName, PumpSerie = info.SerialNumber,
                        Worktime = info.Workhours, Volume = info.Flow?.ToString(), Shutdowns = info.Shutdowns,
                        Pressure = info.Head?.ToString(), TotalEnergy = info.Energy, Rotation = info.Rotation,
                        OperatingMode = CORE.Extensions.ChartExtensions.GetOpMode(info.Mode), Power = info.Power,
                        RotorBlocks = info.RotorBlocks, StepLosses = info.StepLosses, UnderVolt = info.UnderVolt, OverVolt = info.OverVolt
                    });
                    _context.StartNewActivity(typeof(ReportActivity));
                    break;
                case MenuItemTag.AllReports:
                    _context.StartNewActivity(typeof(ReportListActivity));
                    break;
                case MenuItemTag.Language:
                    _context.ShowAdapterBottom();
                    break;
                case MenuItemTag.MyManuals:
                    if (_context is MyManualsActivity)
                        _context.CloseDrawerMenu();
                    else
                        _context.StartNewActivity(typeof(MyManualsActivity));
                    break;
                case MenuItemTag.RequestManual:
                    if (_context is RequestManualActivity)
                        _context.CloseDrawerMenu();
                    else
                        _context.StartNewActivity(typeof(RequestManualActivity));
                    break;
                case MenuItemTag.News:
                    _context.StartNewActivity(typeof(NewsActivity));
                    break;
                case MenuItemTag.Helpline:
                    // If Helpline is already the foreground activity nothing is started; otherwise
                    // NewTask with ClearTop clears any activities above an existing instance
                    // instead of stacking a second one.
                    if (GetIsTopActivity(typeof(HelplineActivity)))
                        break;
                    var helplineIntent = new Intent(Context, typeof(HelplineActivity));
                    helplineIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                    Context.StartActivity(helplineIntent);
                    break;
                case MenuItemTag.Centers:
                    _context.StartNewActivity(typeof(AssistanceCentersActivity));
                    break;
                case MenuItemTag.Order:
                    // Order and the two intervention entries need only truck data (true), not a
                    // BLE device; on failure the warning dialog is already shown and the method
                    // returns.
                    if (IsEnteredWithoutConnecting(true))
                        return;
                    if (GetIsTopActivity(typeof(NewOrderActivity)))
                        break;
                    var nwOrderIntent = new Intent(Context, typeof(NewOrderActivity));
                    nwOrderIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                    // The truck code and name are required extras; if either is missing a toast is
                    // shown and no activity starts.
                    if (!SetCoverData(nwOrderIntent, "assistant_cover_code", "assistant_cover_name"))
                        break;
                    Context.StartActivity(nwOrderIntent);
                    break;
                case MenuItemTag.NewItervention:
                    if (IsEnteredWithoutConnecting(true))
                        return;
                    if (GetIsTopActivity(typeof(RegisterInterventionActivity)))
                        break;
                    var interIntent = new Intent(Context, typeof(RegisterInterventionActivity));
                    interIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                    if (!SetCoverData(interIntent, "assistant_cover_code", "assistant_cover_name"))
                        break;
                    Context.StartActivity(interIntent);
                    break;
                case MenuItemTag.ViewIterventions:
                    if (IsEnteredWithoutConnecting(true))
                        return;
                    if (GetIsTopActivity(typeof(RegisterInterventionListActivity)))
                        break;
                    var interListIntent = new Intent(Context, typeof(RegisterInterventionListActivity));
                    interListIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                    if (!SetCoverData(interListIntent, "assistant_cover_code", "assistant_cover_name"))
                        break;
                    Context.StartActivity(interListIntent);
                    break;
                case MenuItemTag.Month:
                    GoToActions(ActionsType.Month);
                    break;
                case MenuItemTag.Year:
                    GoToActions(ActionsType.Year);
                    break;
                case MenuItemTag.All:
                    GoToActions(ActionsType.AllActions);
                    break;
                case MenuItemTag.Update:
                    // Update uses false, so it also requires a paired BLE device, not only truck
                    // data.
                    if (IsEnteredWithoutConnecting(false))
                        return;
                    // With no network connection a toast is shown and UpdateActivity is not
                    // opened.
                    if (!Core.Services.Utils.HaveInternet())
                    {
                        _context.ShowToast(Core.Screens.TGeneral.NoNet);
                        return;
                    }
                    _context.StartNewActivity(typeof(UpdateActivity));
                    break;
                case MenuItemTag.Logout:
                    // Order: both sessions (truck and pump) are logged out, the login screen is started,
                    // and only then is BLE stopped.
                    await new LoginViewModel().TryLogout();
                    Core.Services.AppService.Token = null;
                    await _context.Usermanager.LogoutAsync();
                    _context.StartNewActivity(typeof(LoginActivity));
                    await BleManager.Stop();
                    break;
            }
        }

        /// <summary>
        /// Shared by the Month, Year and All entries. It may read the pump's actions over BLE and
        /// store them, then opens ActionsActivity with the chosen type and finishes the current
        /// activity, so that screen is removed from the back stack.
        /// </summary>
        private async void GoToActions(ActionsType type)
        {
            if (IsEnteredWithoutConnecting())
                return;

            // For version "1.1.0", "N/A" or no version data the BLE fetch is skipped and the
            // activity opens directly.
            if (UpdateViewModel._Model != null && UpdateViewModel._Model.CurrentTelranexVersion != "1.1.0" &&
                UpdateViewModel._Model.CurrentTelranexVersion != "N/A")
            {
                // ReadData is turned off while GetActions runs and back on afterwards, with the
                // loading indicator shown for the same span.
                BleManager.Instance.LastCmd.ReadData = false;
                _context.Loading(true, 1);
                // GetActions returns the open and close lists as a tuple, and both are passed to
                // ActionsManager before the activity opens.
                var (open, close) = await BleManager.Instance.BleNormal.GetActions();
                await ActionsManager.AddOpenCloseActions(open, close);
                _context.Loading(false, 1);
                BleManager.Instance.LastCmd.ReadData = true;
            }

            Intent i = new Intent(Context, typeof(ActionsActivity));
            // The ActionsType is passed as its int value under ActionsActivity._title.
            i.PutExtra(ActionsActivity._title, (int)type);
            i.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            _context.StartActivity(i);
            _context.Finish();
        }

        /// <summary>
        /// Returns true after showing a warning dialog when a branch must stop. needs_only_data
        /// true checks only that a truck is selected and not skipped; false also requires a device
        /// Guid. For example, a selected, non-skipped truck with an empty Guid passes with true but
        /// is blocked with false, and the message then names BLE.
        /// </summary>
        bool IsEnteredWithoutConnecting(bool needs_only_data = true)
        {
            if (TruckViewModel.SelectedTruck == null || TruckViewModel.SelectedTruck.Skip ||
                (!needs_only_data && TruckViewModel.SelectedTruck.Device == System.Guid.Empty))
            {
                AlertDialog d = new AlertDialog.Builder(_context)
                       .SetTitle(Core.Screens.TGeneral.Warning)
                       .SetMessage(needs_only_data ? Core.Screens.TGeneral.YouNeedToBeConnected : Core.Screens.TGeneral.YouNeedToBeConnectedToBle)
                       .SetNegativeButton(Core.Screens.TGeneral.Close, (sender, e) =>
                       {
                       })
                       .Create();
                d.Show();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the exact runtime type of the foreground activity with the given type, so a
        /// subclass does not match, and a null current activity gives false.
        /// </summary>
        bool GetIsTopActivity(System.Type activity)
        {
            return CrossCurrentActivity.Current.Activity?.GetType() == activity;
        }


        /// <summary>
        /// Copies the selected truck's code and name into the intent under the given extra keys;
        /// returns false, after a generic error toast, when either is null or empty, and the caller
        /// then skips the start.
        /// </summary>
        private bool SetCoverData(Intent intent, string extraCodeId, string extraNameId)
        {
            // Reads the truck from TrucksData.Instance.SelectedTruck, not from the
            // TruckViewModel.SelectedTruck used by IsEnteredWithoutConnecting.
            string code = Core.ViewModels.TruckViewModel.TrucksData.Instance.SelectedTruck?.Code;
            string name = Core.ViewModels.TruckViewModel.TrucksData.Instance.SelectedTruck?.Name;
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(name))
            {
                // The toast is shown only when the view's Context is a BaseActivity; otherwise the
                // method still returns false without a message.
                var mcontext = Context as BaseActivity;
                mcontext?.ShowToast(Core.Screens.TGeneral.GeneralError);
                return false;
            }
            intent.PutExtra(extraCodeId, code);
            intent.PutExtra(extraNameId, name);
            return true;

        }

        /// <summary>
        /// Inflates the layout, binds Content, then builds the rows in display order, each wired to
        /// OnItemClick. Sub-item tags given to AddSubMenuItem are the same ones SetSelected and
        /// SetLang switch on, so a tag added here needs matching cases there.
        /// </summary>
        void Initialize()
        {
            // Inflating with this as root attaches the layout to the view, so Content must be
            // looked up in the returned view before any row is added.
            var view = Inflate(Context, Resource.Layout.view_menu, this);
            InjectViews(view);

            // In the layout editor only the inflated layout is shown; the rows are not built and
            // the row fields stay null.
            if (IsInEditMode)
                return;

            Home = new MenuItemView.Builder(Context)
                .SetIcon(Resource.Drawable.ic_home_hover)
                .SetLabel(Core.Screens.TMenu.Home)
                .SetTag(MenuItemTag.Home)
                .SetOnClick(OnItemClick)
                .Create();
            Content.AddView(Home);

            // Drop-down rows take their sub-items in the order they appear in the list, and each
            // sub-item reports its own tag to OnItemClick.
            Settings = new MenuItemView.Builder(Context)
                .SetIcon(Resource.Drawable.ic_settings_hover)
                .SetLabel(Core.Screens.TMenu.Settings.Label)
                .SetTag(MenuItemTag.Settings)
                .SetOnClick(OnItemClick)
                .SetIsDropDown(true)
                .AddSubMenuItem(Core.Screens.TMenu.Settings.AddNewEngine, MenuItemTag.AddNewEngine)
                .AddSubMenuItem(Core.Screens.TMenu.Settings.ChangePin, MenuItemTag.ChangePin)
                .AddSubMenuItem(Core.Screens.TMenu.Settings.Sound, MenuItemTag.Sound)
                .AddSubMenuItem(Core.Screens.TMenu.Settings.TermsConds, MenuItemTag.TermsConds)
                .AddSubMenuItem(Core.Screens.TMenu.Settings.ChangeUsername, MenuItemTag.ChangeUsername)
                .AddSubMenuItem(CORE.TRegister.UserDetail, MenuItemTag.ChangeUserData)
                .AddSubMenuItem(CORE.THome.UnitOfMeasure, MenuItemTag.UnitOfMeasure)
                .Create();
            Content.AddView(Settings);

            Language = new MenuItemView.Builder(Context)
                .SetIcon(Resource.Drawable.ic_language_hover)
                .SetLabel(Core.Screens.TMenu.Language)
                .SetTag(MenuItemTag.Language)
                .SetOnClick(OnItemClick)
                .Create();
            Content.AddView(Language);

            Manual = new MenuItemView.Builder(Context)
                .SetIcon(Resource.Drawable.ic_manual_hover)
                .SetLabel(Core.Screens.TMenu.Manual.Label)
                .SetTag(MenuItemTag.Manual)
                .SetOnClick(OnItemClick)
                .SetIsDropDown(true)
                .AddSubMenuItem(Core.Screens.TMenu.Manual.MyManuals, MenuItemTag.MyManuals)
                .AddSubMenuItem(Core.Screens.TMenu.Manual.RequestManual, MenuItemTag.RequestManual)
                .Create();
            Content.AddView(Manual);

            News = new MenuItemView.Builder(Context)
                .SetIcon(Resource.Drawable.ic_news_hover)
                .SetLabel(Core.Screens.TMenu.News)
                .SetTag(MenuItemTag.News)
                .SetOnClick(OnItemClick)
                .Create();
            Content.AddView(News);

            Assistance = new MenuItemView.Builder(Context)
                .SetIcon(Resource.Drawable.ic_assitance_hover)
                .SetLabel(Core.Screens.TMenu.Assistance.Label)
                .SetTag(MenuItemTag.Assistance)
                .SetOnClick(OnItemClick)
                .SetIsDropDown(true)
                .AddSubMenuItem(Core.Screens.TMenu.Assistance.Helpline, MenuItemTag.Helpline)
                .AddSubMenuItem(Core.Screens.TMenu.Assistance.Centers, MenuItemTag.Centers)
                .AddSubMenuItem(Core.Screens.TMenu.Assistance.Order, MenuItemTag.Order)
                .Create();
            Content.AddView(Assistance);

            // The Register row uses the same icon as News, and Reporting the same as Manual.
            Register = new MenuItemView.Builder(Context)
                .SetIcon(Resource.Drawable.ic_news_hover)
                .SetLabel(Core.Screens.TMenu.RegisterIntervention.Label)
                .SetTag(MenuItemTag.RegisterIntervention)
                .SetOnClick(OnItemClick)
                .SetIsDropDown(true)
                .AddSubMenuItem(Core.Screens.TMenu.RegisterIntervention.NewIntervention, MenuItemTag.NewItervention)
                .AddSubMenuItem(Core.Screens.TMenu.RegisterIntervention.ViewInterventions, MenuItemTag.ViewIterventions)
                .Create();
            Content.AddView(Register);

            Actions = new MenuItemView.Builder(Context)
                .SetIcon(Resource.Drawable.ic_action_hover)
                .SetLabel(Core.Screens.TMenu.Actions.Label)
                .SetTag(MenuItemTag.Actions)
                .SetOnClick(OnItemClick)
                .SetIsDropDown(true)
                .AddSubMenuItem(Core.Screens.TMenu.Actions.Month, MenuItemTag.Month)
                .AddSubMenuItem(Core.Screens.TMenu.Actions.Year, MenuItemTag.Year)
                .AddSubMenuItem(Core.Screens.TMenu.Actions.All, MenuItemTag.All)
                .Create();
            Content.AddView(Actions);

            Reporting = new MenuItemView.Builder(Context)
                .SetIcon(Resource.Drawable.ic_manual_hover)
                .SetLabel(CORE.THome.Reporting)
                .SetTag(MenuItemTag.Reporting)
                .SetOnClick(OnItemClick)
                .SetIsDropDown(true)
                .AddSubMenuItem(CORE.TReport.Title, MenuItemTag.NewReport)
                .AddSubMenuItem(CORE.TReport.AllReports, MenuItemTag.AllReports)
                .Create();
            Content.AddView(Reporting);

            Update = new MenuItemView.Builder(Context)
                .SetIcon(Resource.Drawable.ic_update_hover)
                .SetLabel(Core.Screens.TMenu.Update)
                .SetTag(MenuItemTag.Update)
                .SetOnClick(OnItemClick)
                .Create();
            Content.AddView(Update);

            Logout = new MenuItemView.Builder(Context)
                .SetIcon(Resource.Drawable.ic_logout_hover)
                .SetLabel(Core.Screens.TMenu.Logout)
                .SetTag(MenuItemTag.Logout)
                .SetOnClick(OnItemClick)
                .Create();
            Content.AddView(Logout);

            SetupReactiveObservables();
        }

        /// <summary>
        /// Rewrites every row label and drop-down entry from the current localized strings,
        /// addressing sub-items by the tags used in Initialize; it assumes Initialize built the
        /// rows, so it cannot run in edit mode.
        /// </summary>
        public void SetLang()
        {
            Home.Text = Core.Screens.TMenu.Home;
            Settings.Text = Core.Screens.TMenu.Settings.Label;
            Settings.ChangeDropDown(MenuItemTag.AddNewEngine, Core.Screens.TMenu.Settings.AddNewEngine);
            Settings.ChangeDropDown(MenuItemTag.ChangePin, Core.Screens.TMenu.Settings.ChangePin);
            Settings.ChangeDropDown(MenuItemTag.Sound, Core.Screens.TMenu.Settings.Sound);
            Settings.ChangeDropDown(MenuItemTag.TermsConds, Core.Screens.TMenu.Settings.TermsConds);
            Settings.ChangeDropDown(MenuItemTag.ChangeUsername, Core.Screens.TMenu.Settings.ChangeUsername);
            Settings.ChangeDropDown(MenuItemTag.ChangeUserData, CORE.TRegister.UserDetail);
            Settings.ChangeDropDown(MenuItemTag.UnitOfMeasure, CORE.THome.UnitOfMeasure);
            Language.Text = Core.Screens.TMenu.Language;
            Manual.Text = Core.Screens.TMenu.Manual.Label;
            Manual.ChangeDropDown(MenuItemTag.MyManuals, Core.Screens.TMenu.Manual.MyManuals);
            Manual.ChangeDropDown(MenuItemTag.RequestManual, Core.Screens.TMenu.Manual.RequestManual);
            News.Text = Core.Screens.TMenu.News;
            Assistance.Text = Core.Screens.TMenu.Assistance.Label;
            Assistance.ChangeDropDown(MenuItemTag.Helpline, Core.Screens.TMenu.Assistance.Helpline);
            Assistance.ChangeDropDown(MenuItemTag.Centers, Core.Screens.TMenu.Assistance.Centers);
            Assistance.ChangeDropDown(MenuItemTag.Order, Core.Screens.TMenu.Assistance.Order);
            Register.Text = Core.Screens.TMenu.RegisterIntervention.Label;
            Register.ChangeDropDown(MenuItemTag.NewItervention, Core.Screens.TMenu.RegisterIntervention.NewIntervention);
            Register.ChangeDropDown(MenuItemTag.ViewIterventions, Core.Screens.TMenu.RegisterIntervention.ViewInterventions);
            Actions.Text = Core.Screens.TMenu.Actions.Label;
            Actions.ChangeDropDown(MenuItemTag.Month, Core.Screens.TMenu.Actions.Month);
            Actions.ChangeDropDown(MenuItemTag.Year, Core.Screens.TMenu.Actions.Year);
            Actions.ChangeDropDown(MenuItemTag.All, Core.Screens.TMenu.Actions.All);
            Reporting.Text = CORE.THome.Reporting;
            Reporting.ChangeDropDown(MenuItemTag.NewReport, CORE.TReport.Title);
            Reporting.ChangeDropDown(MenuItemTag.AllReports, CORE.TReport.AllReports);
            Update.Text = Core.Screens.TMenu.Update;
            Logout.Text = Core.Screens.TMenu.Logout;
        }

        /// <summary>
        /// Looks up the inner ll_content layout that every row is added to.
        /// </summary>
        void InjectViews(View view)
        {
            Content = view.FindViewById<LinearLayout>(Resource.Id.ll_content);
        }
    }
}
