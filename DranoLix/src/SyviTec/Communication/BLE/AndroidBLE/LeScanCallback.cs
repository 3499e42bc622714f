/*
 * Records what an Android Bluetooth LE scan finds. Each result is stored by device address, kept
 * as the latest device, and turned into a one-line summary that is logged. The constructor decides
 * which extras run: the Activity/TextView one also shows the summary on screen, and the Stopwatch
 * one adds elapsed milliseconds and then resets the watch. Callers read the results through
 * GetDevices and GetBluetoothDevice.
 */
using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Util;
using Android.Widget;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = Android.App.Activity;

namespace SyviTec.Communication.BLE.AndroidBLE
{
    public class LeScanCallback : ScanCallback
    {
        protected BluetoothDevice mBluetoothDevice;

        /// <summary>
        /// Static, so every instance shares this lock and results from separate callbacks are
        /// recorded one at a time.
        /// </summary>
        private static readonly object LOCKER = new object();

        //定义委托类型
        public delegate void ScanResultFunc(ScanCallbackType callbackType, ScanResult result);

        protected string devicesInfo;

        /// <summary>
        /// Holds one entry per address; when an address is seen again, its stored device object is
        /// replaced.
        /// </summary>
        protected Dictionary<string, BluetoothDevice> mBluetoothDevices;

        private Stopwatch mScanTimer;
        private BluetoothAdapter mBluetoothAdapter;
        private Activity mActivity;
        private TextView mTextview;
        /// <summary>
        /// Every constructor points this at OnScanResult; callers may invoke it or replace it.
        /// </summary>
        public ScanResultFunc ScanResult;
        
        //构造函数
        public LeScanCallback()
        {
            devicesInfo = "";
            mBluetoothDevices = new Dictionary<string, BluetoothDevice>();
            ScanResult = OnScanResult;
        }

        /// <summary>
        /// The TextView is only written through activity.RunOnUiThread, so an activity must be
        /// given whenever tvInfo is non-null.
        /// </summary>
        public LeScanCallback(Activity activity, TextView tvInfo)
        {
            devicesInfo = "";
            mBluetoothDevices = new Dictionary<string, BluetoothDevice>();

            mActivity = activity;
            mTextview = tvInfo;
            ScanResult = OnScanResult;
        }

        public LeScanCallback(Stopwatch scanTimer)
        {
            devicesInfo = "";
            mBluetoothDevices = new Dictionary<string, BluetoothDevice>();

            mScanTimer = scanTimer;
            ScanResult = OnScanResult;
        }

        /// <summary>
        /// Returns the same dictionary the callback keeps filling, not a snapshot.
        /// </summary>
        public Dictionary<string, BluetoothDevice> GetDevices()
        {
            return mBluetoothDevices;
        }

        public BluetoothDevice GetBluetoothDevice()
        {
            return mBluetoothDevice;
        }

        public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
            Log.Debug(BLEWrapper.CLASS_NAME, result.Device.Name ?? "");

            lock (LOCKER)
            {
                // Keep a reference to all found devices.
                if (!mBluetoothDevices.ContainsKey(result.Device.Address))
                {
                    mBluetoothDevices.Add(result.Device.Address, result.Device);
                }
                // Update the reference of a device
                else
                {
                    mBluetoothDevices[result.Device.Address] = result.Device;
                }

                mBluetoothDevice = result.Device;

                if (mScanTimer != null)
                {
                    devicesInfo =
                        string.Format("CostTime: {0}, Address : {1} , Name : {2} , Rssi : {3}", mScanTimer.ElapsedMilliseconds,
                                      result.Device.Address, result.Device.Name, result.Rssi);
                }
                else
                {
                    devicesInfo =
                        string.Format("Address : {0} , Name : {1} , Rssi : {2}", result.Device.Address, result.Device.Name, result.Rssi);
                }

                if (mTextview != null)
                {
                    // Views may only be changed on the UI thread. The lambda reads devicesInfo
                    // when it runs, so a later result may already have replaced the text.
                    mActivity.RunOnUiThread(() => mTextview.Text = devicesInfo );
                }
            }

            Log.Debug(BLEWrapper.CLASS_NAME, devicesInfo);
            if (mScanTimer != null)
            {
                // Reset sets the elapsed count to zero and stops the watch, so a later CostTime
                // counts only from when the watch is started again.
                mScanTimer.Reset();
            }
        }
    }
}
