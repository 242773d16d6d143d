/*
 * Byte-backed enum of item answer and selection states, numbered implicitly from zero in
 * declaration order.
 */
using EventApp.Core.VirtualTableModels;

namespace EventApp.Models
{
    enum ItemBackGround : byte
    {
        Unanswered,
        UnansweredSelected,
        AnsweredSelected,
        AnsweredUnselected,
        AnsweredUnselectedCorrect,
        AnsweredSelectedCorrect,
        AnsweredSelectedInCorrect,
        AnsweredUnselectedCorrect2,
    }
}
