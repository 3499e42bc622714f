// Stand-in for Android.Gms.Maps.Model (Xamarin.GooglePlayServices.Maps, not served by the registry here):
// the app's files import it and use none of its members, so it holds one marker.
namespace Android.Gms.Maps.Model { internal static class Imported { } }
