/*
 * Migrates an SQLite database to the version 43 table layout inside one transaction, on a
 * connection it opens and disposes itself. Each old table is read into memory and dropped before
 * the replacement tables are created. The saved rows are then mapped onto the new model classes
 * and inserted. The application row has its colours split into a child colour profile, while
 * interests and list events are copied one for one. The single menu event row collects the pinned
 * folders, advertisements, live streaming, virtual meeting and VOD data as children, plus an event
 * code from Android secure storage, and is written with a recursive insert. Success commits; any
 * exception rolls back and is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventApp.Models;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.HelperInterfaces;
using RenleDex.Standard.Model;
using RenleDex.Standard.Tools.Security;
using SQLiteNetExtensions.Extensions;
using ApplicationInformation = RenleDex.Standard.Model.ApplicationInformation;
using ColorProfile = RenleDex.Standard.Model.ColorProfile;
using Interest = RenleDex.Standard.Model.Interest;
using PinnedFolder = RenleDex.Standard.Model.PinnedFolder;
using EventAdvertisements = RenleDex.Standard.Model.EventAdvertisements;
using AllEvents = RenleDex.Standard.Model.AllEvents;
using EventApp.HelperClasses;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// Upgrade step to schema version 43: replaces the old application, interest, event, pinned
    /// folder, advertisement and streaming tables with the new model tables.
    /// </summary>
    internal class DBVersion43UpdateChainPart : IDBVersionUpdateChainPart
    {
        /// <summary>
        /// Called with the database file path. The step opens its own connection, so no connection
        /// or transaction is shared with the caller, and all work runs synchronously on the calling
        /// thread.
        /// </summary>
        public void Execute(string dbPath)
        {
            // The using block disposes the connection after the commit or the rollback has run,
            // including when the exception is rethrown.
            using (var conn = new SQLite.SQLiteConnection(dbPath))
            {
                // Every statement up to the commit, including the secure storage lookups further
                // down, sits inside this try and is covered by the rollback in the catch.
                try
                {
                    // One transaction: a failure rolls the drops back, so no old data is lost.
                    conn.BeginTransaction();
                    // Only the first row is kept; it must be read before the table is dropped.
                    var oldapplicationinformation = conn.Table<ApplicationInfo>().FirstOrDefault();
                    // The old application table is dropped before the new application table is
                    // created in the same database.
                    conn.DropTable<ApplicationInfo>();
                    conn.CreateTable<ApplicationInformation>();
                    // The colour profile table must exist before the recursive insert in the
                    // branch below writes the child profile into it.
                    conn.CreateTable<ColorProfile>();
                    // The splash table is only created here; no rows are moved into it.
                    conn.CreateTable<SplashModel>();
                    // With an empty old table, no application row is written, but the three new
                    // tables still exist afterwards.
                    if (oldapplicationinformation != null)
                    {
                        // The colour values that used to sit flat in the old row now go into a
                        // child ColorProfile, which the recursive InsertWithChildren stores in its
                        // own table.
                        var newApplicationInformation = new ApplicationInformation
                        {
                            appid = oldapplicationinformation.AppId,
                            authenticationMode = oldapplicationinformation.AuthenticationMode,
                            Name = oldapplicationinformation.AppName,
                            startBackgroundImageUri = oldapplicationinformation.StartBackgroundImageUri,
                            brandPageImageUri = oldapplicationinformation.BrandPageImageUri,
                            logoUri = oldapplicationinformation.LogoUri,
                            DarkThemeLogoUri = oldapplicationinformation.LogoUriDarkMode,
                            IconUrl = oldapplicationinformation.IconUrl,
                            adMode = oldapplicationinformation.AdMode,
                            colorProfile = new ColorProfile
                            {
                                Id = oldapplicationinformation.ColorProfileId,
                                TopNavBackgroundColor = oldapplicationinformation.ColorTopNavBackgroundColor,
                                MenuBackgroundColor = oldapplicationinformation.ColorMenuBackgroundColor,
                                MenuForegroundColor = oldapplicationinformation.ColorMenuForegroundColor,
                                TopNavForegroundColor = oldapplicationinformation.ColorTopNavForegroundColor,
                                LogoUri = oldapplicationinformation.ColorLogoUri,
                                DarkThemeLogoUri = oldapplicationinformation.LogoUriDarkMode,
                                DetailPageColorTheme = oldapplicationinformation.DetailPageColorTheme,
                            },
                            startBackgroundColor = oldapplicationinformation.StartBackgroundColor,
                            introductionText = oldapplicationinformation.IntroductionText,
                            startForegroundColor = oldapplicationinformation.StartForegroundColor,
                            AskForParticipantDetailsUponRegistration =
                                oldapplicationinformation.AskForParticipantDetailsUponRegistration,
                            DisplayPoweredByRenleDex = oldapplicationinformation.DisplayPoweredByRenleDex,
                            EnableMessaging = oldapplicationinformation.EnableMessaging,
                            EnableActivityFeed = oldapplicationinformation.EnableActivityFeed,
                            EnableGamification = true,
                            EnableAppRatingFeature = oldapplicationinformation.EnableAppRatingFeature
                        };
                        // Besides the copied fields, the new row always has EnableGamification set
                        // to true, whatever the old row held.
                        conn.InsertWithChildren(newApplicationInformation, true);
                    }

                    // Each old table is read into memory before it is dropped, so its rows are not
                    // lost.
                    var interestlist = conn.Table<Interests>().ToList();
                    // ToList has already materialised the rows, so dropping the table does not
                    // touch the list.
                    conn.DropTable<Interests>();
                    // The new interest table is created even when the old one held no rows.
                    conn.CreateTable<Interest>();
                    // ToList does not return null, so in practice only the Any check decides
                    // whether rows are copied, and an empty table skips the insert.
                    if (interestlist != null && interestlist.Any())
                    {
                        // The new rows are gathered first so they can be written with a single
                        // call.
                        var interests = new List<Interest>();
                        foreach (var item in interestlist)
                        {
                            // Only Id, EventId and Name carry over, and the old Id is kept, so
                            // each interest keeps its key.
                            interests.Add(new Interest
                            {
                                Id = item.Id,
                                EventId = item.EventId,
                                Name = item.Name
                            });
                        }
                        // All interests go in with one InsertAll call inside the open transaction,
                        // so they are undone with everything else on rollback.
                        conn.InsertAll(interests);
                    }


                    // Every old table must be read before any of the new tables is created. The
                    // new models may map to the same table names, and creating them first would
                    // leave the old columns in place.
                    var alleventlist = conn.Table<EventApp.Models.AllEvents>().ToList();
                    conn.DropTable<EventApp.Models.AllEvents>();
                    // For menu events and the streaming tables only the first row is read. Any
                    // other rows are lost when the tables are dropped. Live streaming is read
                    // with its virtual meeting and VOD children, before their tables are dropped.
                    var iallEvents = conn.Table<MenuEvents>().FirstOrDefault();
                    conn.DropTable<MenuEvents>();
                    // GetAllWithChildren with a null filter reads every live streaming row, and
                    // true loads the virtual meeting and VOD children recursively; only the first
                    // row is kept.
                    var iliveStreaming = conn.GetAllWithChildren<LiveStreaming>(null, true).FirstOrDefault();
                    // The VOD and virtual meeting tables are each read before their own drop, one
                    // row apiece.
                    var ivodEvents = conn.Table<VODEventDetails>().FirstOrDefault();
                    conn.DropTable<VODEventDetails>();
                    var ivirtualmeetingEvents = conn.Table<VirtualMeetingEventDetails>().FirstOrDefault();
                    conn.DropTable<VirtualMeetingEventDetails>();
                    // The live streaming table is dropped last of the three, after its children
                    // were already loaded through it by the read above.
                    conn.DropTable<LiveStreaming>();
                    // Pinned folders and advertisements are read in full, unlike the single-row
                    // streaming tables, and are attached later to the menu event only.
                    var iPinnedFolders = conn.Table<EventApp.Models.PinnedFolder>().ToList();
                    conn.DropTable<EventApp.Models.PinnedFolder>();
                    var iAdvertisements = conn.Table<EventApp.Models.EventAdvertisements>().ToList();
                    conn.DropTable<EventApp.Models.EventAdvertisements>();
                    conn.CreateTable<PinnedFolder>();
                    conn.CreateTable<EventAdvertisements>();
                    conn.CreateTable<EventVODDetails>();
                    conn.CreateTable<EventVirtualMeetingDetails>();
                    conn.CreateTable<LiveStreamingDto>();
                    // All child tables exist before any event row is inserted below, which the
                    // recursive inserts need.
                    conn.CreateTable<AllEvents>();

                    // The list comes from ToList, so this check only skips an empty old table.
                    if (alleventlist != null && alleventlist.Any())
                    {
                        // Built first so all list events are written with a single InsertAll.
                        var allEvents = new List<AllEvents>();
                        foreach (var item in alleventlist)
                        {
                            // The new event Id comes from the old row's ListApplicationId, not its
                            // own Id. That same value is what the Exists check further down
                            // compares against.
                            allEvents.Add(new AllEvents
                            {
                                Id = item.ListApplicationId,
                                Name = item.Name,
                                ListLogoUrl = item.ListLogoUrl,
                                IsCurrent = item.IsCurrent,
                                RequiresApplicationCode = item.RequiresApplicationCode,
                                HasTicket = item.HasTicket,
                                Description = item.Description,
                                SortOrder = item.SortOrder,
                                EnableNewsFeeds = item.EnableNewsFeeds,
                                EnableMyProgram = item.EnableMyProgram,
                                EnableNotes = item.EnableNotes,
                                EnableMyExtraInformation = item.EnableMyInformation,
                                EnableImageArchive = item.EnableImageArchive,
                                EnableGamification = item.EnableGamification,
                                EnableProgram = item.EnableProgram,
                                EnableInformation = item.EnableInformation,
                                EnableDialogue = item.EnableDialogue,
                                RequireEventCheckIn = item.RequireEventCheckIn,
                                EnableParticipantList = item.EnableParticipantList,
                                EnableUserEditedParticipant = item.EnableUserEditedParticipant,
                                Latitude = item.Latitude,
                                Longitude = item.Longitude,
                                Address = item.Address,
                                City = item.City,
                                StartDate = item.StartDate,
                                EndDate = item.EndDate,
                                GamificationLastModifiedDate = item.GamificationLastModifiedDate,
                                EnableParticipantSelfCheckIn = item.EnableParticipantSelfCheckIn
                            });
                        }
                        // List events are inserted without children; they get no pinned folders,
                        // advertisements or streaming data here.
                        conn.InsertAll(allEvents);
                    }

                    // When no menu row exists, none of the pinned folders, advertisements or
                    // streaming data read above is written, and the step commits with only the
                    // list events.
                    if (iallEvents != null)
                    {
                        // The menu event also carries the time zone, messaging, activity feed and
                        // archive fields, which list rows do not. It is built separately and may
                        // overwrite a list row with the same Id.
                        var NewAllEvent = new AllEvents
                        {
                            Id = iallEvents.Id,
                            Name = iallEvents.Name,
                            ListLogoUrl = iallEvents.ListLogoUrl,
                            IsCurrent = iallEvents.IsCurrent,
                            RequiresApplicationCode = iallEvents.RequiresApplicationCode,
                            IanaTimeZone = iallEvents.TimeZoneIanaName,
                            WindowsTimeZone = iallEvents.TimeZoneDotNetId,
                            HasTicket = iallEvents.HasTicket,
                            Description = iallEvents.Description,
                            SortOrder = iallEvents.SortOrder,
                            EnableNewsFeeds = iallEvents.EnableNewsFeeds,
                            EnableMyProgram = iallEvents.EnableMyProgram,
                            EnableNotes = iallEvents.EnableNotes,
                            EnableMessaging = iallEvents.EnableMessaging,
                            EnableMyExtraInformation = iallEvents.EnableMyInformation,
                            EnableImageArchive = iallEvents.EnableImageArchive,
                            EnableActivityFeeds = iallEvents.EnableActivityFeeds,
                            EnableGamification = iallEvents.EnableGamification,
                            EnableProgram = iallEvents.EnableProgram,
                            EnableInformation = iallEvents.EnableInformation,
                            EnableDialogue = iallEvents.EnableDialogue,
                            RequireEventCheckIn = iallEvents.RequireEventCheckIn,
                            EnableParticipantList = iallEvents.EnableParticipantList,
                            EnableUserEditedParticipant = iallEvents.EnableUserEditedParticipant,
                            Latitude = iallEvents.Latitude,
                            Longitude = iallEvents.Longitude,
                            Address = iallEvents.Address,
                            City = iallEvents.City,
                            StartDate = iallEvents.StartDate,
                            EndDate = iallEvents.EndDate,
                            GamificationLastModifiedDate = iallEvents.GamificationLastModifiedDate,
                            IsArchived = iallEvents.IsArchived,
                            IsDeleted = iallEvents.IsDeleted,
                            EnableParticipantSelfCheckIn = iallEvents.EnableParticipantSelfCheckIn
                        };

                        // This block runs only for an existing menu row, so secure storage is
                        // consulted at most once per run.
                        string clientCode = string.Empty;
                        // These async calls are blocked on with .Result, so this step waits for
                        // secure storage to answer.
                        var appId =  AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                        // The event code is looked up under the current app's key, so it only fits
                        // the current event.
                        clientCode =  AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventCode")).Result;
                        // If the lookup returns null, EventCode is stored as null.
                        NewAllEvent.EventCode = clientCode;

                        // Folders are attached to the menu event as children, so the recursive
                        // insert at the end writes them along with it.
                        if (iPinnedFolders != null && iPinnedFolders.Any())
                        {
                            var pinnedFolders = new List<PinnedFolder>();
                            foreach (var item in iPinnedFolders)
                            {
                                // Each folder's EventId is set to the menu event's Id. For
                                // example, with menu Id 7, every moved folder gets EventId 7.
                                pinnedFolders.Add(new PinnedFolder
                                {
                                    Id = item.Id,
                                    EventId = iallEvents.Id,
                                    Name = item.Name,
                                    Icon = item.Icon
                                });
                            }
                            if (pinnedFolders != null && pinnedFolders.Any())
                            {
                                NewAllEvent.PinnedFolders = pinnedFolders;
                            }
                        }

                        // Advertisements follow the same pattern as folders: built as children of
                        // the menu event and written by its recursive insert.
                        if (iAdvertisements != null && iAdvertisements.Any())
                        {
                            var advertisementList = new List<EventAdvertisements>();
                            foreach (var item in iAdvertisements)
                            {
                                // Convert.ToInt32 turns AdvertisementsId into the numeric id; a
                                // value it cannot convert throws, and the catch rolls the whole
                                // step back. EventId is again the menu event's Id.
                                advertisementList.Add(new EventAdvertisements
                                {
                                    id = Convert.ToInt32(item.AdvertisementsId),
                                    AdvertisementsId = item.AdvertisementsId,
                                    PageUrl = item.PageUrl,
                                    BannerUrl = item.BannerUrl,
                                    EventId = iallEvents.Id
                                });
                            }

                            if (advertisementList != null && advertisementList.Any())
                            {
                                NewAllEvent.Advertisements = advertisementList;
                            }
                        }

                        // Without a live streaming row, no streaming, virtual meeting or VOD data
                        // is written, even if those rows existed.
                        if (iliveStreaming != null)
                        {
                            // The streaming EventId comes from the live streaming row, not from
                            // the menu event.
                            NewAllEvent.LiveStreamingDto = new LiveStreamingDto
                            {
                                EventId = iliveStreaming.EventId,
                                EnableLiveStreaming = iliveStreaming.EnableLiveStreaming,
                                LiveStreamingStartDate = iliveStreaming.LiveStreamingStartDate,
                                LiveStreamingEndDate = iliveStreaming.LiveStreamingEndDate,
                                LiveStreamingStartDateUtc = iliveStreaming.LiveStreamingStartDateUtc,
                                LiveStreamingEndDateUtc = iliveStreaming.LiveStreamingEndDateUtc,
                                LiveStreamingAccessCode = iliveStreaming.LiveStreamingAccessCode,
                                EnableWebAccessToStream = iliveStreaming.EnableWebAccessToStream,
                                LiveStreamType = iliveStreaming.LiveStreamType,
                                LiveStreamData = iliveStreaming.LiveStreamData,
                                LiveStreamBaseLink = iliveStreaming.LiveStreamBaseLink
                            };

                            // The virtual meeting and VOD rows are used only as flags. The values
                            // are read from the navigation properties on the live streaming row,
                            // which the recursive read above fills.
                            if (ivirtualmeetingEvents != null)
                            {
                                // If the virtual meeting navigation property was not filled by the
                                // recursive read, accessing it here throws and the catch rolls the
                                // step back.
                                NewAllEvent.LiveStreamingDto.VirtualMeetingDetails = new EventVirtualMeetingDetails
                                {
                                    EventId = iliveStreaming.virtualMeetingEventDetails.EventId,
                                    VirtualMeetingStatus = iliveStreaming.virtualMeetingEventDetails.VirtualMeetingStatus,
                                    VirtualMeetingItemStartUTC = iliveStreaming.virtualMeetingEventDetails.VirtualMeetingItemStartUTC,
                                    VirtualMeetingItemEndUTC = iliveStreaming.virtualMeetingEventDetails.VirtualMeetingItemEndUTC,
                                    CurrentUTC = iliveStreaming.virtualMeetingEventDetails.CurrentUTC
                                };

                                if (ivodEvents != null)
                                {
                                    // The VOD details hang off the virtual meeting details, so
                                    // they are written only when live streaming, a virtual meeting
                                    // and a VOD row all exist.
                                    NewAllEvent.LiveStreamingDto.VirtualMeetingDetails.VODDetails  = new EventVODDetails
                                    {
                                        EventId = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.EventId,
                                        VodStreamingType = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.VodStreamingType,
                                        VodDetailId = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.VodDetailId,
                                        ApplicationId = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.ApplicationId,
                                        EntityId = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.EntityId,
                                        EntityName = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.EntityName,
                                        VodType = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.VodType,
                                        IsDeleted = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.IsDeleted,
                                        PlayBackUrl = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.PlayBackUrl,
                                        LiveStreamPlayBackUrl = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.LiveStreamPlayBackUrl,
                                        VodVideoDetailId = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.VodVideoDetailId,
                                        VodDetailApplicationInstanceId = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.VodDetailApplicationInstanceId,
                                        LiveStreamId = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.LiveStreamId,
                                        StorageTillUTCDate = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.StorageTillUTCDate,
                                        PublishUTCDate = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.PublishUTCDate,
                                        PublishDate = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.PublishDate,
                                        StorageTillDate = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.StorageTillDate,
                                        EntityTitle = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.EntityTitle,
                                        VideoUrl = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.VideoUrl,
                                        VideoPosterUrl = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.VideoPosterUrl,
                                        VideoId = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.VideoId,
                                        VODLatestStatus = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.VODLatestStatus,
                                        VideoFullUrl = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.VideoFullUrl,
                                        IsRecorded = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.IsRecorded,
                                        AssetId = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.AssetId,
                                        IsLiveVideo = iliveStreaming.virtualMeetingEventDetails.VODEventDetails.IsLiveVideo
                                    };
                                }
                            }
                        }
                        // If a row with this Id was already inserted from the list, it is
                        // replaced, so the menu event's fuller data wins. Otherwise a plain insert
                        // is enough.
                        if (alleventlist.Exists(x => x.ListApplicationId == NewAllEvent.Id))
                        {
                            // Passing true writes the attached pinned folders, advertisements and
                            // streaming graph as well.
                            conn.InsertOrReplaceWithChildren(NewAllEvent, true);
                        }
                        else
                        {
                            // The same recursive insert, for an Id not seen among the list rows.
                            conn.InsertWithChildren(NewAllEvent, true);
                        }
                    }
                    // Committing only here makes every drop, create and insert of this step take
                    // effect together.
                    conn.Commit();
                }
                catch (Exception e)
                {
                    // Any failure rolls the whole step back, so the dropped tables are restored,
                    // and is thrown on, so the caller does not take the upgrade as done.
                    conn.Rollback();
                    // Only the message is written, with no newline and no stack trace.
                    Console.Write(e.Message);
                    // A bare throw keeps the original stack trace for the caller.
                    throw;
                }
            }
        }
    }
}
