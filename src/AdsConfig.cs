/// <summary>
/// Ad defaults handed to Remote Config: 1 turns a format on, and interval_time is the number of seconds
/// between full-screen ads.
/// </summary>
public class AdsConfig
{
    public int banner = 1;
    public int fullscreen = 1;
    public int video = 1;
    public int interval_time = 30;

    public static AdsConfig GetAdsConfig()
    {
        return new AdsConfig();
    }
}
