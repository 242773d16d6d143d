/*
 * Values start at 1, so the default value 0 matches neither Text nor ChoiceAction.
 */
namespace RenleDex.Standard.Model
{
    public enum ProgramQuestionType : int
    {
        Text = 1,
        ChoiceAction = 2
    }
}
