/// <summary>
/// Converts distances between kilometres and miles (1 mile = 1.609344 km) and temperatures between
/// Celsius and Fahrenheit (F = C × 1.8 + 32), so 100 °C gives 212 °F.
/// </summary>
public static class UnitConverter
{
    public static float UnitKm2Mile(float kmValue)
    {
        return kmValue * 0.6213712f;
    }

    public static float UnitMile2Km(float mileValue)
    {
        return mileValue * (float)1.609344;
    }

    public static float UnitCelsius2Fahrenheit(float celsiusDegreeValue)
    {
        return celsiusDegreeValue * 1.8f + 32f;
    }
    public static float UnitFahrenheit2Celsius(float fahrenheitDegreeValue)
    {
        return (fahrenheitDegreeValue - 32f) / 1.8f;
    }

}
