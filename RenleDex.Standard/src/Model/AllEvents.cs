/*
 * Describes an event row in the local store. Id is the key that lookups and replacements match on.
 * Its two lists are related rows that are stored, loaded and deleted with the event.
 */
using System;
using System.Collections.Generic;
using RenleDex.Standard.Interface;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace RenleDex.Standard.Model
{
    /// <summary>
    /// An event of the user's list: what its detail page shows, its language and the groups the
    /// participant is in.
    /// </summary>
    public class AllEvents : FilterGroups
    {
        /// <summary>
        /// GetRecordById and the InsertOrReplace calls match rows on this key.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public string EventCode { get; set; }
        public string Name { get; set; }
        public string ListLogoUrl { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Nullable, so an event with no date stores NULL, unlike GamificationLastModifiedDate,
        /// which always holds a value.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string LanguageCode { get; set; }
        public bool IsCheckedIn { get; set; }
        public bool EnableGamification { get; set; }
        public DateTime GamificationLastModifiedDate { get; set; }
        public bool NeedCustomMenuNames { get; set; }
        public string ParticipantstringGroups { get; set; }
        public string IanaTimeZone { get; set; }
        /// <summary>
        /// CascadeOperation.All, together with the recursive calls in RenleDexSQLClient, writes,
        /// reads and deletes these rows along with the event.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<CustomMenuItemTranslations> CustomMenuItemTranslations { get; set; }
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<EventAdvertisements> Advertisements { get; set; }
    }
}
