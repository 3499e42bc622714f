/*
 * Shows the home screen: vehicle text fields, a customer logo and an embedded YouTube player.
 * OnCreate picks the video id to play, and OnCreateView inflates the layout and starts the
 * player's asynchronous initialization with the MyYouTube callback. That callback stores the
 * player on the static Instance so SetYoutubeVideo can use it later. When the fragment becomes
 * visible and the brand field is empty, it asks the BLE link for the VIN.
 */
using CommonLib.CaldaRel.Utilities;
using System;
using Android.App;
using Android.OS;
using Android.Views;
using DranoLix.SRC;
using Android.Widget;
using Java.Lang;
using Android.Content;
using Android.Runtime;
using SyviTec.Communication.BLE;
using Android.Content.PM;
using ZalteVio.SyviTec.Utils;
using Com.Google.Android.Youtube.Player;
using Java.IO;
using Android.Graphics;
using Android.Util;
using CaldaRel.Data;

namespace DranoLix
{
    public class HomeFragment : Fragment
    {
        View view;
        /// <summary>
        /// Video id cued when the player first initializes. It is static, so OnCreate overwrites it
        /// for every instance.
        /// </summary>
        protected static string mDefaultYouTubeVideoId = "70O576_rxF4";
        protected static string mDefaultYouTubeUrl = null;

        public TextView tvBrand;
        TextView tvModel;
        public TextView tvVehicleName;
        public TextView tvVIN;

        Activity mActivity;
        static Context mContext;
        /// <summary>
        /// Set in OnCreate. The nested YouTube callback reaches the fragment through this static
        /// field, so it always refers to the most recently created HomeFragment.
        /// </summary>
        static HomeFragment Instance;

        private static readonly int RECOVERY_REQUEST = 1;

        public static readonly string YOUTUBE_API_KEY = "YOUR_YOUTUBE_API_KEY";
        public UIUpdateHandler UpdateTimerValue;
        /// <summary>
        /// False from OnCreate until OnCreateView has inflated the layout and started the player.
        /// Exposed through IsInited.
        /// </summary>
        bool isInited;

        private static MyPlayerStateChangeListener playerStateChangeListener;
        private static MyPlaybackEventListener playbackEventListener;
        private IYouTubePlayer player;
        private MyYouTube mYouTube;

        /// <summary>
        /// Initialization callback passed to YouTubePlayerFragment.Initialize. Its constructor
        /// creates the shared static listeners, so they exist before OnInitializationSuccess
        /// attaches them.
        /// </summary>
        private class MyYouTube : Java.Lang.Object, IYouTubePlayerOnInitializedListener
        {
            public MyYouTube()
            {
                playerStateChangeListener = new MyPlayerStateChangeListener();
                playbackEventListener = new MyPlaybackEventListener();
            }

            public void OnInitializationFailure(IYouTubePlayerProvider provider, YouTubeInitializationResult errorReason)
            {
            }

            /// <summary>
            /// Keeps the player on Instance for later SetYoutubeVideo calls. A restored player
            /// keeps its current video; otherwise the chosen id is cued, which loads it without
            /// starting playback.
            /// </summary>
            public void OnInitializationSuccess(IYouTubePlayerProvider provider, IYouTubePlayer youTubePlayer, bool wasRestored)
            {
                Instance.player = youTubePlayer;

                Instance.player.SetPlayerStateChangeListener(playerStateChangeListener);
                Instance.player.SetPlaybackEventListener(playbackEventListener);

                /** Start buffering **/
                if (!wasRestored)
                {
                    youTubePlayer.CueVideo(mDefaultYouTubeVideoId);
                }
            }
        }

        /// <summary>
        /// Attached to the player in OnInitializationSuccess. Every callback is empty, so playback
        /// events cause no action here.
        /// </summary>
        private class MyPlaybackEventListener : Java.Lang.Object, IYouTubePlayerPlaybackEventListener
        {
            public void OnBuffering(bool b)
            {
            }

            public void OnPaused()
            {
            }

            public void OnPlaying()
            {
            }

            public void OnSeekTo(int i)
            {
            }

            public void OnStopped()
            {
            }
        }
        /// <summary>
        /// Attached to the player alongside the playback listener. All of its state callbacks are
        /// empty.
        /// </summary>
        private class MyPlayerStateChangeListener : Java.Lang.Object, IYouTubePlayerPlayerStateChangeListener
        {
            public void OnAdStarted()
            {
            }

            public void OnError(YouTubePlayerErrorReason p0)
            {
            }

            public void OnLoaded(string p0)
            {
            }

            public void OnLoading()
            {
            }

            public void OnVideoEnded()
            {
            }
            public void OnVideoStarted()
            {
            }
        }

        public delegate void UIUpdateHandler();

        private ImageView ivLogo;
        public MagicFileChooser magicFileChooser;

        public bool IsInited
        {
            get { return isInited; }
        }

