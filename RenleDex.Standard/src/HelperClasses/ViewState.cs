namespace RenleDex.Standard.HelperClasses
{
    /// <summary>
    /// This enum refers to the view state of items that contains buttons.
    /// </summary>
    public enum ViewState : byte
    {
        /// <summary>
        /// Default is zero, so an uninitialized ViewState field reads as Default.
        /// </summary>
        Default,
        Selected,
        Freezed,
        UnFreezed
    }
}
