/*
 * Byte-backed names for dialogue buttons, from ViewResponse through Finish.
 */
namespace EventApp.Core.HelperClasses;

public enum DialogueButtonType : byte
{
    ViewResponse,
    AddResponse,
    EditResponse,
    ViewQuestion,
    Cancel,
    Submit,
    Next,
    Previous,
    Finish
}
