/// <summary>
/// Two-letter country codes; entry N names the same country as entry N of ISO3CountryCode.
/// </summary>
public enum ISO2CountryCode
{
  US, TW, JP, DE, FR, PT, DK, IT, ES, TR, SE, CN, VN, RU, ID, IR, TH
}

/// <summary>
/// Three-letter country codes, in the order of ISO2CountryCode.
/// </summary>
public enum ISO3CountryCode
{
  USA, TWN, JPN, DEU, FRA, PRT, DNK, ITA, ESP, TUR, SWE, CHN, VNM, RUS, IDN, IRN, THA
}
