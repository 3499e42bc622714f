/// <summary>
/// Three readiness ID enums. Gasoline and diesel share 0x67 to 0x71 but use different names at
/// 0x6A, 0x6B, 0x6D and 0x70. ReadinessAllIDs keeps the gasoline values and moves the diesel-only
/// names to 0x2710 to 0x2713, which keeps each value unique.
/// </summary>
public enum ReadinessGasolineIDs
{
  MIS = 0x67, //103,
  FUE = 0x68, //104,
  CCM = 0x69, //105,
  CAT = 0x6A, //106,
  HCA = 0x6B, //107,
  EVA = 0x6C, //108,
  AIR = 0x6D, //109,
  ACR = 0x6E, //110,
  O2S = 0x6F, //111,
  HTR = 0x70, //112,
  EGR = 0x71 //113,
}

// Disel
public enum ReadinessDiselIDs
{
  MIS = 0x67, //103,
  FUE = 0x68, //104,
  CCM = 0x69, //105,
  HCC = 0x6A, //106,
  NOX = 0x6B, //107,
  EVA = 0x6C, //108,
  BPS = 0x6D, //109,
  ACR = 0x6E, //110,
  O2S = 0x6F, //111,
  DPF = 0x70, //112,
  EGR = 0x71, //113,
}

public enum ReadinessAllIDs
{
  MIS = 0x67, //103,
  FUE = 0x68, //104,
  CCM = 0x69, //105,
  CAT = 0x6A, //106,
  HCA = 0x6B, //107,
  EVA = 0x6C, //108,
  AIR = 0x6D, //109,
  ACR = 0x6E, //110,
  O2S = 0x6F, //111,
  HTR = 0x70, //112,
  EGR = 0x71, //113,
  // Disel
  HCC = 0x2710, //10000,
  NOX = 0x2711, //10001,
  BPS = 0x2712, //10002,
  DPF = 0x2713, //10003,
}
