/*
 * Holds two-letter ISO 639-1 language codes as string constants for English, Danish and French.
 */
namespace EventApp.Core;

public struct LanguageCode
{
    public const string English = "en";
    public const string Danish = "da";
    public const string French = "fr";
}
