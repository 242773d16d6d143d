using RenleDex.Standard.HelperClasses;

namespace RenleDex.Standard.HelperClasses
{
    public struct CorrectAnswerChoiceHelperModel
    {
        public ViewState viewState;
        public string CorrectOptionHash;
        public bool ShowCorrectFeedbackToClients;
    }
    /// <summary>
    /// Byte-backed, with values 0 to 6 in declaration order. Inserting a member renumbers every
    /// member after it.
    /// </summary>
    public enum PickCorrectCellState : byte {// THis enum refers to the view state of pick answer cells
        Unanswered,
        UnansweredSelected,
        AnsweredSelected,
        AnsweredUnselected,
        AnsweredUnselectedCorrect,
        AnsweredSelectedCorrect,
        AnsweredSelectedInCorrect
    }
}
