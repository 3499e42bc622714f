/// <summary>
/// Lists the numbered states and commands for a state machine, from Bluetooth power and scanning
/// through device connection, ECU communication, memory writes, protocol-specific requests and UI
/// messages. Each number from 0 to 111 has one main name, grouped by subsystem. Many other names
/// are aliases that share those numbers. A switch cannot list two aliases of the same value as
/// separate cases, because C# treats them as duplicate labels. Calling ToString or Enum.GetName on
/// a shared value may return any of its names, so stored or logged text should not be parsed back
/// on the expectation of a particular alias.
/// </summary>
public enum StateMachineStatus
{
  /// <summary>
  /// The leading zeros are only written decimal: 00010 is ten, not an octal or binary value.
  /// </summary>
  None = 00000,
  BlePowerOff = 00001,
  BlePowerOn = 00002,
  BleScan = 00003,

  /// <summary>
  /// Device states 4 to 6 come after the Bluetooth states 1 to 3.
  /// </summary>
  Device_Init = 00004,
  Device_Connect = 00005,
  Device_Disconnect = 00006,

  /// <summary>
  /// Value 7 sits alone between the device states and the communication block that starts at 8.
  /// </summary>
  Enable_Hardware_Alive = 00007,

  /// <summary>
  /// MSG_DEVICE_READ_INFO is another name for this value 8.
  /// </summary>
  Communication_Init = 00008,
  Communication_ResetMemory = 00009,
  Communication_ECU_ID = 00010,
  Communication_VIN = 00011,
  Communication_LV_ID = 00012,
  /// <summary>
  /// Value 13 also goes by MSG_SETTING_MONITTOR_DATA_ID, StartLiveData and Resend_LvCmd_Ack, so all
  /// four compare equal.
  /// </summary>
  Communication_LV = 00013,
  Communication_LV_STOP = 00014,
  Communication_DTC = 00015,
  Communication_Command = 00016,
  Communication_ACT = 00017,
  Communication_Gesture = 00018,
  Communication_FuelConsumption = 00019,

  /// <summary>
  /// Each timing run has an ON and OFF pair, so ON is even and OFF is odd: 0-100 uses 20 and 21,
  /// and 0-400 uses 22 and 23.
  /// </summary>
  Setting_0_100_ON = 00020,
  Setting_0_100_OFF = 00021,
  Setting_0_400_ON = 00022,
  Setting_0_400_OFF = 00023,

  /// <summary>
  /// Communication states resume at 24 after the four timing settings.
  /// </summary>
  Communication_SpeedTimeCalc = 00024,
  Communication_TestPresent = 00025,
  Communication_ErasedMemory = 00026,
  Communication_ReadMemory_For_Setting = 00027,
  Communication_WriteMemory_For_Setting = 00028,

  Communication_WriteMemory_For_SunModeSetting = 00029,
  Communication_WriteMemory_For_NightModeSetting = 00030,
  Communication_WriteMemory_For_ValveMode_Adjust = 00031,
  Communication_WriteMemory_For_ClearFuel = 00032,

  /// <summary>
  /// Each automatic valve mode takes three states in the order RPM, TPS, delay time.
  /// </summary>
  Communication_WriteMemory_For_ValveAutoMode1RpmSetting = 00033,
  Communication_WriteMemory_For_ValveAutoMode1TpsSetting = 00034,
  Communication_WriteMemory_For_ValveAutoMode1DelayTimeSetting = 00035,

  Communication_WriteMemory_For_ValveAutoMode2RpmSetting = 00036,
  Communication_WriteMemory_For_ValveAutoMode2TpsSetting = 00037,
  Communication_WriteMemory_For_ValveAutoMode2DelayTimeSetting = 00038,

  Communication_WriteMemory_For_ValveAutoMode3RpmSetting = 00039,
  Communication_WriteMemory_For_ValveAutoMode3TpsSetting = 00040,
  Communication_WriteMemory_For_ValveAutoMode3DelayTimeSetting = 00041,

  /// <summary>
  /// Value 42 sits between the valve writes that end at 41 and the ODO and trip writes that start
  /// at 43.
  /// </summary>
  Communication_Flash_Test = 00042,

  /// <summary>
  /// Clear comes before set for each counter: ODO clear is 43 and ODO set is 44, then trip clear is
  /// 45 and trip set is 46.
  /// </summary>
  Communication_WriteMemory_For_ClearODO = 00043,
  Communication_WriteMemory_For_SettingODO = 00044,
  Communication_WriteMemory_For_ClearTrip = 00045,
  Communication_WriteMemory_For_SettingTrip = 00046,

