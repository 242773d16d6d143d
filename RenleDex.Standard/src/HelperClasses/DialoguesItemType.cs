/*
 * Dialogue item kinds numbered 0 to 9 as bytes; NotificationType uses the same names with other
 * numbers, so a cast between the two does not translate them.
 */
namespace RenleDex.Standard.HelperClasses
{
    public enum DialoguesItemType : byte
    {
        NoAction = 0,
        ChoiceAction = 1,
        MultipleChoiceAction = 2,
        TextAction = 3,
        TextMultipleAnswersOption = 4,
        CorrectAnswerChoice = 5,
        RankingAction = 6,
        ScalingAction = 7,
        Folder = 8,
        Questionnaire = 9,
    }
}
