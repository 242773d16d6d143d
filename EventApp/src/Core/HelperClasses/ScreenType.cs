namespace EventApp.Core.HelperClasses;

/// <summary>
/// Type of the screen. [Event, Brand etc.]
/// </summary>
public enum ScreenType : byte
{
    /// <summary>
    /// Event Login screen
    /// </summary>
    Event,
    /// <summary>
    /// Byte-backed values; inserting one here would renumber every following member.
    /// </summary>
    Brand,
    AutoJoinEvent,
    Information,
    Social,
    Menu,
    Program,
    Dialogue,
    Other,
    None,
}
