/*
 * Carries no data; only its type tells it apart from other presentation hints.
 */
using MvvmCross.Core.ViewModels;

namespace EventApp.Core.Lib.Utils
{
    public class ClearHistoryPresentationHint : MvxPresentationHint
    {
    }
}
