/*
 * Shows a form that either registers a new user or edits the stored user's details, chosen by the
 * boolean FROM_HOME intent extra. In edit mode the PIN section is hidden, the fields are prefilled
 * from UserViewModel.User, and null is sent for both PIN values; otherwise both PIN fields are
 * collected. Saving builds a RegisterDto and passes it to
 * UserViewModel.TryRegisterOrChangeUserData wrapped by AppViewModel.Wrap. On a true result the
 * activity returns Result.Ok and closes. A country list overlay sets the nation shown on the form,
 * and back closes that overlay before leaving the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Utils;
using CORE;
using CORE.ViewModels;
using Droid.Extensions;
using Droid.Helpers;
using Droid.Views;
using Java.Lang;
using System;
using static Android.Text.Method.LinkMovementMethod;
using static Splat.ColorExtensions;

namespace Droid.Activitys
{
    /// <summary>
    /// Orientation and screen-size changes are handled in place, so the activity is not recreated
    /// and values already entered stay in the form.
    /// </summary>
    [Activity(Label = "RegisterActivity", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class RegisterActivity : BaseActivity
    {
        bool orientation_changing = false;
        /// <summary>
        /// A missing extra counts as false, so a plain start opens registration mode.
        /// </summary>
        bool FromHome => Intent.GetBooleanExtra("FROM_HOME", false);

        /// <summary>
        /// Each checkbox starts unchecked. AutoLinkMask 0 turns off automatic link detection, and
        /// the link movement method makes the inserted anchor clickable. The anchor points to the
        /// full privacy URL, while its visible text starts at the first "www": for a URL whose
        /// "www" begins at index 8, the text is the substring from index 8 to the end. The anchor
        /// fills argument {0} of the privacy template, and all four checkboxes use the same link.
        /// </summary>
        private void SetPrivacyData(CheckBox check, string privacy)
        {
            check.Checked = false;
            check.AutoLinkMask = 0;
            check.MovementMethod = Instance;
            check.SetLinkTextColor(Colors.Text.ToNative());
            var url = CORE.Values.GetPrivacy1Link();
            var url_firs_index = url.IndexOf("www", StringComparison.InvariantCulture);
            string result_string = url.Substring(url_firs_index, url.Length - url_firs_index);
            var str = string.Format(privacy, string.Format("<a href='{0}'>{1}</ a > ", url, result_string));
            check.TextFormatted = Extensions.StringExtensions.Formatted(str);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_register);
            InjectViews();
            btnSave.Click += OnSave;
            imgBack.Click += (s, e) => Finish();
            llNation.Click += OnNationLLClick;
            // Picking a country updates the flag and label, then closes the overlay and moves
            // focus to the email field.
            country_view.ItemPicked += () => { SetSelectedNation(); OnNationLLClose(); };
            SetPrivacyData(CheckTerms1, TRegister.Privacy1);
            SetPrivacyData(CheckTerms2, TRegister.Privacy2);
            SetPrivacyData(CheckTerms3, TRegister.Privacy3);
            SetPrivacyData(CheckTerms4, TRegister.Privacy4);
            // The remaining steps apply only in edit mode; the null-conditional reads pass null to
            // the fields when no user is loaded.
            if (!FromHome) return;
            lyPin.Visibility = ViewStates.Gone;
            editCompany.Text = UserViewModel.User?.Company;
            editInstaller.Text = UserViewModel.User?.Installer;
            editEmail.Text = UserViewModel.User?.Email;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // SetLang is skipped while orientation_changing is true; nothing sets it,
            // so here the texts are refreshed on every resume.
            if (orientation_changing) return;
            SetLang();
        }

        private void SetLang()
        {
            // Only the title depends on the mode; every other text is the same in both.
            txtTitle.Text = FromHome ? TRegister.UserDetail : TRegister.Title;
            btnSave.Text = TRegister.Save;
            editCompany.Hint = TRegister.Company;
            editInstaller.Hint = TRegister.Installer;
            editEmail.Hint = TRegister.Email;
            editPin.Hint = TRegister.Pin;
            editConfirmPin.Hint = TRegister.ConfirmPin;
        }

        #region BackPressed

        public override void OnBackPressed()
        {
            // While the country overlay is open, back only closes it and the screen stays.
            if (country_ll.Visibility == ViewStates.Visible)
            {
                country_ll.Visibility = ViewStates.Gone;
                return;
            }
            base.OnBackPressed();
        }
        #endregion
        private void SetSelectedNation()
        {
            imgNation.SetImageResource(country_view.Item.Flag);
            txtNation.Text = country_view.Item.Label;
        }

        private void OnNationLLPressed()
        {
            country_ll.Visibility = ViewStates.Visible;
            // Focus moves to the list so it can be used at once.
            country_view.RequestFocus();
        }

        private void OnNationLLClose()
        {
            country_ll.Visibility = ViewStates.Gone;
            editEmail.RequestFocus();
        }

        private void OnNationLLClick(object sender, EventArgs e)
        {
            OnNationLLPressed();
        }

        /// <summary>
        /// Only CheckTerms1 is read here; the other three checkboxes are not sent. In edit mode
        /// register is false and both PIN values are null.
        /// </summary>
        public async void OnSave(object sender, EventArgs e)
        {
            var data = new CORE.Services.Dto.RegisterDto()
            {
                company_name = editCompany.Text,
                name = editInstaller.Text,
                nation = txtNation.Text,
                email = editEmail.Text,
                pin = FromHome ? null : editPin.Text

            };

            var isOk =
            await
             CORE.ViewModels.AppViewModel.Wrap(
             CORE.ViewModels.UserViewModel.TryRegisterOrChangeUserData(
                                                            data,
                                                            FromHome ? null : editConfirmPin.Text,
                                                            CheckTerms1.Checked,
                                                            register: !FromHome));

            // A false result leaves the form open with its values, so the user can change them and
            // save again.
            if (isOk)
            {
                this.SetResult(Result.Ok);
                Finish();
            }

        }


        #region Injections

#pragma warning disable CS0169, CS0649
        /// <summary>
        /// Filled by InjectViews in OnCreate after SetContentView; before that they are null.
        /// </summary>
        TextView txtTitle;
        ImageView imgBack;
        EditText editCompany;
        EditText editInstaller;
        LinearLayout llNation;
        ImageView imgNation;
        TextView txtNation;
        EditText editEmail;
        EditText editPin;
        EditText editConfirmPin;
        LinearLayout lyPin;
        CheckBox CheckTerms1, CheckTerms2, CheckTerms3, CheckTerms4;
        Button btnSave;

        LinearLayout country_ll;
        CountryView country_view;

#pragma warning restore CS0169, CS0649
        private void InjectViews()
        {

            txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
            imgBack = FindViewById<ImageView>(Resource.Id.imgBack);
            editCompany = FindViewById<EditText>(Resource.Id.editCompany);
            editInstaller = FindViewById<EditText>(Resource.Id.editInstaller);
            llNation = FindViewById<LinearLayout>(Resource.Id.llNation);
            imgNation = FindViewById<ImageView>(Resource.Id.imgNation);
            txtNation = FindViewById<TextView>(Resource.Id.txtNation);
            editEmail = FindViewById<EditText>(Resource.Id.editEmail);
            editPin = FindViewById<EditText>(Resource.Id.editPin);
            editConfirmPin = FindViewById<EditText>(Resource.Id.editConfirmPin);
            lyPin = FindViewById<LinearLayout>(Resource.Id.lyPin);
            CheckTerms1 = FindViewById<CheckBox>(Resource.Id.CheckTerms1);
            CheckTerms2 = FindViewById<CheckBox>(Resource.Id.CheckTerms2);
            CheckTerms3 = FindViewById<CheckBox>(Resource.Id.CheckTerms3);
            CheckTerms4 = FindViewById<CheckBox>(Resource.Id.CheckTerms4);
            btnSave = FindViewById<Button>(Resource.Id.btnSave);


            country_ll = FindViewById<LinearLayout>(Resource.Id.country_ll);
            country_view = FindViewById<CountryView>(Resource.Id.country_view);

            // Each edit text is paired with the image view next to it, found by its own resource
            // id.
            EditTextHelper.Create(editCompany, FindViewById(Resource.Id.imgCompany));
            EditTextHelper.Create(editInstaller, FindViewById(Resource.Id.imgInstaller));
            EditTextHelper.Create(editEmail, FindViewById(Resource.Id.imgEmail));
            EditTextHelper.Create(editPin, FindViewById(Resource.Id.imgPin));
            EditTextHelper.Create(editConfirmPin, FindViewById(Resource.Id.imgConfirm));

            // SetFonts uses the fields found above, so it must run after them.
            SetFonts();
        }

        private void SetFonts()
        {

            txtTitle.Typeface = FontManager.Get(Ralrarex.Droid.Utils.Font.MontserratBold);
            CheckTerms1.Typeface = FontManager.Get(Ralrarex.Droid.Utils.Font.MontserratRegular);
            CheckTerms2.Typeface = FontManager.Get(Ralrarex.Droid.Utils.Font.MontserratRegular);
            CheckTerms3.Typeface = FontManager.Get(Ralrarex.Droid.Utils.Font.MontserratRegular);
            CheckTerms4.Typeface = FontManager.Get(Ralrarex.Droid.Utils.Font.MontserratRegular);
            btnSave.Typeface = FontManager.Get(Ralrarex.Droid.Utils.Font.MontserratBold);
        }

        #endregion

    }

}
