/*
 * Holds one dialogue item as a SQLite row: its display texts and media, the flags that control how
 * clients may answer it, the answer given, and its options and linked items stored as child rows.
 */
using System;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// A dialogue item; the key is the server's dialogue id.
    /// </summary>
    public class Notification
    {
        [PrimaryKey]
        public int Id { get; set; }
        public bool IsAnswered { get; set; }
        public int eventId { get; set; }
        public string Title { get; set; }
        public string NotificationType { get; set; }
        public string Group { get; set; }
        public bool IsRead { get; set; }
        /// <summary>
        /// Null when no publish time is stored.
        /// </summary>
        public DateTime? PublishedUTCDate { get; set; }
        public string Code { get; set; }
        public string ImageUrl { get; set; }
        public string ThumbnailUrl { get; set; }
        public string Description { get; set; }
        public bool EnableClientShowResults { get; set; }
        public bool EnableResponseAnonymously { get; set; }
        public bool IsAllowNoResponse { get; set; }
        public bool IsRespondOnlyOnce { get; set; }
        public bool ShowCorrectFeedbackToClients { get; set; }
        public int ParentQuestionnaireId { get; set; }
        /// <summary>
        /// Kept as text; nothing here checks it against the options.
        /// </summary>
        public string NotificationCorrectOption { get; set; }
        public string TextAnswer { get; set; }
        public int SortOrder { get; set; }

        /// <summary>
        /// CascadeOperation.All makes the SQLite-Net Extensions WithChildren reads, inserts and
        /// deletes carry these child rows along with the parent. Plain SQLite calls leave both
        /// lists unset.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<NotificationOption> Options { get; set; }

        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<NotificationLinkedItems> NotificationLinkedItems { get; set; }
    }
}
