using System.Threading.Tasks;
using Xamarin.Forms;

namespace RenleDex.Forms.Helpers
{
    /// <summary>
    /// Alerts and action sheets over a page; an action sheet answers the chosen button's text.
    /// </summary>
    public static class PopUpHelper
    {
        public static Task<string> DisplayCustomActionSheet(Page page, string title, string cancel, string destruction, params string[] buttons) =>
            page.DisplayActionSheet(title, cancel, destruction, buttons);

        public static Task DisplayCustomAlert(Page page, string title, string message, string cancel) =>
            page.DisplayAlert(title, message, cancel);
    }
}
