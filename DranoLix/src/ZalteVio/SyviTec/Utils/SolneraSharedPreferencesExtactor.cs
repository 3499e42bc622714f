/*
 * Extends the base shared-preferences extractor to store and read one boolean flag, keyed by the
 * enum name IsTheMetricSystemFlag.
 */
using Android.App;
using Android.Content;
using CommonLib.CaldaRel.Enum;

namespace ZalteVio.SyviTec.Utils
{
	public class SolneraSharedPreferencesExtactor : global::SyviTec.Utils.AndroidOS.SharedPreferencesExtractor
	{
		public SolneraSharedPreferencesExtactor(Activity activity)
			: base(activity)
		{ }

		public void SetIsTheMetricSystemFlag(bool value)
		{
			SetValue<bool>(SharedPreferenceNames.IsTheMetricSystemFlag.ToString(), value);
		}

		public bool GetIsTheMetricSystemFlag()
		{
			// Passes true to the base read as the fallback value for this flag.
			return GetValue<bool>(SharedPreferenceNames.IsTheMetricSystemFlag.ToString(), true);
		}
	}
}
