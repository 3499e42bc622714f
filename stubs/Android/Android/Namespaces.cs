// Stand-in for Mono.Android namespaces the app's files import without using any of their types
// (Android.Hardware, Android.Hardware.Camera2, Android.Locations, Android.Telephony, Android.Provider,
// Android.Support.V4.App, Android.Support.V4.View): each holds one marker so the import resolves.
namespace Android.Hardware { internal static class Imported { } }
namespace Android.Hardware.Camera2 { internal static class Imported { } }
namespace Android.Locations { internal static class Imported { } }
namespace Android.Telephony { internal static class Imported { } }
namespace Android.Provider { internal static class Imported { } }
namespace Android.Support.V4.App { internal static class Imported { } }
namespace Android.Support.V4.View { internal static class Imported { } }
