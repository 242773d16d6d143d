/*
 * Moves the stored dialogue data into the notification model from RenleDex.Standard, all within
 * one transaction. It reads every Dialogue row into memory, drops that table, and creates the
 * Notification, NotificationOption, NotificationDimension and RequestedTimeUtility tables. It then
 * builds one Notification per dialogue, attaching options and dimensions looked up by
 * NotificationId in the old NotificationOptions and ScaleStatementDimensions tables. Last, it
 * copies Utility rows with a nonzero eventId into RequestedTimeUtility and commits once at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using EventApp.Models;
using RenleDex.Standard.Model;
using SQLiteNetExtensions.Extensions;
using Notification = RenleDex.Standard.Model.Notification;
using RequestedTimeUtility = RenleDex.Standard.Model.RequestedTimeUtility;

namespace EventApp.Core.HelperClasses
{
    internal class DBVersion45UpdateChainPart : IDBVersionUpdateChainPart
    {
        public void Execute(string dbPath)
        {
            using (SQLiteConnection conn = new SQLiteConnection(dbPath))
            {
                try
                {
                    // One transaction: a failure rolls the drops back, so no dialogue data is lost.
                    conn.BeginTransaction();
                    // The dialogues must be read before the drop on the next line, because from
                    // then on they exist only in this list until they are reinserted as
                    // notifications.
                    var dialogues = conn.Table<Dialogue>().ToList();
                    conn.DropTable<Dialogue>();
                    // The new tables have to exist before the inserts further down, since those
                    // inserts write into them.
                    conn.CreateTables<Notification, NotificationOption, NotificationDimension, RequestedTimeUtility>();
                    if (dialogues != null && dialogues.Any())
                    {
                        var notifications = new List<Notification>();
                        foreach (var dialogue in dialogues)
                        {
                            // Id takes the dialogue's NotificationId, so the new row keeps the key
                            // that the option and dimension lookups below match on. IsAnswered is
                            // derived from the text answer: "yes" gives true, while null, "" or "
                            // " give false.
                            var notification = new Notification
                            {
                                Id = dialogue.NotificationId,
                                eventId = dialogue.eventId,
                                Title = dialogue.Title,
                                Description = dialogue.Description,
                                Created = dialogue.Created,
                                PublishedUTCDate = dialogue.PublishedUTCDate,
                                NotificationType = dialogue.NotificationType,
                                NotificationGroup = dialogue.NotificationGroup,
                                SortOrder = dialogue.SortOrder,
                                Group = dialogue.Group,
                                ThumbnailUrl = dialogue.ThumbnailUrl,
                                Code = dialogue.Code,
                                ImageUrl = dialogue.ImageUrl,
                                EnableClientShowResults = dialogue.EnableClientShowResults,
                                EnableResponseAnonymously = dialogue.EnableResponseAnonymously,
                                IsRead = dialogue.isRead,
                                TextAnswer = dialogue.TextAnswer,
                                IsRespondOnlyOnce = dialogue.IsRespondOnlyOnce,
                                ParentQuestionnaireId = dialogue.ParentQuestionnaireId,
                                IdentityIndex = dialogue.IndentityId,
                                IsAllowNoResponse = dialogue.IsAllowNoResponse,
                                ShowCorrectFeedbackToClients = dialogue.ShowCorrectFeedbackToClients,
                                NotificationCorrectOption = dialogue.NotificationCorrectOption,
                                IsAnswered = !string.IsNullOrWhiteSpace(dialogue.TextAnswer)
                            };

                            // This query runs once for each dialogue. It can still read the old
                            // options table because that table is dropped only after this loop
                            // ends.
                            var optionlist = conn.Table<NotificationOptions>().Where(x => x.NotificationId == dialogue.NotificationId)
                                                 .ToList();
                            if (optionlist != null && optionlist.Any())
                            {
                                var options = new List<NotificationOption>();
                                foreach (var option in optionlist)
                                {
                                    // IsSelected is stored as an integer and becomes a bool here:
                                    // 1 gives true and any other value, such as 0 or 2, gives
                                    // false. SortOrder is seeded from the initial rank, which is
                                    // also kept in its own field.
                                    options.Add(new NotificationOption
                                    {
                                        Id = option.NotificationItemId,
                                        NotificationId = option.NotificationId,
                                        Text = option.Text,
                                        IsSelected = option.IsSelected == 1,
                                        SortOrder = option.NotificationItemInitialRank,
                                        NotificationItemInitialRank = option.NotificationItemInitialRank,
                                        NotificationItemGivenRank = option.NotificationItemGivenRank,
                                        GivenScaleValue = option.GivenScaleValue
                                    });
                                }
                                if (options.Any())
                                {
                                    notification.NotificationOptions = options;
                                }
                            }

                            // Dimensions are gathered the same way as options, by matching
                            // NotificationId. The old Label and Value columns map onto the
                            // dimension label and value fields.
                            var dimensionlist = conn.Table<ScaleStatementDimensions>()
                                            .Where(x => x.NotificationId == dialogue.NotificationId).ToList();
                            if (dimensionlist != null && dimensionlist.Any())
                            {
                                var options = new List<RenleDex.Standard.Model.NotificationDimension>();
                                foreach (var option in dimensionlist)
                                {
                                    options.Add(new RenleDex.Standard.Model.NotificationDimension
                                    {
                                        Id = option.Id,
                                        NotificationId = option.NotificationId,
                                        NotificationDimensionLabel = option.Label,
                                        NotificationDimensionValue = option.Value
                                    });
                                }
                                if (options.Any())
                                {
                                    notification.NotificationDimensions = options;
                                }
                            }
                            // The notification is added whether or not any options or dimensions
                            // were found for it.
                            notifications.Add(notification);
                        }

                        if (notifications.Any())
                        {
                            // The recursive insert writes the children too, so options and
                            // dimensions are written along with their notifications.
                            conn.InsertAllWithChildren(notifications, true);
                        }
                    }

                    // Both old child tables are dropped only after every dialogue has been
                    // converted, because the loop above reads from them.
                    conn.DropTable<NotificationOptions>();
                    conn.DropTable<ScaleStatementDimensions>();
                    // The Utility rows are only copied; this step leaves the Utility table itself
                    // in place.
                    var utitlities = conn.Table<Utility>().ToList();

                    // Rows with eventId 0 are discarded before copying. For example, rows with
                    // eventId 0, 7 and 9 leave two rows, for 7 and 9.
                    utitlities?.RemoveAll(x => x.eventId == 0);

                    if (utitlities != null && utitlities.Any())
                    {
                        var rutitlities = new List<RequestedTimeUtility>();
                        foreach (var utitlity in utitlities)
                        {
                            // Only the event id and the notification time are carried over into
                            // each RequestedTimeUtility.
                            rutitlities.Add(new RequestedTimeUtility
                            {
                                eventid = utitlity.eventId,
                                NotificationDatetime = utitlity.NotificationDatetime
                            });
                        }
                        if (rutitlities.Any())
                        {
                            conn.InsertAll(rutitlities);
                        }
                    }
                    // Commit is reached only when every step above succeeded. Until then, the
                    // drops, creates and inserts are not permanent.
                    conn.Commit();
                }
                catch (Exception e)
                {
                    // Any failure rolls the whole step back and is thrown on, so the caller does
                    // not take the upgrade as done.
                    conn.Rollback();
                    throw;
                }
            }
        }
    }
}
