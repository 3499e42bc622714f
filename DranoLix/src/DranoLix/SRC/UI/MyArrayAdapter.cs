using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace DranoLix.SRC.UI
{
    /// <summary>
    /// Array adapter over the caller's list, with the row layout given by the caller.
    /// </summary>
    public class MyArrayAdapter<T> : ArrayAdapter<T>
    {
        public MyArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, objects)
        {
        }
    }
}
