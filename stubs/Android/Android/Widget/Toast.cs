// Stand-in for Android.Widget.Toast (Mono.Android): a shown toast is recorded in Toast.ShownTexts and
// Toast.Shown is raised, so a host can print it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        private static readonly List<string> shown = new List<string>();

        /// <summary> Texts of the toasts shown so far, oldest first. </summary>
        public static IReadOnlyList<string> ShownTexts { get { lock (shown) { return shown.ToArray(); } } }

        /// <summary> Raised with the text of each toast shown. </summary>
        public static event Action<string> Shown;

        private Toast(Context context, string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
            View = new TextView(context) { Text = text, Visibility = ViewStates.Gone };
        }

        public string Text { get; private set; }

        public ToastLength Duration { get; }

        public View View { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text, duration);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context, context.Resources.GetString(resId), duration);

        public void SetText(string text) { Text = text; }

        public void Show()
        {
            lock (shown) { shown.Add(Text); }
            Shown?.Invoke(Text);
        }

        /// <summary> Hides the toast; a shown toast leaves the screen at once. </summary>
        public void Cancel() { }
    }
}
