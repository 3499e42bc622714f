/*
 * Styles the rows of a string list. The base adapter builds or reuses each row view, then GetView
 * applies the shared size and colour to it when the row is a TextView.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace DranoLix.SRC.UI.adapters
{
    /// <summary>
    /// String array adapter whose rows take the given text size and colour.
    /// </summary>
    public class CustomArrayAdapter : ArrayAdapter<string>
    {
        /// <summary>
        /// Both fields are read on every GetView call, so a change reaches only rows drawn after
        /// it.
        /// </summary>
        public float TextSize = 14;
        public Color TextColor = Color.Black;

        public CustomArrayAdapter(Context context, int textViewResourceId, IList<string> objects) : base(context, textViewResourceId, objects)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = base.GetView(position, convertView, parent);
            TextView tv = view as TextView;
            // A row whose layout root is not a TextView is returned unstyled.
            if (tv != null)
            {
                tv.TextSize = TextSize;
                tv.SetTextColor(TextColor);
            }
            return view;
        }
    }
}
