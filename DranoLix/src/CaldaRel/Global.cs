/*
 * Holds process-wide settings and session state as static fields that any code can read or
 * overwrite, with no locking or setup here. Every field keeps its type default until assigned: 0
 * for numbers and enums, false for flags, null for strings and arrays. The nested structs hold
 * only static members, so they only group related values by name and an instance carries no data.
 * What defines integer message codes in two groups whose values overlap.
 */
using System;

namespace CaldaRel
{
  public static class Global
  {
    //使用的模式:一般/經銷商
    public static int user;
    //程式版本
    public static int systemVersion;
    //是否使用網路
    public static Boolean internet;
    //語言
    public static int Language;
    //訊息傳送介面
    public static int _interface;
    /// <summary>
    /// Unset, ver and swName both hold pq_MOTOR, the 0 member of each enum, even though later
    /// numbers in the two enums differ.
    /// </summary>
    public static HardwareVersion ver;
    public static SW_name swName;
    // 鮑率
    public static Int64 baudRate;
    // Rs232 Port編號
    public static Int16 portNumber;
    //測試模式
    public static Mode mode;
    /// <summary>
    /// Defaults to Diagnosis, since that member is 0.
    /// </summary>
    public static DiagnosisMode diagnosisMode;
    //對lan的偵測結果
    public static MultiLang.LanPattern lan;
    // 資料連結所使用的通訊介面
    public static CommType hwBus;
    //ATP
    public static ATP atp;
    //通訊方式
    public static CanId canId;
    //logo檔儲存路徑
    public static String InstallDir;
    //作業系統檔案路徑
    public static String System;
    //系統內容
    public static String VEHICLE_DATA;
    //車型代號
    public static String Model;
    //資料顯示迴圈流水號
    public static short loop;
    //IDLE時系統輪流送的
    public static short version;
    public static String upgradeVersion;
    //系統版本
    public static String SW_VERSION;
    //hardwareKit版本
    public static String HW_VERSION;
    //hardwareKit版本+系統版本
    public static String HW_SW_Version;
    //hardware版號
    public static String HW_SW_TYPE;
    //IDLE時系統輪流送的通訊版本
    public static short commnuVersion;
    //通訊版本
    public static string targetAddress;
    //對時結果
    public static Boolean SynOK;
    //KWP傳送協議
    public static KwpType KWP_CMD;
    //KWP模式
    public static KwpMode KWP_MODE;
    /// <summary>
    /// Starts as IDLE, the 0 member of SendMode.
    /// </summary>
    public static SendMode KWP_SENDMODE;
    /// <summary>
    /// Unset, this holds _10K4, the 0 member of BaudKwp.
    /// </summary>
    public static BaudKwp KWP_BAUDRATE;
    public static long stringLength;
    /// <summary>
    /// Jagged array: null until assigned, and each inner row is created separately, so both levels
    /// need checking before indexing.
    /// </summary>
    public static string[][] SpecialData;//某些特殊指令效果的值
    public static string[][] standardValue;//標準值
    public static string KWP_ECUID;
    public static string ecuId;
    //自家診斷介面的HeadType
    public static HeadType Headtype;
    //系統編號
    public static string car;
    //系統別
    public static int systemType;
    //台數
    public static short dealerNo;
    //DTC維修代碼
    public static string repairPcode;
    //是否正確登入foolproof
    public static Boolean help_PSW_ok;
    //是否送K.line停止訊號
    public static Boolean unPowerFailure;
    //測試模式時連燈大廳用的diagPipe_c
    public static string diagPin_c;
    public static string saveDatalogPath;
    //使否儲存datalog
    public static Boolean saveDataLog;
    //發給自家硬體的訊息
    public static SendMode WS_SENDMODE;
    //是否授權使用某項燒錄功能
    public static Boolean fcControl;
    /// <summary>
    /// Separate from InfoCluster.serialNo; setting one leaves the other unchanged.
    /// </summary>
    public static string serialNo;
    public static string logFilePath;
    public static string logDirectoryPath;
    //使用量計數
    public static Boolean swOverTime;
    public static string swLimitTime;

    /// <summary>
    /// Only static fields, so its values are reached through Global.Query_cluster and never through
    /// an instance.
    /// </summary>
    public struct Query_cluster
    {
      public static string machineCode;
      public static string carType;
      public static string carBrand;
      public static string carModel;
      public static string year;
      public static string capacity;
      public static string catalog;
      public static string errorCode;
    }

    public struct InfoCluster
    {
      public static string serialNo;
      public static string delar;
      public static string phone;
      public static string fax;
      public static string email;
      public static string HW;
      public static string SW;
      public static string validUntil;
    }

    public struct Vehicle
    {
      //車型年份
      public static string year;
      //Byte enabling
      public static byte phase;
      //車系
      public static string desination;
      //車型
      public static string vehicleMode;
      //VIN
      public static string systemIdentification;
      //引擎型式
      public static string engineType;
      //汽缸數
      public static string cylinderNo;
      public static string Transmission;
      //系統介面協定
      public static byte busType;
    }

    /// <summary>
    /// month and year are separate shorts with no range check here; both read 0 until set.
    /// </summary>
    public struct ValidUntil
    {
      public static short month;
      public static short year;
    }

    //前置機
    public static Boolean igOn;
  }

  //程式提示訊息
  public static class What
  {
    /// <summary>
    /// Codes 0 to 10 form one group, and the DISMISS_MESSAGE group reuses 1 to 6, so CLOSE_SOCKET
    /// and DISMISS_MESSAGE are both 1 and a handler must know which group a code comes from.
    /// </summary>
    public const int STOP_PROGRAM = 0;
    public const int CLOSE_SOCKET = 1;
    public const int STOP_HARDWARE = 2;
    public const int STOP_COMMUNICATION = 3;
    public const int LOAD_SYSTEM_INFO = 4;
    public const int DATA_ASKER = 5;
    public const int INFO_READER = 6;
    public const int ATYPE_ACT = 7;
    public const int ERASE_DTC = 8;
    public const int GET_VIN = 9;
    public const int START = 10;

    public const int DISMISS_MESSAGE = 1;
    public const int ENTER_PROGRAM = 2;
    public const int INIT_PROGRAM = 3;
    public const int REFRESH_LISTVIEW = 4;
    public const int PROGRESS_MESSAGE = 5;
    public const int RELINK = 6;
  }
}
