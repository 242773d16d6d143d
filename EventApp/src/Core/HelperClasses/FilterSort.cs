/*
 * Byte-backed set of five filter and sort choices, All first.
 */
namespace EventApp.Core.HelperClasses;

public enum FilterSort : byte
{
    All,
    Answered,
    Unanswered,
    Default,
    PublishedDate
}
