// Stand-in for Android.Support.V7.Widget.RecyclerView and LinearLayoutManager (Xamarin.Android.Support.v7.RecyclerView):
// the view makes and binds one view holder per adapter item and keeps their views as its children.
using Android.Content;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Owner;

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => -1;

            public void NotifyDataSetChanged() { Owner?.Rebuild(); }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }

            public View ItemView { get; }

            public int Position { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object { }

        private Adapter adapter;

        public RecyclerView(Context context) : base(context) { }

        public bool HasFixedSize { get; set; }

        private LayoutManager layout;

        public void SetLayoutManager(LayoutManager layoutManager) { layout = layoutManager; }

        public void SetAdapter(Adapter a)
        {
            if (adapter != null) adapter.Owner = null;
            adapter = a;
            if (a != null) a.Owner = this;
            Rebuild();
        }

        /// <summary>
        /// Every item gets its own holder at once and none is recycled, where Android makes holders
        /// only for visible rows and reuses them.
        /// </summary>
        private void Rebuild()
        {
            RemoveAllViews();
            for (int i = 0; adapter != null && i < adapter.ItemCount; i++)
            {
                ViewHolder holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                holder.Position = i;
                adapter.OnBindViewHolder(holder, i);
                AddView(holder.ItemView);
            }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }

        public int Orientation { get; }
    }
}
