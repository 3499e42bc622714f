using System;
using System.Globalization;
using Android.App;
using Android.Content;

namespace SyviTec.Utils.AndroidOS
{
	/// <summary>
	/// Typed key/value access to the app's private SharedPreferences (one file named after the
	/// package). Values are kept as invariant-culture strings and converted back to the type asked
	/// for; a key never stored gives the default.
	/// </summary>
	public abstract class SharedPreferencesExtractor
	{
		private readonly ISharedPreferences preferences;

		protected SharedPreferencesExtractor(Activity activity)
		{
			preferences = activity.GetSharedPreferences(activity.PackageName, FileCreationMode.Private);
		}

		protected void SetValue<T>(string key, T value)
		{
			ISharedPreferencesEditor editor = preferences.Edit();
			editor.PutString(key, Convert.ToString(value, CultureInfo.InvariantCulture));
			editor.Commit();
		}

		protected T GetValue<T>(string key, T defaultValue)
		{
			if (!preferences.Contains(key))
			{
				return defaultValue;
			}
			return (T)Convert.ChangeType(preferences.GetString(key, null), typeof(T), CultureInfo.InvariantCulture);
		}
	}
}
