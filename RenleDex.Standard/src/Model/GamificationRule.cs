/*
 * Rule ids numbered 1 to 12 with explicit values; 0, the default value, names no rule, so
 * Enum.IsDefined returns false for an unset value.
 */
namespace RenleDex.Standard.Model
{
    public enum GamificationRule : int
    {
        UpdateParticipantProfile = 1,
        AddProfilePicture = 2,
        CompleteParticipantProfile = 3,
        AnswerDialogue = 4,
        AnswerSurvey = 5,
        PostingFeedTextonly = 6,
        PostingFeedWithImage = 7,
        AnswerEvaluationQuestion = 8,
        WelcomePoints = 9,
        BannerAdClick = 10,
        AddNotes = 11,
        QuizCompetition = 12
    }
}
