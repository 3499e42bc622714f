namespace ZalteVio.Services
{
    /// <summary>
    /// Kind of value an input-type actuator test takes.
    /// </summary>
    public enum IcmActInputType
    {
        None,
        Number,
        NumberWithFloating,
        Hex,
        Text,
        TextOnlyCap
    }
}
