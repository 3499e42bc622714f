// Resource ids the code uses that Resource.Drawable.Designer.cs and Resource.String.Designer.cs lack
// (layouts, ids, raw, colours, style, and the drawables and strings missing from them), for the files
// under Resources/. LvCloudFragmentt's literal
// numbers are the ids of fragment_lv_cloud, list_item, lvItems, btnSendLv, btnChoiceAllItems,
// btnCancelAllItems and llBtnContainer.
// Files in namespaces outside DranoLix (TheUI, UI.Adapters) reach the class through this alias.
global using Resource = DranoLix.Resource;

namespace DranoLix
{
    public partial class Resource
    {
        public partial class Color
        {
            public const int orange = 2131099648;
            public const int PaleTurquoise = 2131099649;
        }

        public partial class Drawable
        {
            public const int dtc_button_dark = 2130838974;
            public const int dtc_button_gray = 2130838975;
            public const int ecuinfo_button_dark = 2130838976;
            public const int ecuinfo_button_gray = 2130838977;
            public const int flashecu_button_dark = 2130838978;
            public const int flashecu_button_gray = 2130838979;
            public const int home_button_dark = 2130838980;
            public const int home_button_gray = 2130838981;
            public const int ic_cl_fault_red = 2130838982;
            public const int ic_cl_green = 2130838983;
            public const int ic_lean_blue = 2130838984;
            public const int ic_lean_gray = 2130838985;
            public const int ic_none = 2130838986;
            public const int ic_ol_drive_orange = 2130838987;
            public const int ic_ol_fault_red = 2130838988;
            public const int ic_ol_orange = 2130838989;
            public const int ic_rich_red = 2130838990;
            public const int livedata_button_dark = 2130838991;
            public const int livedata_button_gray = 2130838992;
            public const int log_button_dark = 2130838993;
            public const int log_button_gray = 2130838994;
            public const int lvcloud_button_dark = 2130838995;
            public const int lvcloud_button_gray = 2130838996;
            public const int lvicon_button_dark = 2130838997;
            public const int lvicon_button_gray = 2130838998;
            public const int maintenance_button_dark = 2130838999;
            public const int maintenance_button_gray = 2130839000;
            public const int map_button_dark = 2130839001;
            public const int map_button_gray = 2130839002;
            public const int remotediag_button_dark = 2130839003;
            public const int remotediag_button_gray = 2130839004;
            public const int setting_icon = 2130839005;
            public const int shiftgauge_button_dark = 2130839006;
            public const int shiftgauge_button_gray = 2130839007;
            public const int testfunc_button_dark = 2130839008;
            public const int testfunc_button_gray = 2130839009;
            public const int valve_button_dark = 2130839010;
            public const int valve_button_gray = 2130839011;
            public const int zerotohundred_button_dark = 2130839012;
            public const int zerotohundred_button_gray = 2130839013;
            public const int zerotohundredfeetooetfifty_button_dark = 2130839014;
            public const int zerotohundredfeetooetfifty_button_gray = 2130839015;
        }

