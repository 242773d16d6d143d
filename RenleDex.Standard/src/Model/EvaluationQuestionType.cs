/*
 * Two evaluation question kinds; with no base type given, the enum is backed by int.
 */
namespace RenleDex.Standard.Model
{
    public enum EvaluationQuestionType
    {
        Text = 0,
        Grade = 1
    }
}
