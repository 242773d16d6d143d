// Stand-in for Acr.UserDialogs: dialogs are recorded in order (kind and text) for the host to read and
// print; nothing is drawn, and an alert that is awaited completes at once.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void Toast(ToastConfig config);
        void Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null);
        void ShowLoading(string title = null);
        void HideLoading();
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; }
        public TimeSpan Duration { get; set; }
        public System.Drawing.Color? MessageTextColor { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; }
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new RecordedUserDialogs();

        /// <summary>The host's current top activity, as the platform passes it in.</summary>
        public static Func<object> TopActivity { get; private set; }

        public static void Init(Func<object> topActivity)
        {
            TopActivity = topActivity;
        }
    }

    /// <summary>Keeps every dialog shown, as "Kind: text" lines, e.g. "Alert: Deze code is niet geldig.".</summary>
    public class RecordedUserDialogs : IUserDialogs
    {
        readonly List<string> _shown = new List<string>();

        public bool IsLoading { get; private set; }

        /// <summary>A copy of what was shown so far, oldest first.</summary>
        public List<string> Shown
        {
            get { lock (_shown) return new List<string>(_shown); }
        }

        public void Clear()
        {
            lock (_shown)
                _shown.Clear();
        }

        public void Toast(ToastConfig config)
        {
            Record("Toast", config.Message);
        }

        public void Alert(string message, string title = null, string okText = null)
        {
            Record("Alert", string.IsNullOrEmpty(title) ? message : title + ": " + message);
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public void ShowLoading(string title = null)
        {
            IsLoading = true;
            Record("Loading", title);
        }

        public void HideLoading()
        {
            IsLoading = false;
        }

        void Record(string kind, string text)
        {
            lock (_shown)
                _shown.Add(kind + ": " + text);
        }
    }
}
