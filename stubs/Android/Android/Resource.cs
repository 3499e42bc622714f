// Stand-in for Android.Resource (Mono.Android): the framework's own resource ids the app names.
// SimpleListItem1 is a plain text row (ArrayAdapter makes a TextView for it).
namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int StateEnabled = 16842910;
        }

        public sealed class Drawable
        {
            public const int IcDialogAlert = 17301543;
        }

        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
        }
    }
}
