/*
 * Shows the device settings and hands them to the state machine in both directions. OnCreateView
 * binds every control and then asks for a memory read, and OnHiddenChanged asks again each time
 * the page is shown. Device values come in through the Set methods, which write straight into the
 * controls. User actions only queue write messages, and the Get methods and properties later turn
 * the controls' current contents into numbers. The three auto modes sit at indexes 0, 1 and 2 of
 * the parallel EditText arrays.
 */
using System.Globalization;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace DranoLix
{
    /// <summary>
    /// Device settings page: day and night brightness, the valve's normal state and the RPM, TPS
    /// and delay time of the three automatic valve modes. Each time the page is shown the values
    /// are read from the device memory (StateMachine fills them in through the Set methods); a
    /// change by the user queues the matching memory write, which reads the value back from here.
    /// </summary>
    public class SettingFragment : Fragment
    {
        private View view;
        private SeekBar sbSunBrightness;
        private SeekBar sbNightBrightness;
        /// <summary>
        /// Checked means the valve is normally closed.
        /// </summary>
        private ToggleButton tbValveNormalClose;
        /// <summary>
        /// Index 0, 1 and 2 hold auto modes 1, 2 and 3. The entries stay null until OnCreateView
        /// runs, so a getter or setter called earlier throws NullReferenceException.
        /// </summary>
        private EditText[] etAutoModeRpm = new EditText[3];
        private EditText[] etAutoModeTps = new EditText[3];
        private EditText[] etAutoModeDelayTime = new EditText[3];
        private Button btnSaveAutoMode;

        public int SunBrightness
        {
            // This reads the live control, so the value is valid only after OnCreateView has bound
            // it.
            get { return sbSunBrightness.Progress; }
        }

        public int NightBrightness
        {
            get { return sbNightBrightness.Progress; }
        }

        /// <summary>
        /// 0 normally open, 1 normally closed.
        /// </summary>
        public int ValveNormalOpenCloseMode
        {
            // For example, a checked toggle (normally closed) gives 1, and an unchecked one gives
            // 0.
            get { return tbValveNormalClose.Checked ? 1 : 0; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Passing false keeps the inflater from attaching the view. The container supplies
            // only layout parameters, and the returned view is added by the fragment manager.
            view = inflater.Inflate(Resource.Layout.fragment_setting, container, false);
            sbSunBrightness = view.FindViewById<SeekBar>(Resource.Id.sbSunBrightness);
            sbNightBrightness = view.FindViewById<SeekBar>(Resource.Id.sbNightBrightness);
            tbValveNormalClose = view.FindViewById<ToggleButton>(Resource.Id.tbValveNormalClose);
            etAutoModeRpm[0] = view.FindViewById<EditText>(Resource.Id.etAutoMode1Rpm);
            etAutoModeRpm[1] = view.FindViewById<EditText>(Resource.Id.etAutoMode2Rpm);
            etAutoModeRpm[2] = view.FindViewById<EditText>(Resource.Id.etAutoMode3Rpm);
            etAutoModeTps[0] = view.FindViewById<EditText>(Resource.Id.etAutoMode1Tps);
            etAutoModeTps[1] = view.FindViewById<EditText>(Resource.Id.etAutoMode2Tps);
            etAutoModeTps[2] = view.FindViewById<EditText>(Resource.Id.etAutoMode3Tps);
            etAutoModeDelayTime[0] = view.FindViewById<EditText>(Resource.Id.etAutoMode1DelayTime);
            etAutoModeDelayTime[1] = view.FindViewById<EditText>(Resource.Id.etAutoMode2DelayTime);
            etAutoModeDelayTime[2] = view.FindViewById<EditText>(Resource.Id.etAutoMode3DelayTime);
            btnSaveAutoMode = view.FindViewById<Button>(Resource.Id.btnSaveAutoMode);
            SetComponentListener();
            // The read is requested only after every control is bound, because its results come
            // back through the Set methods, which touch these controls.
            StateMachine.Instance.SendMessage(StateMachineStatus.Communication_ReadMemory_For_Setting);
            return view;
        }

        /// <summary>
        /// OnCreateView covers the first showing. This covers a page that was hidden and is shown
        /// again, so it reloads the device's current values.
        /// </summary>
        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
            if (!hidden)
            {
                StateMachine.Instance.SendMessage(StateMachineStatus.Communication_ReadMemory_For_Setting);
            }
        }

        /// <summary>
        /// Only user actions queue writes (touch release, tap, save), so values set from the device
        /// are not written back.
        /// </summary>
        private void SetComponentListener()
        {
            // StopTrackingTouch fires once when the finger lifts, so a drag queues one write
            // rather than one per step.
            sbSunBrightness.StopTrackingTouch += (s, e) =>
            {
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_SunModeBrightness);
            };
            sbNightBrightness.StopTrackingTouch += (s, e) =>
            {
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_NightModeBrightness);
            };
            tbValveNormalClose.Click += (s, e) =>
            {
                // Click fires after the toggle has flipped, so the queued write sees the new
                // Checked state.
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_ValveNormalMode);
            };
            btnSaveAutoMode.Click += (s, e) =>
            {
                // Nine writes are queued in mode order, each as RPM, then TPS, then delay. Queuing
                // parses nothing, so each field is read only when its own write is handled.
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_Auto_Mode_1_Rpm);
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_Auto_Mode_1_Tps);
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_Auto_Mode_1_DelayTime);
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_Auto_Mode_2_Rpm);
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_Auto_Mode_2_Tps);
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_Auto_Mode_2_DelayTime);
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_Auto_Mode_3_Rpm);
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_Auto_Mode_3_Tps);
                StateMachine.Instance.SendMessage(StateMachineStatus.WriteMemory_Auto_Mode_3_DelayTime);
            };
        }

        /// <summary>
        /// Text that is not a number throws; the state machine's loop catches it and skips the write.
        /// </summary>
        private static float ParseText(EditText editText)
        {
            // The invariant culture expects a decimal point. For example, "12.5" gives 12.5f and
            // "1500" gives 1500f, while an empty field throws FormatException.
            return float.Parse(editText.Text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// RPM comes back as a float even though its setter takes an int, so a loaded 1500 parses
        /// back as 1500f.
        /// </summary>
        public float GetAutoMode1RpmText() { return ParseText(etAutoModeRpm[0]); }
        public float GetAutoMode2RpmText() { return ParseText(etAutoModeRpm[1]); }
        public float GetAutoMode3RpmText() { return ParseText(etAutoModeRpm[2]); }
        public float GetAutoMode1TpsText() { return ParseText(etAutoModeTps[0]); }
        public float GetAutoMode2TpsText() { return ParseText(etAutoModeTps[1]); }
        public float GetAutoMode3TpsText() { return ParseText(etAutoModeTps[2]); }
        public float GetAutoMode1DelaytimeText() { return ParseText(etAutoModeDelayTime[0]); }
        public float GetAutoMode2DelaytimeText() { return ParseText(etAutoModeDelayTime[1]); }
        public float GetAutoMode3DelaytimeText() { return ParseText(etAutoModeDelayTime[2]); }

        /// <summary>
        /// SeekBar clamps Progress to its 0 to Max range, so a device value above Max is shown as
        /// Max.
        /// </summary>
        public void SetSunModeSeekbarValue(int value) { sbSunBrightness.Progress = value; }
        public void SetNightModeSeekbarValue(int value) { sbNightBrightness.Progress = value; }
        /// <summary>
        /// Passing true shows the valve as normally closed, which matches ValveNormalOpenCloseMode
        /// returning 1.
        /// </summary>
        public void SetValveSwitchChecked(bool isChecked) { tbValveNormalClose.Checked = isChecked; }

        public void SetAutoMode1RpmText(int value) { etAutoModeRpm[0].Text = value.ToString(CultureInfo.InvariantCulture); }
        public void SetAutoMode2RpmText(int value) { etAutoModeRpm[1].Text = value.ToString(CultureInfo.InvariantCulture); }
        public void SetAutoMode3RpmText(int value) { etAutoModeRpm[2].Text = value.ToString(CultureInfo.InvariantCulture); }
        /// <summary>
        /// Invariant formatting pairs with ParseText. A TPS of 12.5 shows as "12.5" under any
        /// device locale and parses back unchanged.
        /// </summary>
        public void SetAutoMode1TpsText(float value) { etAutoModeTps[0].Text = value.ToString(CultureInfo.InvariantCulture); }
        public void SetAutoMode2TpsText(float value) { etAutoModeTps[1].Text = value.ToString(CultureInfo.InvariantCulture); }
        public void SetAutoMode3TpsText(float value) { etAutoModeTps[2].Text = value.ToString(CultureInfo.InvariantCulture); }
        public void SetAutoMode1DelayTimeText(int value) { etAutoModeDelayTime[0].Text = value.ToString(CultureInfo.InvariantCulture); }
        public void SetAutoMode2DelayTimeText(int value) { etAutoModeDelayTime[1].Text = value.ToString(CultureInfo.InvariantCulture); }
        public void SetAutoMode3DelayTimeText(int value) { etAutoModeDelayTime[2].Text = value.ToString(CultureInfo.InvariantCulture); }
    }
}
