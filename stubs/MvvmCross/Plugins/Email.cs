// Stand-in for the MvvmCross 4.x email plugin interfaces (MvvmCross.Plugins.Email); the platform host
// registers the implementation.
namespace MvvmCross.Plugins.Email
{
    public interface IMvxComposeEmailTask
    {
        void ComposeEmail(string to, string cc = null, string subject = null, string body = null, bool isHtml = false, string dialogTitle = null);
    }

    public interface IMvxComposeEmailTaskEx
    {
        bool CanSendEmail { get; }
    }
}
