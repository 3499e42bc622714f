// Stand-in for the Plugin.CurrentActivity and Plugin.Permissions packages (not served by the registry here):
// the app's files import them and use none of their members, so each namespace holds one marker.
namespace Plugin.CurrentActivity { internal static class Imported { } }
namespace Plugin.Permissions { internal static class Imported { } }
