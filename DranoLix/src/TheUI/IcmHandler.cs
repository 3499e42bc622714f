/*
 * Receives Android messages and reacts to the ones named by IcmMessage, matching message.What
 * against the enum's numeric values. Only the two fragment-change messages have an effect, each
 * showing a short toast through the stored context. Every other code, known or unknown, is
 * ignored.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace TheUI
{
    public class IcmHandler : Handler
    {
        /// <summary>
        /// The handler message.
        /// </summary>
        public enum IcmMessage
        {
            /// <summary>
            /// 測試使用
            /// </summary>
            MSG1 = 2,
            /// <summary>
            /// 測試使用
            /// </summary>
            MSG2 = 3,
            /// <summary>
            /// 測試使用
            /// </summary>
            MSG3 = 4,
            /// <summary>
            /// 切換至不同的Fragment
            /// </summary>
            MSG_CHANGE_FRAGMENT_HOME = 101,
            /// <summary>
            /// 切換至不同的Fragment
            /// </summary>
            MSG_CHANGE_FRAGMENT_LOG = 102,
            /// <summary>
            /// 建立UI執行緒
            /// </summary>
            MSG_CREATE_UI_THREAD = 201,
            /// <summary>
            /// 建立通訊執行緒
            /// </summary>
            MSG_CREATE_COMM_THREAD = 202,
            /// <summary>
            /// 建立藍牙服務
            /// </summary>
            MSG_BLE_INIT = 301
        }

        private Context mContext = null;

        /// <summary>
        /// The implicit base call is Handler's parameterless constructor, which binds to the looper
        /// of the constructing thread. HandleMessage therefore runs on that thread, which must have
        /// a looper and, for the toasts, be able to show UI.
        /// </summary>
        public IcmHandler(Context context)
        {
            this.mContext = context;
        }

        public override void HandleMessage(Message message)
        {
            // What carries the int value of an IcmMessage member, for example 101 for
            // MSG_CHANGE_FRAGMENT_HOME.
            switch (message.What)
            {
                case (int)IcmMessage.MSG1:
                    break;
                case (int)IcmMessage.MSG2:
                    break;
                case (int)IcmMessage.MSG3:
                    break;
                case (int)IcmMessage.MSG_CHANGE_FRAGMENT_HOME:
                    Toast.MakeText(mContext, "HOME Pressed.", ToastLength.Short).Show();
                    break;
                case (int)IcmMessage.MSG_CHANGE_FRAGMENT_LOG:
                    Toast.MakeText(mContext, "LOG Pressed.", ToastLength.Short).Show();
                    break;
                case (int)IcmMessage.MSG_CREATE_UI_THREAD:
                    break;
                case (int)IcmMessage.MSG_CREATE_COMM_THREAD:
                    break;
                case (int)IcmMessage.MSG_BLE_INIT:
                    break;
                default:
                    break;
            }
        }
    }
}
