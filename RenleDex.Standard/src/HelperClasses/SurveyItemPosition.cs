/*
 * Position of an item in a sequence; OnlyItem covers a sequence with a single item.
 */
namespace RenleDex.Standard.HelperClasses
{
    public enum SurveyItemPosition : byte
    {
        First,
        Middle,
        Last,
        OnlyItem
    }
}
