/// <summary>
/// Data Monitor SN
/// </summary>
public enum LiveDataItemsSN
{
  // Common Item
  VSS = 1,
  /// <summary>
  /// Common items take the low numbers; custom serial numbers are kept away from them to avoid
  /// clashes.
  /// </summary>
  RPM = 2,

  // 自訂義的Sn不要與Common衝突
  ValveControlStatus = 30,

  //(1079)Fuel System SN=115
  Fuel_System_1_Status = 115,
  /// <summary>
  /// The serial numbers follow the table groups named in the comments, so they are not consecutive.
  /// </summary>
  Fuel_System_2_Status = 116,

  //(2375)Fuel Trim SN=119
  Short_Term_Fuel_Trim_Bank_1 = 119,
  Short_Term_Fuel_Trim_Bank_2 = 123,

  //(2561)Oxygen Sensor Readings SN=144
  Oxygen_Sensor_Output_Voltage_B1_S1 = 144,
  Oxygen_Sensor_Output_Voltage_B2_S1 = 152,

  //(y166)Lambda SN=198
  Equivalence_Ratio_lambda_B1_S1 = 198,
  Equivalence_Ratio_lambda_B2_S1 = 206,

  //隊形原廠對齊sn:ODO\FuelConsumption\InstantaneousFuelConsumption\Trip
  ODO = 3900,
  /// <summary>
  /// The values 3900 to 3904 skip 3903.
  /// </summary>
  FuelConsumption = 3901,
  InstantaneousFuelConsumption = 3902,
  Trip = 3904,

  // 外掛的LCD，(高點：高雄)
  EngineOilTemperature = 321,
  /// <summary>
  /// This group is not in numeric order; each value must match its own serial number, not its place
  /// in the list.
  /// </summary>
  BoostPressureSensor = 385,
  ExhaustGasTemperature = 416,
  Water_Temp = 118,
  Fuel_Pressure = 127,
  AFR = 182,

  /// <summary>
  /// Trottle at 11 and Battery at 240 sit among the common serial numbers, so any new custom entry
  /// must avoid them.
  /// </summary>
  Trottle = 11,
  Intake_Temp = 132,
  Battery = 240,
}