  Communication_ClearDTC = 00047,
  Communication_Log = 00048,

  /// <summary>
  /// Front absorber writes take 49 to 54 and rear ones take 55 to 60, in the order comfortable,
  /// normal, sport, each as extend then compress.
  /// </summary>
  Communication_WriteMemory_For_FrontAbsorber_ComfortableMode_Extend = 00049,
  Communication_WriteMemory_For_FrontAbsorber_ComfortableMode_Compress = 00050,
  Communication_WriteMemory_For_FrontAbsorber_NormalMode_Extend = 00051,
  Communication_WriteMemory_For_FrontAbsorber_NormalMode_Compress = 00052,
  Communication_WriteMemory_For_FrontAbsorber_SportMode_Extend = 00053,
  Communication_WriteMemory_For_FrontAbsorber_SportMode_Compress = 00054,

  Communication_WriteMemory_For_RearAbsorber_ComfortableMode_Extend = 00055,
  Communication_WriteMemory_For_RearAbsorber_ComfortableMode_Compress = 00056,
  Communication_WriteMemory_For_RearAbsorber_NormalMode_Extend = 00057,
  Communication_WriteMemory_For_RearAbsorber_NormalMode_Compress = 00058,
  Communication_WriteMemory_For_RearAbsorber_SportMode_Extend = 00059,
  Communication_WriteMemory_For_RearAbsorber_SportMode_Compress = 00060,

  /// <summary>
  /// These two states match the two MelsazoAbsorberManufactureYear values.
  /// </summary>
  SettingMelsazoAbsorberYearBefore2014 = 00061,
  SettingMelsazoAbsorberYearAfter2015 = 00062,

  /// <summary>
  /// Solnera states run from 63 to 75. Reads go RPM, Th, Fi, Ig at 66 to 69, but writes go Fi, Ig,
  /// RPM, Th at 70 to 73, so a read and a write of the same table are not a fixed distance apart.
  /// </summary>
  Communication_Solnera_Init = 00063,
  Communication_Solnera_Block = 00064,
  Communication_Solnera_ResetEcu = 00065,
  Communication_Solnera_Read_Rpm_Grid_Value = 00066,
  Communication_Solnera_Read_Th_Grid_Value = 00067,
  Communication_Solnera_Read_Fi_Map_Value = 00068,
  Communication_Solnera_Read_Ig_Map_Value = 00069,
  Communication_Solnera_Write_Fi_Map_Value = 00070,
  Communication_Solnera_Write_Ig_Map_Value = 00071,
  Communication_Solnera_Write_Rpm_Grid_Value = 00072,
  Communication_Solnera_Write_Th_Grid_Value = 00073,
  Communication_Solnera_ReadModelCode = 00074,
  Communication_Solnera_ReadUstVersion = 00075,

  /// <summary>
  /// Start_Process aliases 76 and MSG_DEVICE_READ_RECORD_MODE_OK aliases Exit at 79.
  /// </summary>
  Communication_Remote_Diagnostic = 00076,
  Communication_Remote_Diagnostic_Read = 00077,
  Communication_Remote_Diagnostic_Write = 00078,
  Communication_Remote_Diagnostic_Exit = 00079,

  Communication_AMQ_Send = 00080,
  Communication_AMQ_Recv = 00081,

  //以下為J1929 相關
  Communication_VIN_With_J1939DataLink_Protocol = 00082,
  /// <summary>
  /// The J1939 states take 82 to 89 in one block.
  /// </summary>
  Communication_AllEcuId_With_J1939DataLink_Protocol = 00083,
  Communication_VehicleInfos_With_J1939DataLink_Protocol = 00084,
  Communication_EcuInfos_With_J1939DataLink_Protocol = 00085,
  Communication_DTC_With_J1939DataLink_Protocol = 00086,
  Communication_Clear_DTC_With_J1939DataLink_Protocol = 00087,
  //將孟加拉J1939的硬體也改為紀錄裝置，雖然只買藍牙螺絲就能使用，但開發時上傳時機是在Connect後，但是不傳送Set Record mode將導致無法上傳EEPROM data
  Communication_Change_to_Record_Mode = 00088,
  /// <summary>
  /// This follows the change to record mode at 88. The note above says upload does not work until
  /// that mode is set.
  /// </summary>
  Communication_Set_Record_Mode_Time_With_J1939DataLink_Protocol = 00089,


