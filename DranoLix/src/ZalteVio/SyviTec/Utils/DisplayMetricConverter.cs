using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using System;

namespace ZalteVio.SyviTec.Utils
{
	/// <summary>
	/// Screen metrics and dp conversion. All fields are static, so every caller shares one cached
	/// state.
	/// </summary>
	public class DisplayMetricConverter
	{
		protected static Context mContext;
		static IWindowManager windowManager;
		static string screenDisplayInfo;

		public static string ScreenDisplayInfo
		{
			get
			{
				// The text is built once and cached. Later calls return it unchanged even if the
				// display configuration changes.
				if (screenDisplayInfo != null)
				{
					return screenDisplayInfo;
				}

				DisplayMetrics metrics = new DisplayMetrics();

				if (windowManager == null)
				{
					windowManager = Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
				}
				Display display = windowManager.DefaultDisplay;
				display.GetMetrics(metrics);
				float density = metrics.Density;
				DisplayMetricsDensity densityDpi = metrics.DensityDpi;

				float widthDpi = metrics.HeightPixels / metrics.Xdpi;

				float heightDpi = metrics.WidthPixels / metrics.Ydpi;

				String displayInfo = string.Format("{0} = {1}, {2} = {3}\r\n", "density", density, "densityDpi", densityDpi) +
					string.Format("{0} = {1}, {2} = {3}\r\n", "Xdpi", metrics.Xdpi, "Ydpi", metrics.Ydpi);

				Point point = new Point();
				// GetRealSize is used from API 19 on. GetSize may report a smaller area than the
				// physical screen.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
				{
					display.GetRealSize(point);
				}
				else
				{
					display.GetSize(point);
				}

				// Height always takes the shorter side and width the longer, so orientation does
				// not matter. Both 1080x1920 and 1920x1080 give height 1080 and width 1920.
				if (point.X > point.Y)
				{
					mRealSizeHeight = point.Y;
					mRealSizeWidth = point.X;
				}
				else
				{
					mRealSizeHeight = point.X;
					mRealSizeWidth = point.Y;
				}

				return screenDisplayInfo = displayInfo + string.Format("Screen Resolution {0} x {1} = {2}x{3}\r\n",
					"mRealSizeHeight", "mRealSizeWidth", mRealSizeHeight, mRealSizeWidth);
			}
		}

		protected static int mRealSizeHeight;
		/// <summary>
		/// This stays 0 until ScreenDisplayInfo has been read once. Only that getter sets it and
		/// ScreenWidth.
		/// </summary>
		public static int ScreenHeight
		{
			get
			{
				return mRealSizeHeight;
			}
			private set
			{
				mRealSizeHeight = value;
			}
		}

		protected static int mRealSizeWidth;
				public static int ScreenWidth
				{
					get
					{
						return mRealSizeWidth;
					}
					private set
					{
						mRealSizeWidth = value;
					}
				}

		/**
         * Output current screen display info to console. 
         */

		public static void PrintDisplayInfo()
		{
			Console.WriteLine(ScreenDisplayInfo);
		}

		/**
         * This method converts dp unit to equivalent pixels, depending on device density. 
         * 
         * @param context Context to get resources and device specific display metrics
         * @param dps A value in dp (density independent pixels) unit. Which we need to convert into pixels
         * @return A int value to represent dps equivalent to pixels
         */

		public static int ConvertToDPSize(Context context, float dps)
		{
			if (context == null)
			{
				return -1;
			}
			// The first non-null context is kept for all later calls, and contexts passed after it
			// are ignored.
			if (mContext == null)
			{
				mContext = context;
			}

			float scale = mContext.Resources.DisplayMetrics.Density;
			// Adding 0.5 before truncation rounds to the nearest pixel. For example, 3 dp at
			// density 1.5 gives 4.5 + 0.5, which is 5. A null context returns -1.
			return (int)(dps * scale + 0.5f);
		}
	}
}
