/*
 * Plain data holder for one dialogue item, with no logic of its own. It carries the item's
 * identity, text, images, publish time, response options, and its read, answered and display
 * flags.
 */
using System;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;

using RenleDex.Standard.Model;

namespace EventApp.Models
{
    public class DialogueItemModel
    {

		public int DialogueItemId { get; set; }
		public string Title { get; set; }
		public string DialogueType { get; set; }
		public bool IsAnswered { get; set; }
		public int SubItemsCount { get; set; }
		public string ItemFolderName { get; set; }
		public bool IsRead { get; set; }
		/// <summary>
		/// PublishedUTCDate holds a DateTime while PublishedTime is a separate string, and nothing
		/// here keeps the two in step.
		/// </summary>
		public DateTime PublishedUTCDate { get; set; }
		public string Code { get; set; }
		public string ImageUrl { get; set; }

		public string ThumbnailUrl { get; set; }

		public string Description { get; set; }

        public bool EnableClientShowResults { get; set; }

        public bool EnableResponseAnonymously { get; set; }
        public bool IsAllowNoResponse { get; set; }

        public bool IsRespondOnlyOnce { get; set; }
        public int ParentQuestionnaireId { get; set; }
        public bool ShowCorrectFeedbackToClients { get; set; }
        public string NotificationCorrectOption { get; set; }
        public string UserEnteredText { get; set; }
        public string PublishedTime { get; set; }
        public string SpeakableText { get; set; }

        /// <summary>
        /// Unlike the other members this is a public field, not a property, and it is null until
        /// assigned.
        /// </summary>
        public List<NotificationLinkedItems> NotificationLinkedItems;
        public bool IsItemInsideFolder { get; set; }
        public bool IsCrossClicked { get; set; } = false;



    }
}
