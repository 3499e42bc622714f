using CaldaRel;

namespace CaldaRel
{
  /// <summary>
  /// Explicit values 0 to 3 fix the numbers of the four modes even if their order is changed.
  /// </summary>
  public enum DiagnosisMode
  {
    //診斷程式
    Diagnosis = 0,
    //歷史紀錄
    HistoryRecord = 1,
    //軟體學習
    SoftwareLearning = 2,
    //OBD連線
    OBDTrace = 3
  }
}
