/*
 * Lists three lowercase event hub route kinds, numbered zero to two.
 */
namespace RenleDex.Standard.ViewModels.EventHub
{
    public enum EventHubRouteType
    {
        dialogue,
        program,
        survey,
    }
}
