// Stand-in for the Android system's part of a run (what the launcher and the window manager do): reads the
// app's AndroidManifest.xml, starts its launcher activity on a main-thread looper, and lets a user (or a test)
// tap views by id name or text (the top dialog's first), type text, tap list rows, drag seek bars, scroll wheel
// pickers, pick dialog rows and buttons, press back (the top dialog's first) and print the screen. Toasts and dialogs are printed as they appear.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Host
{
    public class HostRunner
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly Thread mainThread;

        /// <summary> Where toasts and dialogs are printed as they appear. </summary>
        public TextWriter Output { get; set; } = Console.Out;

        /// <summary> Starts the main thread and, on it, the manifest's launcher activity. </summary>
        public HostRunner()
        {
            Toast.Shown += text => Output.WriteLine("[toast] " + text);
            Dialog.Shown += dialog => Output.WriteLine("[dialog] " + Describe(dialog));
            var ready = new ManualResetEventSlim();
            mainThread = new Thread(() =>
            {
                Looper.PrepareMainLooper();
                ready.Set();
                Looper.Loop();
            }) { IsBackground = true, Name = "main" };
            mainThread.Start();
            ready.Wait();
            Type launcher = LauncherActivity();
            OnMain(() => Activity.Start(new Intent(Application.Context, launcher)));
        }

        /// <summary> The activity whose intent filter is MAIN/LAUNCHER in the app's manifest. </summary>
        private static Type LauncherActivity()
        {
            XDocument manifest = XDocument.Load(Path.Combine(ResourceTable.BaseDirectory, "Properties", "AndroidManifest.xml"));
            string name = manifest.Descendants("activity")
                .First(a => a.Descendants("category").Any(c => (string)c.Attribute(AndroidNs + "name") == "android.intent.category.LAUNCHER"))
                .Attribute(AndroidNs + "name").Value;
            return typeof(DranoLix.Resource).Assembly.GetType(name, true);
        }

        /// <summary> The activity on screen: the last started one that is not finishing. </summary>
        public Activity Current => Activity.Started.LastOrDefault(a => !a.IsFinishing);

        /// <summary> Runs the action on the main thread and waits for it. </summary>
        public void OnMain(Action action)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            new Handler(Looper.MainLooper).Post(() =>
            {
                try { action(); } catch (Exception e) { error = e; }
                done.Set();
            });
            done.Wait();
            if (error != null) throw new InvalidOperationException(error.Message, error);
        }

        /// <summary> Waits until the condition holds (checked on the main thread), at most timeoutMs. </summary>
        public bool WaitFor(Func<bool> condition, int timeoutMs)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < timeoutMs)
            {
                bool ok = false;
                OnMain(() => ok = condition());
                if (ok) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary> The views a user reaches: the showing dialogs' (top first), then the current activity's. </summary>
        private System.Collections.Generic.IEnumerable<View> Roots()
        {
            foreach (Dialog d in Dialog.Showing.Reverse()) { if (d.ContentView != null) yield return d.ContentView; }
            if (Current?.ContentView != null) yield return Current.ContentView;
        }

        /// <summary> The visible view with this id name, else the first whose text is this, or null. </summary>
        public View Find(string idName)
        {
            int id = ResourceTable.IdOf("id", idName);
            var views = Roots().SelectMany(Visible).ToList();
            return id != 0 ? views.FirstOrDefault(v => v.Id == id) : views.FirstOrDefault(v => (v as TextView)?.Text == idName);
        }

        private static System.Collections.Generic.IEnumerable<View> Visible(View v)
        {
            if (v.Visibility != ViewStates.Visible) yield break;
            yield return v;
            if (v is ViewGroup g)
            {
                for (int i = 0; i < g.ChildCount; i++)
                {
                    foreach (View c in Visible(g.GetChildAt(i))) yield return c;
                }
            }
        }

        public string Tap(string idName)
        {
            string result = null;
            OnMain(() =>
            {
                View v = Find(idName);
                result = v == null ? "no view " + idName : (v.PerformClick() || v is CompoundButton ? "tapped " + idName : "nothing happens on " + idName);
            });
            return result;
        }

        public string Type(string idName, string text)
        {
            string result = null;
            OnMain(() =>
            {
                if (!(Find(idName) is TextView v)) { result = "no text view " + idName; return; }
                v.ChangeFocus(true);
                v.Text = text;
                v.ChangeFocus(false);
                result = "typed into " + idName;
            });
            return result;
        }

        /// <summary> Taps row n of a list (ListView, ExpandableListView, RecyclerView) on the page or in a dialog, or scrolls a wheel picker to item n. </summary>
        public string Row(string idName, int n)
        {
            string result = null;
            OnMain(() =>
            {
                View list = Find(idName);
                if (list is Com.Aigestudio.Wheelpicker.WheelPicker wheel)
                {
                    if (n < 0 || n >= (wheel.Data?.Count ?? 0)) { result = "no item " + n + " in " + idName; return; }
                    wheel.Scroll(n);
                    result = "selected item " + n + " of " + idName;
                    return;
                }
                View row = (list as ViewGroup)?.GetChildAt(n);
                if (row == null) { result = "no row " + n + " in " + idName; return; }
                bool handled = list is AbsListView a ? a.PerformItemClick(row, n, a.Adapter?.GetItemId(n) ?? n) : row.PerformClick();
                result = handled ? "tapped row " + n + " of " + idName : "nothing happens on row " + n + " of " + idName;
            });
            return result;
        }

        /// <summary> Shows a tab button the app hides as shipped, through the app's own UIModel.SetFunctionButtonStatus (for tests and tries). </summary>
        public string Show(string idName)
        {
            string result = null;
            OnMain(() =>
            {
                int id = ResourceTable.IdOf("id", idName);
                if (!(Current?.FindViewById(id) is ImageButton button) || DranoLix.SRC.UIModel.Instance == null) { result = "no button " + idName; return; }
                DranoLix.SRC.UIModel.Instance.SetFunctionButtonStatus(button, ViewStates.Visible);
                result = "shown " + idName;
            });
            return result;
        }

        /// <summary> Drags a seek bar to `progress`, as a user's finger does. </summary>
        public string Seek(string idName, int progress)
        {
            string result = null;
            OnMain(() =>
            {
                if (!(Find(idName) is SeekBar bar)) { result = "no seek bar " + idName; return; }
                bar.Drag(progress);
                result = "moved " + idName + " to " + bar.Progress;
            });
            return result;
        }

        /// <summary> Taps row `row` of the list in the top dialog. </summary>
        public string Pick(int row)
        {
            string result = null;
            OnMain(() =>
            {
                var dialog = Dialog.Showing.LastOrDefault() as AlertDialog;
                if (dialog?.Adapter == null || row < 0 || row >= dialog.Adapter.Count) { result = "no row " + row; return; }
                dialog.PickItem(row);
                result = "picked row " + row;
            });
            return result;
        }

        /// <summary> Presses a button of the top dialog: positive, negative or neutral. </summary>
        public string Press(string button)
        {
            int which = button == "negative" ? -2 : button == "neutral" ? -3 : -1;
            string result = null;
            OnMain(() =>
            {
                var dialog = Dialog.Showing.LastOrDefault() as AlertDialog;
                if (dialog == null || !dialog.Buttons.ContainsKey(which)) { result = "no " + button + " button"; return; }
                dialog.Click(which);
                result = "pressed " + button;
            });
            return result;
        }

        /// <summary> Back, as on a phone: the top dialog is cancelled if it is cancelable (else nothing happens); with no dialog, the activity's back. </summary>
        public void Back()
        {
            OnMain(() =>
            {
                Dialog top = Dialog.Showing.LastOrDefault();
                if (top == null) Current?.OnBackPressed();
                else if (top.Cancelable) top.Cancel();
            });
        }

        /// <summary> The visible views of the current activity, one a line, with their id names and texts, then the dialogs. </summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            OnMain(() =>
            {
                Activity activity = Current;
                sb.AppendLine("== " + (activity == null ? "(no activity)" : activity.GetType().FullName));
                if (activity?.ContentView != null) Print(activity.ContentView, 0, sb);
                foreach (Dialog d in Dialog.Showing)
                {
                    sb.AppendLine("[dialog] " + Describe(d));
                    if (d.ContentView != null) Print(d.ContentView, 1, sb);
                }
            });
            return sb.ToString();
        }

        private static void Print(View v, int depth, StringBuilder sb)
        {
            if (v.Visibility != ViewStates.Visible) return;
            string name = ResourceTable.Lookup(v.Id).name;
            string text = (v as TextView)?.Text ?? (v is Steema.TeeChart.TChart chart ? Points(chart) : null)
                ?? (v is Com.Aigestudio.Wheelpicker.WheelPicker w && w.Data != null ? string.Join(" | ", w.Data.Cast<object>()) : null);
            bool checkedRow = v.Parent is AbsListView list && list.ChoiceMode != ChoiceMode.None && list.IsItemChecked(Enumerable.Range(0, list.ChildCount).First(i => list.GetChildAt(i) == v));
            if (name != null || !string.IsNullOrEmpty(text) || checkedRow)
            {
                sb.Append(new string(' ', depth * 2)).Append(v.GetType().Name);
                if (name != null) sb.Append(" #").Append(name);
                if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text).Append('"');
                if (v is ToggleButton t && !string.IsNullOrEmpty(t.Checked ? t.TextOn : t.TextOff)) sb.Append(" [").Append(t.Checked ? t.TextOn : t.TextOff).Append(']');
                else if (v is CompoundButton c) sb.Append(c.Checked ? " [checked]" : " [unchecked]");
                if (v is SeekBar bar) sb.Append(" [").Append(bar.Progress).Append('/').Append(bar.Max).Append(']');
                if (v is ImageButton && v.Background?.ResourceName != null) sb.Append(" [").Append(v.Background.ResourceName).Append(']');
                if (v is Felipecsl.GifImageViewLibrary.GifImageView gif) sb.Append(gif.IsAnimating ? " [animating]" : " [still]");
                if (v is Com.Aigestudio.Wheelpicker.WheelPicker wheel && wheel.Data?.Count > wheel.SelectedItemPosition) sb.Append(" [selected ").Append(wheel.Data[wheel.SelectedItemPosition]).Append(']');
                if (checkedRow) sb.Append(" [checked]");
                if (!v.Enabled) sb.Append(" [disabled]");
                sb.AppendLine();
                depth++;
            }
            if (v is ViewGroup g)
            {
                for (int i = 0; i < g.ChildCount; i++) Print(g.GetChildAt(i), depth, sb);
            }
        }

        /// <summary> A chart's header and the points (x,y) its lines show. </summary>
        private static string Points(Steema.TeeChart.TChart chart) => chart.Header.Text + string.Concat(chart.Series.OfType<Steema.TeeChart.Styles.Line>()
            .Select(l => " | " + l.Title + ":" + string.Concat(l.XValues.Zip(l.YValues, (x, y) => FormattableString.Invariant($" {x:0.##},{y:0.##}")))));

        private static string Describe(Dialog d)
        {
            var sb = new StringBuilder(d.Title ?? "");
            if (d is AlertDialog a)
            {
                if (!string.IsNullOrEmpty(a.Message)) sb.Append(": ").Append(a.Message);
                if (a.Adapter != null)
                {
                    for (int i = 0; i < a.Adapter.Count; i++) sb.Append(" [row ").Append(i).Append("] ").Append(a.Adapter.GetItem(i));
                }
                foreach (var b in a.Buttons) sb.Append(" (").Append(b.Key == -1 ? "positive" : b.Key == -2 ? "negative" : "neutral").Append(": ").Append(b.Value).Append(')');
            }
            return sb.ToString();
        }
    }
}
