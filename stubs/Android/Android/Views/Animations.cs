// Stand-in for Android.Views.Animations (Mono.Android): animations are kept on the view, not run.
namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        public int RepeatCount { get; set; }

        public RepeatMode RepeatMode { get; set; }
    }

    public enum RepeatMode { Restart = 1, Reverse = 2 }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha) { }
    }
}
