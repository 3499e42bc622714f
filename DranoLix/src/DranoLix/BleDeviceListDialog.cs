using System.Collections.Generic;
using Android.App;
using Android.Widget;
using SyviTec.Communication.BLE.AndroidBLE;

namespace DranoLix
{
    /// <summary>
    /// Lists the BLE devices reported by the scan, one line per address. Picking one stops the
    /// scan, hands the device name to BleDeviceNameGetterConfirmCallback and connects to that
    /// address; the connected callback then stores the name for the next start.
    /// </summary>
    public class BleDeviceListDialog
    {
        public BleDeviceNameConfirmGetter.GetBleDeviceNameConfirmDelegate BleDeviceNameGetterConfirmCallback;

        private Activity mActivity;
        private BLEWrapper mBLEWrapper;
        private ArrayAdapter<string> adapter;
        private List<string> macAddresses = new List<string>();
        private AlertDialog dialog;

        public BleDeviceListDialog(Activity activity, BLEWrapper bleWrapper)
        {
            mActivity = activity;
            mBLEWrapper = bleWrapper;
            adapter = new ArrayAdapter<string>(activity, Android.Resource.Layout.SimpleListItem1);
            dialog = new AlertDialog.Builder(activity)
                .SetTitle(Resource.String.BleDeviceListDialog_Title)
                .SetAdapter(adapter, (s, e) => OnDeviceChosen(e.Which))
                .SetCancelable(false)
                .Create();
        }

        public bool IsShowing
        {
            get { return dialog.IsShowing; }
        }

        public void Show()
        {
            dialog.Show();
        }

        /// <summary>
        /// Called from the scan callback; the list is changed on the UI thread, and an address
        /// already listed is not added again.
        /// </summary>
        public void Add(string deviceName, string macAddress)
        {
            mActivity.RunOnUiThread(() =>
            {
                if (macAddresses.Contains(macAddress))
                {
                    return;
                }
                macAddresses.Add(macAddress);
                adapter.Add(deviceName);
            });
        }

        private void OnDeviceChosen(int position)
        {
            string deviceName = adapter.GetItem(position).ToString();
            Toast.MakeText(mActivity, mActivity.Resources.GetString(Resource.String.BleDeviceListDialog_ItemBeChoice) + deviceName, ToastLength.Short).Show();

            mBLEWrapper.StopScanning();
            BleDeviceNameGetterConfirmCallback?.Invoke(deviceName);
            mBLEWrapper.Connect(macAddresses[position]);
        }
    }
}
