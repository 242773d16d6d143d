/*
 * Empty marker type; WeatherViewModel appends one instance as its final, untitled list group.
 */
namespace EventApp.Core.Lib.Models
{
    public class DummyDarkSky
    {
    }
}
