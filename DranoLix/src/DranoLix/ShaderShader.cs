/*
 * Defines two shared vertical linear gradients. Each blends its two-entry colour array from y=0
 * (position 0) to y=50 (position 1) and repeats the edge colours beyond that range (Clamp).
 */
using Android.Graphics;
using Android.OS;

using Android.Runtime;
using Android.Support.V4.App;
using Android.Telephony;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace DranoLix
{
	public class ShaderShader {
		public static int[] color = {
			unchecked((int)0xFFC4C4C4), unchecked((int)0xFFF7F7F7)
		};
		public static int[] colorYellow = {
			unchecked((int)0xFFF6E44D), unchecked((int)0xFFF0B53D)
		};
		public static float[] position = {
			0, 1
		};

		public static readonly Shader TITLE_SILVER = new LinearGradient(0, 0, 0, 50, color,
			position, Shader.TileMode.Clamp);
		public static readonly Shader VALUE_YELLOW = new LinearGradient(0, 0, 0, 50, colorYellow,
			position, Shader.TileMode.Clamp);
	}
}
