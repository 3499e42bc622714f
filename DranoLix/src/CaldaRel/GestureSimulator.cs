using System.Threading;
using Android.App;

namespace CaldaRel
{
  /// <summary>
  /// Stands in for the dongle's gesture sensor: every period it reports a "next page" gesture and,
  /// half a period later, "stay", through the data model's VDI unpacker, so the state machine's
  /// gesture handling moves one page per period. Nothing is reported until the unpacker exists.
  /// </summary>
  public class GestureSimulator
  {
    private long periodMillisec;

    public GestureSimulator(Activity activity, long periodMillisec)
    {
      this.periodMillisec = periodMillisec;
    }

    public void Start()
    {
      Thread thread = new Thread(() =>
      {
        while (true)
        {
          SetGesture(GesturePos.RIGHT);
          Thread.Sleep((int)(periodMillisec / 2));
          SetGesture(GesturePos.NONE);
          Thread.Sleep((int)(periodMillisec / 2));
        }
      });
      thread.IsBackground = true;
      thread.Start();
    }

    private void SetGesture(GesturePos pos)
    {
      var unpacker = StateMachine.DataModel?.VdiUnpacker;
      if (unpacker != null)
      {
        unpacker.GesturePosValue = pos;
      }
    }
  }
}
