// Stands in for the phone the app runs on: launches the app's MainLauncher activity on the Android stand-in,
// prints the screen shown and acts as the user from typed lines (see Help).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Views;
using Android.Widget;

namespace TorleMex.Device
{
    public class Phone
    {
        public const string Help =
            "commands: tap <view> | type <view> <text> | tick <view> | untick <view> | pick <list or spinner> <item no. or text>\n" +
            "          pick <chart> <series no.> <bar no. or label>\n" +
            "          sign <signature pad> | marker <title> (again: its info window) | back | ok | cancel | screen | help\n" +
            "<view> is an id name (as in the screen print; id:2 for the second view with that id), a view's text or a widget type (Spinner:2).";

        readonly Assembly app;
        int crashesShown;

        /// <param name="dataDirectory">The phone's storage for the app (its Personal folder); a fresh one when null.</param>
        public Phone(string dataDirectory = null)
        {
            app = typeof(com.dallanix.torlemex.logbook.SplashScreen).Assembly;
            DataDirectory = dataDirectory ?? Path.Combine(Path.GetTempPath(), "torlemex-phone-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(DataDirectory);
        }

        public string DataDirectory { get; }

        /// <summary>Starts the app's MainLauncher activity; returns the first screen and the screen the app settles on.</summary>
        public string Launch()
        {
            Environment.SetEnvironmentVariable("HOME", DataDirectory);
            // The app keeps its files in the Personal folder (on Linux $HOME/Documents, which must exist).
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            AndroidHost.DataDirectory = DataDirectory;
            AndroidHost.ResourceRoot = AppContext.BaseDirectory;
            AndroidHost.AppAssembly = app;
            // Each launch is a new run of the app, as in a new process: its Setup is built again.
            MvvmCross.Droid.Platform.MvxAndroidSetup.Reset();
            // Printed in the same UI step as the launch, before the first screen's queued start of the next one runs.
            var first = AndroidHost.Invoke(() => { AndroidHost.LaunchMainLauncher(app); return Print(); });
            AndroidHost.WaitForIdle();
            return first + "\n" + Screen();
        }

        /// <summary>Acts on one typed line and returns the screen after the app has settled.</summary>
        public string Do(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return "";
            var m = Regex.Match(line, @"^(\S+)\s*(.*)$");
            var command = m.Groups[1].Value.ToLowerInvariant();
            var rest = m.Groups[2].Value.Trim();
            string error = null;
            switch (command)
            {
                case "help":
                    return Help;
                case "screen":
                    return Screen();
                case "back":
                    AndroidHost.Back();
                    break;
                case "ok":
                case "cancel":
                    if (!AndroidHost.TapPopup(command == "ok" ? 0 : 1))
                        error = "no open dialog";
                    break;
                default:
                    error = AndroidHost.Invoke(() => Act(command, rest));
                    break;
            }
            AndroidHost.WaitForIdle();
            return (error == null ? "" : "! " + error + "\n") + Screen();
        }

        /// <summary>The current screen, with the pop-ups shown since the last print.</summary>
        public string Screen()
        {
            return AndroidHost.Invoke(() => Print());
        }

        string Act(string command, string rest)
        {
            var root = AndroidHost.CurrentActivity?.Window?.DecorView ?? AndroidHost.CurrentContentView;
            if (root == null)
                return "no screen";
            string name = rest, argument = "";
            if (command == "type" || command == "pick")
            {
                var parts = rest.Split(new[] { ' ' }, 2);
                name = parts[0];
                argument = parts.Length > 1 ? parts[1] : "";
            }
            if (command == "marker")
                return TapMarker(rest);
            var view = Find(root, name);
            if (view == null)
                return "no view " + name;
            switch (command)
            {
                case "tap":
                    if (!view.Enabled)
                        return name + " is disabled";
                    view.PerformClick();
                    return null;
                case "type":
                    if (!(view is EditText edit))
                        return name + " is not a text field";
                    // A real user's typing arrives key by key and adds to what the field already
                    // holds, but this line replaces the field's whole text with the argument in
                    // one step, so "type" always leaves exactly the given text.
                    edit.Text = argument;
                    return null;
                case "tick":
                case "untick":
                    if (!(view is CompoundButton box))
                        return name + " is not a check box";
                    // This sets the check state directly instead of tapping the box, so "tick" on
                    // a box that is already ticked leaves it ticked, where a real tap would toggle
                    // it off.
                    box.Checked = command == "tick";
                    return null;
                case "pick":
                    return Pick(view, argument);
                case "sign":
                    return Sign(view);
                default:
                    return "unknown command " + command + "\n" + Help;
            }
        }

        static string Pick(View view, string argument)
        {
            if (view is Steema.TeeChart.TChart chart)
                return PickBar(chart, argument);
            if (!(view is AdapterView list))
                return "not a list";
            int position = -1;
            if (int.TryParse(argument, out var n))
                position = n;
            else
                for (int i = 0; i < list.Count; i++)
                    if (RowText(list, i).IndexOf(argument, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        position = i;
                        break;
                    }
            if (position < 0 || position >= list.Count)
                return "no item " + argument;
            if (list is AbsSpinner)
                list.SetSelection(position);
            else
                list.PerformItemClick(position);
            return null;
        }

        /// <summary>Taps a bar of a chart: "<series no.> <value no. or label>".</summary>
        static string PickBar(Steema.TeeChart.TChart chart, string argument)
        {
            var parts = argument.Split(new[] { ' ' }, 2);
            if (parts.Length < 2 || !int.TryParse(parts[0], out var series) || series < 0 || series >= chart.Series.Count)
                return "no series " + parts[0];
            var labels = chart.Series[series].Labels;
            int value = int.TryParse(parts[1], out var n) ? n : labels.FindIndex(l => string.Equals(l, parts[1], StringComparison.OrdinalIgnoreCase));
            if (value < 0 || value >= chart.Series[series].Count)
                return "no bar " + parts[1];
            chart.PerformClickSeries(series, value);
            return null;
        }

        static string Sign(View view)
        {
            var pad = view as SignaturePad.SignaturePadView;
            if (pad == null)
                return "not a signature pad";
            // A real signature pad records the path of the user's finger. Here every "sign" adds
            // the same fixed four-point zigzag stroke, so any signature the app saves is always
            // this one shape.
            pad.AddStroke(new System.Drawing.PointF(10, 40), new System.Drawing.PointF(40, 10), new System.Drawing.PointF(70, 40), new System.Drawing.PointF(100, 10));
            return null;
        }

        static string TapMarker(string title)
        {
            var mapView = Walk(AndroidHost.CurrentActivity.Window.DecorView).OfType<Android.Gms.Maps.MapView>().FirstOrDefault();
            var marker = mapView?.Map?.Markers.FirstOrDefault(m => string.Equals(m.Title, title, StringComparison.OrdinalIgnoreCase))
                ?? mapView?.Map?.Markers.FirstOrDefault(m => m.Title != null && m.Title.EndsWith(title, StringComparison.OrdinalIgnoreCase));
            if (marker == null)
                return mapView == null ? "no map" : "no marker " + title;
            // A marker whose info window is open: the tap lands on the window.
            if (marker.IsInfoWindowShown)
                mapView.Map.TapInfoWindow(marker);
            else
                mapView.Map.TapMarker(marker);
            return null;
        }

        static View Find(View root, string name)
        {
            var all = Walk(root).Where(v => v.Visibility != ViewStates.Gone).ToList();
            // "id:n" is the n-th view with that id (rows of a list or a question control repeat ids).
            int nth = 1;
            var m = Regex.Match(name, @"^(.+):(\d+)$");
            if (m.Success)
            {
                name = m.Groups[1].Value;
                nth = int.Parse(m.Groups[2].Value);
            }
            var byId = all.Where(v => string.Equals(IdName(v), name, StringComparison.OrdinalIgnoreCase)).Skip(nth - 1).FirstOrDefault();
            if (byId != null)
                return byId;
            // By widget type ("Spinner:2" is the second spinner), for views without an id.
            var byType = all.Where(v => v.GetType().Name == name).Skip(nth - 1).FirstOrDefault();
            if (byType != null)
                return byType;
            // By text: a label inside a clickable view (an image button's caption) stands for that view.
            var view = all.FirstOrDefault(v => v is TextView t && string.Equals(t.Text, name, StringComparison.OrdinalIgnoreCase));
            for (var v = view; v != null; v = v.Parent as View)
                if (v.Clickable)
                    return v;
            return view;
        }

        static IEnumerable<View> Walk(View view)
        {
            yield return view;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var v in Walk(group.GetChildAt(i)))
                        yield return v;
        }

        static string IdName(View v)
        {
            return v.Id > 0 ? v.IdName : null;
        }

        string Print()
        {
            var sb = new StringBuilder();
            var activity = AndroidHost.CurrentActivity;
            if (activity == null)
                sb.AppendLine("== (no screen)");
            else
            {
                sb.AppendLine("== " + activity.GetType().Name + (activity.Title == null ? "" : " \"" + activity.Title + "\""));
                var root = activity.Window?.DecorView ?? activity.ContentView;
                if (root != null)
                    PrintView(sb, root, 1);
            }
            foreach (var p in AndroidHost.TakeNewPopups())
                sb.AppendLine("  [" + p + "]" + (p.Buttons.Count > 0 ? " (" + string.Join("/", p.Buttons) + ")" : ""));
            foreach (var p in AndroidHost.OpenPopups.Where(p => p.Kind == "Alert" || p.Kind == "Progress"))
                sb.AppendLine("  open: [" + p + "]");
            var crashes = AndroidHost.Crashes;
            for (int i = crashesShown; i < crashes.Count; i++)
                sb.AppendLine("  CRASH: " + crashes[i].GetType().Name + ": " + crashes[i].Message);
            crashesShown = crashes.Count;
            return sb.ToString();
        }

        void PrintView(StringBuilder sb, View v, int depth)
        {
            if (v.Visibility == ViewStates.Gone)
                return;
            var line = new StringBuilder(new string(' ', depth * 2));
            line.Append(v.GetType().Name);
            var id = IdName(v);
            if (id != null)
                line.Append(" #" + id);
            if (v is CompoundButton cb)
                line.Append(cb.Checked ? " [x]" : " [ ]");
            if (v is TextView tv && !string.IsNullOrEmpty(tv.Text))
                line.Append(" \"" + (tv is EditText e && IsPassword(e) ? new string('*', tv.Text.Length) : tv.Text) + "\"");
            if (!v.Enabled)
                line.Append(" (disabled)");
            if (v is Android.Webkit.WebView web)
                line.Append(" " + WebText(web));
            if (v is SignaturePad.SignaturePadView pad)
                line.Append(pad.IsBlank ? " (blank)" : " (signed)");
            if (Picture(v) != null)
                line.Append(" " + Picture(v));
            if (v is Android.Gms.Maps.MapView mapView && mapView.Map != null)
                line.Append(" (markers: " + string.Join(", ", mapView.Map.Markers.Select(k => k.Title?.Substring(k.Title.LastIndexOf('~') + 1))) + ")");
            if (v is Steema.TeeChart.TChart chart)
            {
                sb.AppendLine(line.ToString());
                foreach (var row in chart.Describe().Split('\n').Where(r => r.Length > 0))
                    sb.AppendLine(new string(' ', depth * 2 + 2) + row);
                return;
            }
            if (v is AbsSpinner spinner)
            {
                var selected = spinner.SelectedItemPosition;
                sb.AppendLine(line + (selected >= 0 && selected < spinner.Count ? " \"" + RowText(spinner, selected) + "\"" : "") + " (" + spinner.Count + " items)");
                return;
            }
            if (v is AdapterView list)
            {
                line.Append(" (" + list.Count + " items)");
                sb.AppendLine(line.ToString());
                for (int i = 0; i < list.Count; i++)
                    sb.AppendLine(new string(' ', depth * 2 + 2) + (list is AbsListView l && l.IsItemChecked(i) ? "*" : "") + "[" + i + "] " + RowText(list, i));
                return;
            }
            sb.AppendLine(line.ToString());
            if (v is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    PrintView(sb, group.GetChildAt(i), depth + 1);
        }

        static bool IsPassword(EditText e)
        {
            var type = e.Attributes?.Get("inputType");
            return type != null && type.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        static IEnumerable<string> LeafTexts(View v)
        {
            return Walk(v).Where(t => t.Visibility != ViewStates.Gone).Select(t => t is TextView text ? text.Text : Picture(t)).Where(t => !string.IsNullOrEmpty(t));
        }

        /// <summary>The size of the picture an image view shows, or null.</summary>
        static string Picture(View v)
        {
            var bitmap = ((v as ImageView)?.Drawable as Android.Graphics.Drawables.BitmapDrawable)?.Bitmap;
            return bitmap == null ? null : "(picture " + bitmap.Width + "x" + bitmap.Height + ")";
        }

        /// <summary>The texts of a list row (its item view, else the item).</summary>
        static string RowText(AdapterView list, int position)
        {
            var adapter = list.RawAdapter;
            View row = null;
            try { row = adapter?.GetView(position, null, list); }
            catch (Exception) { }
            var texts = row == null ? new List<string>() : LeafTexts(row).ToList();
            if (texts.Count == 0)
                texts.Add(Java.Lang.Object.Unwrap(list.GetItemAtPosition(position))?.ToString() ?? "");
            return string.Join(" | ", texts);
        }

        static string WebText(Android.Webkit.WebView web)
        {
            if (web.Url == null)
                return "(empty)";
            return string.IsNullOrWhiteSpace(web.Text) ? web.Url : "\"" + Regex.Replace(web.Text, @"\s+", " ").Trim() + "\"";
        }
    }
}
