/*
 * Plain data holder for one live-data item: its ID, image resource, info text, value range,
 * multiplier, chart label and short name.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Concurrent;

namespace DranoLix.SRC
{
    public class LVDataIconItem
    {
        public int LVDataID;
        public int ImageId;
		public string info;
		public float MaxValue;
		public float MinValue;
		public float MultipleRate;
		public string ChartDisplayText;
		public string ShortName;
    }
}
