/// <summary>
/// 各個Absorber Mode下，前後開發避震器都要讀出RAM ID
/// </summary>
public enum MelsazoAbsorberIndividualMode
{
  /// <summary>
  /// The numbers select a side within one absorber mode; keep them at 0 and 1 if stored values are
  /// cast back.
  /// </summary>
  CompressSide = 0,
  ExtendSide = 1,
}
