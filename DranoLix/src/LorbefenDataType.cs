//------------------------------------------------
// 對應【LorbefenSpec.xlsx】中的【DataType】
//------------------------------------------------
public enum IcmDataType
{
  /// <summary>
  /// The numbers have gaps (8, 35, 36, 132) and must match the numeric DataType codes in the spec
  /// table, not a running count.
  /// </summary>
  None                       = 0, // NONE
  Pattern                    = 1, // pattern 如Data Monitor
  Formula                    = 2, // Formula
  BCD                        = 3, // BCD
  ASCII                      = 4, // ASCII
  DTC                        = 5, // Obj.DTCTableData
  Range                      = 8, // Range
  HexEOF                     = 35, // EOF 轉成Hex
  TextEOF                    = 36, // EOF 轉成Text
  /// <summary>
  /// This code is 132, which is not the same as the Pgo customer value of 132; the two enums share
  /// numbers but not meaning.
  /// </summary>
  PatternCode                = 132, // PCode轉換table Range
}
