// Stand-in for Android.Widget lists and adapters (Mono.Android): ListView/ExpandableListView build one child
// view per adapter item (so a host can print them), item taps, single/multiple choice; BaseAdapter,
// ArrayAdapter<T>, BaseExpandableListAdapter.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

    public interface IListAdapter
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() { Changed?.Invoke(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(this[position]);
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        private readonly List<T> items;
        private readonly int resource;

        public ArrayAdapter(Context context, int resource, IList<T> objects)
        {
            Context = context;
            this.resource = resource;
            items = objects as List<T> ?? new List<T>(objects);
        }

        public ArrayAdapter(Context context, int resource) : this(context, resource, new List<T>()) { }

        /// <summary>
        /// Android wraps an array in a fixed-size list, so Add, AddAll and Clear throw there; here
        /// the array is copied, so they succeed and the caller's array is left unchanged.
        /// </summary>
        public ArrayAdapter(Context context, int resource, T[] objects) : this(context, resource, new List<T>(objects)) { }

        public Context Context { get; }

        public override int Count => items.Count;

        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(items[position]);

        public override long GetItemId(int position) => position;

        public void Add(T item) { items.Add(item); NotifyDataSetChanged(); }

        public void Clear() { items.Clear(); NotifyDataSetChanged(); }

        public void AddAll(ICollection<T> collection) { items.AddRange(collection); NotifyDataSetChanged(); }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Here a resource that is not a layout gives a bare TextView, and a layout that is not
            // a TextView has its first TextView descendant filled, or none; Android inflates the
            // resource and throws when the view is not a TextView.
            View view = convertView ?? (Android.Content.Res.ResourceTable.Lookup(resource).kind == "layout"
                ? LayoutInflater.From(Context).Inflate(resource, parent, false)
                : new TextView(Context));
            TextView text = view as TextView ?? FirstTextView(view);
            if (text != null) text.Text = items[position]?.ToString();
            return view;
        }

        private static TextView FirstTextView(View v)
        {
            if (v is TextView t) return t;
            if (v is ViewGroup g)
            {
                for (int i = 0; i < g.ChildCount; i++) { if (FirstTextView(g.GetChildAt(i)) is TextView found) return found; }
            }
            return null;
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        protected AdapterView(Context context) : base(context) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>
        /// Always 0, as no rows scroll off here; Android gives the first row on screen.
        /// </summary>
        public int FirstVisiblePosition => 0;

        public virtual int Count => 0;

        public virtual Java.Lang.Object GetItemAtPosition(int position) => null;

        /// <summary> A tap on an item row (what the host calls). </summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }
    }

    public class AbsListView : AdapterView
    {
        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState) { View = view; ScrollState = scrollState; }

            public AbsListView View { get; }

            public ScrollState ScrollState { get; }
        }

        private readonly SparseBooleanArray checkedItems = new SparseBooleanArray();
        private IListAdapter adapter;

        public AbsListView(Context context) : base(context) { }

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public ChoiceMode ChoiceMode { get; set; }

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) old.Changed -= Rebuild;
                adapter = value;
                if (adapter is BaseAdapter b) b.Changed += Rebuild;
                Rebuild();
            }
        }

        public void SetAdapter(IListAdapter a) { Adapter = a; }

        public override int Count => adapter?.Count ?? 0;

        public override Java.Lang.Object GetItemAtPosition(int position) => adapter?.GetItem(position);

        /// <summary>
        /// Android returns null here when ChoiceMode is None; this stub always returns the array.
        /// </summary>
        public SparseBooleanArray CheckedItemPositions => checkedItems;

        public int CheckedItemCount
        {
            get
            {
                int n = 0;
                for (int i = 0; i < checkedItems.Size(); i++) { if (checkedItems.ValueAt(i)) n++; }
                return n;
            }
        }

        public bool IsItemChecked(int position) => checkedItems.Get(position);

        public void SetItemChecked(int position, bool value)
        {
            // Android ignores this call when ChoiceMode is None; here the state is still stored.
            if (ChoiceMode == ChoiceMode.Single && value) checkedItems.Clear();
            checkedItems.Put(position, value);
        }

        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Multiple) SetItemChecked(position, !IsItemChecked(position));
            else if (ChoiceMode == ChoiceMode.Single) SetItemChecked(position, true);
            return base.PerformItemClick(view, position, id);
        }

        public void SmoothScrollToPositionFromTop(int position, int offset) { }

        /// <summary> One child view per item, from the adapter. </summary>
        private void Rebuild()
        {
            RemoveAllViews();
            // Every item gets a fresh view with no convertView to reuse, unlike Android, which
            // builds only the rows on screen and recycles them.
            for (int i = 0; adapter != null && i < adapter.Count; i++) AddView(adapter.GetView(i, null, this));
        }
    }

    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }

        public Drawable Divider { get; set; }

        public int DividerHeight { get; set; }
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object
    {
        internal event Action Changed;

        public abstract int GroupCount { get; }

        public abstract bool HasStableIds { get; }

        public abstract int GetChildrenCount(int groupPosition);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public void NotifyDataSetChanged() { Changed?.Invoke(); }
    }

    /// <summary> Shows every group with its children (all expanded). </summary>
    public class ExpandableListView : ListView
    {
        private BaseExpandableListAdapter adapter;

        public ExpandableListView(Context context) : base(context) { }

        public void SetAdapter(BaseExpandableListAdapter a)
        {
            if (adapter != null) adapter.Changed -= Rebuild;
            adapter = a;
            adapter.Changed += Rebuild;
            Rebuild();
        }

        private void Rebuild()
        {
            RemoveAllViews();
            for (int g = 0; g < adapter.GroupCount; g++)
            {
                AddView(adapter.GetGroupView(g, true, null, this));
                int n = adapter.GetChildrenCount(g);
                for (int c = 0; c < n; c++) AddView(adapter.GetChildView(g, c, c == n - 1, null, this));
            }
        }
    }
}
