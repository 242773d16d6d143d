/*
 * Pairs display text with an untyped item; its auto-properties raise no change notifications.
 */
using MvvmCross.Core.ViewModels;

namespace EventApp.Core.Lib.ViewModels
{
    public class FavoriteViewModel : MvxViewModel
    {
        public string Text { get; set; }
        public object Item { get; set; }
    }
}