  //以下為ICM Notification相關
  Communication_Send_With_LorbefenNotification_Protocol = 00090,
  /// <summary>
  /// The notification protocol states run from 90 to 100.
  /// </summary>
  Communication_Recv_With_LorbefenNotification_Protocol = 00091,
  Communication_SendAndRecv_With_LorbefenNotification_Protocol = 00092,
  Communication_VehicleInfos_With_LorbefenNotification_Protocol = 00093,
  Communication_EcuInfos_With_LorbefenNotification_Protocol = 00094,
  Communication_DTC_With_LorbefenNotification_Protocol = 00095,
  Communication_Clear_DTC_With_LorbefenNotification_Protocol = 00096,
  Communication_Set_Record_Mode_Time_With_LorbefenNotification_Protocol = 00097,
  Communication_Get_Flash_Check_Version_With_LorbefenNotification_Protocol = 00098,
  Communication_Flash_With_LorbefenNotification_Protocol = 00099,
  Communication_Actuator_With_LorbefenNotification_Protocol = 00100,
  /// <summary>
  /// These two map states take 101 and 102, just past the notification block that ends at 100.
  /// </summary>
  Communication_Read_Map_Datas = 00101,
  Communication_Write_Map_Datas = 00102,

  /// <summary>
  /// States with no counterpart above. The highest value is 111; new states must take numbers above it.
  /// </summary>
  MSG_UI_CloseAlertDialog = 00103,
  /// <summary>
  /// Value 104 is distinct from MSG_SETTING_MONITTOR_DATA_ID, which is 13; the names differ only by
  /// the ID suffix.
  /// </summary>
  MSG_SETTING_MONITTOR_DATA = 00104,
  MSG_SETTING_READ_SHIFT = 00105,
  /// <summary>
  /// Value 106 is its own state and not an alias of Communication_Remote_Diagnostic_Read at 77.
  /// </summary>
  Communication_Remote_Diagnostic_Read_Process = 00106,
  Communication_GPS = 00107,
  End_Parameter_Setting = 00108,
  SHOW_PROFESSIONAL = 00109,
  ExportZero2HundredDB = 00110,
  ExportZero24HundredDB = 00111,

