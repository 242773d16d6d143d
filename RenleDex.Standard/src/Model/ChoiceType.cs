/*
 * Two choice kinds; SingleChoice is 0, so it is the default value.
 */
namespace RenleDex.Standard.Model
{
    public enum ChoiceType : int
    {
        SingleChoice = 0,
        FreeText = 1
    }
}
