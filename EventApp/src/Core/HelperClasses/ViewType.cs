/*
 * Byte-backed choice between a question view and a response view.
 */
namespace EventApp.Core.HelperClasses;

public enum ViewType : byte
{
    QuestionView,
    ResponseView
}
