/*
 * Returns the top page of the current app's main navigation stack as a TemplatedBasePage, or null
 * when there is no app, the stack is empty, or the page is another type.
 */
using RenleDex.Forms.Pages;
using Rg.Plugins.Popup.Extensions;

namespace RenleDex.Forms.Helpers
{
    public static class NavStack
    {
        public static TemplatedBasePage GetNavigationStackTop()
        {
            if (Xamarin.Forms.Application.Current == null)
            {
                return null;
            }

            int lastIndex = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count - 1;

            // An empty stack has Count 0, so lastIndex is -1; returning here avoids indexing out
            // of range.
            if (lastIndex == -1)
            {
                return null;
            }

            var entry = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack[lastIndex];
            return entry as TemplatedBasePage;
        }
    }
}
