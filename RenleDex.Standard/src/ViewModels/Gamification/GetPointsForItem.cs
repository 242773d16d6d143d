using RenleDex.Standard.Model;

namespace RenleDex.Standard.ViewModels.Gamification
{
    /// <summary>
    /// The gamification rule that an item earns points by.
    /// </summary>
    public static class GetPointsForItem
    {
        public const int OpenedDialogue = (int)GamificationRule.AnswerDialogue;
    }
}
