/*
 * Uses the same names as DialoguesItemType but other numbers, for example NoAction is 6 here and 0
 * there, so map between them by name.
 */
namespace RenleDex.Standard.Model
{
    public enum NotificationType : int
    {
        TextAction = 0,
        TextMultipleAnswersOption = 1,
        ChoiceAction = 2,
        MultipleChoiceAction = 3,
        RankingAction = 4,
        ScalingAction = 5,
        NoAction = 6,
        CorrectAnswerChoice = 7,
        Questionnaire = 8
    }
}
