/*
 * Result of GetEntityStatus: NotExists when the database lookup finds nothing, DifferentGroup when
 * no participant group is shared, otherwise Exists; any NotExists makes GetLinkedItemsFromAPI
 * fetch that type from the API.
 */
namespace EventApp.Core.HelperClasses.DialogueHelper;

public enum EntityStatus
{
    Exists,
    NotExists,
    DifferentGroup
}
