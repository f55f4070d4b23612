/*
 * Tests single views, dialogs and helpers apart from the app's screens. Each test builds its view
 * inside HostActivity through App.Show on the shared App.Phone, uses phone.Send to act on the UI
 * thread and Run to type or click, then reads the view's properties or the screen text. The views
 * are checked for input length, masking, focus highlighting and font switching. The tests also
 * cover a long-touch effect's thread, a language-dependent dialog and the progress lines logged by
 * a notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using CORE;
using Droid.Dialogs;
using Droid.Helpers;
using Droid.Service;
using Droid.Views;
using Ralrarex.Droid.Utils;
using Xunit;

namespace Droid.Tests
{
    public class ViewTests
    {
        [Fact]
        public void CustomEditTakesTypedTextUpToItsLengthMasksItAndHighlightsWhileFocused()
        {
            var phone = App.Phone;
            CustomEdit edit = null;
            // The lambda runs in the host's OnCreate, which is also where edit is captured.
            App.Show(a => edit = new CustomEdit(a) { Hint = "PIN", KeyboardType = KeyboardType.Password });
            // Set through Send because the view belongs to the UI thread.
            phone.Send(() => edit.SetMaxLength(4));

            // Six digits are typed, but the limit set above keeps only the first four.
            var text = phone.Run("type edit_text 123456");

            Assert.Equal("1234", edit.Text);
            Assert.Contains("text_hint TextView \"PIN\"", text);
            // The password keyboard type shows each kept digit as one bullet character.
            Assert.Contains("edit_text EditText \"\u2022\u2022\u2022\u2022\"", text);
            // While it has focus, the lock image gets a colour filter with this ARGB value and the
            // bar is selected.
            Assert.Equal(0xFF297DDD, (uint)edit.FindViewById<ImageView>(Resource.Id.image_lock).ColorFilter.Value.ToArgb());
            Assert.True(edit.FindViewById(Resource.Id.vBar).Selected);

            // Hiding the text clears the filter, deselects the bar and makes edit_text gone.
            phone.Send(() => edit.TextHidden = true);
            Assert.Null(edit.FindViewById<ImageView>(Resource.Id.image_lock).ColorFilter);
            Assert.False(edit.FindViewById(Resource.Id.vBar).Selected);
            Assert.Equal(ViewStates.Gone, edit.FindViewById(Resource.Id.edit_text).Visibility);
        }

        [Fact]
        public void ALongTouchClicksOnTheUiThreadOnceHeldLongEnough()
        {
            var phone = App.Phone;
            View view = null;
            App.Show(a => view = new View(a));
            int ui = 0, clicked = 0;
            // Records the UI thread's id, to compare with the thread the click runs on.
            phone.Send(() => ui = System.Environment.CurrentManagedThreadId);
            // Zero seconds means the touch needs no hold time before it clicks.
            var effect = new Ralrarex.Droid.Anim.Views.DefaultLongTouchEffect { Seconds = 0 };

            phone.Send(() => effect.OnTouch(view, Ralrarex.Droid.Anim.TState.Pressing, () => clicked = System.Environment.CurrentManagedThreadId));

            Assert.True(phone.WaitFor(() => clicked != 0));
            // The click callback runs on the same managed thread that Send uses, which is the UI
            // thread.
            Assert.Equal(ui, clicked);
        }

        [Fact]
        public void EditTextHelperSwapsTheFontWithTheTextAndSelectsTheLineWhileFocused()
        {
            // The fonts are registered before EditTextHelper.Create so that the helper can apply
            // them.
            FontManager.Add((int)CustomFonts.TstarProRegular, "Fonts/TSTARPRO-Regular.ttf");
            FontManager.Add((int)CustomFonts.TstarProBold, "Fonts/TSTARPRO-Bold.ttf");
            var phone = App.Phone;
            EditText edit = null;
            View line = null;
            EditTextHelper helper = null;
            var focus = new List<bool>();
            App.Show(a =>
            {
                var group = new LinearLayout(a);
                group.AddView(edit = new EditText(a) { Id = Resource.Id.edit_text });
                group.AddView(line = new View(a));
                helper = EditTextHelper.Create(group);
                helper.WhenFocused.Subscribe(focus.Add);
                return group;
            });
            // An empty field shows the regular font.
            Assert.Equal("Fonts/TSTARPRO-Regular.ttf", edit.Typeface.Name);

            phone.Run("type edit_text user@example.com");
            Assert.Equal("user@example.com", helper.Text);
            // Once there is text, the field switches to bold, and typing has given it focus, so
            // the line is selected.
            Assert.Equal("Fonts/TSTARPRO-Bold.ttf", edit.Typeface.Name);
            Assert.True(line.Selected);

            // Typing empty quotes clears the text, and the font returns to regular.
            phone.Run("type edit_text \"\"");
            Assert.Equal("Fonts/TSTARPRO-Regular.ttf", edit.Typeface.Name);

            phone.Send(() => edit.ClearFocus());
            Assert.False(line.Selected);
            // WhenFocused emitted once on gaining focus and once on losing it.
            Assert.Equal(new[] { true, false }, focus);
        }

        [Fact]
        public void InfoDialogShowsTheInstructionsOfTheLanguageAndClosesOnTouch()
        {
            var phone = App.Phone;
            // Set before the dialog is created, so the German instructions image is shown.
            CORE.Storage.Settings.CurrentLanguage = THome.Lang.DE;
            var host = App.Show(a => new FrameLayout(a));

            phone.Send(() => new InfoDialog().Show(host.SupportFragmentManager, "info_dialog"));
            // Lets the fragment transaction finish before the screen is read.
            phone.Settle();
            Assert.Contains("image_content ImageView image=image_instructions_de", phone.Screen());

            var text = phone.Run("click btn_close");
            Assert.DoesNotContain("image_content", text);
        }

        [Fact]
        public void NotifyShowsTheProgressUntilDoneAndThenIgnoresUpdates()
        {
            var phone = App.Phone;
            // Lines logged before this test are skipped below.
            var before = phone.Log.Count;
            var notify = new Notify();

            phone.Send(() =>
            {
                notify.Start();
                notify.Update(40);
                notify.Done();
                notify.Update(80);
            });

            var lines = phone.Log.Skip(before).ToList();
            // Start, the update to 40 and Done each log one line; the update after Done logs
            // nothing.
            Assert.Equal(3, lines.Count);
            Assert.EndsWith("[0/100]", lines[0]);
            Assert.EndsWith("[40/100]", lines[1]);
            Assert.DoesNotContain("/100]", lines[2]);
        }
    }
}
