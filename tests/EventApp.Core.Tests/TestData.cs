/*
 * Builds the CMS documents the core tests read, keyed by event code and document name: one event
 * with every section, one that asks for a higher minimum app version, and one kept for edits. Each
 * value is written as JSON with single quotes so it is easy to read, and is turned into real JSON
 * just before it is returned. The relative timestamps are taken from the clock on every call, so
 * each call gives fresh countdown and forecast values.
 */
using System;
using System.Collections.Generic;

namespace EventApp.Core.Tests
{
    /// <summary>The CMS data of the tests: event "demo" with every section, "old" for a newer app, "edit" to change.</summary>
    public static class TestData
    {
        /// <summary>
        /// Theme fragment spliced into each event document. It is a bare property, not an object,
        /// so it only parses once it sits inside the braces around it.
        /// </summary>
        const string Theme = "'Theme':{'HexPrimaryColor':'#E23439','HexCountDownBackgroundColor':'#323232'}";

        /// <summary>
        /// Returns a new dictionary on every call, so a test may change its copy without affecting
        /// another test's copy.
        /// </summary>
        public static Dictionary<string, string> Files()
        {
            // The countdown target is ten days ahead, in sortable ISO form, so a countdown
            // computed from it is positive whenever the tests run.
            var countDownTo = DateTime.Now.AddDays(10).ToString("s");
            // The forecast day is one day ahead, so it falls after today and never in the past.
            var tomorrow = DateTime.Now.AddDays(1).ToString("s");
            var files = new Dictionary<string, string>
            {
                ["previews"] = "{'demopreview':'demo'}",
                ["demo/Event"] = "{'MinAppVersion':2,'Title':'Testfestival','DefaultLocale':'nl'," + Theme + ",'EventSections':[0,1,2,3,4]}",
                ["demo/EventSectionHome"] = "{'BannerUri':'b.png','HasCountDown':true,'CountDownTo':'" + countDownTo + "','TwitterTag':'#t','IsWeatherEnabled':true," +
                    "'News':[{'Title':'Tijden bekend','Content':'Het programma staat online.','Image':'n.png'}]}",
                ["demo/EventTweets"] = "[{'Text':'Bijna!','Url':'t/1','Name':'Fest'}]",
                ["demo/EventWeather"] = "{'Current':{'Currently':{'PrecipProbability':10,'WindSpeed':12,'Temperature':23.4,'WeatherType':3}," +
                    "'Hourly':[{'Temperature':24,'DateTime':'2030-07-12T13:00:00'}]},'Forecast':[{'TemperatureMax':25,'DateTime':'" + tomorrow + "'}]}",
                ["demo/EventSectionInfo"] = "{'Items':[{'Title':'Praktisch','Items':[{'Title':'Parkeren','Content':'P1 bij de ingang.'}]}]}",
                ["demo/EventSectionArtists"] = "{'Items':[{'Id':1,'Title':'De Nachtzwaluwen','Image':'a1.png','Links':[{'LinkType':0,'Url':'w'},{'LinkType':1,'PayLoad':'fb'}]}," +
                    "{'Id':2,'Title':'Kees Kraan','Description':'Zanger.'}]}",
                ["demo/EventSectionProgram"] = "{'IsBlockProgramVisible':true,'Items':[" +
                    "{'Id':10,'Title':'Opening','Start':'2030-07-14T14:00:00','End':'2030-07-14T14:30:00','Location':{'Id':1,'Name':'Podium'}}," +
                    "{'Id':11,'Title':'Nachtshow','Start':'2030-07-14T22:00:00','End':'2030-07-15T00:30:00','Location':{'Id':2,'Name':'Tent'},'ArtistId':1}," +
                    "{'Id':12,'Title':'Kees Kraan','Start':'2030-07-15T16:00:00','End':'2030-07-15T17:00:00','Location':{'Id':1,'Name':'Podium'},'ArtistId':2}]}",
                ["demo/EventSectionTeams"] = "{'Teams':[{'Code':'R','Name':'Rood','Poule':'A'},{'Code':'B','Name':'Blauw','Poule':'A'},{'Code':'G','Name':'Groen','Poule':'A'}]," +
                    "'Poules':[{'Name':'A','Matches':[{'Start':'2030-07-13T10:00:00','End':'2030-07-13T10:30:00','TeamACode':'B','TeamBCode':'R','ScoreA':1,'ScoreB':3}," +
                    "{'Start':'2030-07-13T11:00:00','End':'2030-07-13T11:30:00','TeamACode':'B','TeamBCode':'G','ScoreA':2,'ScoreB':0}," +
                    "{'Start':'2030-07-13T12:00:00','End':'2030-07-13T12:30:00','TeamACode':'G','TeamBCode':'R','Pitch':1}]}]}",
                ["demo/EventNotifications"] = "[{'Id':1,'ShortMessage':'Open','Message':'De deuren zijn open.','DateTime':'2024-01-01T10:00:00'}]",
                ["old/Event"] = "{'MinAppVersion':3,'Title':'Nieuw','DefaultLocale':'nl'," + Theme + ",'EventSections':[0]}",
                ["edit/Event"] = "{'MinAppVersion':2,'Title':'Wijzig','DefaultLocale':'nl'," + Theme + ",'EventSections':[1]}",
                ["edit/EventSectionArtists"] = "{'Items':[{'Id':1,'Title':'Eerste'}]}",
            };
            // The keys are copied into a list first, because assigning through the indexer while
            // enumerating the live key collection would invalidate the enumerator and throw. Every
            // apostrophe is swapped for a double quote, so no value can carry a real apostrophe in
            // its text.
            foreach (var key in new List<string>(files.Keys))
                files[key] = files[key].Replace('\'', '"');
            return files;
        }
    }
}
