// Stand-in for Android.Content.Context / ContextWrapper (Mono.Android). Grown by partial files per area.
namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public virtual Android.OS.Looper MainLooper => Android.OS.Looper.MainLooper;

        public virtual Context ApplicationContext => this;
    }

    public partial class ContextWrapper : Context
    {
    }
}
