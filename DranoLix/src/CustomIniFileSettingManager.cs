/// <summary>
/// The app's own settings file (config.ini in the IcmDB folder), section [External] with keys
/// AmqUrl, AmqDestination, YoutubeVideoUri, YoutubeVideoId and the MySQL account DbHost, DbUser, DbPass;
/// an absent file or key gives null.
/// </summary>
public class CustomIniFileSettingManager : AppExternalConfigManager
{
    protected readonly string SectionName = "External";

    public CustomIniFileSettingManager(string filePath)
    {
        Parse(filePath);
    }

    public string ExternalAmqUrl { get { return GetValues(SectionName, "AmqUrl"); } }
    public string ExternalAmqDestination { get { return GetValues(SectionName, "AmqDestination"); } }
    public string ExternalYoutubeVideoUri { get { return GetValues(SectionName, "YoutubeVideoUri"); } }
    public string ExternalYoutubeVideoId { get { return GetValues(SectionName, "YoutubeVideoId"); } }
    public string ExternalDbHost { get { return GetValues(SectionName, "DbHost"); } }
    public string ExternalDbUser { get { return GetValues(SectionName, "DbUser"); } }
    public string ExternalDbPass { get { return GetValues(SectionName, "DbPass"); } }
}