  /// <summary>
  /// Other names the app's senders and StateMachine use for the states above.
  /// </summary>
  MSG_DEVICE_SCAN = BleScan, Ble_Registration = BleScan,
  /// <summary>
  /// MSG_DEVICE_SCAN and Ble_Registration on the line above both equal BleScan, which is 3.
  /// </summary>
  MSG_DEVICE_ONLY_CONNECT = Device_Connect,
  MSG_DEVICE_DISCONNECT = Device_Disconnect,
  MSG_DEVICE_READ_INFO = Communication_Init,
  MSG_SETTING_RESET_MEMORY = Communication_ResetMemory,
  MSG_SETTING_MODEL_CODE = Communication_ECU_ID,
  MSG_SETTING_ECU_INFO = Communication_VIN,
  MSG_SETTING_ECU_INFO_AND_DATABASE_OK = Communication_LV_ID,
  MSG_SETTING_MONITTOR_DATA_ID = Communication_LV, StartLiveData = Communication_LV, Resend_LvCmd_Ack = Communication_LV,
  StopLiveData = Communication_LV_STOP, StopLvDataCollection = Communication_LV_STOP,
  MSG_SETTING_READ_DTC = Communication_DTC, DTCCmd = Communication_DTC,
  /// <summary>
  /// Value 17 has five names in all, counting StartSendValveActionThread on the next line.
  /// </summary>
  MSG_SETTING_ACTUATOR_MODE = Communication_ACT, ChangeValveMode = Communication_ACT, Do_Act1 = Communication_ACT,
  StartSendValveActionThread = Communication_ACT,
  MSG_SETTING_GESTURE = Communication_Gesture,
  MSG_SETTING_FUEL_CONSUMPTION = Communication_FuelConsumption,
  COMMUNICATION_START0_100 = Setting_0_100_ON, Timer_0To100 = Setting_0_100_ON,
  COMMUNICATION_STOP0_100 = Setting_0_100_OFF, Zero_100_Stop = Setting_0_100_OFF,
  /// <summary>
  /// Value 23 has only the one alias, COMMUNICATION_STOP0_400, where 20 to 22 each have two.
  /// </summary>
  COMMUNICATION_START0_400 = Setting_0_400_ON, TimerStart_0TO24 = Setting_0_400_ON,
  COMMUNICATION_STOP0_400 = Setting_0_400_OFF,
  COMMUNICATION_SpeedTimeCalc = Communication_SpeedTimeCalc,
  COMMUNICATION_TestPresent = Communication_TestPresent,
  WriteMemory_SunModeBrightness = Communication_WriteMemory_For_SunModeSetting,
  WriteMemory_NightModeBrightness = Communication_WriteMemory_For_NightModeSetting,
  WriteMemory_ValveNormalMode = Communication_WriteMemory_For_ValveMode_Adjust,
  /// <summary>
  /// This alias equals 32.
  /// </summary>
  ClearAVGFuel = Communication_WriteMemory_For_ClearFuel,
  /// <summary>
  /// These nine names map in order onto 33 to 41, one for each RPM, TPS and delay write of the
  /// three auto modes.
  /// </summary>
  WriteMemory_Auto_Mode_1_Rpm = Communication_WriteMemory_For_ValveAutoMode1RpmSetting,
  WriteMemory_Auto_Mode_1_Tps = Communication_WriteMemory_For_ValveAutoMode1TpsSetting,
  WriteMemory_Auto_Mode_1_DelayTime = Communication_WriteMemory_For_ValveAutoMode1DelayTimeSetting,
  WriteMemory_Auto_Mode_2_Rpm = Communication_WriteMemory_For_ValveAutoMode2RpmSetting,
  WriteMemory_Auto_Mode_2_Tps = Communication_WriteMemory_For_ValveAutoMode2TpsSetting,
  WriteMemory_Auto_Mode_2_DelayTime = Communication_WriteMemory_For_ValveAutoMode2DelayTimeSetting,
  WriteMemory_Auto_Mode_3_Rpm = Communication_WriteMemory_For_ValveAutoMode3RpmSetting,
  WriteMemory_Auto_Mode_3_Tps = Communication_WriteMemory_For_ValveAutoMode3TpsSetting,
  WriteMemory_Auto_Mode_3_DelayTime = Communication_WriteMemory_For_ValveAutoMode3DelayTimeSetting,
  /// <summary>
  /// This alias is 47; the J1939 clear at 87 and the notification clear at 96 are separate values.
  /// </summary>
  COMMUNICATION_ClearDTC = Communication_ClearDTC,
  Communication_Remote_Diagnostic_Start_Process = Communication_Remote_Diagnostic,
  /// <summary>
  /// MSG_DEVICE_READ_RECORD_MODE_OK is 79 but MSG_DEVICE_READ_RECORD_MODE below is 88, so the two
  /// similar names are far apart.
  /// </summary>
  MSG_DEVICE_READ_RECORD_MODE_OK = Communication_Remote_Diagnostic_Exit,
  Communication_Remote_Vehicle_Information_VIN = Communication_VIN_With_J1939DataLink_Protocol,
  Communication_AllEcuId_With_J1939_Protocol = Communication_AllEcuId_With_J1939DataLink_Protocol,
  Communication_Remote_Vehicle_Informations = Communication_VehicleInfos_With_J1939DataLink_Protocol,
  Communication_Remote_See_ECU_Informations = Communication_EcuInfos_With_J1939DataLink_Protocol,
  /// <summary>
  /// Ecu_Info and the name above both equal 85.
  /// </summary>
  Ecu_Info = Communication_EcuInfos_With_J1939DataLink_Protocol,
  Communication_Remote_Read_DTC = Communication_DTC_With_J1939DataLink_Protocol,
  Dtc_Lv2 = Communication_DTC_With_J1939DataLink_Protocol,
  Communication_Remote_Clear_DTC = Communication_Clear_DTC_With_J1939DataLink_Protocol,
  /// <summary>
  /// DiagnosisClearCurrentDTCStart and Communication_Remote_Clear_DTC both equal 87.
  /// </summary>
  DiagnosisClearCurrentDTCStart = Communication_Clear_DTC_With_J1939DataLink_Protocol,
  MSG_DEVICE_READ_RECORD_MODE = Communication_Change_to_Record_Mode,
  /// <summary>
  /// This alias is the J1939 state 89, not the notification state at 97.
  /// </summary>
  Communication_Set_Record_Mode_Time = Communication_Set_Record_Mode_Time_With_J1939DataLink_Protocol
}
