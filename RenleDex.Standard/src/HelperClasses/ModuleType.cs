using System;

namespace RenleDex.Standard.HelperClasses
{
    /// <summary>
    /// Type of module, currently application level supports only Information, Programs/Activities and Dialogue Question
    /// </summary>
    public enum ModuleType : byte
    {
        /// <summary>
        /// Information
        /// </summary>
        Information,
        /// <summary>
        /// Program
        /// </summary>
        Program,
        /// <summary>
        /// Polling/Question
        /// </summary>
        Dialogue
    }

    /// <summary>
    /// Explicit values 0 to 3. ErrorOccured is 3, not a negative code, and ParticipantExists is the
    /// default value.
    /// </summary>
    public enum ParticipantStatusTypeEnum : int
    {
        ParticipantExists = 0,
        ParticipantNotExists = 1,
        ParticipantDeletedSuccessfully = 2,
        ErrorOccured = 3,
    }
}
