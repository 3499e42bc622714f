#pragma warning disable 1591

namespace DranoLix
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		public partial class String
		{
			
			// aapt resource value: 0x7f080041
			public const int AREA = 2131230785;
			
			// aapt resource value: 0x7f080079
			public const int BACK = 2131230841;
			
			// aapt resource value: 0x7f080048
			public const int BLE = 2131230792;
			
			// aapt resource value: 0x7f080093
			public const int BLE_ConnectedWaitCommunication = 2131230867;
			
			// aapt resource value: 0x7f080092
			public const int BLE_Connecting = 2131230866;
			
			// aapt resource value: 0x7f08008f
			public const int BLE_Device = 2131230863;
			
			// aapt resource value: 0x7f080089
			public const int BLE_DeviceBeScaned = 2131230857;
			
			// aapt resource value: 0x7f080094
			public const int BLE_DisconnectedAndReconnecting = 2131230868;
			
			// aapt resource value: 0x7f080085
			public const int BLE_NotEnable = 2131230853;
			
			// aapt resource value: 0x7f080082
			public const int BLE_Reconnect_Message = 2131230850;
			
			// aapt resource value: 0x7f080090
			public const int BLE_Scan = 2131230864;
			
			// aapt resource value: 0x7f080091
			public const int BLE_Scanning = 2131230865;
			
			// aapt resource value: 0x7f08008e
			public const int BLE_SwitchTurnOn = 2131230862;
			
			// aapt resource value: 0x7f080040
			public const int BRAND = 2131230784;
			
			// aapt resource value: 0x7f08008a
			public const int BleDeviceListDialog_ItemBeChoice = 2131230858;
			
			// aapt resource value: 0x7f080088
			public const int BleDeviceListDialog_Title = 2131230856;
			
			// aapt resource value: 0x7f080084
			public const int CheckBTSwitchAlertDialog_Title = 2131230852;
			
			// aapt resource value: 0x7f08005f
			public const int Clear_DTC = 2131230815;
			
			// aapt resource value: 0x7f080097
			public const int Complete = 2131230871;
			
			// aapt resource value: 0x7f08003b
			public const int Day = 2131230779;
			
			// aapt resource value: 0x7f080059
			public const int Delay_Time = 2131230809;
			
			// aapt resource value: 0x7f08008c
			public const int Demo = 2131230860;
			
			// aapt resource value: 0x7f08008d
			public const int DemoMode = 2131230861;
			
			// aapt resource value: 0x7f080047
			public const int Devices_Info = 2131230791;
			
			// aapt resource value: 0x7f08005d
			public const int Display_Chart = 2131230813;
			
			// aapt resource value: 0x7f080099
			public const int ExitAPPDialog_Message = 2131230873;
			
			// aapt resource value: 0x7f080098
			public const int ExitAPPDialog_Title = 2131230872;
			
			// aapt resource value: 0x7f08004c
			public const int Firmware = 2131230796;
			
			// aapt resource value: 0x7f080080
			public const int Forget = 2131230848;
			
			// aapt resource value: 0x7f08007f
			public const int Forgot = 2131230847;
			
			// aapt resource value: 0x7f080087
			public const int ForgotDeviceNameDialog_Message = 2131230855;
			
			// aapt resource value: 0x7f080086
			public const int ForgotDeviceNameDialog_Title = 2131230854;
			
			// aapt resource value: 0x7f08006e
			public const int Future_connected_cars = 2131230830;
			
			// aapt resource value: 0x7f080068
			public const int GEAR = 2131230824;
			
			// aapt resource value: 0x7f08005e
			public const int IM_MONITOR_STATUS = 2131230814;
			
			// aapt resource value: 0x7f080095
			public const int Icon_Num_Support = 2131230869;
			
			// aapt resource value: 0x7f080072
			public const int LIVE_DATE = 2131230834;
			
			// aapt resource value: 0x7f08004d
			public const int Light_Adjustment = 2131230797;
			
			// aapt resource value: 0x7f080062
			public const int MODE1 = 2131230818;
			
			// aapt resource value: 0x7f080063
			public const int MODE2 = 2131230819;
			
			// aapt resource value: 0x7f080064
			public const int MODE3 = 2131230820;
			
			// aapt resource value: 0x7f08003c
			public const int Month = 2131230780;
			
			// aapt resource value: 0x7f080076
			public const int NEXT = 2131230838;
			
			// aapt resource value: 0x7f08007d
			public const int NO = 2131230845;
			
			// aapt resource value: 0x7f080049
			public const int Name = 2131230793;
			
			// aapt resource value: 0x7f080069
			public const int Network = 2131230825;
			
			// aapt resource value: 0x7f08007e
			public const int No = 2131230846;
			
			// aapt resource value: 0x7f080051
			public const int NormClose = 2131230801;
			
			// aapt resource value: 0x7f080052
			public const int NormOpen = 2131230802;
			
			// aapt resource value: 0x7f08004f
			public const int Normal_Close = 2131230799;
			
			// aapt resource value: 0x7f080050
			public const int Normal_Open = 2131230800;
			
			// aapt resource value: 0x7f080061
			public const int OFF = 2131230817;
			
			// aapt resource value: 0x7f080067
			public const int OK = 2131230823;
			
			// aapt resource value: 0x7f080060
			public const int ON = 2131230816;
			
			// aapt resource value: 0x7f08007a
			public const int Ok = 2131230842;
			
			// aapt resource value: 0x7f08006f
			public const int P0000 = 2131230831;
			
			// aapt resource value: 0x7f080075
			public const int PREVIOUS = 2131230837;
			
			// aapt resource value: 0x7f08006a
			public const int Photo = 2131230826;
			
			// aapt resource value: 0x7f080077
			public const int RESTORE = 2131230839;
			
			// aapt resource value: 0x7f080056
			public const int RPM = 2131230806;
			
			// aapt resource value: 0x7f080081
			public const int ReconnectAlertDialog_Title = 2131230849;
			
			// aapt resource value: 0x7f08009a
			public const int Record = 2131230874;
			
			// aapt resource value: 0x7f080083
			public const int RescanAlertDialog_Title = 2131230851;
			
			// aapt resource value: 0x7f080078
			public const int SET = 2131230840;
			
			// aapt resource value: 0x7f08005b
			public const int START = 2131230811;
			
			// aapt resource value: 0x7f08005c
			public const int STOP = 2131230812;
			
			// aapt resource value: 0x7f080066
			public const int Setting_Shift = 2131230822;
			
			// aapt resource value: 0x7f08006b
			public const int Shine = 2131230827;
			
			// aapt resource value: 0x7f08008b
			public const int Simulation = 2131230859;
			
			// aapt resource value: 0x7f08004a
			public const int Software = 2131230794;
			
			// aapt resource value: 0x7f080096
			public const int Success = 2131230870;
			
			// aapt resource value: 0x7f080073
			public const int TEMPERATURE = 2131230835;
			
			// aapt resource value: 0x7f080058
			public const int TPS = 2131230808;
			
			// aapt resource value: 0x7f08009b
			public const int Transfer = 2131230875;
			
			// aapt resource value: 0x7f08006c
			public const int Upload = 2131230828;
			
			// aapt resource value: 0x7f080042
			public const int VEHICLE_NAME = 2131230786;
			
			// aapt resource value: 0x7f08004e
			public const int Valve_Mode = 2131230798;
			
			// aapt resource value: 0x7f080053
			public const int Valve_Setting_Auto_Mode1 = 2131230803;
			
			// aapt resource value: 0x7f080054
			public const int Valve_Setting_Auto_Mode2 = 2131230804;
			
			// aapt resource value: 0x7f080055
			public const int Valve_Setting_Auto_Mode3 = 2131230805;
			
			// aapt resource value: 0x7f08004b
			public const int Ver = 2131230795;
			
			// aapt resource value: 0x7f08007b
			public const int YES = 2131230843;
			
			// aapt resource value: 0x7f08003d
			public const int Year = 2131230781;
			
			// aapt resource value: 0x7f08007c
			public const int Yes = 2131230844;
			
			// aapt resource value: 0x7f080012
			public const int abc_action_bar_home_description = 2131230738;
			
			// aapt resource value: 0x7f080013
			public const int abc_action_bar_up_description = 2131230739;
			
			// aapt resource value: 0x7f080014
			public const int abc_action_menu_overflow_description = 2131230740;
			
			// aapt resource value: 0x7f080015
			public const int abc_action_mode_done = 2131230741;
			
			// aapt resource value: 0x7f080016
			public const int abc_activity_chooser_view_see_all = 2131230742;
			
			// aapt resource value: 0x7f080017
			public const int abc_activitychooserview_choose_application = 2131230743;
			
			// aapt resource value: 0x7f080018
			public const int abc_capital_off = 2131230744;
			
			// aapt resource value: 0x7f080019
			public const int abc_capital_on = 2131230745;
			
			// aapt resource value: 0x7f08002e
			public const int abc_font_family_body_1_material = 2131230766;
			
			// aapt resource value: 0x7f08002f
			public const int abc_font_family_body_2_material = 2131230767;
			
			// aapt resource value: 0x7f080030
			public const int abc_font_family_button_material = 2131230768;
			
			// aapt resource value: 0x7f080031
			public const int abc_font_family_caption_material = 2131230769;
			
			// aapt resource value: 0x7f080032
			public const int abc_font_family_display_1_material = 2131230770;
			
			// aapt resource value: 0x7f080033
			public const int abc_font_family_display_2_material = 2131230771;
			
			// aapt resource value: 0x7f080034
			public const int abc_font_family_display_3_material = 2131230772;
			
			// aapt resource value: 0x7f080035
			public const int abc_font_family_display_4_material = 2131230773;
			
			// aapt resource value: 0x7f080036
			public const int abc_font_family_headline_material = 2131230774;
			
			// aapt resource value: 0x7f080037
			public const int abc_font_family_menu_material = 2131230775;
			
			// aapt resource value: 0x7f080038
			public const int abc_font_family_subhead_material = 2131230776;
			
			// aapt resource value: 0x7f080039
			public const int abc_font_family_title_material = 2131230777;
			
			// aapt resource value: 0x7f08001a
			public const int abc_menu_alt_shortcut_label = 2131230746;
			
			// aapt resource value: 0x7f08001b
			public const int abc_menu_ctrl_shortcut_label = 2131230747;
			
			// aapt resource value: 0x7f08001c
			public const int abc_menu_delete_shortcut_label = 2131230748;
			
			// aapt resource value: 0x7f08001d
			public const int abc_menu_enter_shortcut_label = 2131230749;
			
			// aapt resource value: 0x7f08001e
			public const int abc_menu_function_shortcut_label = 2131230750;
			
			// aapt resource value: 0x7f08001f
			public const int abc_menu_meta_shortcut_label = 2131230751;
			
			// aapt resource value: 0x7f080020
			public const int abc_menu_shift_shortcut_label = 2131230752;
			
			// aapt resource value: 0x7f080021
			public const int abc_menu_space_shortcut_label = 2131230753;
			
			// aapt resource value: 0x7f080022
			public const int abc_menu_pelvetro_shortcut_label = 2131230754;
			
			// aapt resource value: 0x7f080023
			public const int abc_prepend_shortcut_label = 2131230755;
			
			// aapt resource value: 0x7f080024
			public const int abc_search_hint = 2131230756;
			
			// aapt resource value: 0x7f080025
			public const int abc_searchview_description_clear = 2131230757;
			
			// aapt resource value: 0x7f080026
			public const int abc_searchview_description_query = 2131230758;
			
			// aapt resource value: 0x7f080027
			public const int abc_searchview_description_search = 2131230759;
			
			// aapt resource value: 0x7f080028
			public const int abc_searchview_description_submit = 2131230760;
			
			// aapt resource value: 0x7f080029
			public const int abc_searchview_description_voice = 2131230761;
			
			// aapt resource value: 0x7f08002a
			public const int abc_shareactionprovider_share_with = 2131230762;
			
			// aapt resource value: 0x7f08002b
			public const int abc_shareactionprovider_share_with_application = 2131230763;
			
			// aapt resource value: 0x7f08002c
			public const int abc_toolbar_collapse_description = 2131230764;
			
			// aapt resource value: 0x7f0800aa
			public const int already_choice_max_count = 2131230890;
			
			// aapt resource value: 0x7f0800d0
			public const int already_got_professional_permission = 2131230928;
			
			// aapt resource value: 0x7f08003e
			public const int app_name = 2131230782;
			
			// aapt resource value: 0x7f0800ab
			public const int attention_title = 2131230891;
			
			// aapt resource value: 0x7f0800e8
			public const int ble_signal_weak = 2131230952;
			
			// aapt resource value: 0x7f0800d3
			public const int bt_switch_poweroff_alert_msg = 2131230931;
			
			// aapt resource value: 0x7f0800d2
			public const int bt_switch_poweroff_alert_title = 2131230930;
			
			// aapt resource value: 0x7f0800d6
			public const int camera_enable_title = 2131230934;
			
			// aapt resource value: 0x7f0800d7
			public const int camera_permission_request_msg = 2131230935;
			
			// aapt resource value: 0x7f0800be
			public const int change_ecu_group = 2131230910;
			
			// aapt resource value: 0x7f0800ae
			public const int change_to_record_mode = 2131230894;
			
			// aapt resource value: 0x7f0800cf
			public const int checksum_error = 2131230927;
			
			// aapt resource value: 0x7f0800bd
			public const int clear_dtc = 2131230909;
			
			// aapt resource value: 0x7f0800b0
			public const int close_app = 2131230896;
			
			// aapt resource value: 0x7f080001
			public const int common_google_play_services_enable_button = 2131230721;
			
			// aapt resource value: 0x7f080002
			public const int common_google_play_services_enable_text = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int common_google_play_services_enable_title = 2131230723;
			
			// aapt resource value: 0x7f080004
			public const int common_google_play_services_install_button = 2131230724;
			
			// aapt resource value: 0x7f080005
			public const int common_google_play_services_install_text = 2131230725;
			
			// aapt resource value: 0x7f080006
			public const int common_google_play_services_install_title = 2131230726;
			
			// aapt resource value: 0x7f080007
			public const int common_google_play_services_notification_channel_name = 2131230727;
			
			// aapt resource value: 0x7f080008
			public const int common_google_play_services_notification_ticker = 2131230728;
			
			// aapt resource value: 0x7f080000
			public const int common_google_play_services_unknown_issue = 2131230720;
			
			// aapt resource value: 0x7f080009
			public const int common_google_play_services_unsupported_text = 2131230729;
			
			// aapt resource value: 0x7f08000a
			public const int common_google_play_services_update_button = 2131230730;
			
			// aapt resource value: 0x7f08000b
			public const int common_google_play_services_update_text = 2131230731;
			
			// aapt resource value: 0x7f08000c
			public const int common_google_play_services_update_title = 2131230732;
			
			// aapt resource value: 0x7f08000d
			public const int common_google_play_services_updating_text = 2131230733;
			
			// aapt resource value: 0x7f08000e
			public const int common_google_play_services_wear_update_text = 2131230734;
			
			// aapt resource value: 0x7f08000f
			public const int common_open_on_phone = 2131230735;
			
			// aapt resource value: 0x7f080010
			public const int common_signin_button_text = 2131230736;
			
			// aapt resource value: 0x7f080011
			public const int common_signin_button_text_long = 2131230737;
			
			// aapt resource value: 0x7f08006d
			public const int confirm = 2131230829;
			
			// aapt resource value: 0x7f08009e
			public const int create_amq_connection_error = 2131230878;
			
			// aapt resource value: 0x7f0800e5
			public const int dtc_communication = 2131230949;
			
			// aapt resource value: 0x7f0800e7
			public const int dtc_communication_failed = 2131230951;
			
			// aapt resource value: 0x7f0800e6
			public const int dtc_communication_ok = 2131230950;
			
			// aapt resource value: 0x7f0800b8
			public const int dtc_current = 2131230904;
			
			// aapt resource value: 0x7f0800b9
			public const int dtc_history = 2131230905;
			
			// aapt resource value: 0x7f0800ba
			public const int dtc_pending = 2131230906;
			
			// aapt resource value: 0x7f0800d1
			public const int ecu_disconnect = 2131230929;
			
			// aapt resource value: 0x7f0800b5
			public const int ecu_programe_flashing = 2131230901;
			
			// aapt resource value: 0x7f0800cd
			public const int exit_professional_mode = 2131230925;
			
			// aapt resource value: 0x7f0800a7
			public const int exit_when_amq_communication_enabled = 2131230887;
			
			// aapt resource value: 0x7f0800c2
			public const int failed_lower = 2131230914;
			
			// aapt resource value: 0x7f0800c4
			public const int failed_upper = 2131230916;
			
			// aapt resource value: 0x7f0800b7
			public const int getting_ecu_info = 2131230903;
			
			// aapt resource value: 0x7f0800d4
			public const int gps_enable_title = 2131230932;
			
			// aapt resource value: 0x7f0800d5
			public const int gps_permission_request_msg = 2131230933;
			
			// aapt resource value: 0x7f0800de
			public const int hardware_is_learning = 2131230942;
			
			// aapt resource value: 0x7f0800db
			public const int init_communication = 2131230939;
			
			// aapt resource value: 0x7f0800dd
			public const int init_communication_failed = 2131230941;
			
			// aapt resource value: 0x7f0800dc
			public const int init_communication_ok = 2131230940;
			
			// aapt resource value: 0x7f0800d8
			public const int init_icmdb = 2131230936;
			
			// aapt resource value: 0x7f0800da
			public const int init_icmdb_failed = 2131230938;
			
			// aapt resource value: 0x7f0800d9
			public const int init_icmdb_ok = 2131230937;
			
			// aapt resource value: 0x7f0800a5
			public const int invert_selection = 2131230885;
			
			// aapt resource value: 0x7f080070
			public const int item_dtc_text = 2131230832;
			
			// aapt resource value: 0x7f080071
			public const int item_dtclist_text = 2131230833;
			
			// aapt resource value: 0x7f080044
			public const int km_0_100 = 2131230788;
			
			// aapt resource value: 0x7f0800e2
			public const int lv_id_communication = 2131230946;
			
			// aapt resource value: 0x7f0800e4
			public const int lv_id_communication_failed = 2131230948;
			
			// aapt resource value: 0x7f0800e3
			public const int lv_id_communication_ok = 2131230947;
			
			// aapt resource value: 0x7f080043
			public const int m_0_400 = 2131230787;
			
			// aapt resource value: 0x7f0800bc
			public const int no_dtc_content = 2131230908;
			
			// aapt resource value: 0x7f0800bb
			public const int no_dtc_title = 2131230907;
			
			// aapt resource value: 0x7f0800a2
			public const int not_select_lv_item_message = 2131230882;
			
			// aapt resource value: 0x7f0800b4
			public const int pause_ecu_flash = 2131230900;
			
			// aapt resource value: 0x7f0800c8
			public const int plz_send_lv_data_first = 2131230920;
			
			// aapt resource value: 0x7f0800c0
			public const int professional_mode = 2131230912;
			
			// aapt resource value: 0x7f0800bf
			public const int professional_permission_request = 2131230911;
			
			// aapt resource value: 0x7f0800cc
			public const int record_process_failed = 2131230924;
			
			// aapt resource value: 0x7f0800cb
			public const int record_process_succeeded = 2131230923;
			
			// aapt resource value: 0x7f0800c1
			public const int remote_server_connected = 2131230913;
			
			// aapt resource value: 0x7f0800c7
			public const int request_ecu_supported_lv_failed = 2131230919;
			
			// aapt resource value: 0x7f0800c6
			public const int request_ecu_supported_lv_succeeded = 2131230918;
			
			// aapt resource value: 0x7f08003f
			public const int rpm_setting_title = 2131230783;
			
			// aapt resource value: 0x7f08002d
			public const int search_menu_title = 2131230765;
			
			// aapt resource value: 0x7f0800a3
			public const int select_all_items = 2131230883;
			
			// aapt resource value: 0x7f0800a4
			public const int select_none = 2131230884;
			
			// aapt resource value: 0x7f0800ca
			public const int send_lv_data_failed = 2131230922;
			
			// aapt resource value: 0x7f0800c9
			public const int send_lv_data_succeeded = 2131230921;
			
			// aapt resource value: 0x7f0800b1
			public const int show_message_afrer_record_mode_succeeded = 2131230897;
			
			// aapt resource value: 0x7f08009c
			public const int start_amq_communication = 2131230876;
			
			// aapt resource value: 0x7f08009f
			public const int start_amq_record_message = 2131230879;
			
			// aapt resource value: 0x7f0800b2
			public const int start_ecu_flash = 2131230898;
			
			// aapt resource value: 0x7f0800ac
			public const int start_record = 2131230892;
			
			// aapt resource value: 0x7f0800af
			public const int start_record_attention_message = 2131230895;
			
			// aapt resource value: 0x7f0800a6
			public const int start_to_send_lv_data = 2131230886;
			
			// aapt resource value: 0x7f08003a
			public const int status_bar_notification_info_overflow = 2131230778;
			
			// aapt resource value: 0x7f08009d
			public const int stop_amq_communication = 2131230877;
			
			// aapt resource value: 0x7f0800a0
			public const int stop_amq_record_message = 2131230880;
			
			// aapt resource value: 0x7f0800b3
			public const int stop_ecu_flash = 2131230899;
			
			// aapt resource value: 0x7f0800ad
			public const int stop_record = 2131230893;
			
			// aapt resource value: 0x7f080045
			public const int string_tvTitle3 = 2131230789;
			
			// aapt resource value: 0x7f0800c3
			public const int succdded_lower = 2131230915;
			
			// aapt resource value: 0x7f0800c5
			public const int succdded_upper = 2131230917;
			
			// aapt resource value: 0x7f080046
			public const int unit_l = 2131230790;
			
			// aapt resource value: 0x7f080057
			public const int unit_rpm = 2131230807;
			
			// aapt resource value: 0x7f08005a
			public const int unit_sec = 2131230810;
			
			// aapt resource value: 0x7f080065
			public const int unit_speed = 2131230821;
			
			// aapt resource value: 0x7f080074
			public const int unit_speed1 = 2131230836;
			
			// aapt resource value: 0x7f0800ce
			public const int unknown_command = 2131230926;
			
			// aapt resource value: 0x7f0800df
			public const int vin_communication = 2131230943;
			
			// aapt resource value: 0x7f0800e1
			public const int vin_communication_failed = 2131230945;
			
			// aapt resource value: 0x7f0800e0
			public const int vin_communication_ok = 2131230944;
			
			// aapt resource value: 0x7f0800a9
			public const int warning_message = 2131230889;
			
			// aapt resource value: 0x7f0800a8
			public const int warning_title = 2131230888;
			
			// aapt resource value: 0x7f0800b6
			public const int wating_for_ecu_flash_programming = 2131230902;
			
			// aapt resource value: 0x7f0800a1
			public const int wifi_consume_message = 2131230881;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
