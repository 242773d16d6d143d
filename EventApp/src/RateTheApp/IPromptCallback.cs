/*
 * Two public callback interfaces, for positive and negative user responses, each with one
 * parameterless method returning bool.
 */
namespace EventApp.RateTheApp
{
    public interface IPositiveResponseInterceptCallback
    {
        bool OnPositiveUserResponse();
    }

    public interface INegativeResponseInterceptCallback
    {
        bool OnNegativeUserResponse();
    }
}
