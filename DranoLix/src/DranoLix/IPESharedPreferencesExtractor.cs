/*
 * Gives each stored app setting a typed getter and setter, and each one calls the base class's
 * GetValue or SetValue with a string key and, for reads, a fallback value. Each key is the
 * ToString() of a SharedPreferenceNames member, which is the member's name. Renaming a member
 * therefore changes its key, and values stored earlier are no longer read. Float settings fall
 * back to 0.0f, so a setting that was never stored reads the same as one stored as zero.
 */
using Android.App;
using CommonLib.CaldaRel.Enum;

namespace DranoLix
{
    /// <summary>
    /// The app's stored settings, keyed by the SharedPreferenceNames member names: the chosen BLE
    /// device, the shift RPM, the best 0-100 and 0-400 times and the maintenance values.
    /// </summary>
    public class IPESharedPreferencesExtractor : global::SyviTec.Utils.AndroidOS.SharedPreferencesExtractor
    {
        /// <summary>
        /// Shift RPM used until one has been stored.
        /// </summary>
        private const int DefaultShiftRpm = 6000;

        public IPESharedPreferencesExtractor(Activity activity)
            : base(activity)
        { }

        /// <summary>
        /// "" means no device has been chosen yet.
        /// </summary>
        public string GetBleDeviceName()
        {
            return GetValue<string>(SharedPreferenceNames.BleDeviceName.ToString(), "");
        }

        public void SetBleDeviceName(string value)
        {
            SetValue<string>(SharedPreferenceNames.BleDeviceName.ToString(), value);
        }

        public int GetShiftRpmInfo()
        {
            // Reads the ShiftRpmDefaultValue entry, giving DefaultShiftRpm (6000) when nothing is
            // stored there. This class has no matching setter.
            return GetValue<int>(SharedPreferenceNames.ShiftRpmDefaultValue.ToString(), DefaultShiftRpm);
        }

        public float Get0_100BestRecord()
        {
            // Returns 0.0f when no time is stored, so callers cannot tell that case from a stored
            // 0.
            return GetValue<float>(SharedPreferenceNames.Zero2HundrendSecVal.ToString(), 0.0f);
        }

        public void Set0_100BestRecord(float value)
        {
            // Overwrites the stored time without comparing it to the old one, so any check that
            // the new time is better happens before this call.
            SetValue<float>(SharedPreferenceNames.Zero2HundrendSecVal.ToString(), value);
        }

        public float Get0_400BestRecord()
        {
            // Works like the 0-100 record but uses its own key, Zero24HundrendSecVal, so the two
            // records never overwrite each other.
            return GetValue<float>(SharedPreferenceNames.Zero24HundrendSecVal.ToString(), 0.0f);
        }

        public void Set0_400BestRecord(float value)
        {
            SetValue<float>(SharedPreferenceNames.Zero24HundrendSecVal.ToString(), value);
        }

        public float GetODOCompensationPercent()
        {
            // The percent is stored and returned as given, with no range enforced here.
            return GetValue<float>(SharedPreferenceNames.ODOCompensationPercent.ToString(), 0.0f);
        }

        public void SetODOCompensationPercent(float value)
        {
            SetValue<float>(SharedPreferenceNames.ODOCompensationPercent.ToString(), value);
        }

        public float GetFuelConsumptionCompensationPercent()
        {
            return GetValue<float>(SharedPreferenceNames.FuelConsumptionCompensationPercent.ToString(), 0.0f);
        }

        public void SetFuelConsumptionCompensationPercent(float value)
        {
            SetValue<float>(SharedPreferenceNames.FuelConsumptionCompensationPercent.ToString(), value);
        }

        public float GetRemindODOValue()
        {
            // MaintenanceFragment reads this in OnCreate to prefill its odometer field.
            return GetValue<float>(SharedPreferenceNames.RemindODO.ToString(), 0.0f);
        }

        public void SetRemindODOValue(float value)
        {
            SetValue<float>(SharedPreferenceNames.RemindODO.ToString(), value);
        }

        public float GetRemindTripValue()
        {
            // MaintenanceFragment reads this in OnCreate to prefill its trip reminder field and as
            // its initial tripRemind.
            return GetValue<float>(SharedPreferenceNames.RemindTrip.ToString(), 0.0f);
        }

        public void SetRemindTripValue(float value)
        {
            SetValue<float>(SharedPreferenceNames.RemindTrip.ToString(), value);
        }

        public float GetMaintenancePeriodValue()
        {
            return GetValue<float>(SharedPreferenceNames.MaintenancePeriodValue.ToString(), 0.0f);
        }

        public void SetMaintenancePeriodValue(float value)
        {
            SetValue<float>(SharedPreferenceNames.MaintenancePeriodValue.ToString(), value);
        }

        public float GetMaintenanceResetValue()
        {
            return GetValue<float>(SharedPreferenceNames.MaintenanceResetValue.ToString(), 0.0f);
        }

        public void SetMaintenanceResetValue(float value)
        {
            SetValue<float>(SharedPreferenceNames.MaintenanceResetValue.ToString(), value);
        }
    }
}
