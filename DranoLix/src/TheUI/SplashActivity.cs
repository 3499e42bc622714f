/*
 * Plays a raw-resource video as a splash screen, then on resume starts a task that waits 8
 * seconds, finishes this activity and opens MainActivity. NoHistory keeps it out of the back
 * stack. The listed configuration changes are handled by the activity itself, so a rotation or
 * locale change does not recreate it and restart the video.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;

namespace TheUI
{
    [Activity(Theme = "@style/Theme.Splash", NoHistory = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Locale | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SplashActivity : Activity
    {
        VideoView videoView;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // 移除 Activity 標題
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            // 設置 Activity 視圖層
            this.SetContentView(Resource.Layout.layout_splash_video);

            videoView = FindViewById<VideoView>(Resource.Id.mVideoView);

            // The android.resource URI names the package and the numeric raw resource id, which is
            // the form VideoView accepts for bundled media.
            Android.Net.Uri uri = Android.Net.Uri.Parse("android.resource://" + this.PackageName + "/" + Resource.Raw.IPE_LOGO);

            videoView.SetVideoURI(uri);
            videoView.Start();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Task startupWork = new Task(() =>
            {
                SimulateStartup();
            });
            startupWork.Start();
        }
        async void SimulateStartup()
        {
            await Task.Delay(8000); // Simulate a bit of startup work.
            Finish();
            StartActivity(new Intent(Application.Context, typeof(DranoLix.MainActivity)));
        }
    }
}