        public partial class Id
        {
            public const int btn0_100 = 2131427328;
            public const int btn0_400 = 2131427329;
            public const int btn_clear_dtc = 2131427330;
            public const int btnAct = 2131427331;
            public const int btnActuator = 2131427332;
            public const int btnAmq = 2131427333;
            public const int btnBack = 2131427334;
            public const int btnClearAVG = 2131427335;
            public const int btnClearR0_100 = 2131427336;
            public const int btnClearR0_400 = 2131427337;
            public const int btnDisplayChart = 2131427338;
            public const int btnDTC = 2131427339;
            public const int btnEcuInfo = 2131427340;
            public const int btnFlashEcu = 2131427341;
            public const int btnHome = 2131427342;
            public const int btnLiveData = 2131427343;
            public const int btnLoadGif = 2131427344;
            public const int btnLog = 2131427345;
            public const int btnLvCloud = 2131427346;
            public const int btnLVIcon = 2131427347;
            public const int btnMaintenance = 2131427348;
            public const int btnMap = 2131427349;
            public const int btnNext = 2131427350;
            public const int btnOK = 2131427351;
            public const int btnPlayGif = 2131427352;
            public const int btnPrevious = 2131427353;
            public const int btnRemoteDiag = 2131427354;
            public const int btnRestore = 2131427355;
            public const int btnRunChart = 2131427356;
            public const int btnSettings = 2131427357;
            public const int btnShift = 2131427358;
            public const int btnStart = 2131427359;
            public const int btnStartEcuFlash = 2131427360;
            public const int btnStopGif = 2131427361;
            public const int btnTestFunc = 2131427362;
            public const int btnValve = 2131427363;
            public const int dynamicCreatedFrame = 2131427364;
            public const int etActInput = 2131427365;
            public const int fragmentContainer = 2131427366;
            public const int frameLayout = 2131427367;
            public const int gif_imageview = 2131427368;
            public const int HScrollView = 2131427369;
            public const int img_fuel_status_1 = 2131427370;
            public const int img_fuel_status_2 = 2131427371;
            public const int img_short_term_fuel_trim_bank_1 = 2131427372;
            public const int img_short_term_fuel_trim_bank_2 = 2131427373;
            public const int ivLogo = 2131427374;
            public const int line = 2131427375;
            public const int listview_gauges = 2131427376;
            public const int livedata_gauge = 2131427377;
            public const int llFrame = 2131427378;
            public const int LLHeaderWrapper = 2131427379;
            public const int LLTitleWrapper = 2131427380;
            public const int lst_dtc = 2131427381;
            public const int lvActFunction = 2131427382;
            public const int mainListView = 2131427383;
            public const int mVideoView = 2131427384;
            public const int pbProgress = 2131427385;
            public const int radioGroup = 2131427386;
            public const int rbCurrentDtc = 2131427387;
            public const int rbHistoryDtc = 2131427388;
            public const int rbPendingDtc = 2131427389;
            public const int rbValveMODE1 = 2131427390;
            public const int rbValveMODE2 = 2131427391;
            public const int rbValveMODE3 = 2131427392;
            public const int rgDtcType = 2131427393;
            public const int rgEcuSystem = 2131427394;
            public const int svFrame = 2131427395;
            public const int tChartContainer = 2131427396;
            public const int textViewTime = 2131427397;
            public const int title = 2131427398;
            public const int tv0_100 = 2131427399;
            public const int tv0_400 = 2131427400;
            public const int tv_brand = 2131427401;
            public const int tv_vehicle_name = 2131427402;
            public const int tv_vin = 2131427403;
            public const int tvArea = 2131427404;
            public const int tvAVG = 2131427405;
            public const int tvBrand = 2131427406;
            public const int tvDMItem = 2131427407;
            public const int tvDMUnit = 2131427408;
            public const int tvDMValue = 2131427409;
            public const int tvEcuItem = 2131427410;
            public const int tvEcuValue = 2131427411;
            public const int tvStatus = 2131427412;
            public const int tvTitle = 2131427413;
            public const int tvVIN = 2131427414;
            public const int unit = 2131427415;
            public const int value = 2131427416;
            public const int valUnit = 2131427417;
            public const int vhicleParameterLV = 2131427418;
            public const int view6 = 2131427419;
            public const int wheelPicker1 = 2131427420;
            public const int youtube_player = 2131427421;
            public const int btnSendLv = 2131427501;
            public const int llBtnContainer = 2131427509;
            public const int lvItems = 2131427557;
            public const int btnChoiceAllItems = 2131427558;
            public const int btnCancelAllItems = 2131427559;
        }

