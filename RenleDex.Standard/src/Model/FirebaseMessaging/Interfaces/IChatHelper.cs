using System.Threading.Tasks;

namespace RenleDex.Standard.Model.FirebaseMessaging.Interfaces
{
    // IChatHelper interface for all platform.
    public interface IChatHelper
    {
        // Method to initialize chat service.
        Task InitializeChat();

        // Method to get auth token for chat.
        string GetAuthToken();

        // Method to get last firebase push key.
        string GetLastKey();

        // Method to get whether chat service is initializing or not
        bool GetIsChatInitializing();

        // Method to get whether chat service is initialized or not
        bool GetIsChatInitialized();

        // Method to get whether application is on the foreground from push notification click action
        bool GetIsComeFromAPNPush();

        // Method to set isComeFromAPNPush
        void SetIsComeFromAPNPush(bool isComeFromAPNPush);

        // Method for refresh chat.
        Task RefreshChat();
    }
}
