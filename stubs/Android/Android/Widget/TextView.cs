// Stand-in for Android.Widget text views and buttons (Mono.Android): TextView, EditText, Button, the
// compound buttons (CheckBox, RadioButton, ToggleButton, Switch) and RadioGroup. Text and checked state are
// kept (text passes the input filters); a tap on a compound button toggles it and raises CheckedChange;
// a RadioGroup gives a radio button added without an id a generated id.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        private string text = "";

        public TextView(Context context) : base(context) { }

        /// <summary>
        /// The attribute set is ignored in this stub, whereas Android applies the XML attributes it
        /// holds.
        /// </summary>
        public TextView(Context context, Android.Util.IAttributeSet attrs) : base(context) { }

        private Android.Text.IInputFilter[] filters = new Android.Text.IInputFilter[0];

        /// <summary> Text set or typed passes the input filters, as on Android. </summary>
        public virtual string Text
        {
            get => text;
            set
            {
                string t = value ?? "";
                // Filters get null as dest here, whereas Android's setText passes an empty
                // Spanned, so a filter that reads dest behaves differently.
                foreach (Android.Text.IInputFilter f in filters) { t = f.FilterFormatted(new Java.Lang.String(t), 0, t.Length, null, 0, 0)?.ToString() ?? t; }
                text = t;
            }
        }

        public float TextSize { get; set; } = 14;

        /// <summary> Sizes are kept in pixels on a medium-density screen: every unit counts 1:1. </summary>
        public void SetTextSize(Android.Util.ComplexUnitType unit, float size) { TextSize = size; }

        public Typeface Typeface { get; set; }

        public ColorStateList TextColors { get; private set; }

        public Paint Paint { get; } = new Paint();

        public Android.Text.InputTypes InputType { get; set; }

        public void SetTextColor(Color color) { TextColors = ColorStateList.ValueOf(color); }

        public void SetTextColor(ColorStateList colors) { TextColors = colors; }

        public void SetFilters(Android.Text.IInputFilter[] filters) { this.filters = filters ?? new Android.Text.IInputFilter[0]; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }

        public Button(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
    }

    public class CompoundButton : Button
    {
        public interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; }
        }

        private bool isChecked;
        private IOnCheckedChangeListener listener;

        public CompoundButton(Context context) : base(context) { }

        public CompoundButton(Context context, Android.Util.IAttributeSet attrs) : base(context) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (Parent as RadioGroup)?.ChildChecked(this);
            }
        }

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) { listener = l; }

        public ColorStateList ButtonTintList { get; set; }

        /// <summary>
        /// Does nothing in this stub, whereas Android replaces the button's drawable.
        /// </summary>
        public void SetButtonDrawable(Android.Graphics.Drawables.Drawable d) { }

        public virtual void Toggle() { Checked = !Checked; }

        protected override void OnClicked() { Toggle(); }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }

        public ToggleButton(Context context, Android.Util.IAttributeSet attrs) : base(context) { }

        public string TextOn { get; set; }

        public string TextOff { get; set; }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }

        public RadioButton(Context context, Android.Util.IAttributeSet attrs) : base(context) { }

        /// <summary> A radio button is not unchecked by tapping it. </summary>
        public override void Toggle() { if (!Checked) Checked = true; }
    }

    public class RadioGroup : LinearLayout
    {
        public interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(RadioGroup group, int checkedId);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }

            public int CheckedId { get; }
        }

        private IOnCheckedChangeListener listener;
        private static int nextGeneratedId = 1;

        public RadioGroup(Context context) : base(context) { }

        /// <summary> A radio button added without an id gets a generated one, as on Android. </summary>
        public override void AddView(View child, int index)
        {
            if (child is RadioButton && child.Id == -1) child.Id = System.Threading.Interlocked.Increment(ref nextGeneratedId) - 1;
            base.AddView(child, index);
        }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) { listener = l; }

        public void Check(int id)
        {
            // An id that finds no radio button changes nothing here, whereas Android's Check(-1)
            // clears the group.
            if ((FindViewById(id) as RadioButton) is RadioButton rb) rb.Checked = true;
        }

        public void ClearCheck()
        {
            for (int i = 0; i < ChildCount; i++) { if (GetChildAt(i) is RadioButton rb) rb.Checked = false; }
            // No listener or CheckedChange is told here, whereas Android's ClearCheck reports the
            // change with id -1.
            CheckedRadioButtonId = -1;
        }

        /// <summary> Keeps one button checked: unchecks the others and tells the listeners. </summary>
        internal void ChildChecked(CompoundButton button)
        {
            if (!button.Checked) return;
            for (int i = 0; i < ChildCount; i++)
            {
                if (GetChildAt(i) is RadioButton rb && rb != button) rb.Checked = false;
            }
            CheckedRadioButtonId = button.Id;
            listener?.OnCheckedChanged(this, button.Id);
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
        }
    }
}
