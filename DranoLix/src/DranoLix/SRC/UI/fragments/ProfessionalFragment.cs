/*
 * Shows a title, a status line with a fade-in and a progress bar, and tells the shared state
 * machine when the screen is shown. Status text may be assigned before the view exists; it is
 * stored and applied in OnCreateView. IsInited records that the view was created, so hide and show
 * events are ignored before then.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using tw.icm.com.AndroidOS.UI;
using Android.Provider;
using Android.Views.Animations;

namespace DranoLix.SRC.UI.fragments
{
    public class ProfessionalFragment : Fragment
    {
        /// <summary>
        /// Set in OnCreate to the latest created fragment, so other code can reach StatusText
        /// without holding a reference.
        /// </summary>
        public static ProfessionalFragment Instace;
        private MainActivity mActivity;
        private Context mContext;
        /// <summary>
        /// Set true at the end of OnCreateView and never reset in this class.
        /// </summary>
        public bool IsInited = false;
        private AutoResizeTextView tvTilte;
        private AutoResizeTextView tvStatus;
        /// <summary>
        /// Last assigned status, used to fill tvStatus when the view is created.
        /// </summary>
        private string statusText;
        private ProgressBar pbProgress;
        Animation animation;
        /// <summary>
        /// Fade length in milliseconds: 50*10 gives 500 ms.
        /// </summary>
        long animationDuration = 50*10;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = (MainActivity)Activity;
            mContext = mActivity.ApplicationContext;
            Instace = this;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_professional, container, false);
            tvTilte = view.FindViewById<AutoResizeTextView>(Resource.Id.tvTitle);
            tvStatus = view.FindViewById<AutoResizeTextView>(Resource.Id.tvStatus);
            // Applies any text assigned before the view existed. It is null if nothing was set.
            tvStatus.Text = statusText;
            pbProgress = view.FindViewById<ProgressBar>(Resource.Id.pbProgress);
            // A single instance shared with the StatusText setter, so each replay restarts the
            // same half-second fade from transparent to opaque.
            animation = new AlphaAnimation(0.0f, 1.0f)
            {
                Duration = animationDuration
            };
            tvStatus.StartAnimation(animation);
            IsInited = true;
            return view;
        }

        public string StatusText
        {
            get
            {
                // Returns null until the view is created, even when a value is already stored in
                // statusText.
                if (tvStatus == null) return null;
                return tvStatus.Text;
            }

            // Kept until the view exists, which then shows it. The text is set on the UI thread, so
            // callers may assign it from any thread; each change replays the fade-in.
            set
            {
                statusText = value;
                if (tvStatus == null) return;
                mActivity.RunOnUiThread(()=> {
                    tvStatus.StartAnimation(animation);
                    tvStatus.Text = value;
                });
                
            }
        }
        public override void OnResume()
        {
            // Writes the state machine's current page to the console on every resume.
            Console.WriteLine(StateMachine.UIModel.CurrentPage);
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Console.WriteLine("ProfessionalFragment OnDestroy");
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
            // Show events that arrive before the view was created send no message.
            if (IsInited == false) return;
            if (!hidden)
            {
                // Tells the state machine each time this screen is shown; hiding it sends
                // nothing.
                StateMachine.Instance.SendMessage(StateMachineStatus.SHOW_PROFESSIONAL);
            }
        }

    }
}
