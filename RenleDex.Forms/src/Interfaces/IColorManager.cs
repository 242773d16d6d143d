/*
 * Declares getters for the background and foreground colours, each in a plain form and a themed
 * form.
 */
using Xamarin.Forms;

namespace RenleDex.Forms.Interfaces
{
    public interface IColorManager
    {
        Color GetBackgroundColor();
        Color GetForegroundColor();
        Color GetThemedBackgroundColor();
        Color GetThemedForegroundColor();
    }
}
