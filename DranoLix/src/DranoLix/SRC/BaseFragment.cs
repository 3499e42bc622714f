using Android.App;

namespace DranoLix.SRC
{
    /// <summary>
    /// Common parent of the app's diagnostic pages (DTC, ECU info, active test, ECU-group pages).
    /// </summary>
    public class BaseFragment : Fragment
    {
    }
}
