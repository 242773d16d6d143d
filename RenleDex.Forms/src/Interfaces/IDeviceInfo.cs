/*
 * Declares device queries: screen height and width, an iOS version number and an image's height by
 * URL, plus opening app settings with a message.
 */
namespace RenleDex.Forms.Interfaces
{
    public interface IDeviceInfo
    {
        double GetHeight();
        double GetWidth();
        int iOSVersion();
        void OpenAppSettings(string message);
        double GetPostImageHeight(string url);
    }
}
