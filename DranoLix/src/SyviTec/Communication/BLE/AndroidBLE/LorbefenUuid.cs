/*
 * Central table of the GATT UUIDs used for the Lorbefen device. Each vendor UUID is made by
 * putting a four-hex-digit code in place of XXXX in one base string. The strings are parsed once
 * into Java UUID objects when the type initializes and are exposed as public static fields. The
 * codes come in groups of three: a service ending in 00 and two characteristics ending in 01 and
 * 02, with the first two digits naming the group, from f0 through fa.
 */
using Android.Bluetooth.LE;
using Java.Util;
using System;

namespace SyviTec.Communication.BLE.AndroidBLE
{
    /// <summary>
    /// All members are static readonly, so the values are fixed once the type initializes.
    /// </summary>
    public class LorbefenUuid
    {
        //The standard UUID for the client characteristic configuration descriptor
        private static readonly string NOTIFY_UUID_STR = "00002902-0000-1000-8000-00805f9b34fb";

        //Base UUID
        private static readonly string LORBEFEN_UUID_BASE_STR = "6274XXXX-506f-7765-7265-64627949434d";

        /// <summary>
        /// Replace swaps only the XXXX placeholder; code f000, for example, gives
        /// 6274f000-506f-7765-7265-64627949434d, and the rest of the base is shared by every vendor
        /// UUID.
        /// </summary>
        private static readonly string DM_ITEM_SERVICE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f000");
        private static readonly string DM_ITEM_MULTIPLE_BLOCK_SEND_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f001");
        private static readonly string DM_ITEM_MULTIPLE_BLOCK_RECV_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f002");

        /// <summary>
        /// DM group. From DM_ITEM through RW, the 01 characteristic is named SEND (or
        /// MULTIPLE_BLOCK_SEND) and the 02 one RECV.
        /// </summary>
        private static readonly string DM_SERVICE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f100");
        private static readonly string DM_SEND_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f101");
        private static readonly string DM_RECV_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f102");

        private static readonly string INFO_SERVICE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f200");
        private static readonly string INFO_SEND_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f201");
        private static readonly string INFO_RECV_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f202");

        private static readonly string SETTING_SERVICE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f300");
        private static readonly string SETTING_SEND_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f301");
        private static readonly string SETTING_RECV_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f302");

        private static readonly string DTC_SERVICE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f400");
        private static readonly string DTC_MULTIPLE_BLOCK_SEND_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f401");
        private static readonly string DTC_MULTIPLE_BLOCK_RECV_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f402");

        private static readonly string LOG_SERVICE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f500");
        private static readonly string LOG_MULTIPLE_BLOCK_SEND_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f501");
        private static readonly string LOG_MULTIPLE_BLOCK_RECV_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f502");

        private static readonly string RW_SERVICE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f600");
        private static readonly string RW_SEND_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f601");
        private static readonly string RW_RECV_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f602");

        /// <summary>
        /// From this CUSTOM group on, the naming flips: 01 is READ and 02 is WRITE.
        /// </summary>
        private static readonly string CUSTOM_SERVICE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f700");
        private static readonly string CUSTOM_READ_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f701");
        private static readonly string CUSTOM_WRITE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f702");

        private static readonly string COMMAND_SERVICE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f800");
        private static readonly string COMMAND_READ_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f801");
        private static readonly string COMMAND_WRITE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f802");

        private static readonly string ECU_EXIST_CHECK_SERVICE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f900");
        private static readonly string ECU_EXIST_CHECK_READ_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f901");
        private static readonly string ECU_EXIST_CHECK_WRITE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "f902");
        
