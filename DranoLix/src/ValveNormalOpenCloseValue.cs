/// <summary>
/// Valve resting state: NormalOpen is 0 and default, NormalClose is 1.
/// </summary>
public enum ValveNormalOpenCloseValue
{
  NormalOpen = 0,
  NormalClose
}
