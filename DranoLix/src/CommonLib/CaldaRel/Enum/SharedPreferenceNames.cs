namespace CommonLib.CaldaRel.Enum
{
  /// <summary>
  /// Members after GPSAllow number themselves in order. If stored values are keyed by the number,
  /// adding a member anywhere but the end moves every later key.
  /// </summary>
  public enum SharedPreferenceNames
  {
    GPSAllow = 0,
    LogoPath,
    BleDeviceName,
    BleDeviceAddress,
    ShiftRpmDefaultValue,
    Zero2HundrendSecVal,
    Zero24HundrendSecVal,
    VehicleIdentificationNumber,

    OdoMeterDefaultValue,
    DestOilValue,
    RemindOilValue,
    MaintenanceDeadLine,
    RemindODO,
    RemindTrip,
    /// <summary>
    /// 為取代OdoMeterRatio版本行遇O的新欄位。
    /// </summary>
    ODOCompensationPercent,

    //添加一个油耗补偿参数:FuelConsumptionCompensationPercent
    FuelConsumptionCompensationPercent,

    /// <summary>
    /// These follow the compensation entries implicitly, so their numbers depend on everything
    /// declared above them.
    /// </summary>
    MaintenancePeriodValue,
    MaintenanceResetValue,

    UnitKmFlagStatus,

    /// <summary>
    /// The absorber entries hold settings whose values come from the Melsazo absorber enums.
    /// </summary>
    AbsorberManufactureYear,
    SingleAbsorberSidePos,
    FrontAbsorberIndividualMode,
    RearAbsorberIndividualMode,
    IsTheMetricSystemFlag,
  }
}
