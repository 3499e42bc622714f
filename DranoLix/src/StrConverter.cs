/*
 * Static string helpers. One passes a string through ASCII bytes into UTF-16 and returns the
 * interned result. Two overloads format nullable double or decimal values with the fixed-point "F"
 * specifier and a caller-chosen number of decimals.
 */
using System;
using System.Text;

/// <summary>
/// Converts values to strings.
/// </summary>
public static class StrConverter
{
    static readonly string FloatStrFormat = "F";
    public static string ASCII2UnicodeString(string asciiStr)
    {
        // Encoding.ASCII replaces any non-ASCII character with '?', so only 7-bit text survives
        // unchanged.
        Byte[] asciiBytes = Encoding.ASCII.GetBytes(asciiStr);
        Byte[] unicodeBytes = Encoding.Convert(Encoding.ASCII, Encoding.Unicode, asciiBytes);

        // String.Intern returns the pooled instance, so equal results share one string object.
        return String.Intern(new string(Encoding.Unicode.GetString(unicodeBytes).ToCharArray()));
    }

    /// <summary>
    /// Formats the number with the given number of decimals; returns "" if the number is null.
    /// </summary>
    /// <param name="numberValue"></param>
    /// <returns></returns>
    public static string ConvertToFloatString(double? numberValue, uint numberOfDecimals)
    {
        string formattedResult = "";
        if (numberValue == null)
        {
            return "";
        }
        if (numberValue != null)
        {
            // Builds a format such as "F2", so 3.14159 gives "3.14", written with the current
            // culture's decimal separator.
            formattedResult = numberValue.Value.ToString(FloatStrFormat + numberOfDecimals);
        }
        return formattedResult;
    }

    public static string ConvertToFloatString(decimal? numberValue, uint numberOfDecimals)
    {
        string formattedResult = "";
        if (numberValue == null)
        {
            return "";
        }
        if (numberValue != null)
        {
            formattedResult = numberValue.Value.ToString(FloatStrFormat + numberOfDecimals);
        }
        return formattedResult;
    }

}