        /// <summary>
        /// a is the hex digit after 9, so this group continues the sequence after f9 instead of
        /// starting a new range.
        /// </summary>
        private static readonly string DATA_LINK_J1939_SERVICE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "fa00");
        private static readonly string DATA_LINK_J1939_READ_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "fa01");
        private static readonly string DATA_LINK_J1939_WRITE_UUID_STR = LORBEFEN_UUID_BASE_STR.Replace("XXXX", "fa02");

        /// <summary>
        /// This is the standard Client Characteristic Configuration descriptor; notifications on a
        /// characteristic are turned on by writing to it.
        /// </summary>
        public static readonly UUID CHARACTERISTIC_UPDATE_NOTIFICATION_DESCRIPTOR_UUID = UUID.FromString(NOTIFY_UUID_STR);
        /// <summary>
        /// Static initializers run in declaration order, so the string fields must stay above the
        /// UUID fields that parse them; if one were moved below, FromString would receive null when
        /// the type initializes.
        /// </summary>
        public static readonly UUID DM_ITEM_SERVICE_UUID = UUID.FromString(DM_ITEM_SERVICE_UUID_STR);
        /// <summary>
        /// A malformed string makes UUID.FromString throw during type initialization, which
        /// surfaces as a TypeInitializationException on the first use of any member.
        /// </summary>
        public static readonly UUID DM_ITEM_MULTIPLE_BLOCK_SEND = UUID.FromString(DM_ITEM_MULTIPLE_BLOCK_SEND_STR);
        public static readonly UUID DM_ITEM_MULTIPLE_BLOCK_RECV = UUID.FromString(DM_ITEM_MULTIPLE_BLOCK_RECV_STR);
        /// <summary>
        /// DM_SERVICE_UUID and the DM_ITEM UUIDs belong to different groups (f1 versus f0) despite
        /// the shared prefix in their names.
        /// </summary>
        public static readonly UUID DM_SERVICE_UUID = UUID.FromString(DM_SERVICE_UUID_STR);
        public static readonly UUID DM_SEND_UUID = UUID.FromString(DM_SEND_UUID_STR);
        public static readonly UUID DM_RECV_UUID = UUID.FromString(DM_RECV_UUID_STR);
        public static readonly UUID INFO_SERVICE_UUID = UUID.FromString(INFO_SERVICE_UUID_STR);
        public static readonly UUID INFO_SEND_UUID = UUID.FromString(INFO_SEND_UUID_STR);
        public static readonly UUID INFO_RECV_UUID = UUID.FromString(INFO_RECV_UUID_STR);
        public static readonly UUID SETTING_SERVICE_UUID = UUID.FromString(SETTING_SERVICE_UUID_STR);
        public static readonly UUID SETTING_SEND_UUID = UUID.FromString(SETTING_SEND_UUID_STR);
        public static readonly UUID SETTING_RECV_UUID = UUID.FromString(SETTING_RECV_UUID_STR);
        public static readonly UUID DTC_SERVICE_UUID = UUID.FromString(DTC_SERVICE_UUID_STR);
        public static readonly UUID DTC_MULTIPLE_BLOCK_SEND_UUID = UUID.FromString(DTC_MULTIPLE_BLOCK_SEND_UUID_STR);
        public static readonly UUID DTC_MULTIPLE_BLOCK_RECV_UUID = UUID.FromString(DTC_MULTIPLE_BLOCK_RECV_UUID_STR);
        public static readonly UUID LOG_SERVICE_UUID = UUID.FromString(LOG_SERVICE_UUID_STR);
        public static readonly UUID LOG_MULTIPLE_BLOCK_SEND_UUID = UUID.FromString(LOG_MULTIPLE_BLOCK_SEND_UUID_STR);
        public static readonly UUID LOG_MULTIPLE_BLOCK_RECV_UUID = UUID.FromString(LOG_MULTIPLE_BLOCK_RECV_UUID_STR);
        public static readonly UUID RW_SERVICE_UUID = UUID.FromString(RW_SERVICE_UUID_STR);
        public static readonly UUID RW_SEND_UUID = UUID.FromString(RW_SEND_UUID_STR);
        public static readonly UUID RW_RECV_UUID = UUID.FromString(RW_RECV_UUID_STR);
        public static readonly UUID CUSTOM_SERVICE_UUID = UUID.FromString(CUSTOM_SERVICE_UUID_STR);
        public static readonly UUID CUSTOM_READ_UUID = UUID.FromString(CUSTOM_READ_UUID_STR);
        public static readonly UUID CUSTOM_WRITE_UUID = UUID.FromString(CUSTOM_WRITE_UUID_STR);
        public static readonly UUID COMMAND_SERVICE_UUID = UUID.FromString(COMMAND_SERVICE_UUID_STR);
        public static readonly UUID COMMAND_READ_UUID = UUID.FromString(COMMAND_READ_UUID_STR);
        public static readonly UUID COMMAND_WRITE_UUID = UUID.FromString(COMMAND_WRITE_UUID_STR);
        public static readonly UUID ECU_EXIST_CHECK_SERVICE_UUID = UUID.FromString(ECU_EXIST_CHECK_SERVICE_UUID_STR);
        public static readonly UUID ECU_EXIST_CHECK_READ_UUID = UUID.FromString(ECU_EXIST_CHECK_READ_UUID_STR);
        public static readonly UUID ECU_EXIST_CHECK_WRITE_UUID = UUID.FromString(ECU_EXIST_CHECK_WRITE_UUID_STR);
        /// <summary>
        /// Each public UUID mirrors one private string. Adding a group means adding three strings
        /// above and three UUIDs here, keeping the 00/01/02 suffix pattern.
        /// </summary>
        public static readonly UUID DATA_LINK_J1939_SERVICE_UUID = UUID.FromString(DATA_LINK_J1939_SERVICE_UUID_STR);
        public static readonly UUID DATA_LINK_J1939_READ_UUID = UUID.FromString(DATA_LINK_J1939_READ_UUID_STR);
        public static readonly UUID DATA_LINK_J1939_WRITE_UUID = UUID.FromString(DATA_LINK_J1939_WRITE_UUID_STR);
    }
}
