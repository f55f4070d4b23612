// Stand-in of the phone's screen and touch: the user's commands (as the Host reads them, or as a test sends them)
// act on the views the screen shows, and the screen is printed as text: the activity, each view that has an id or
// shows text (type, text and state), list rows indented, then the dialogs on top.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Android
{
    public sealed partial class Phone
    {
        public const string Commands = "screen | type ID TEXT | click ID | longclick ID | press ID | release ID | check ID | row LIST N [ID] | swipe LIST N | scroll LIST [N] | page PAGER N | seek ID N | dialog positive|negative|N|YYYY-MM-DD | back | gps LAT LON [ADDRESS] | photo PATH | wait MS | quit";

        /// <summary>
        /// Does what the user asks (one command line), waits until the app settles and returns the screen,
        /// preceded by "! reason" when the command could not be done. IDs are the names of Resource.Id fields
        /// (or a text the screen shows).
        /// </summary>
        public string Run(string line)
        {
            var words = Regex.Matches(line ?? "", "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
            string problem = null;
            if (words.Length > 0)
            {
                try { problem = Do(words[0].ToLowerInvariant(), words.Skip(1).ToArray(), line); }
                catch (Exception e) { problem = e.Message; }
                Settle();
            }
            var screen = Screen();
            return problem == null ? screen : "! " + problem + "\n" + screen;
        }

        static string Rest(string line, int skip)
        {
            var match = Regex.Match(line, @"^\s*(?:(?:""[^""]*""|\S+)\s+){" + skip + @"}(.*)$");
            var rest = match.Success ? match.Groups[1].Value.Trim() : "";
            return rest.Length > 1 && rest[0] == '"' && rest[rest.Length - 1] == '"' ? rest.Substring(1, rest.Length - 2) : rest;
        }

        string Do(string command, string[] args, string line)
        {
            string Need(int count) => args.Length < count ? throw new ArgumentException($"{command}: missing argument ({Commands})") : null;
            int Number(int index) => int.Parse(args[index], CultureInfo.InvariantCulture);
            if (!Regex.IsMatch(Commands, $@"(^|\| ){Regex.Escape(command)}\b")) return $"unknown command {command} ({Commands})";
            switch (command)
            {
                case "screen": return null;
                case "wait":
                    Need(1);
                    Thread.Sleep(Number(0));
                    return null;
                case "gps":
                    Need(2);
                    Location.SetPosition(double.Parse(args[0], CultureInfo.InvariantCulture), double.Parse(args[1], CultureInfo.InvariantCulture), args.Length > 2 ? Rest(line, 3) : null);
                    return null;
                case "photo":
                    Need(1);
                    var path = Path.GetFullPath(Rest(line, 1));
                    if (!File.Exists(path)) return "no such file: " + path;
                    return Send(() =>
                    {
                        if (pick != null) DeliverPhoto(path); else photos.Enqueue(path);
                        return (string)null;
                    });
            }
            return Send(() => pick != null && command != "back" && command != "screen"
                ? "the gallery is open: `photo PATH` picks a picture, `back` cancels"
                : Act(command, args, Rest(line, 2), Need, Number, Rest(line, 1)));
        }

        string Act(string command, string[] args, string text, Func<int, string> need, Func<int, int> number, string target)
        {
            switch (command)
            {
                case "back":
                    if (pick != null) { DeliverPhoto(null); return null; }
                    if (Dialogs.LastOrDefault() is Dialog dialog) { dialog.OnBackPressed(); return null; }
                    if (Activity == null) return "no app screen";
                    Activity.OnBackPressed();
                    return null;
                case "dialog":
                    need(1);
                    return (Dialogs.LastOrDefault() ?? throw new InvalidOperationException("no dialog is shown")).Answer(args[0].ToLowerInvariant());
            }
            need(1);
            // A tap names a view by its id or by the text it shows, spaces included.
            var view = Find(command is "click" or "check" or "longclick" or "press" or "release" ? target : args[0]);
            switch (command)
            {
                case "click":
                case "check":
                    if (command == "check" && view is not CompoundButton) return args[0] + " is not a check box";
                    return Tap(view, args[0], null);
                case "longclick":
                    for (var v = view; v != null; v = v.Parent as View)
                        if (v.HasLongClickHandlers) return v.Enabled ? Done(v.PerformLongClick()) : args[0] + " is disabled";
                    return args[0] + " does not react to a long click (use press, wait and release)";
                case "press":
                case "release":
                    for (var v = view; v != null; v = v.Parent as View)
                        if (v.HasTouchHandlers)
                            return v.Enabled ? Done(v.DispatchTouch(command == "press" ? MotionEventActions.Down : MotionEventActions.Up)) : args[0] + " is disabled";
                    return args[0] + " does not react to touch";
                case "type":
                    var field = view as TextView ?? Descendants(view).OfType<EditText>().FirstOrDefault() ?? throw new InvalidOperationException(args[0] + " has no text to type into");
                    if (!field.Enabled) return args[0] + " is disabled";
                    if (field.KeyListener == null) return args[0] + " is read-only";
                    field.RequestFocus();
                    field.Text = text;
                    return null;
                case "row":
                case "swipe":
                    need(2);
                    var rows = Rows(view);
                    int index = number(1);
                    if (index < 0 || index >= rows.Count) return $"{args[0]} has no row {index} ({rows.Count} rows)";
                    if (command == "swipe")
                    {
                        var helper = (view as RecyclerView)?.TouchHelper ?? throw new InvalidOperationException(args[0] + " cannot be swiped");
                        // A swipe always reports the Left direction to the callback, whatever
                        // directions that callback allows; Android's ItemTouchHelper reports the
                        // direction the row was actually swiped in.
                        helper.TouchCallback.OnSwiped(((RecyclerView)view).Holders[index], Support.V7.Widget.Helper.ItemTouchHelper.Left);
                        return null;
                    }
                    if (args.Length > 2)
                    {
                        var inside = Shown(rows[index]).FirstOrDefault(v => Matches(v, args[2])) ?? throw new InvalidOperationException($"row {index} of {args[0]} shows no {args[2]}");
                        return Tap(inside, args[2], rows[index]);
                    }
                    return Tap(rows[index], $"row {index}", rows[index]);
                case "scroll":
                    var recycler = view as RecyclerView ?? throw new InvalidOperationException(args[0] + " is not a scrolling list");
                    recycler.ScrollTo(args.Length > 1 ? number(1) : recycler.Holders.Count - 1, 1);
                    return null;
                case "page":
                    need(2);
                    var pager = view as ViewPager ?? (view as TabLayout)?.Pager ?? throw new InvalidOperationException(args[0] + " is not a pager");
                    pager.SetCurrentItem(number(1), true);
                    return null;
                case "seek":
                    need(2);
                    var seekBar = view as SeekBar ?? throw new InvalidOperationException(args[0] + " is not a seek bar");
                    if (!seekBar.Enabled) return args[0] + " is disabled";
                    seekBar.Seek(number(1));
                    return null;
            }
            return null;
        }

        static string Done(bool handled) => null;

        /// <summary>A tap reaches the view or the nearest view around it that reacts (stopping at a row).</summary>
        string Tap(View view, string name, View row)
        {
            for (var v = view; v != null; v = v == row ? null : v.Parent as View)
            {
                // A tap on a disabled view stops here and comes back as a message; on Android a
                // disabled clickable view takes the touch silently and runs no click.
                if (!v.Enabled) return name + " is disabled";
                if (v is CompoundButton box) { box.Toggle(); v.PerformClick(); return null; }
                if (v.HasClickHandlers || v.HasTouchHandlers) { v.PerformClick(); return null; }
            }
            return name + " does not react to a click";
        }

        static List<View> Rows(View list) => list switch
        {
            RecyclerView recycler => recycler.Holders.Select(h => h.ItemView).ToList(),
            ListView listView => ((ViewGroup)listView).Children.ToList(),
            _ => throw new InvalidOperationException("not a list")
        };

        /// <summary>The shown view with that id name (or showing that text), topmost window first.</summary>
        public View Find(string target) => Send(() =>
        {
            var roots = Dialogs.Select(d => (View)d.Content).Reverse().ToList();
            if (Activity != null) roots.Add(Activity.Content);
            var found = roots.SelectMany(Shown).FirstOrDefault(v => Matches(v, target))
                ?? roots.SelectMany(Shown).FirstOrDefault(v => v is TextView t && string.Equals(t.Text.Trim(), target, StringComparison.OrdinalIgnoreCase));
            if (found != null) return found;
            bool exists = roots.SelectMany(Descendants).Any(v => Matches(v, target));
            throw new InvalidOperationException(exists ? target + " is not on the screen now" : "no view " + target + " on the screen");
        });

        public T Find<T>(string target) where T : View => (T)Find(target);

        bool Matches(View view, string name) => view.IdName == name || view.Id != 0 && Resources.Id(name) == view.Id;

        static IEnumerable<View> Descendants(View view)
        {
            yield return view;
            if (view is ViewGroup group)
                foreach (var child in group.Children.ToList())
                    foreach (var v in Descendants(child)) yield return v;
        }

        /// <summary>The views a user can see: hidden views, other pages and closed drawers are left out.</summary>
        static IEnumerable<View> Shown(View view)
        {
            yield return view;
            if (view.Visibility != ViewStates.Visible) yield break;
            IEnumerable<View> children = view switch
            {
                ViewPager pager => pager.CurrentPage != null ? new[] { pager.CurrentPage } : new View[0],
                DrawerLayout drawer => drawer.Children.Where(c => !drawer.IsDrawer(c) || drawer.IsDrawerOpen(c)),
                ViewGroup group => group.Children,
                _ => new View[0]
            };
            foreach (var child in children.ToList())
                foreach (var v in Shown(child)) yield return v;
        }

        // ---- the screen ----

        /// <summary>The screen as text: the top activity's views, then the dialogs over it.</summary>
        public string Screen() => Send(() =>
        {
            var lines = new List<string>();
            if (Activity == null) lines.Add("(no app screen)");
            else
            {
                lines.Add($"== {Activity.GetType().Name} ==");
                if (Hud != null) lines.Add($"[{Hud}]");
                Walk(Activity.Content, 0, lines);
            }
            if (pick != null) lines.Add("(gallery: `photo PATH` picks a picture, `back` cancels)");
            foreach (var dialog in Dialogs)
            {
                lines.Add($"-- {(dialog.Fragment != null ? dialog.Fragment.GetType() : dialog.GetType()).Name} --");
                dialog.Describe(lines);
                Walk(dialog.Content, 0, lines);
            }
            return string.Join("\n", lines);
        });

        void Walk(View view, int depth, List<string> lines)
        {
            var line = Describe(view);
            if (line != null) lines.Add(new string(' ', depth * 2) + line);
            int inner = line != null ? depth + 1 : depth;
            if (view.Visibility != ViewStates.Visible) return;
            switch (view)
            {
                case DrawerLayout drawer:
                    foreach (var child in drawer.Children.ToList())
                        if (drawer.IsDrawer(child) && !drawer.IsDrawerOpen(child)) lines.Add(new string(' ', inner * 2) + $"{Name(child) ?? "-"} {child.GetType().Name} (drawer closed)");
                        else Walk(child, inner, lines);
                    return;
                case ViewPager pager:
                    if (pager.CurrentPage != null) Walk(pager.CurrentPage, inner, lines);
                    return;
                case RecyclerView:
                case ListView:
                    var rows = Rows(view);
                    for (int i = 0; i < rows.Count; i++)
                    {
                        lines.Add(new string(' ', inner * 2) + $"[{i}]");
                        Walk(rows[i], inner + 1, lines);
                    }
                    return;
                case ViewGroup group:
                    foreach (var child in group.Children.ToList()) Walk(child, inner, lines);
                    return;
            }
        }

        string Name(View view) => view.IdName ?? (view.Id != 0 ? Resources.IdName(view.Id) : null);

        static string Quote(string text) => "\"" + text.Replace("\n", "\\n") + "\"";

        string Describe(View view)
        {
            var name = Name(view);
            var text = (view as TextView)?.ShownText;
            var chart = (view as Com.Syncfusion.Charts.SfChart)?.Describe();
            if (name == null && chart == null && string.IsNullOrEmpty(text) && (view as TextView)?.Hint == null && view is not CompoundButton) return null;
            var parts = new List<string> { name ?? "-", view.GetType().Name };
            if (view is TextView textView)
            {
                parts.Add(Quote(text));
                if (textView.Hint != null) parts.Add("hint=" + Quote(textView.Hint));
                if (view is EditText && textView.KeyListener == null) parts.Add("read-only");
            }
            if (view is TextInputLayout input)
            {
                if (input.Hint != null) parts.Add("hint=" + Quote(input.Hint));
                if (!string.IsNullOrEmpty(input.Error)) parts.Add("error=" + Quote(input.Error));
            }
            if (view is CompoundButton box) parts.Add(box.Checked ? "checked" : "unchecked");
            if (view is ProgressBar progress) parts.Add($"progress={progress.Progress}/{progress.Max}");
            if (view is ImageView image && image.Image != null) parts.Add("image=" + image.Image);
            if (view is ViewPager pager && pager.Adapter != null) parts.Add($"page={pager.CurrentItem + 1}/{pager.Adapter.Count}");
            if (view is TabLayout tabs && tabs.Pager?.Adapter is PagerAdapter pages)
                parts.Add("tabs=" + string.Join("|", Enumerable.Range(0, pages.Count).Select(i => (i == tabs.Pager.CurrentItem ? "*" : "") + (pages.GetPageTitleFormatted(i)?.ToString() ?? (i + 1).ToString()))));
            if (view is RecyclerView or ListView) parts.Add($"rows={Rows(view).Count}");
            if (chart != null) parts.Add(chart);
            if (view.Visibility != ViewStates.Visible) parts.Add(view.Visibility.ToString().ToLowerInvariant());
            if (!view.Enabled) parts.Add("disabled");
            if (view.Selected) parts.Add("selected");
            if (view.IsFocused) parts.Add("focused");
            return string.Join(" ", parts);
        }
    }
}
