namespace CaldaRel
{
  /// <summary>
  /// Explicit 0 and 1 so the value stored in Global.user maps onto these names.
  /// </summary>
  public enum User
  {
    //一般
    Normal = 0,
    //經銷商
    Dealer = 1
  }
}
