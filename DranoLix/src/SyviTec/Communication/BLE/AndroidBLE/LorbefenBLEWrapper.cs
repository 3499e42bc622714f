/*
 * Adapts the general BLE wrapper to the Lorbefen device by subclassing it and forwarding nearly
 * every call unchanged. The callback properties and IsConnected use new to hide the base members,
 * but they read and write the base ones, so a value set through either type lands in the same
 * place. Scanning starts through BeginScanningForDevices instead of the base StartScanning. The
 * memory, setting and LV operations are marked Synchronized, so on one wrapper object only one of
 * them runs at a time.
 */
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using CommonLib;
using Java.Util;
using System.Collections.Generic;

namespace SyviTec.Communication.BLE.AndroidBLE
{
    public class LorbefenBLEWrapper : BLEWrapper
    {
        /// <summary>
        /// Both arguments go straight to the base constructor; this class keeps no state of its
        /// own.
        /// </summary>
        public LorbefenBLEWrapper(Android.App.Activity parent, string deviceName)
            : base(parent, deviceName) { }

        #region Call back

        /// <summary>
        /// Because these hide the base members with new rather than override them, the static type
        /// of the variable decides which one is called, but both reach the same base storage.
        /// </summary>
        public new BLEWrapper.CustomFunc BLEConnectedAction
        {
            set { base.BLEConnectedAction = value; }
            get { return base.BLEConnectedAction; }
        }

        public new BLEWrapper.CustomFunc BLEDisconnectedAction
        {
            set { base.BLEDisconnectedAction = value; }
            get { return base.BLEDisconnectedAction; }
        }

        public new BLEWrapper.DiscoveredDeviceCustomFunc BLEDiscoveredDeviceAction
        {
            set { base.BLEDiscoveredDeviceAction = value; }
            get { return base.BLEDiscoveredDeviceAction; }
        }

        public new BLEWrapper.CustomFunc BLEScanFailedAction
        {
            set { base.BLEScanFailedAction = value; }
            get { return base.BLEScanFailedAction; }
        }
        public new BLEWrapper.GetLvDataFunc GetLvDataAction
        {
            set { base.GetLvDataAction = value; }
            get { return base.GetLvDataAction; }
        }

        #endregion

        /// <summary>
        /// Read-only here; the base value is returned unchanged.
        /// </summary>
        public new bool IsConnected
        {
            get
            {
                return base.IsConnected;
            }
        }

        public override bool IsBtEnabled()
        {
            return base.IsBtEnabled();
        }

        public override bool EnableBT()
        {
            return base.EnableBT();
        }

        public override bool DisableBT()
        {
            return base.DisableBT();
        }

        public override void StartScanning()
        {
            // Calls a base routine other than base.StartScanning to begin the scan.
            BeginScanningForDevices();
        }

        public override void StopScanning()
        {
            base.StopScanning();
        }

        public override bool Connect()
        {
            return base.Connect();
        }

        public override bool Connect(BluetoothDevice device)
        {
            return base.Connect(device);
        }

        public override bool Connect(string deviceMacAddress)
        {
            return base.Connect(deviceMacAddress);
        }

        public override bool Disconnect()
        {
            return base.Disconnect();
        }

        /// <summary>
        /// Synchronized holds a lock on this instance for the whole call. It is the same lock the
        /// memory and LV methods below take, so a read cannot interleave with a write or erase on
        /// the same wrapper.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override bool InitCommunication()
        {
            return base.InitCommunication();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override bool EraseMemory()
        {
            return base.EraseMemory();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override float? ReadSettingValueFromMemory(uint settingId)
        {
            return base.ReadSettingValueFromMemory(settingId);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override Dictionary<uint, float> ReadSettingValueFromMemory(List<uint> settingIdList)
        {
            return base.ReadSettingValueFromMemory(settingIdList);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override Dictionary<uint, float> ReadAllSettingValuesFromMemory()
        {
            // Passes the base's default command list to the base list overload, so the result is
            // keyed by setting ID just as it would be for a list a caller supplies.
            return base.ReadSettingValueFromMemory(defaultSettingValueReadCmdList);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override bool WriteSettingValueFromMemory(uint settingId, float settingValue)
        {
            return base.WriteSettingValueFromMemory(settingId, settingValue);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override bool WriteAllSettingValueFromMemory(Dictionary<uint, float> settingIdWithValueDict)
        {
            return base.WriteAllSettingValueFromMemory(settingIdWithValueDict);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override Dictionary<uint, List<uint>> GetLvItemIds()
        {
            return base.GetLvItemIds();
        }

        /// <summary>
        /// Takes the same instance lock as the reads and writes, so LV sends are serialized with
        /// them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override bool SendLvData(List<uint> lvItemIdList)
        {
            return base.SendLvData(lvItemIdList);
        }
    }
}
