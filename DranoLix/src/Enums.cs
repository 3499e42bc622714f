/// <summary>
/// Global enumerations for actuator UI controls, ASAM data, length and encoding types, BLE
/// characteristic numbers, communication steps, DTC decoding, ECU links and system groups, file
/// save locations and app functions. Every member has an explicit value, so the numbers stay fixed
/// if members are reordered, and several members are aliases that share another member's value.
/// </summary>
public enum ActuatorUiType
{
    None = -1,
    Button = 0,
    InputHex = 1,
    InputText = 2,
    WheelWithNumbers = 3,
    WheelWithText = 4,
}

public enum AsamBaseDataType
{
    None = 0,
    Int32 = 1,
    UInt32 = 2,
    ByteField = 3,
    Float32 = 4,
    Float64 = 5,
    AsciiString = 6,
    Utf8String = 7,
    Unicode2String = 8,
}

public enum AsamDiagCodedType
{
    None = 0,
    LeadingLengthInfoType = 1,
    ParamLengthInfo = 2,
    MinMaxLengthType = 3,
    StandardLengthType = 4,
}

public enum AsamEncodingType
{
    None = 0,
    BinaryCodedDecimal_Packed = 1,
    BinaryCodedDecinal_UP = 2,
    OnesComplement = 3,
    TwosComplement = 4,
    SignMagnitue = 5,
    Utf8 = 6,
    Ucs2 = 7,
    ISO_8859_1 = 8,
    ISO_8859_2 = 9,
    Windows1252 = 10,
}

/// <summary>
/// Bluetooth SIG assigned numbers for Device Information Service characteristics, in 16-bit UUID
/// shorthand.
/// </summary>
public enum BleUuidAssignNumber
{
    DIS_SerialNumberCh = 0x2A25,
    DIS_FirmwareRevisionCh = 0x2A26,
    DIS_HardwareRevisionCh = 0x2A27,
    DIS_SoftwareRevisionCh = 0x2A28,
    DIS_ManufactureNameCh = 0x2A29,
}

public enum CommMode
{
    NONE = 0,
    BLE_INIT = 1,
    SCAN = 2,
    STOP_SCAN = 3,
    CONNECT = 4,
    DISCONNECT = 5,
    ENABLE_HARDWARE_ALIVE = 6,
    COMMUNICATION_INIT = 7,
    COMMUNICATION_RESET_MEMORY = 8,
    COMMUNICATION_ACT_VALVE = 9,
    COMMUNICATION_LV_ID = 10,
    COMMUNICATION_LV = 11,
    COMMUNICATION_READ_LV_VALUE = 12,
    COMMUNICATION_LV_STOP = 13,
    COMMUNICATION_DTC = 14,
    COMMUNICATION_SETTING = 15,
    COMMUNICATION_INFO = 16,
    COMMUNICATION_LOG = 17,
    COMMUNICATION_READ_WRITE_MEMORY = 18,
    COMMUNICATION_GESTURE = 19,
    COMMUNICATION_TEST_PRESENT = 20,
    COMMUNICATION_ACT_ABSORBER_MODE = 21,
    COMMUNICATION_COMMAND = 22,
    COMMUNICATION_FLASH_TEST = 23,
    COMMUNICATION_ACT = 24,
    COMMUNICATION_CHANGE_TO_RECORD_MODE = 25,
    COMMUNICATION_SEND_WITH_ICMNOTIFICATION_PROTOCOL = 26,
    COMMUNICATION_RECV_WITH_ICMNOTIFICATION_PROTOCOL = 27,
    COMMUNICATION_SEND_AND_RECV_WITH_ICMNOTIFICATION_PROTOCOL = 28,
    COMMUNICATION_SOLNERA_INIT = 29,
    COMMUNICATION_SOLNERA_BLOCK = 30,
    COMMUNICATION_SOLNERA_RESET_ECU = 31,
    COMMUNICATION_SOLNERA_READ_RPM_GRID_VALUE = 32,
    COMMUNICATION_SOLNERA_READ_TH_GRID_VALUE = 33,
    COMMUNICATION_SOLNERA_READ_FI_MAP_VALUE = 34,
    COMMUNICATION_SOLNERA_READ_IG_MAP_VALUE = 35,
    COMMUNICATION_SOLNERA_WRITE_FI_MAP_VALUE = 36,
    COMMUNICATION_SOLNERA_WRITE_IG_MAP_VALUE = 37,
    COMMUNICATION_SOLNERA_WRITE_RPM_GRID_VALUE = 38,
    COMMUNICATION_SOLNERA_WRITE_TH_GRID_VALUE = 39,
    COMMUNICATION_SOLNERA_MODEL_CODE = 40,
    COMMUNICATION_SOLNERA_UST_VERSION = 41,
    COMMUNICATION_REMOTE_DIAGNOSTIC = 42,
    COMMUNICATION_REMOTE_DIAGNOSTIC_READ = 43,
    COMMUNICATION_REMOTE_DIAGNOSTIC_WRITE = 44,
    COMMUNICATION_REMOTE_DIAGNOSTIC_EXIT = 45,
    COMMUNICATION_READ_MAP_DATAS = 46,
    COMMUNICATION_WRITE_MAP_DATAS = 47,
}

public enum DtcDecodeType
{
    None = -1,
    DtcHexCompare = 0,
    BytesBitsPosDecode = 1,
    /// <summary>
    /// DTC_NEW_PLATFORM equals BytesBitsPosDecode (1), so the two cannot be told apart at run time
    /// and ToString may return either name.
    /// </summary>
    DTC_NEW_PLATFORM = BytesBitsPosDecode,
}

public enum EcuCommunicationType
{
    None = -1,
    KLine = 0,
    CAN = 1,
    OBDII = 2,
    /// <summary>
    /// K, KLineCAN and Triggered_At_Power_up all equal KLine (0), and Triggered_Every_Time equals
    /// CAN (1), so a switch cannot have separate cases for an alias and its target.
    /// </summary>
    K = KLine, KLineCAN = KLine, Triggered_At_Power_up = KLine,
    Triggered_Every_Time = CAN,
    /// <summary>
    /// NotSupported and Unknown equal None (-1).
    /// </summary>
    NotSupported = None, Unknown = None,
}

public enum EcuSystemGroup
{
    None = 0,
    Gateway = 1,
    Engine = 2,
    EV = 3,
    ISG = 4,
    OBDII = 9,
    ABS_ASC_ESP = 10,
    EPS = 11,
    BMS = 20,
    MCU = 30,
    ICM = 60,
    VIN = 90,
    /// <summary>
    /// OBD2 is 9 and ABS is 10, while NOT_DEFINE and NotSupported are 0, the same as None.
    /// </summary>
    OBD2 = OBDII, ABS = ABS_ASC_ESP, NOT_DEFINE = None, NotSupported = None,
}

public enum FileSaveType
{
    None = 0,
    AppPrivate = 1,
    ExternalSDCard = 2,
}

/// <summary>
/// The non-zero values are distinct powers of two, so several functions can be combined into one
/// mask with | and tested with &amp;, and None (0) means no bits are set.
/// </summary>
public enum IcmAppFunctions
{
    None = 0,
    EcuInfo = 1,
    Dtc = 2,
    FreezeData = 4,
    LiveData = 8,
    Actuator = 16,
    SpecialFunctions = 32,
}
