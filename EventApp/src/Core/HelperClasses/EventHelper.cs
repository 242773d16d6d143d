/*
 * Static helpers tied to the app's current event. GetMenuName reads the current app id and event
 * id from secure storage, loads that event from the local database and returns its custom
 * translation for a menu key. GetBaseMenuName does the same key match on a list the caller already
 * holds. The other two methods copy an event's participant groups into the stored participant info
 * and clear the stored refresh time for the current app.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EventApp.HelperClasses;

using RenleDex.Standard.DB;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;

using RenleDex.Standard.Interface;
using Android.Content;
using EventApp.Models;

namespace EventApp.Core.HelperClasses
{
    public static class EventHelper
    {
        /// <summary>
        /// GetMenuName overwrites both fields on every call, and they are shared by all callers of
        /// this class.
        /// </summary>
        public static string eventId = string.Empty;
        public static int _appId = 0;
        public static DBManagerParams Param = Util.DBManagerParams;
        public static string GetMenuName(CustomMenuItemType key)
        {
            string itemName = null;
            // .Result blocks the calling thread until each storage and database call finishes.
            _appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
            eventId = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId")).Result;
            // A missing or non-numeric event id leaves intEventId at 0, and the event lookup then
            // runs with 0.
            int.TryParse(eventId, out int intEventId);
            AllEvents eventObj = EventSQLClient.GetInstance(Param).GetEventFromEventList(intEventId).Result;
            // The result stays null unless the event turns on custom names and holds a translation
            // for this key, so callers must handle null.
            if (eventObj != null && eventObj.NeedCustomMenuNames)
            {
                if (eventObj.CustomMenuItemTranslations != null && eventObj.CustomMenuItemTranslations.Any())
                {
                    foreach (var customMenuItemTranslations in eventObj.CustomMenuItemTranslations)
                    {
                        Console.WriteLine("Exception event: " + customMenuItemTranslations);
                        if (customMenuItemTranslations.Key.Equals(key.ToString()))
                        {
                            itemName = customMenuItemTranslations.Value;
                            break;
                        }
                    }
                }
            }


            return itemName;
        }
        /// <summary>
        /// Compares each Key with the enum name, ordinal and case-sensitive, and takes the first
        /// match; a null or empty list returns null.
        /// </summary>
        public static string GetBaseMenuName(List<CustomMenuItemTranslations> customMenuItemTranslations, CustomMenuItemType key)
        {
            string itemName = null;
            if (customMenuItemTranslations != null && customMenuItemTranslations.Any())
            {
                var customMenuItemTranslation = customMenuItemTranslations.Where(x => x.Key.Equals(key.ToString())).FirstOrDefault();
                if (customMenuItemTranslation != null)
                {
                    itemName = customMenuItemTranslation.Value;
                }

            }

            return itemName;
        }


        public static void UpdateParticipantGroups(AllEvents eventInfo)
        {
            if (eventInfo == null)
                return;

            // update participant groups in participant info
            var participantInfo = SQLClient.getInstance().GetParticipantInformation();
            if (participantInfo != null)
            {
                // A null group string on the event is stored as empty.
                participantInfo.ParticipantGroups = eventInfo.ParticipantstringGroups ?? string.Empty;
                SQLClient.getInstance().SaveOrUpdateParticipantInfo(participantInfo);
            }
        }

        
        public static void ResetFiveMinuteEventRefresh()
        {
            try
            {
                int appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;

                // Nothing is cleared unless both the app id and the event id are at least 1, and
                // any failure is printed, not thrown.
                if (appId < 1)
                    return;

                int.TryParse(AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(appId, "GlobalEventId")).Result, out int eventId);

                if (eventId < 1)
                    return;

                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(appId, "LastRefreshMenuTime"), String.Empty);
            }
            catch (Exception ex)
            {
                ex.PrintWithDetails();
            }
        }
        
    }
}
