// Stand-in for Rg.Plugins.Popup: a PopupPage is shown above the navigation stack on the popup stack,
// which the host shows and sends back presses and background taps to.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>A tap outside the popup: true closes it.</summary>
        protected virtual bool OnBackgroundClicked() => true;

        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked())
                PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack;

        /// <summary>
        /// The animate flag is ignored and the returned task is already complete, whereas
        /// Rg.Plugins.Popup runs the animation and completes the task after it.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            page.Parent = Application.Current;
            stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            return RemovePageAsync(stack[stack.Count - 1], animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (!stack.Remove(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
    }
}
