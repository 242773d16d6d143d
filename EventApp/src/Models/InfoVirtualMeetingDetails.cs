/*
 * Two SQLite-net entities hold a virtual meeting item and its video-on-demand record, both keyed
 * by the same InformationId. The cascading one-to-one link lets the meeting row be read, written
 * or deleted together with its VOD row, and the status is stored as an int but exposed as an enum.
 */
using System;
using SQLite;
using RenleDex.Standard.Model.Programs;
using SQLiteNetExtensions.Attributes;

namespace EventApp.Models
{
    public class InfoVirtualMeetingDetails
    {		//Enum For VirtualMeeting


        /// <summary>
        /// The value is built from VirtualMeetingStatus by a plain cast, so a stored number with no
        /// matching enum member comes back as an unnamed enum value instead of failing.
        /// </summary>
        public VirtualMeetingItemStatus VirtualMeetingItemStatus
        {
            get
            {
                return (VirtualMeetingItemStatus)VirtualMeetingStatus;
            }

        }
        [PrimaryKey, ForeignKey(typeof(CustomCategories))]
        public int InformationId { get; set; }
        public int VirtualMeetingStatus { get; set; }
        public DateTime VirtualMeetingItemStartUTC { get; set; }
        public DateTime VirtualMeetingItemEndUTC { get; set; }


        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public InfoVODDetails VODDetails { get; set; }

        public DateTime CurrentUTC { get; set; }

    }
    public class InfoVODDetails
    {
        /// <summary>
        /// This takes the owning meeting's InformationId value, and the one-to-one relationship is
        /// resolved through this foreign key.
        /// </summary>
        [PrimaryKey, ForeignKey(typeof(InfoVirtualMeetingDetails))]
        public int InformationId { get; set; }
        public int VodStreamingType { get; set; }
        public int VodDetailId { get; set; }
        public int ApplicationId { get; set; }
        public int EventId { get; set; }
        public string EntityName { get; set; }
        public string VodType { get; set; }
        public bool IsDeleted { get; set; }
        public string PlayBackUrl { get; set; }
        public int VodVideoDetailId { get; set; }
        public int VodDetailApplicationInstanceId { get; set; }
        public DateTime StorageTillUTCDate { get; set; }
        public DateTime PublishUTCDate { get; set; }
        public string EntityTitle { get; set; }
        public string VideoUrl { get; set; }
        public string VideoPosterUrl { get; set; }
        public string VideoId { get; set; }
        public string VideoFullUrl { get; set; }
        public bool IsRecorded { get; set; }
    }
}
