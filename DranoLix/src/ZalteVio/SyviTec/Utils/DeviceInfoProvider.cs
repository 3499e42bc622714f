/*
 * Builds a readable device name from the build's manufacturer and model strings, and reads the
 * country code and display language of the default locale.
 */
using Android.Content;
using Android.OS;
using Android.Text;
using System;

namespace ZalteVio.SyviTec.Utils
{
	public class DeviceInfoProvider
	{
		public string DeviceName
		{
			get
			{
				string manufacturer = Build.Manufacturer;
				string model = Build.Model;
				// When the model already begins with the manufacturer text, only the model is
				// used, so the manufacturer is not repeated: manufacturer "abc" and model "abc x1"
				// give "Abc X1".
				if (model.StartsWith(manufacturer))
				{
					return Capitalize(model);
				}
				return Capitalize(manufacturer) + " " + model;
			}
		}

		private string Capitalize(string str)
		{
			if (TextUtils.IsEmpty(str))
			{
				return str;
			}
			char[] arr = str.ToCharArray();
			bool capitalizeNext = true;
			Java.Lang.StringBuilder phrase = new Java.Lang.StringBuilder();
			foreach (char c in arr)
			{
				// Uppercases the first letter at the start or after whitespace. A non-letter does
				// not clear the flag, so "2nd go" becomes "2Nd Go".
				if (capitalizeNext && Java.Lang.Character.IsLetter(c))
				{
					phrase.Append(Java.Lang.Character.ToUpperCase(c));
					capitalizeNext = false;
					continue;
				}
				else if (Java.Lang.Character.IsWhitespace(c))
				{
					capitalizeNext = true;
				}
				phrase.Append(c);
			}

			return phrase.ToString();
		}

		public string Country
		{
			get
			{
				return Java.Util.Locale.Default.Country;
			}
		}

		public string Langauge
		{
			get
			{
				return Java.Util.Locale.Default.DisplayLanguage;
			}
		}
	}
}
