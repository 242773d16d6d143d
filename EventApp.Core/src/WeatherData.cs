/*
 * Enumerations naming the weather report spans and the weather conditions, with clear and partly
 * cloudy split into day and night variants.
 */
namespace EventApp.Core
{
    public enum WeatherReportType
    {
        OneDayForeCast,
        TwoDayForeCast,
        ThreeDayForeCast,
        CurrentDay,
        None
    }

    public enum WeatherType
    {
        ClearDay,
        ClearNight,
        Cloudy,
        PartlyCloudyDay,
        PartlyCloudyNight,
        Rain,
        Snow,
        Fog
    }
}
