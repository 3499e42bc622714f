/// <summary>
/// Icon item numbers 1 to 12, each used once, declared out of numeric order.
/// </summary>
public enum LiveDataIconItemNames
{
  OIL_TEMPERATURE = 1,
  WATER_TEMPERATURE = 4,

  RPM = 3,
  SPEED = 2,
  FUEL_PRESSURE = 6,
  BOOST = 5,
  AFR = 9,
  BATTERY = 7,

  EXHAUST_TEMPERATURE = 8,
  OIL_PRESSURE = 10,
  TROTTLE = 11,
  INTAKE_TEMP = 12
}
