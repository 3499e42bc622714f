// Stand-in for Android.Views (Mono.Android): a plain view tree with ids, text-free base View, visibility,
// click events and tags; ViewGroup holds children; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        private readonly Dictionary<int, Java.Lang.Object> keyedTags = new Dictionary<int, Java.Lang.Object>();

        public View(Context context) { Context = context; }

        public View(Context context, Android.Util.IAttributeSet attrs) : this(context) { }

        public Context Context { get; }

        public virtual int Id { get; set; } = -1;

        public virtual ViewStates Visibility { get; set; } = ViewStates.Visible;

        public virtual bool Enabled { get; set; } = true;

        public virtual bool Selected { get; set; }

        public float Alpha { get; set; } = 1f;

        public Java.Lang.Object Tag { get; set; }

        public string TransitionName { get; set; }

        public ViewGroup Parent { get; internal set; }

        public Drawable Background { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public int PaddingLeft => 0;

        public int PaddingRight => 0;

        /// <summary> Nothing is drawn on this host, so invalidating does nothing. </summary>
        public void PostInvalidate() { }

        protected virtual void OnDraw(Android.Graphics.Canvas canvas) { }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        /// <summary> Nothing is laid out: positions and measured sizes stay 0. </summary>
        public int Top => 0;

        public int Bottom => 0;

        public int MeasuredHeight => 0;

        /// <summary> A token while the view is in a window (attached to a parent or shown as content). </summary>
        public Android.OS.IBinder WindowToken => windowToken;

        private readonly Android.OS.IBinder windowToken = new Token();

        private sealed class Token : Java.Lang.Object, Android.OS.IBinder { }

        /// <summary> Shown when it and every parent are visible. </summary>
        public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown);

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

            public bool HasFocus { get; }
        }

        public event EventHandler Click;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary> Focus moving onto or off the view (what the host does when typing into it). </summary>
        public void ChangeFocus(bool hasFocus) { FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus)); }

        private IOnClickListener clickListener;

        public void SetOnClickListener(IOnClickListener l) { clickListener = l; }

        /// <summary> What a tap does: the click listener and Click handlers, if enabled. </summary>
        public virtual bool PerformClick()
        {
            if (!Enabled) return false;
            OnClicked();
            clickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return clickListener != null || Click != null;
        }

        /// <summary> Hook for views that change state on a tap (check boxes, toggles). </summary>
        protected virtual void OnClicked() { }

        public void SetTag(int key, Java.Lang.Object tag) { keyedTags[key] = tag; }

        public void SetBackgroundDrawable(Drawable d) { Background = d; }

        public void SetPadding(int left, int top, int right, int bottom) { }

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public virtual View FindViewById(int id) => Id == id ? this : null;

        public void StartAnimation(Android.Views.Animations.Animation animation) { }
    }

    public class ViewGroup : View
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public int Width;
            public int Height;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public int LeftMargin, TopMargin, RightMargin, BottomMargin;

            public MarginLayoutParams(int width, int height) : base(width, height) { }
        }

        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context) { }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child) { AddView(child, -1); }

        public void AddView(View child, LayoutParams lp) { child.LayoutParameters = lp; AddView(child); }

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent.");
            child.Parent = this;
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
        }

        public virtual void RemoveView(View child) { if (children.Remove(child)) child.Parent = null; }

        public virtual void RemoveAllViews()
        {
            foreach (View c in children) c.Parent = null;
            children.Clear();
        }

        public override View FindViewById(int id)
        {
            if (Id == id) return this;
            foreach (View c in children)
            {
                View found = c.FindViewById(id);
                if (found != null) return found;
            }
            return null;
        }
    }
}
