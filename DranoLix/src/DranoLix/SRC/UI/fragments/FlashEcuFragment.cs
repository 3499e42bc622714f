/*
 * Shows an animated GIF from the app's assets, with buttons to load, play and stop it and a tap on
 * the image that toggles it. The GIF file is read once per view creation into a byte array. That
 * array is handed to the GIF view only by the Load button; the Play and Stop buttons, the tap
 * handler and the lifecycle callbacks only start or stop whatever the view already holds. OnCreate
 * must run first, since it sets the activity used to open the asset.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Felipecsl.GifImageViewLibrary;
using tw.icm.com.AndroidOS.UI;

namespace DranoLix.SRC.UI.fragments
{
    public class FlashEcuFragment : Fragment
    {
        public UIUpdateHandler UpdateTimerValue;
        private MainActivity mActivity;
        private Context mContext;
        private AutoFitButton btnStartEcuFlash;
        private AutoFitButton btnLoadGif;
        private AutoFitButton btnPlayGif;
        private AutoFitButton btnStopGif;
        /// <summary>
        /// Set to the most recently created fragment in OnCreate, giving other code a static handle
        /// to it.
        /// </summary>
        public static FlashEcuFragment Instance;
        GifImageView gifImageView;
        byte[] GifDatas;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mContext = MainActivity.Instance;
            mActivity = (MainActivity)Activity;
            Instance = this;
        }


        /// <summary>
        /// Copies the reader's base stream into memory and returns the whole content as a new
        /// array. Disposing the reader also disposes the stream passed in, so callers must not use
        /// it afterwards.
        /// </summary>
        protected byte[] StreamToBytes(Stream stream)
        {
            byte[] bytes = null;
            using (var sr = new StreamReader(stream))
            using (var ms = new MemoryStream())
            {
                sr.BaseStream.CopyTo(ms);
                bytes = ms.ToArray();
            }
            return bytes;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_flash_ecu, container, false);
            btnStartEcuFlash = view.FindViewById<AutoFitButton>(Resource.Id.btnStartEcuFlash);
            btnStartEcuFlash.Click += BtnStartEcuFlash_Click;
            gifImageView = view.FindViewById<GifImageView>(Resource.Id.gif_imageview);
            btnLoadGif = view.FindViewById<AutoFitButton>(Resource.Id.btnLoadGif);
            btnPlayGif = view.FindViewById<AutoFitButton>(Resource.Id.btnPlayGif);
            btnStopGif = view.FindViewById<AutoFitButton>(Resource.Id.btnStopGif);
            // mActivity is assigned in OnCreate, which Android runs before OnCreateView. The asset
            // stream is closed inside StreamToBytes, and the file is read again each time the view
            // is recreated.
            var gif = mActivity.Assets.Open("Gif/007_compressed.gif");
            GifDatas = StreamToBytes(gif);

            btnLoadGif.Click += async (sender, e) =>
            {
                try
                {
                    // Only this handler passes bytes to the view. Play and the tap toggle act on
                    // whatever the view was last given.
                    if(GifDatas!= null)
                        gifImageView?.SetBytes(GifDatas);

                    gifImageView?.StartAnimation();
                }
                catch (System.Exception ex)
                {

                }


            };
            btnPlayGif.Click += BtnPlayGif_Click;
            btnStopGif.Click += BtnStopGif_Click;

            gifImageView.Click += GifImageView_Click;
            return view;
        }

        /// <summary>
        /// Uses the view's own IsAnimating flag: a running animation is stopped, and any other
        /// state starts it.
        /// </summary>
        private void GifImageView_Click(object sender, EventArgs e)
        {
            if(gifImageView.IsAnimating)
            {
                gifImageView.StopAnimation();
            }
            else
            {
                gifImageView.StartAnimation();
            }
        }

        private void BtnStopGif_Click(object sender, EventArgs e)
        {
            gifImageView?.StopAnimation();
        }

        private void BtnPlayGif_Click(object sender, EventArgs e)
        {
            gifImageView?.StartAnimation();
        }

        private void BtnStartEcuFlash_Click(object sender, EventArgs e)
        {
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnStop()
        {
            base.OnStop();
            // Stops the animation when the fragment is no longer visible. Nothing in this class
            // restarts it when the fragment comes back.
            gifImageView?.StopAnimation();
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
            // Follows show and hide of the fragment. Showing restarts the animation even if a
            // button had stopped it before the fragment was hidden.
            if(hidden)
            {
                gifImageView?.StopAnimation();
            }
            else
            {
                gifImageView?.StartAnimation();
            }
        }

        public delegate void UIUpdateHandler();
    }
}
