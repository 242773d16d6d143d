/*
 * Declares two enums: dialogue action kinds with explicit values starting at 1, and virtual table
 * kinds numbered from 0.
 */
namespace EventApp.Core.VirtualTableModels
{
    public enum DialogueType
    {
        ChoiceAction = 1,
        TextAction = 2,
        NoAction = 3,
        CorrectAnswerChoice = 4
    }

    public enum VTType
    {
        Program = 0,
        Information = 1,
        Participant = 2,
        Dialogue = 3,
        MyInformation = 4,
    }
}
