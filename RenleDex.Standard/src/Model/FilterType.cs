/*
 * Answer-state filter; All is 0 and is therefore the default value.
 */
namespace RenleDex.Standard.Model
{
    public enum FilterType : int
    {
        All = 0,
        Answered = 1,
        Unanswered = 2

    }
}
