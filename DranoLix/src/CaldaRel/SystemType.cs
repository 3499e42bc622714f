namespace CaldaRel
{
  public enum SystemType
  {
    /// <summary>
    /// Null is zero, so an unset system type reads as none.
    /// </summary>
    Null,//NULL
    P,//電腦
    C,//控制台(台北)
    I,//IDC(公司)
    A,//營業所(分公司)
    B,//DM店(經銷店)
    S//服務站(維修店)
  }
}
