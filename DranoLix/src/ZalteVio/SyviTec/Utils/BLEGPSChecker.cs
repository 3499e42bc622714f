/*
 * Shows a dialog that cannot be cancelled, asking the user to turn on GPS, in English or in
 * Traditional or Simplified Chinese. The dialog is built once at construction with the texts for
 * the given language, and GpsStatusCheck shows it whenever the GPS provider is off. Its positive
 * button opens the system location settings and its negative button ends the app process. Show and
 * dismiss are posted to the activity's UI thread, so they can be called from other threads.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Util;
using Java.Lang;
using Process = Android.OS.Process;

namespace ZalteVio.SyviTec.Utils
{
    public class BLEGPSChecker
    {
        private Activity mActivity;
        private Context mContext;
        private string mAppLang;


        private AlertDialog gpsAlertDialog = null;

        /// <summary>
        /// -1 means no icon is set on the dialog; only the second constructor supplies one.
        /// </summary>
        private int alertIconResId = -1;
        /// <summary>
        /// English defaults. CheckAndSwitchUI_I18NText replaces them for zh-TW or zh-CN before the
        /// dialog is built.
        /// </summary>
        private string GPSAlertDialogTitle = "GPS Not Working";
        private string GPSAlertDialogMessage = "Your GPS seems to be disabled, do you want to enable it?\r\n\r\nPress \"Yes\" to GPS Setting page.\r\nPress \"No\" to Exit App.";
        private string GPSAlertDialogPosButtonText = "Yes";
        private string GPSAlertDialogNegButtonText = "No";

        public BLEGPSChecker(Activity activity, string appLanguage = null)
        {
            if (activity == null) throw new System.Exception("The activity argument is null in the GPSChecker.");

            mActivity = activity;
            mContext = mActivity.ApplicationContext;
            mAppLang = appLanguage;
            InitGpsAlertDialog();
        }
        public BLEGPSChecker(Activity activity, int resIconId, string appLanguage = null)
        {
            if (activity == null) throw new System.Exception("The activity argument is null in the GPSChecker.");

            // The icon id must be set before InitGpsAlertDialog so the dialog picks it up.
            alertIconResId = resIconId;
            mAppLang = appLanguage;
            mActivity = activity;
            InitGpsAlertDialog();
        }
        /// <summary>
        /// True on API level 21 or later.
        /// </summary>
        public bool CheckVersion()
        {
            return IsAndroidVersion21orAbove();
        }


        private bool IsAndroidVersion21orAbove()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // Android 5.0 (API level 21) or newer        
                return true;
            }
            else
            {
                // Android 4.4W (API level 20) or older        
                return false;
            }
        }

        /// <summary>
        /// Any other language, including null, keeps the English texts.
        /// </summary>
        private void CheckAndSwitchUI_I18NText()
        {
            if (mAppLang == "zh-TW")
            {
                GPSAlertDialogTitle = "GPS 未作用";
                GPSAlertDialogMessage = "您的GPS開關關閉，是否要開啟 ?\r\n\r\n按下 \"是\" 到設定頁面.\r\n按下 \"否\" 離開程式.";
                GPSAlertDialogPosButtonText = "是";
                GPSAlertDialogNegButtonText = "否";
            }
            else if (mAppLang == "zh-CN")
            {
                GPSAlertDialogTitle = "GPS 未作用";
                GPSAlertDialogMessage = "您的GPS开关关闭，是否要开启 ?\r\n\r\n按下 \"是\" 到设定页面.\r\n按下 \"否\" 离开程序.";
                GPSAlertDialogPosButtonText = "是";
                GPSAlertDialogNegButtonText = "否";
            }
        }

        private void InitGpsAlertDialog()
        {
            if (mActivity == null) return;

            // Texts must be switched before building, because the dialog takes them when it is
            // created.
            CheckAndSwitchUI_I18NText();

            // Built once; later calls leave the existing dialog as it is.
            if (gpsAlertDialog == null && mActivity != null)
            {
                gpsAlertDialog = new AlertDialog.Builder(mActivity).Create();

                gpsAlertDialog.SetTitle(GPSAlertDialogTitle);
                gpsAlertDialog.SetMessage(GPSAlertDialogMessage);
                if (alertIconResId != -1)
                {
                    gpsAlertDialog.SetIcon(alertIconResId);
                }


                // The dialog can be closed only by its buttons, so the user must choose between
                // the settings and exit.
                gpsAlertDialog.SetCanceledOnTouchOutside(false);
                gpsAlertDialog.SetCancelable(false);

                // Positive button: closes the dialog and opens the location source settings. GPS
                // is checked again only when GpsStatusCheck is next called.
                gpsAlertDialog.SetButton(GPSAlertDialogPosButtonText, (sender, args) =>
                {
                    gpsAlertDialog.Dismiss();
                    Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                    mActivity.StartActivity(intent);
                });
                gpsAlertDialog.SetButton2(GPSAlertDialogNegButtonText, (sender, args) =>
                {
                    gpsAlertDialog.Dismiss();
                    CloseApp();
                });
            }
        }

        /// <summary>
        /// 顯示 GPS 狀態 Dialog
        /// </summary>
        public void ShowGpsAlertDialog()
        {
            if (mActivity == null) return;

            if (gpsAlertDialog == null) return;
            if (mActivity == null) return;

            // Skips showing when the dialog is already visible, so repeated checks do not stack
            // it.
            if (!gpsAlertDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() => gpsAlertDialog.Show());
            }
        }

        /// <summary>
        /// 關閉 GPS 狀態 Dialog
        /// </summary>
        public void CloseGpsAlertDialog()
        {
            if (mActivity == null) return;

            if (gpsAlertDialog == null) return;
            if (mActivity == null) return;

            if (gpsAlertDialog.IsShowing)
            {
                mActivity.RunOnUiThread(() => gpsAlertDialog.Dismiss());
            }
        }

        /// <summary>
        /// 看 GPS警告 Dialog是否顯示中
        /// </summary>
        public bool IsGpsAlertDialogShow()
        {
            if (mActivity == null) return false;
            if (gpsAlertDialog == null) return false;
            return gpsAlertDialog.IsShowing;
        }

        /// <summary>
        /// 看 GPS 是否啟用(Enable/Disable)
        /// </summary>
        public bool IsGpsEnable()
        {
            if (mActivity == null) return false;

            // Asks the location service whether the GPS provider specifically is enabled.
            var locationManager = (LocationManager)mActivity.GetSystemService(Context.LocationService);

            return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
        }

        /// <summary>
        /// 監控 GPS 狀態
        /// </summary>
        public void GpsStatusCheck()
        {
            if (mActivity == null) return;

            if (IsGpsEnable() == false)
            {
                ShowGpsAlertDialog();
            }
        }

        /// <summary>
        /// 關閉app
        /// </summary>
        public void CloseApp()
        {
            // Killing its own process ends the app at once, without finishing its activities.
            Process.KillProcess(Process.MyPid());
            JavaSystem.Exit(10);
        }


    }
}
