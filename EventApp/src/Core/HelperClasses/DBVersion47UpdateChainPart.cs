/*
 * Moves the app's local SQLite data one schema step forward, from the old EventApp tables into the
 * RenleDex model tables. The moved data covers categories, folders, programs, evaluation answers
 * and questions, participant questions and responses, tracks and tags. Execute does all of it
 * inside one transaction: it reads each old table into memory just before dropping it, creates the
 * replacement tables, maps every old row onto its new type, and writes the results back. Some
 * reads also load child objects, so they must run before those child tables are dropped. Last, the
 * event utility timestamps are merged into RequestedTimeUtility rows. The step commits only if
 * every write succeeds; otherwise it rolls back and rethrows to its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventApp.Models;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Interfaces;
using RenleDex.Standard.Model;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace EventApp.Core.HelperClasses
{
    /// <summary>
    /// One step of the database upgrade chain, reached through IDBVersionUpdateChainPart. It keeps
    /// no fields or state between calls, so everything it works on comes from the database file
    /// named by dbPath.
    /// </summary>
    internal class DBVersion47UpdateChainPart : IDBVersionUpdateChainPart
    {
        /// <summary>
        /// Runs the whole migration against the file at dbPath and returns normally only after
        /// Commit. Any exception raised inside the try leaves the file's tables as they were and
        /// propagates to the caller. The method expects the old tables to be present, because
        /// reading them is the first thing it does.
        /// </summary>
        public void Execute(string dbPath)
        {
            // The connection is opened here and disposed when the block ends, either after the
            // commit or after the rollback and rethrow. Every read and write below goes through
            // this one connection, so they all share the single transaction.
            using (var connection = new SQLiteConnection(dbPath))
            {
                // Everything from BeginTransaction to Commit sits in this try, so a failure at any
                // step, from the first read to the last update, reaches the rollback in the catch.
                try
                {
                    // One transaction: a failure rolls the drops back, so no old data is lost.
                    connection.BeginTransaction();

                    // Reads every old category row with its children loaded recursively; the null
                    // argument means no filter. This pulls in each row's InfoVirtualMeetingDetails
                    // and the VODDetails nested inside them. The read must come before those two
                    // detail tables are dropped just below, because the mapping later takes the
                    // details from these loaded objects and has no other copy of them.
                    var existingInformations = connection.GetAllWithChildren<CustomCategories>(null, true);
                    #region Dropping tables
                    // The info meeting and VOD detail tables are dropped without a separate
                    // ToList. Their contents survive only as the children already attached to
                    // existingInformations.
                    connection.DropTable<InfoVODDetails>();
                    connection.DropTable<InfoVirtualMeetingDetails>();
                    connection.DropTable<CustomCategories>();
                    // Each flat table follows the same pattern: materialize its rows with ToList,
                    // then drop it. The list stays valid after the table is gone. A lazy query
                    // would be enumerated only later, against a table that no longer exists.
                    var existingInformationMedia = connection.Table<CustomCategoryMedias>().ToList();
                    connection.DropTable<CustomCategoryMedias>();
                    // The linked programs are held in memory here and later matched to categories
                    // by item id.
                    var existingLinkedPrograms = connection.Table<LinkedPrograms>().ToList();
                    connection.DropTable<LinkedPrograms>();
                    // Programs are read with recursive children before the VirtualMeetingDetails
                    // and VODDetails tables are dropped on the next lines. The program mapping
                    // reads existingProgram.VirtualMeetingDetails and its VODDetails from these
                    // loaded objects, not from the tables.
                    var existingPrograms = connection.GetAllWithChildren<Programs>(null, true);
                    connection.DropTable<Programs>();
                    // The EventApp.Models qualification picks the old detail tables. The
                    // replacements of the same name come from RenleDex.Standard.Model.Programs and
                    // are created below.
                    connection.DropTable<EventApp.Models.VirtualMeetingDetails>();
                    connection.DropTable<EventApp.Models.VODDetails>();
                    var existingTags = connection.Table<ApplicationInstanceTags>().ToList();
                    connection.DropTable<ApplicationInstanceTags>();
                    // Both EventApp.Models and RenleDex.Standard.Model are imported, and both have
                    // ProgramMedia and ProgramCustomCategories types. The full name selects the
                    // old table here; the create call below names the new one.
                    var existingProgramMedia = connection.Table<EventApp.Models.ProgramMedia>().ToList();
                    connection.DropTable<EventApp.Models.ProgramMedia>();
                    var existingProgramCustomCategory = connection.Table<EventApp.Models.ProgramCustomCategories>().ToList();
                    connection.DropTable<EventApp.Models.ProgramCustomCategories>();
                    var existingProgramTrack = connection.Table<ProgramTrack>().ToList();
                    connection.DropTable<ProgramTrack>();
                    var existingProgramTag = connection.Table<ProgramTags>().ToList();
                    connection.DropTable<ProgramTags>();
                    // Old evaluation questions and their answers are kept as flat lists. Answers
                    // are later grouped per program, and questions are moved on their own.
                    var existingProgramEvaluationQuestion = connection.Table<EvaluationQuestion>().ToList();
                    connection.DropTable<EvaluationQuestion>();
                    var existingProgramEvaluationQuestionAnswer = connection.Table<EvaluationQuestionAnswer>().ToList();
                    connection.DropTable<EvaluationQuestionAnswer>();
                    // Questions are loaded with their children but not recursively. That is enough
                    // to fill each question's ProgramQuestionOptions, which the question mapping
                    // reads, and it must happen before the option table is dropped two lines down.
                    var existingProgramQuestions = connection.GetAllWithChildren<EventApp.Core.Model.ProgramQuestion>(null, false);
                    connection.DropTable<EventApp.Core.Model.ProgramQuestion>();
                    // As with the detail tables above, old options survive only as children of
                    // existingProgramQuestions.
                    connection.DropTable<EventApp.Core.Model.ProgramQuestionOption>();
                    var existingProgramQuestionResponse = connection.Table<EventApp.Core.Model.ProgramQuestionResponse>().ToList();
                    connection.DropTable<EventApp.Core.Model.ProgramQuestionResponse>();
                    #endregion

                    #region Create new tables
                    // The replacement tables are created only after every old table has been read
                    // and dropped. Every insert below depends on its table existing by this point
                    // in the same transaction, including the folder, link and media tables used by
                    // the category insert.
                    connection.CreateTables<CustomCategoryItem, CustomCategoryMedia, CategoryFolder, LinkedProgram>();

                    connection.CreateTable<RenleDex.Standard.Model.Programs.VirtualMeetingDetails>();
                    connection.CreateTable<RenleDex.Standard.Model.Programs.VODDetails>();
                    // ProgramItems, the new media and category link types, TrackInformations and
                    // Tags take over from the program-related tables dropped above.
                    connection.CreateTables<ProgramItems, RenleDex.Standard.Model.ProgramMedia, RenleDex.Standard.Model.ProgramCustomCategories, TrackInformations, Tags>();
                    connection.CreateTables<ParticipantQuestions, ProgramQuestionOption, ProgramQuestionResponse>();
                    // ProgramEvaluationAnswersDTO gets a table of its own, separate from
                    // ProgramEvaluationAnswers, because the answers are written as one parent
                    // entry per program with a DTO list under it.
                    connection.CreateTables<EvaluationQuestions, ProgramEvaluationAnswers, ProgramEvaluationAnswersDTO>();
                    #endregion
                    #region Category

                    // Categories are only migrated when the old table had rows. With none, neither
                    // items nor folders are written, and the new tables stay empty.
                    if (existingInformations != null && existingInformations.Any())
                    {

                        // Folders are collected next to the items because the old schema kept
                        // folder data on each category row, in fields such as folderId and
                        // folderName, instead of in a folder table.
                        var items = new List<CustomCategoryItem>();
                        var categoryFolders = new List<CategoryFolder>();
                        foreach (var existingInformation in existingInformations)
                        {
                            // The new item keeps the old customCategoryItemId as its Id. The
                            // linked programs and media below are matched on that same id, so they
                            // stay attached to the right item. The remaining fields, including
                            // LinkedParticipantsIds and ParticipantGroups, are copied across
                            // unchanged.
                            var newInformation = new CustomCategoryItem
                            {
                                EventId = existingInformation.eventId,
                                HasLinks = existingInformation.HasLinks,
                                HasMedia = existingInformation.HasMedia,
                                Id = existingInformation.customCategoryItemId,
                                Name = existingInformation.Name,
                                Description = existingInformation.Description,
                                Created = existingInformation.Created,
                                Modified = existingInformation.Modified,
                                IconUrl = existingInformation.IconUrl,
                                FeaturedImageUrl = existingInformation.FeaturedImageUrl,
                                Address = existingInformation.Address,
                                City = existingInformation.City,
                                Latitude = existingInformation.Latitude,
                                Longitude = existingInformation.Longitude,
                                SortOrder = existingInformation.SortOrder,
                                ContentType = existingInformation.ContentType,
                                ContentUrl = existingInformation.ContentUrl,
                                ShowFeatureImageBelowTitle = existingInformation.ShowFeatureImageBelowTitle,
                                LinkedParticipantsIdsString = existingInformation.LinkedParticipantsIds,
                                VirtualMeetingType = existingInformation.VirtualMeetingType,
                                VirtualMeetingLink = existingInformation.VirtualMeetingLink,
                                VirtualMeetingCode = existingInformation.VirtualMeetingCode,
                                VirtualMeetingAdminBaseUrl = existingInformation.VirtualMeetingAdminBaseUrl,
                                ParticipantstringGroups = existingInformation.ParticipantGroups,
                            };
                            // LinkedPrograms
                            if (existingLinkedPrograms != null && existingLinkedPrograms.Any())
                            {
                                // Links are matched on the old customCategoryItemId. A link row
                                // whose id matches no category row is never visited, so it is not
                                // carried over.
                                var linkedPrograms = existingLinkedPrograms.Where(x => x.customCategoryItemId == newInformation.Id);
                                if (linkedPrograms != null && linkedPrograms.Any())
                                {
                                    var newLinkedPrograms = new List<LinkedProgram>();
                                    foreach (var linkedProgram in linkedPrograms)
                                    {
                                        // Only ProgramId, the item id and Title move to the new
                                        // link; nothing else from the old row is kept.
                                        var newLinkedProgram = new LinkedProgram
                                        {
                                            ProgramId = linkedProgram.ProgramId,
                                            CustomCategoryItemId = linkedProgram.customCategoryItemId,
                                            Title = linkedProgram.Title,
                                        };
                                        newLinkedPrograms.Add(newLinkedProgram);
                                    }
                                    // Set only when something matched, so an item without links
                                    // keeps LinkedPrograms unset instead of getting an empty list.
                                    newInformation.LinkedPrograms = newLinkedPrograms;
                                }
                            }
                            // CustomCategoryMedia
                            if (existingInformationMedia != null && existingInformationMedia.Any())
                            {
                                // Media rows are matched on customCategoryItemId, while
                                // CustomCategoryId is copied across unchanged as a separate value.
                                // The old media Id is kept as the new Id.
                                var existingInformationMediaLinked = existingInformationMedia.Where(x => x.customCategoryItemId == newInformation.Id);
                                if (existingInformationMediaLinked != null && existingInformationMediaLinked.Any())
                                {
                                    var newCategoryMedias = new List<CustomCategoryMedia>();
                                    foreach (var customCategoryMedia in existingInformationMediaLinked)
                                    {
                                        var newCategoryMedia = new CustomCategoryMedia
                                        {
                                            Id = customCategoryMedia.Id,
                                            IsImage = customCategoryMedia.IsImage,
                                            IsVideo = customCategoryMedia.IsVideo,
                                            CustomCategoryId = customCategoryMedia.CustomCategoryId,
                                            CustomCategoryItemId = customCategoryMedia.customCategoryItemId,
                                            Url = customCategoryMedia.Url,
                                            ThumbUrl = customCategoryMedia.ThumbUrl,
                                            Title = customCategoryMedia.Title,
                                            Type = customCategoryMedia.Type,
                                        };
                                        newCategoryMedias.Add(newCategoryMedia);
                                    }
                                    // As with links, the list is only assigned when at least one
                                    // media row matched.
                                    newInformation.CustomCategoryMedias = newCategoryMedias;
                                }
                            }

                            // The meeting details come from the children loaded recursively at the
                            // top. InformationId ties them to the item, and only the status and
                            // the three UTC fields move.
                            if (existingInformation.InfoVirtualMeetingDetails != null)
                            {
                                var newInformationVirtualMeeting = new RenleDex.Standard.Model.Programs.VirtualMeetingDetails
                                {
                                    VirtualMeetingStatus = existingInformation.InfoVirtualMeetingDetails.VirtualMeetingStatus,
                                    InformationId = existingInformation.InfoVirtualMeetingDetails.InformationId,
                                    VirtualMeetingItemStartUTC = existingInformation.InfoVirtualMeetingDetails.VirtualMeetingItemStartUTC,
                                    VirtualMeetingItemEndUTC = existingInformation.InfoVirtualMeetingDetails.VirtualMeetingItemEndUTC,
                                    CurrentUTC = existingInformation.InfoVirtualMeetingDetails.CurrentUTC,
                                };
                                // VOD data is reached only through the meeting details. It is
                                // therefore migrated only for items whose meeting details exist,
                                // and nested under them on the new object.
                                if (existingInformation.InfoVirtualMeetingDetails.VODDetails != null)
                                {
                                    var existingInformationInfoVODDetails = existingInformation.InfoVirtualMeetingDetails.VODDetails;
                                    var newInformationVODDetails = new RenleDex.Standard.Model.Programs.VODDetails
                                    {
                                        InformationId = existingInformationInfoVODDetails.InformationId,
                                        VodDetailId = existingInformationInfoVODDetails.VodDetailId,
                                        ApplicationId = existingInformationInfoVODDetails.ApplicationId,
                                        EventId = existingInformationInfoVODDetails.EventId,
                                        EntityName = existingInformationInfoVODDetails.EntityName,
                                        VodType = existingInformationInfoVODDetails.VodType,
                                        IsDeleted = existingInformationInfoVODDetails.IsDeleted,
                                        PlayBackUrl = existingInformationInfoVODDetails.PlayBackUrl,
                                        VodVideoDetailId = existingInformationInfoVODDetails.VodVideoDetailId,
                                        StorageTillUTCDate = existingInformationInfoVODDetails.StorageTillUTCDate,
                                        PublishUTCDate = existingInformationInfoVODDetails.PublishUTCDate,
                                        EntityTitle = existingInformationInfoVODDetails.EntityTitle,
                                        VideoUrl = existingInformationInfoVODDetails.VideoUrl,
                                        VideoPosterUrl = existingInformationInfoVODDetails.VideoPosterUrl,
                                        VideoId = existingInformationInfoVODDetails.VideoId,
                                        VideoFullUrl = existingInformationInfoVODDetails.VideoFullUrl,
                                    };
                                    newInformationVirtualMeeting.VODDetails = newInformationVODDetails;

                                }
                                newInformation.VirtualMeetingDetails = newInformationVirtualMeeting;
                            }

                            // A folderId of zero or less means the item has no folder. Example:
                            // three items with folderId 5, 5 and 0 give two items linked to folder
                            // 5, one folder row with Id 5, and one item with no folder link.
                            if (existingInformation.folderId > 0)
                            {
                                newInformation.LinkedCategoryFolderId = existingInformation.folderId;
                                // The Exists check keeps one folder per id. The first item seen
                                // for a folder supplies its name, icons, application id and
                                // PinnedToMenu; later items with the same folderId change nothing.
                                if (!categoryFolders.Exists(x => x.Id == existingInformation.folderId))
                                    categoryFolders.Add(new CategoryFolder
                                    {
                                        Id = existingInformation.folderId,
                                        Name = existingInformation.folderName,
                                        EventId = existingInformation.eventId,
                                        IconUrl = existingInformation.folderIconUrl,
                                        IconUrlOriginal = existingInformation.folderIconUrlOriginal,
                                        ApplicationId = existingInformation.ApplicationId,
                                        PinnedToMenu = existingInformation.PinnedToMenu
                                    });
                            }
                            // Every old category row yields exactly one item here, whether or not
                            // any links, media or meeting details were attached.
                            items.Add(newInformation);

                        }
                        if (items.Any())
                        {
                            // The recursive insert writes each item together with the children
                            // attached above. That covers links, media, and the meeting and VOD
                            // details, as far as the new models declare them as relationships.
                            connection.InsertAllWithChildren(items, true);
                        }

                        if (categoryFolders.Any())
                        {
                            // Folders have no children, so a plain InsertAll is enough. They are
                            // written after the items, inside the same branch.
                            connection.InsertAll(categoryFolders);
                        }
                    }
                    #endregion

                    #region Program
                    //using this to insert programs here, since they are needed to insert in evaluationanswers table as well
                    var ProgramEvaluationAnswersList = new List<ProgramEvaluationAnswers>();
                    // Same pattern as categories: each old program becomes a ProgramItems with the
                    // same Id. Its tags, media, category links and evaluation answers are all
                    // matched on that id and follow it.
                    if (existingPrograms != null && existingPrograms.Any())
                    {
                        var programItems = new List<ProgramItems>();
                        foreach (var existingProgram in existingPrograms)
                        {
                            // The icon shifts: the old MainMediaUrl becomes IconUrl, and
                            // MainMediaUrl is cleared to an empty string. MyProgram passes through
                            // Convert.ToBoolean. EQIDs and PQIDs are copied as-is into the
                            // evaluation and question id properties.
                            var newProgram = new ProgramItems
                            {
                                EventId = existingProgram.eventId,
                                HasLinks = existingProgram.HasLinks,
                                HasMedia = existingProgram.HasMedia,
                                Id = existingProgram.Id,
                                Title = existingProgram.Title,
                                Description = existingProgram.Description,
                                StartDate = existingProgram.StartDate,
                                EndDate = existingProgram.EndDate,
                                Modified = existingProgram.Modified,
                                IconUrl = existingProgram.MainMediaUrl,
                                MainMediaUrl = string.Empty,
                                Address = existingProgram.Address,
                                City = existingProgram.City,
                                Latitude = existingProgram.Latitude,
                                Longitude = existingProgram.Longitude,
                                Location = existingProgram.Location,
                                Track = existingProgram.Track,
                                FeaturedImageUrl = existingProgram.FeaturedImageUrl,
                                MyProgram = Convert.ToBoolean(existingProgram.MyProgram),
                                EvaluationCommaSeaparatedIds = existingProgram.EQIDs,
                                IsEvaluated = existingProgram.IsEvaluated,
                                ShowFeatureImageBelowTitle = existingProgram.ShowFeatureImageBelowTitle,
                                HideEndTimeDuration = existingProgram.HideEndTimeDuration,
                                QuestionCommaSeparatedIds = existingProgram.PQIDs,
                                VirtualMeetingType = existingProgram.VirtualMeetingType,
                                VirtualMeetingLink = existingProgram.VirtualMeetingLink,
                                VirtualMeetingCode = existingProgram.VirtualMeetingCode,
                                VirtualMeetingAdminBaseUrl = existingProgram.VirtualMeetingAdminBaseUrl,
                                ParticipantstringGroups = existingProgram.ParticipantGroups,

                            };
                            // TagsId
                            if (existingProgramTag != null && existingProgramTag.Any())
                            {
                                // Tags move from a join table into one string on the program.
                                // Example: rows (programId 12, tagId 3) and (programId 12, tagId
                                // 7) give "3,7", in the order the rows were read. A program with
                                // no tag rows keeps the property unset.
                                var linkedTags = existingProgramTag.Where(x => x.programId == newProgram.Id);
                                if (linkedTags != null && linkedTags.Any())
                                {
                                    var tagIds = linkedTags.Select(x => Convert.ToString(x.tagId)).ToArray();
                                    newProgram.TagsCommaSeaparatedIds = String.Join(",", tagIds);
                                }
                            }
                            // ProgramMedia
                            if (existingProgramMedia != null && existingProgramMedia.Any())
                            {
                                var existingProgramMediaLinked = existingProgramMedia.Where(x => x.ProgramId == newProgram.Id);
                                if (existingProgramMediaLinked != null && existingProgramMediaLinked.Any())
                                {
                                    var newProgramMedias = new List<RenleDex.Standard.Model.ProgramMedia>();
                                    foreach (var programMedia in existingProgramMediaLinked)
                                    {
                                        // The old ProgramMediaId becomes the new Id; evenId is
                                        // copied under the same name.
                                        var newProgramMedia = new RenleDex.Standard.Model.ProgramMedia
                                        {
                                            Id = programMedia.ProgramMediaId,
                                            evenId = programMedia.evenId,
                                            IsImage = programMedia.IsImage,
                                            IsVideo = programMedia.IsVideo,
                                            ProgramId = programMedia.ProgramId,
                                            Url = programMedia.Url,
                                            ThumbUrl = programMedia.ThumbUrl,
                                            Title = programMedia.Title,
                                            Type = programMedia.Type,
                                        };
                                        newProgramMedias.Add(newProgramMedia);
                                    }
                                    newProgram.ProgramMedias = newProgramMedias;
                                }
                            }
                            // ProgramCustomCategoryId
                            if (existingProgramCustomCategory != null && existingProgramCustomCategory.Any())
                            {
                                // Category links keep eventId, programId, CustomCategoryId and
                                // Title. No id of the old link row itself is copied.
                                var existingProgramCustomCategoryLinked = existingProgramCustomCategory.Where(x => x.programId == newProgram.Id);
                                if (existingProgramCustomCategoryLinked != null && existingProgramCustomCategoryLinked.Any())
                                {
                                    var LinkedCustomCategories = new List<RenleDex.Standard.Model.ProgramCustomCategories>();
                                    foreach (var CustomCategory in existingProgramCustomCategoryLinked)
                                    {
                                        var LinkedCustomCategory = new RenleDex.Standard.Model.ProgramCustomCategories
                                        {
                                            eventId = CustomCategory.eventId,
                                            programId = CustomCategory.programId,
                                            CustomCategoryId = CustomCategory.CustomCategoryId,
                                            Title = CustomCategory.Title,
                                        };
                                        LinkedCustomCategories.Add(LinkedCustomCategory);
                                    }
                                    newProgram.LinkedCustomCategories = LinkedCustomCategories;
                                }
                            }

                            // Program meeting details carry ProgramId instead of InformationId.
                            // Apart from that, the mapping, including the nested VOD details,
                            // matches the one for category items above.
                            if (existingProgram.VirtualMeetingDetails != null)
                            {
                                var newInformationVirtualMeeting = new RenleDex.Standard.Model.Programs.VirtualMeetingDetails
                                {
                                    VirtualMeetingStatus = existingProgram.VirtualMeetingDetails.VirtualMeetingStatus,
                                    ProgramId = existingProgram.VirtualMeetingDetails.ProgramId,
                                    VirtualMeetingItemStartUTC = existingProgram.VirtualMeetingDetails.VirtualMeetingItemStartUTC,
                                    VirtualMeetingItemEndUTC = existingProgram.VirtualMeetingDetails.VirtualMeetingItemEndUTC,
                                    CurrentUTC = existingProgram.VirtualMeetingDetails.CurrentUTC,
                                };
                                if (existingProgram.VirtualMeetingDetails.VODDetails != null)
                                {
                                    var existingInformationInfoVODDetails = existingProgram.VirtualMeetingDetails.VODDetails;
                                    var newInformationVODDetails = new RenleDex.Standard.Model.Programs.VODDetails
                                    {
                                        ProgramId = existingInformationInfoVODDetails.ProgramId,
                                        VodDetailId = existingInformationInfoVODDetails.VodDetailId,
                                        ApplicationId = existingInformationInfoVODDetails.ApplicationId,
                                        EventId = existingInformationInfoVODDetails.EventId,
                                        EntityName = existingInformationInfoVODDetails.EntityName,
                                        VodType = existingInformationInfoVODDetails.VodType,
                                        IsDeleted = existingInformationInfoVODDetails.IsDeleted,
                                        PlayBackUrl = existingInformationInfoVODDetails.PlayBackUrl,
                                        VodVideoDetailId = existingInformationInfoVODDetails.VodVideoDetailId,
                                        StorageTillUTCDate = existingInformationInfoVODDetails.StorageTillUTCDate,
                                        PublishUTCDate = existingInformationInfoVODDetails.PublishUTCDate,
                                        EntityTitle = existingInformationInfoVODDetails.EntityTitle,
                                        VideoUrl = existingInformationInfoVODDetails.VideoUrl,
                                        VideoPosterUrl = existingInformationInfoVODDetails.VideoPosterUrl,
                                        VideoId = existingInformationInfoVODDetails.VideoId,
                                        VideoFullUrl = existingInformationInfoVODDetails.VideoFullUrl,
                                    };
                                    newInformationVirtualMeeting.VODDetails = newInformationVODDetails;

                                }
                                newProgram.VirtualMeetingDetails = newInformationVirtualMeeting;
                            }

                            // The program is listed before its answers are gathered, but neither
                            // list is written to the database until the loop has finished.
                            programItems.Add(newProgram);
                            //For program answers evaluations
                            if (existingProgramEvaluationQuestionAnswer != null && existingProgramEvaluationQuestionAnswer.Any())
                            {
                                // All old answers for this program are folded into one
                                // ProgramEvaluationAnswers holding one DTO per answer. Example:
                                // three answer rows for program 12 with EQIDs 1, 2 and 4 give one
                                // entry with programid 12 and three AnswersDto. Answers whose
                                // ProgramItemID matches no migrated program are never reached.
                                var existingEvaluationAnswersLinked = existingProgramEvaluationQuestionAnswer.Where(x => x.ProgramItemID == newProgram.Id);
                                if (existingEvaluationAnswersLinked != null && existingEvaluationAnswersLinked.Any())
                                {
                                    var evaluationAnswer = new ProgramEvaluationAnswers()
                                    {
                                        programid = newProgram.Id,
                                        AnswersDto = new List<ProgramEvaluationAnswersDTO>()
                                    };
                                    foreach (var answer in existingEvaluationAnswersLinked)
                                    {
                                        var answerDto = new ProgramEvaluationAnswersDTO()
                                        {
                                            Answer = answer.Answer,
                                            evaluationquestionid = answer.EQID,
                                            ProgramId = answer.ProgramItemID
                                        };
                                        evaluationAnswer.AnswersDto.Add(answerDto);
                                    }
                                    ProgramEvaluationAnswersList.Add(evaluationAnswer);
                                }
                            }
                        }

                        if (programItems.Any())
                        {
                            // The recursive insert writes each program with its attached media,
                            // category links and meeting details, as far as the new model maps
                            // them.
                            connection.InsertAllWithChildren(programItems, true);
                        }
                    }

                    // This sits outside the programs block, but the list can only be non-empty
                    // when programs existed. The recursive insert is what writes the AnswersDto
                    // children.
                    if (ProgramEvaluationAnswersList.Any())
                    {
                        connection.InsertAllWithChildren(ProgramEvaluationAnswersList, true);
                    }
                    #endregion

                    #region Evaluation Questions
                    // Evaluation questions keep EQID as their Id. Modified is turned into text
                    // with Convert.ToString, so its string form follows the current culture's
                    // formatting of the old value.
                    if (existingProgramEvaluationQuestion != null && existingProgramEvaluationQuestion.Any())
                    {
                        var evaluationItems = new List<EvaluationQuestions>();
                        foreach (var existingEvaluation in existingProgramEvaluationQuestion)
                        {
                            var newEvaluation = new EvaluationQuestions()
                            {
                                Id = existingEvaluation.EQID,
                                SortOrder = existingEvaluation.SortOrder,
                                Question = existingEvaluation.Question,
                                Type = existingEvaluation.Type,
                                Anynomous = existingEvaluation.Anynomous,
                                IsDeleted = existingEvaluation.IsDeleted,
                                Modified = Convert.ToString(existingEvaluation.Modified)
                            };
                            evaluationItems.Add(newEvaluation);
                        }
                        if (evaluationItems.Any())
                        {
                            connection.InsertAll(evaluationItems);
                        }
                    }
                    #endregion

                    #region Question
                    // Each old question becomes a ParticipantQuestions with the same id. Its
                    // title, type, anonymity, required flag and event id are renamed onto the new
                    // fields.
                    if (existingProgramQuestions != null && existingProgramQuestions.Any())
                    {
                        var questionItems = new List<ParticipantQuestions>();
                        var responses = new List<ProgramQuestionResponse>();
                        foreach (var existingProgramQuestion in existingProgramQuestions)
                        {
                            var newProgramQuestion = new ParticipantQuestions()
                            {
                                id = existingProgramQuestion.Id,
                                questionTitle = existingProgramQuestion.QuestionTitle,
                                ProgramQuestionType = existingProgramQuestion.ProgramQuestionType,
                                isAnonymous = existingProgramQuestion.IsAnonymous,
                                isRequired = existingProgramQuestion.IsRequired,
                                EventId = existingProgramQuestion.EventId,
                            };
                            // Options are copied only when the new question's Type equals
                            // ProgramQuestionType.Sisw. For any other type, the options loaded
                            // with the question are not migrated.
                            if (newProgramQuestion.Type == ProgramQuestionType.Sisw)
                            {
                                var options = existingProgramQuestion.ProgramQuestionOptions;
                                if (options != null && options.Any())
                                {
                                    var newoptions = new List<RenleDex.Standard.Model.ProgramQuestionOption>();
                                    foreach (var option in options)
                                    {
                                        var newOption = new RenleDex.Standard.Model.ProgramQuestionOption
                                        {
                                            Id = option.Id,
                                            ProgramQuestionId = option.ProgramQuestionId,
                                            SortOrder = option.SortOrder,
                                            OptionName = option.OptionName,
                                        };
                                        newoptions.Add(newOption);
                                    }
                                    // Option Ids and their ProgramQuestionId are kept, so a
                                    // migrated response's OptionId still matches an option row.
                                    newProgramQuestion.programQuestionOptions = newoptions;
                                }
                            }
                            questionItems.Add(newProgramQuestion);
                            if (existingProgramQuestionResponse != null && existingProgramQuestionResponse.Any())
                            {
                                // Only the first response found for each question is carried over.
                                // Example: if question 8 had two responses, only the one read
                                // first is migrated. Responses for questions absent from the old
                                // question table are never looked at.
                                var existingProgQRes = existingProgramQuestionResponse.FirstOrDefault(x => x.ProgramQuestionId == newProgramQuestion.id);
                                if (existingProgQRes != null)
                                {
                                    var newProgQRes = new RenleDex.Standard.Model.ProgramQuestionResponse()
                                    {
                                        ProgramQuestionId = existingProgQRes.ProgramQuestionId,
                                        ProgramId = existingProgQRes.ProgramId,
                                        Text = existingProgQRes.Text,
                                        OptionId = existingProgQRes.OptionId
                                    };
                                    responses.Add(newProgQRes);
                                }
                            }
                        }
                        if (questionItems.Any())
                        {
                            // The recursive insert writes the options with their questions.
                            // Responses have no children and are inserted as plain rows
                            // afterwards.
                            connection.InsertAllWithChildren(questionItems, true);
                        }
                        if (responses.Any())
                        {
                            connection.InsertAll(responses);
                        }
                    }
                    #endregion

                    #region Programtrack
                    if (existingProgramTrack != null && existingProgramTrack.Any())
                    {

                        // The set keeps only entries that are distinct under ProgramTrack's own
                        // equality, so rows equal under it collapse before mapping.
                        var hashset = new HashSet<ProgramTrack>(existingProgramTrack);
                        var trackItems = new List<TrackInformations>();

                        foreach (var existingProgramTrackNode in hashset)
                        {
                            // The old trackId becomes the track's Id, and the name, event, icon
                            // and colour are copied.
                            var newTrackItem = new TrackInformations
                            {
                                Id = existingProgramTrackNode.trackId,
                                Name = existingProgramTrackNode.Name,
                                EventId = existingProgramTrackNode.eventId,
                                IconUrl = existingProgramTrackNode.IconUrl,
                                TrackColor = existingProgramTrackNode.TrackColor,
                            };
                            trackItems.Add(newTrackItem);
                        }

                        if (trackItems.Any())
                        {
                            // InsertAll throws on a duplicate primary key. Track rows that share a
                            // trackId but count as distinct in the set would reach the catch below
                            // and roll the whole migration back.
                            connection.InsertAll(trackItems);
                        }
                    }
                    #endregion

                    #region Tags
                    // Tags keep their Id. The old ApplicationInstanceId becomes EventId on the new
                    // row.
                    if (existingTags != null && existingTags.Any())
                    {
                        var tagItems = new List<Tags>();
                        foreach (var existingTag in existingTags)
                        {
                            var newTag = new Tags()
                            {
                                Id = existingTag.Id,
                                EventId = existingTag.ApplicationInstanceId,
                                TagName = existingTag.TagName,
                            };
                            tagItems.Add(newTag);
                        }
                        if (tagItems.Any())
                        {
                            connection.InsertAll(tagItems);
                        }
                    }
                    #endregion

                    #region EventUtility
                    // The Utility table is not dropped. It is read here, after all other moves,
                    // and stays in place.
                    var existingUtilities = connection.Table<Utility>().ToList();
                    if (existingUtilities != null && existingUtilities.Any())
                    {
                        var requestedTimeUtilitiesToInsert = new List<RequestedTimeUtility>();
                        var requestedTimeUtilitiesToUpdate = new List<RequestedTimeUtility>();
                        // The existing rows are read once before the loop, so rows added by this
                        // loop are not visible to it. Two old utilities with the same eventId and
                        // no existing row would both go to the insert list.
                        var existingRequestedTimeUtilities = connection.Table<RequestedTimeUtility>().ToList();
                        foreach (var oldUtility in existingUtilities)
                        {
                            // Matching is by event id. An existing row keeps its
                            // NotificationDatetime but takes the program and category timestamps
                            // from the old utility. Example: an existing row for event 9 with
                            // notification time N and an old utility for event 9 with times P and
                            // C give an update carrying N, P and C.
                            var existingMachineUtility = existingRequestedTimeUtilities.FirstOrDefault(x => x.eventid == oldUtility.eventId);
                            if (existingMachineUtility != null)
                            {
                                requestedTimeUtilitiesToUpdate.Add(new RequestedTimeUtility
                                {
                                    eventid = existingMachineUtility.eventid,
                                    NotificationDatetime = existingMachineUtility.NotificationDatetime,
                                    ProgramDatetime = oldUtility.ProgramDatetime,
                                    CustomCategoryDatetime = oldUtility.customCategoryDatetime,
                                });
                            }
                            else
                            {
                                // With no existing row for the event, all three timestamps come
                                // from the old utility.
                                requestedTimeUtilitiesToInsert.Add(new RequestedTimeUtility
                                {
                                    eventid = oldUtility.eventId,
                                    NotificationDatetime = oldUtility.NotificationDatetime,
                                    ProgramDatetime = oldUtility.ProgramDatetime,
                                    CustomCategoryDatetime = oldUtility.customCategoryDatetime
                                });
                            }

                        }

                        if (requestedTimeUtilitiesToInsert.Any())
                        {
                            connection.InsertAll(requestedTimeUtilitiesToInsert);
                        }
                        if (requestedTimeUtilitiesToUpdate.Any())
                        {
                            // sqlite-net's UpdateAll finds each row by its primary key. These
                            // freshly built objects therefore reach existing rows only through the
                            // key fields they carry.
                            connection.UpdateAll(requestedTimeUtilitiesToUpdate);
                        }

                    }
                    #endregion
                    // The commit makes the drops, creates, inserts and updates durable together.
                    // Nothing written above is kept unless this line is reached.
                    connection.Commit();
                }
                catch (Exception Ex)
                {
                    // Any failure rolls the whole step back, so the dropped tables are restored,
                    // and is thrown on, so the caller does not take the upgrade as done.
                    connection.Rollback();
                    ExtensionHelper.Print(Ex);
                    // A bare throw rethrows the original exception with its stack trace intact.
                    throw;
                }
            }
        }
    }
}
