/*
 * Lists five lowercase event hub item kinds, numbered zero to four.
 */
namespace RenleDex.Standard.ViewModels.EventHub
{
    public enum EventHubItemType
    {
        poll,
        text,
        rank,
        scale,
        correct,
    }
}
