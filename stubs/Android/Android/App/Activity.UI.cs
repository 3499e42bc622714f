// Stand-in for the UI side of Android.App.Activity (Mono.Android): content view, FindViewById, its
// FragmentManager, starting an activity (created and taken through OnCreate/OnStart/OnResume on the main
// looper, as the system does); also Application and ActionBar.LayoutParams.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public partial class Activity
    {
        private static readonly List<Activity> started = new List<Activity>();
        private FragmentManager fragmentManager;

        /// <summary> Raised on the main thread once a started activity is resumed. </summary>
        public static event Action<Activity> Resumed;

        /// <summary> Activities started so far, oldest first. </summary>
        public static IReadOnlyList<Activity> Started { get { lock (started) { return started.ToArray(); } } }

        public Intent Intent { get; set; }

        public View ContentView { get; private set; }

        public View CurrentFocus => ContentView;

        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this, () => ContentView);

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void SetContentView(int layoutResID) { ContentView = LayoutInflater.Inflate(layoutResID, null); }

        public void SetContentView(View view) { ContentView = view; }

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById(id) as T;

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        /// <summary> Creates the intent's activity and runs it up to resumed on the main looper. </summary>
        public static void Start(Intent intent)
        {
            if (intent.ComponentType == null) throw new ActivityNotFoundException("No Activity found to handle " + intent.Action + " " + intent.Data);
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            activity.Intent = intent;
            new Handler(Looper.MainLooper).Post(() =>
            {
                lock (started) { started.Add(activity); }
                activity.OnCreate(null);
                activity.OnStart();
                activity.OnResume();
                Resumed?.Invoke(activity);
            });
        }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    public class ActionBar : Java.Lang.Object
    {
        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Views
{
    public enum WindowFeatures { NoTitle = 1 }
}
