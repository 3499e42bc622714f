namespace CaldaRel
{
  /// <summary>
  /// Each member names a comparison; Range takes two bounds where the others take one.
  /// </summary>
  public enum ConditionType
  {
    //大於等於
    NotLessThan,
    //小於
    LessThan,
    //小於等於
    NotGreaterThan,
    //大於
    GreaterThan,
    //不等於
    NotEquals,
    //等於
    Equals,
    //範圍
    Range
  }

  /// <summary>
  /// Implicit values start at zero with EcuInfo, so inserting or removing a member, including the
  /// none2 and none3 placeholders, renumbers every later type.
  /// </summary>
  public enum DataType
  {
    //EcuInfo mode 1=eINFO, 2=ECU
    EcuInfo,
    //OnOrOff
    OnOrOff,
    //SH & operation & data, 需使用Formula辨識
    Formula,
    //ASC II human readable
    HexToHexString,
    //ASC II transform
    Ascii,
    /// <summary>
    /// Value 5 in the implicit order.
    /// </summary>
    P_Code,
    //Remove DpsTable, please use Formula, 1=data, 3=sh & ope
    none2,
    //1/x scaling for data, 8=S-H, 9=Operation, 10=1/x
    ReciprocalLSB,
    //range with Sh&ope
    FormulaInRange,
    //range without Sh&ope
    RangeWithoutMask,
    //char number to bcd
    HexToBCD,
    //string mode one
    String,
    //string mode two
    none3,
    //for svo's special data, need formula and text item
    FormulaAndText,
    //mask then pattern
    MaskThenPattern,
    //BCD with ASCII, should be delete later in 5.5.0
    BCDandASCII,
    //處理特殊型態的資料格式
    Special
  }
}
