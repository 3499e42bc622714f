// Stand-in for the YouTube Android Player API binding (Com.Google.Android.Youtube.Player), which no registry
// serves: nothing is played; the player remembers the cued video, and initialization reports success on the
// main looper as the real service does.
using Android.OS;

namespace Com.Google.Android.Youtube.Player
{
    public interface IYouTubePlayerProvider { }

    public interface IYouTubePlayerOnInitializedListener
    {
        void OnInitializationSuccess(IYouTubePlayerProvider provider, IYouTubePlayer player, bool wasRestored);

        void OnInitializationFailure(IYouTubePlayerProvider provider, YouTubeInitializationResult errorReason);
    }

    public interface IYouTubePlayerPlaybackEventListener
    {
        void OnBuffering(bool isBuffering);

        void OnPaused();

        void OnPlaying();

        void OnSeekTo(int newPositionMillis);

        void OnStopped();
    }

    public interface IYouTubePlayerPlayerStateChangeListener
    {
        void OnAdStarted();

        void OnError(YouTubePlayerErrorReason reason);

        void OnLoaded(string videoId);

        void OnLoading();

        void OnVideoEnded();

        void OnVideoStarted();
    }

    public interface IYouTubePlayer
    {
        void CueVideo(string videoId);

        void SetPlayerStateChangeListener(IYouTubePlayerPlayerStateChangeListener listener);

        void SetPlaybackEventListener(IYouTubePlayerPlaybackEventListener listener);
    }

    public enum YouTubeInitializationResult { Success, InternalError, ServiceMissing }

    public enum YouTubePlayerErrorReason { InternalError, NotPlayable, NetworkError }

    public class YouTubePlayerFragment : global::Android.App.Fragment, IYouTubePlayerProvider
    {
        private class Player : Java.Lang.Object, IYouTubePlayer
        {
            private IYouTubePlayerPlayerStateChangeListener stateListener;

            public string CuedVideoId { get; private set; }

            public void CueVideo(string videoId)
            {
                CuedVideoId = videoId;
                stateListener?.OnLoading();
                stateListener?.OnLoaded(videoId);
            }

            public void SetPlayerStateChangeListener(IYouTubePlayerPlayerStateChangeListener listener) { stateListener = listener; }

            /// <summary>
            /// The listener is dropped here, so OnPlaying, OnPaused and the other playback
            /// callbacks never arrive, unlike the real player.
            /// </summary>
            public void SetPlaybackEventListener(IYouTubePlayerPlaybackEventListener listener) { }
        }

        /// <summary> The video last cued, for a host to print; null before. </summary>
        public string CuedVideoId => player?.CuedVideoId;

        private Player player;

        public void Initialize(string developerKey, IYouTubePlayerOnInitializedListener listener)
        {
            // The developer key is ignored and success is always reported with wasRestored false,
            // whereas the real service can report a failure such as ServiceMissing.
            new Handler(Looper.MainLooper).Post(() => listener.OnInitializationSuccess(this, player = new Player(), false));
        }
    }
}
