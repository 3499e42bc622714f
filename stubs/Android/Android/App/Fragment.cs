// Stand-in for Android.App.Fragment, FragmentManager, FragmentTransaction and DialogFragment (Mono.Android).
// A transaction is queued on the main looper at Commit, as on Android; running it adds the fragment's view
// (from OnCreateView) to the container found by id in the activity, and hides/shows/removes fragments,
// calling their lifecycle methods in Android's order.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }

        public Context Context => Activity;

        public View View { get; internal set; }

        public string Tag { get; internal set; }

        public int Id { get; internal set; }

        public Bundle Arguments { get; set; }

        public bool IsAdded { get; internal set; }

        public bool IsHidden { get; internal set; }

        public Resources Resources => (Activity ?? throw new InvalidOperationException("Fragment " + this + " not attached to Activity")).Resources;

        public FragmentManager FragmentManager => Activity?.FragmentManager;

        private FragmentManager childManager;

        /// <summary> Manages the fragments inside this fragment's view (the one its OnCreateView inflated, while that runs). </summary>
        public FragmentManager ChildFragmentManager => childManager ??= new FragmentManager(Activity, () => View ?? inflatedView);

        [ThreadStatic] internal static Fragment creatingView;
        private View inflatedView;

        /// <summary> The first view inflated while a fragment's OnCreateView runs is that fragment's. </summary>
        internal static void Inflated(View view)
        {
            if (creatingView != null && creatingView.inflatedView == null) creatingView.inflatedView = view;
        }

        public Fragment TargetFragment { get; private set; }

        public int TargetRequestCode { get; private set; }

        public void SetTargetFragment(Fragment fragment, int requestCode) { TargetFragment = fragment; TargetRequestCode = requestCode; }

        public string GetString(int resId) => Resources.GetString(resId);

        public void StartActivity(Intent intent) { Activity.StartActivity(intent); }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnStart() { }

        public virtual void OnResume() { }

        public virtual void OnPause() { }

        public virtual void OnStop() { }

        public virtual void OnDestroyView() { }

        public virtual void OnDestroy() { }

        public virtual void OnDetach() { }

        public virtual void OnHiddenChanged(bool hidden) { }
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public void Show(FragmentManager manager, string tag)
        {
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public void Dismiss()
        {
            FragmentManager?.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }

        /// <summary> A dialog fragment's view goes into its own dialog window. </summary>
        internal void Attach(Activity activity)
        {
            // The dialog is always a plain Dialog made here. Android builds it through
            // OnCreateDialog, which a subclass can override, and this stub has no such hook.
            Dialog = new Dialog(activity);
            // As on Android, a cancelled dialog (Back) dismisses its fragment.
            Dialog.Canceled += Dismiss;
        }

        internal void ShowDialog()
        {
            if (View != null) Dialog.SetContentView(View);
            Dialog.Show();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity activity;
        private readonly Func<View> root;
        private readonly List<Fragment> added = new List<Fragment>();

        internal FragmentManager(Activity activity, Func<View> root) { this.activity = activity; this.root = root; }

        public IList<Fragment> Fragments => added.ToList();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary> An added fragment in that container, else the layout's &lt;fragment&gt; of that id (added now). </summary>
        public Fragment FindFragmentById(int id)
        {
            Fragment f = added.LastOrDefault(x => x.Id == id);
            // A layout's fragment element is created with its holder but added only here, on first
            // lookup. Android adds it while the layout is inflated.
            if (f == null && root()?.FindViewById(id) is FragmentHolder holder && holder.Fragment != null)
            {
                f = holder.Fragment;
                if (!f.IsAdded) Add(id, f, null);
            }
            return f;
        }

        public T FindFragmentById<T>(int id) where T : Fragment => FindFragmentById(id) as T;

        internal void Add(int containerId, Fragment f, string tag)
        {
            if (f.IsAdded) throw new InvalidOperationException("Fragment already added: " + f);
            f.Activity = activity;
            f.Id = containerId;
            f.Tag = tag;
            f.IsAdded = true;
            added.Add(f);
            (f as DialogFragment)?.Attach(activity);
            // Passes the fragment's Arguments as the saved state. Android hands OnCreate the saved
            // instance state, which is null for a new fragment.
            f.OnCreate(f.Arguments);
            ViewGroup container = containerId == 0 ? null : root()?.FindViewById(containerId) as ViewGroup
                ?? throw new ArgumentException("No view found for id 0x" + containerId.ToString("x") + " for fragment " + f);
            Fragment outer = Fragment.creatingView;
            Fragment.creatingView = f;
            View view;
            try { view = f.OnCreateView(LayoutInflater.From(activity), container, null); }
            finally { Fragment.creatingView = outer; }
            f.View = view;
            if (view != null) container?.AddView(view);
            if (f.IsHidden && view != null) view.Visibility = ViewStates.Gone;
            (f as DialogFragment)?.ShowDialog();
            // Android also calls OnViewCreated and OnActivityCreated between view creation and
            // OnStart. This stub goes straight to OnStart.
            f.OnStart();
            f.OnResume();
        }

        internal void Remove(Fragment f)
        {
            if (!added.Remove(f)) return;
            f.OnPause();
            f.OnStop();
            (f as DialogFragment)?.Dialog?.Dismiss();
            f.OnDestroyView();
            f.View?.Parent?.RemoveView(f.View);
            f.View = null;
            f.OnDestroy();
            f.OnDetach();
            f.IsAdded = false;
            f.Activity = null;
        }

        internal void SetHidden(Fragment f, bool hidden)
        {
            if (f.IsHidden == hidden) return;
            f.IsHidden = hidden;
            if (f.View != null) f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            if (f.IsAdded) f.OnHiddenChanged(hidden);
        }

        /// <summary> Pauses, stops and destroys the added fragments when the activity goes. </summary>
        internal void DispatchDestroy()
        {
            foreach (Fragment f in added.ToList()) Remove(f);
        }
    }

    /// <summary> Where a layout's &lt;fragment android:name="..."&gt; sits; the fragment is made from its class name. </summary>
    internal class FragmentHolder : FrameLayout
    {
        public FragmentHolder(Context context, string className) : base(context)
        {
            Type type = LayoutInflater.FindType(t => typeof(Fragment).IsAssignableFrom(t) && string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase));
            Fragment = type == null ? null : (Fragment)Activator.CreateInstance(type);
        }

        public Fragment Fragment { get; }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<Action> ops = new List<Action>();
        private bool committed;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            ops.Add(() => manager.Add(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

        public FragmentTransaction Remove(Fragment fragment)
        {
            ops.Add(() => manager.Remove(fragment));
            return this;
        }

        public FragmentTransaction Hide(Fragment fragment)
        {
            ops.Add(() => manager.SetHidden(fragment, true));
            return this;
        }

        public FragmentTransaction Show(Fragment fragment)
        {
            ops.Add(() => manager.SetHidden(fragment, false));
            return this;
        }

        public int Commit()
        {
            // There is no check for saved state, so CommitAllowingStateLoss behaves the same as
            // Commit. Android's Commit throws once the activity has saved its state.
            if (committed) throw new InvalidOperationException("commit already called");
            committed = true;
            new Handler(Looper.MainLooper).Post(() => { foreach (Action op in ops) op(); });
            // Always 0. Android returns a negative number when the transaction was not added to
            // the back stack.
            return 0;
        }

        public int CommitAllowingStateLoss() => Commit();
    }
}