        /// <summary>
        /// Picks the video id in a fixed order, and the last non-null source wins: customer
        /// manager, then the id extracted from the external URI, then the external id. For example,
        /// when both the URI and ExternalYoutubeVideoId are set, ExternalYoutubeVideoId is used.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            isInited = false;
            mActivity = Activity;
            // Application context is kept static so the static ShowMessage can show toasts.
            mContext = (Activity as Context).ApplicationContext;
            Instance = this;

            mYouTube = new MyYouTube();

            // Must exist before InitView, because the logo is drawn through this manager.
            resourcesManager = new ImageManager(mActivity);

            IcmCustomerManager customerMgr = DataModel.CustomerManager;

            if(customerMgr != null)
            {
                mDefaultYouTubeVideoId = customerMgr.YoutubeVideoId;
            }

            if(DataModel.ExternalYoutubeVideoUri !=null)
            {
                string youtubeVideoId = DataModel.ExtractYoutubeVideoIdFromUri(DataModel.ExternalYoutubeVideoUri);
                if (youtubeVideoId != null)
                {
                    mDefaultYouTubeVideoId = youtubeVideoId;
                }
            }
            if(DataModel.ExternalYoutubeVideoId != null)
            {
                mDefaultYouTubeVideoId = DataModel.ExternalYoutubeVideoId;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            InitView(inflater, container);
            isInited = true;
            return view;
        }

        /// <summary>
        /// Inflates with attachToRoot false because the returned view is attached by the fragment
        /// manager. The logo is set only when both a customer manager and the logo view exist. The
        /// player fragment is found in the child fragment manager, and its result arrives in
        /// mYouTube.
        /// </summary>
        void InitView(LayoutInflater inflater, ViewGroup container)
        {
            view = inflater.Inflate(Resource.Layout.fg_home, container, false);
            tvBrand = view.FindViewById<TextView>(Resource.Id.tv_brand);
            tvVehicleName = view.FindViewById<TextView>(Resource.Id.tv_vehicle_name);
            tvVIN = view.FindViewById<TextView>(Resource.Id.tv_vin);
            ivLogo = view.FindViewById<ImageView>(Resource.Id.ivLogo);

            IcmCustomerManager customerMgr = DataModel.CustomerManager;
            if (customerMgr != null && ivLogo != null)
            {
                SetLogoByInnerImage(customerMgr.LogoImageName);
            }

            // Placeholder text shown until vehicle data is written into these fields.
            tvBrand.Text = "EMPTY";

            if(tvModel != null)
            {
                tvModel.Text = "EMPTY";
            }
            tvVehicleName.Text = "EMPTY";
            tvVIN.Text = "EMPTY";

            var youTubePlayerFragment = ChildFragmentManager.FindFragmentById<YouTubePlayerFragment>(Resource.Id.youtube_player);

            youTubePlayerFragment.Initialize(YOUTUBE_API_KEY, mYouTube);
        }

        public void SetLogoByInnerImage(string logoNameInResource)
        {
            SetBitmapByDrawableID(logoNameInResource);
        }

        /// <summary>
        /// Decodes the file into a bitmap. If decoding yields null, for example because the file is
        /// missing or unreadable, nothing changes. The bitmap is set on the UI thread so callers
        /// can run on any thread.
        /// </summary>
        public void SetLogoByExternalImage(string logoPngFile)
        {
            File imgFile = new Java.IO.File(logoPngFile);
            var myBitmap = BitmapFactory.DecodeFile(imgFile.AbsolutePath);

            if(myBitmap != null)
            {
                if(ivLogo != null)
                {
                    mActivity.RunOnUiThread(() =>
                    {
                        ivLogo.SetImageBitmap(myBitmap);
                    });
                }
            }
        }

        /// <summary>
        /// Requests the VIN only when the fragment is shown, BLE is connected, and the brand text
        /// is exactly empty. InitView writes "EMPTY", so this runs only after something has cleared
        /// the field. The VIN command is set before the queue mode switches to COMMUNICATION_INFO.
        /// </summary>
        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
            Android.Util.Log.Debug("HomeFragment", "---------onHiddenChanged");
            if (!hidden && StateMachine.BLEComModel.IsConnected && tvBrand.Text.Equals(""))
            {
                StateMachine.BLEComModel.SettingCmd(VdiCommand.GetVINCmd);
                StateMachine.BLEComModel.SetMessageQueue(CommMode.COMMUNICATION_INFO);
            }
        }

        /// <summary>
        /// Uses the static Instance's player. Calls made before initialization succeeds are
        /// ignored.
        /// </summary>
        public void SetYoutubeVideo(string videoId)
        {
            if (Instance.player == null)
                return;

            Instance.player.CueVideo(videoId);

        }
        static void ShowMessage(string message)
        {
            Toast.MakeText(mContext, message, ToastLength.Long).Show();
        }

        private ImageManager resourcesManager;

        /// <summary>
        /// The null-conditional call makes this a no-op before OnCreate has created the manager.
        /// </summary>
        public void SetBitmapByDrawableID(string resName)
        {
            resourcesManager?.SetBitmapByDrawableID(ivLogo, resName);
        }

    }
}
