// Stand-in for Android.App dialogs (Mono.Android): Dialog, AlertDialog (+Builder), ProgressDialog.
// Nothing is drawn: a shown dialog is listed in Dialog.Showing (and Dialog.Shown is raised), so a host can
// print its title, message and buttons and press a button with Click(which).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private static readonly List<Dialog> showing = new List<Dialog>();

        /// <summary> Dialogs on screen, oldest first. </summary>
        public static IReadOnlyList<Dialog> Showing { get { lock (showing) { return showing.ToArray(); } } }

        /// <summary> Raised when a dialog is shown. </summary>
        public static event Action<Dialog> Shown;

        public Dialog(Context context) { Context = context; }

        public Context Context { get; }

        public string Title { get; protected set; }

        public View ContentView { get; private set; }

        public bool IsShowing { get; private set; }

        public bool CanceledOnTouchOutside { get; private set; } = true;

        public bool Cancelable { get; private set; } = true;

        public void SetCancelable(bool cancelable) { Cancelable = cancelable; }

        public virtual void SetTitle(string title) { Title = title; }

        public void SetTitle(int titleId) { Title = Context.Resources.GetString(titleId); }

        public void SetCanceledOnTouchOutside(bool cancel) { CanceledOnTouchOutside = cancel; }

        public bool RequestWindowFeature(int featureId) => true;

        public void SetContentView(View view) { ContentView = view; }

        public void SetContentView(int layoutResId) { ContentView = LayoutInflater.From(Context).Inflate(layoutResId, null); }

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById(id) as T;

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            lock (showing) { showing.Add(this); }
            Shown?.Invoke(this);
        }

        public virtual void Dismiss()
        {
            IsShowing = false;
            lock (showing) { showing.Remove(this); }
        }

        /// <summary> Raised by Cancel (Back on a cancelable dialog), before it is dismissed. </summary>
        internal event Action Canceled;

        public void Cancel()
        {
            Canceled?.Invoke();
            Dismiss();
        }

        public void Hide() { Dismiss(); }
    }

    public class AlertDialog : Dialog
    {
        private readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        public AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }

        public int IconId { get; private set; }

        /// <summary> Button texts by DialogButtonType value (Positive -1, Negative -2, Neutral -3). </summary>
        public IDictionary<int, string> Buttons
        {
            get
            {
                var map = new Dictionary<int, string>();
                foreach (var b in buttons) map[b.Key] = b.Value.text;
                return map;
            }
        }

        public void SetMessage(string message) { Message = message; }

        /// <summary> The list shown in the dialog, if any, and what a tap on a row does. </summary>
        public Android.Widget.IListAdapter Adapter { get; private set; }

        private EventHandler<DialogClickEventArgs> itemHandler;

        public void SetAdapter(Android.Widget.IListAdapter adapter, EventHandler<DialogClickEventArgs> handler) { Adapter = adapter; itemHandler = handler; }

        /// <summary> A tap on row `which` of the list: runs the handler and, like Android, dismisses the dialog. </summary>
        public void PickItem(int which)
        {
            itemHandler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public void SetIcon(int iconId) { IconId = iconId; }

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) { SetButton((int)DialogButtonType.Positive, text, handler); }

        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) { SetButton((int)DialogButtonType.Negative, text, handler); }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) { buttons[whichButton] = (text, handler); }

        /// <summary> A tap on a button: runs its handler and, like Android, dismisses the dialog. </summary>
        public void Click(int which)
        {
            if (!buttons.TryGetValue(which, out var b)) throw new ArgumentException("no button " + which);
            b.handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public class Builder
        {
            private readonly AlertDialog dialog;

            public Builder(Context context) { dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }

            public Builder SetTitle(int titleId) { dialog.SetTitle(titleId); return this; }

            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }

            public Builder SetAdapter(Android.Widget.IListAdapter adapter, EventHandler<DialogClickEventArgs> handler) { dialog.SetAdapter(adapter, handler); return this; }

            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }

            public AlertDialog Create() => dialog;

            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public bool Indeterminate { get; set; }

        public ProgressDialogStyle Style { get; private set; }

        public int Max { get; set; } = 100;

        public int Progress { get; set; }

        public void SetProgressStyle(ProgressDialogStyle style) { Style = style; }
    }
}

namespace Android.App
{
    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }
}

namespace Android.Content
{
    public interface IDialogInterface
    {
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }
}
