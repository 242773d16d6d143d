/*
 * Device kinds with explicit int values 0 to 3; AndroidFCM (2) and android (3) are distinct
 * values.
 */
namespace RenleDex.Standard.HelperClasses
{
    public enum DeviceType : int
    {
        IPhone = 0,
        Web = 1,
        AndroidFCM = 2,
        android = 3,
    }
}
