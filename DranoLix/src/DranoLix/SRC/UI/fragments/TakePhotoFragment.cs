using Android.App;
using Android.OS;
using Android.Views;

namespace DranoLix.SRC.UI.fragments
{
    /// <summary>
    /// Page opened by the flash ECU tab; it only shows its layout.
    /// </summary>
    public class TakePhotoFragment : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_take_photo, container, false);
        }
    }
}
