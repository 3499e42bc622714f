/*
 * Two data-length handling modes, AddByte valued 0 and NoAdd valued 1.
 */
namespace CaldaRel
{
  public enum AddSpase
  {
    //資料筆數不足以湊成兩個hex時補0
    AddByte,
    //完全讀取傳回的資料,少一筆就會出現錯誤
    NoAdd
  }
}
