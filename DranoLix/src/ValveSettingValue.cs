/// <summary>
/// Holds RPM, TPS and DelayTime values; Clear resets all three to zero.
/// </summary>
public class ValveSettingValue
{

    public int RPM;
    public float TPS;
    public int DelayTime;

    public void Clear()
    {
        this.RPM = 0;
        this.TPS = 0;
        this.DelayTime = 0;
    }
}
