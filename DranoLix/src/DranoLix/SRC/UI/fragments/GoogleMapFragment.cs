using Android.App;
using Android.OS;
using Android.Views;

namespace DranoLix.SRC.UI.fragments
{
    /// <summary>
    /// Map tab. The map view itself comes from the Google Maps binding; this page only hosts its
    /// layout.
    /// </summary>
    public class GoogleMapFragment : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_google_map, container, false);
        }
    }
}