        public partial class Layout
        {
            public const int ActiveTestFragment = 2130903040;
            public const int ActiveTestMenuLayout = 2130903041;
            public const int activity_main = 2130903042;
            public const int ActuatorButtonLayout = 2130903043;
            public const int ecu_main = 2130903044;
            public const int fg_home = 2130903045;
            public const int fg_live_data = 2130903046;
            public const int fragment_act_input = 2130903047;
            public const int fragment_act_menu = 2130903048;
            public const int fragment_act_wheel = 2130903049;
            public const int fragment_dtc_page = 2130903050;
            public const int fragment_flash_ecu = 2130903051;
            public const int fragment_log = 2130903052;
            public const int fragment_professional = 2130903053;
            public const int layout_item_lst_datamonitor_data = 2130903054;
            public const int layout_item_lst_ecu = 2130903055;
            public const int layout_live_data_gauges = 2130903056;
            public const int layout_splash_video = 2130903057;
            public const int MonitorValueCell = 2130903058;
            public const int ValveActListChildCell = 2130903059;
            public const int ValveActListParentCell = 2130903060;
            public const int ValveSubUi = 2130903061;
            public const int Zero24HundredFragmentSubUi = 2130903062;
            public const int Zero24HundredSubFragmentUi = 2130903063;
            public const int Zero2HundredFragmentSubUi = 2130903064;
            public const int fragment_lv_cloud = 2130903097;
            public const int list_item = 2130903146;
        }

        public partial class Raw
        {
            public const int IPE_LOGO = 2131034112;
        }

        public partial class String
        {
            public const int AlertDialogBtn_Forgot = 2131230953;
            public const int AlertDialogBtn_No = 2131230954;
            public const int AlertDialogBtn_Yes = 2131230955;
            public const int AlertDialogMsg_AmqWifiConsumeConfirm = 2131230956;
            public const int AlertDialogMsg_BluetoothConnectionFail = 2131230957;
            public const int AlertDialogMsg_ExitAPP = 2131230958;
            public const int AlertDialogMsg_ExitProfessional_AMQ = 2131230959;
            public const int AlertDialogMsg_LostBtConnection = 2131230960;
            public const int AlertDialogMsg_Professional_Request = 2131230961;
            public const int AlertDialogTitle_BluetoothCommunicationException = 2131230962;
            public const int AlertDialogTitle_CommunicationException = 2131230963;
            public const int AlertDialogTitle_ComportConnectionException = 2131230964;
            public const int AlertDialogTitle_ExitAPP = 2131230965;
            public const int AlertDialogTitle_LostBtConnection = 2131230966;
            public const int AlertDialogTitle_Professional_Request = 2131230967;
            public const int change_to_record_mode_failed = 2131230968;
            public const int dialog_message_getting_icmdb_and_initialize = 2131230969;
            public const int dialog_message_got_icmdb_and_initialize_done = 2131230970;
            public const int dtc_no_dtc_code = 2131230971;
            public const int dtc_no_dtc_name = 2131230972;
            public const int EnterPageFailReason_Timeout = 2131230973;
            public const int get_ecu_info = 2131230974;
            public const int K_Line_Needed_To_Cancel_All = 2131230975;
            public const int MSG_BLEDEVIVE_CONNECTION_STATUS = 2131230976;
            public const int MSG_CHECK_BT_SWITCH = 2131230977;
            public const int MSG_DEVICE_CONNECTED_133_ERROR = 2131230978;
            public const int MSG_DEVICE_DISCONNECTED = 2131230979;
            public const int MSG_DEVICE_READ = 2131230980;
            public const int MSG_DEVICE_READING = 2131230981;
            public const int MSG_DEVICE_READING_FAILED = 2131230982;
            public const int MSG_DEVICE_READING_MODLE_CODE = 2131230983;
            public const int MSG_DEVICE_READING_VINS = 2131230984;
            public const int MSG_READING = 2131230985;
            public const int Program_Flash_PermissionEnable = 2131230986;
            public const int ProgressDialog_RediscoveryDevices = 2131230987;
            public const int ProgressDialog_SearchComportList = 2131230988;
            public const int ProgressDialog_Title_Exchanging = 2131230989;
            public const int rbCurrentDtc = 2131230990;
            public const int rbHistoryDtc = 2131230991;
            public const int rbPendingDtc = 2131230992;
            public const int start_lv_uploads = 2131230993;
            public const int start_lv_uploads_failed = 2131230994;
        }

        public partial class Style
        {
            public const int Theme_Splash = 2131361792;
        }
    }
}
