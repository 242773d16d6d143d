// Backend stand-in: the CMS calls of the MvvmCross app (/Api/...). Answers come from data/cms: previews.json maps
// preview codes to event codes, and data/cms/{eventcode}/ holds one file per call (Event.json,
// EventSectionHome.json, ...). Programme items name their artist by ArtistId and are joined with the artists;
// matches name their teams by code, and each poule's standing is computed from the scores. Every answer carries
// a CacheDate header (the time its files last changed); a request that sends the same CacheDate gets 304.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class CmsApi
    {
        static readonly string[] EventApis =
        {
            "Event", "EventSectionHome", "EventSectionInfo", "EventSectionArtists", "EventSectionProgram",
            "EventSectionTeams", "EventTweets", "EventWeather"
        };

        /// <summary>Push registrations: token → (platform, event code).</summary>
        public static readonly ConcurrentDictionary<string, (int Platform, string EventCode)> Registrations =
            new ConcurrentDictionary<string, (int, string)>();

        public static void Map(WebApplication app, DataStore data)
        {
            // A JSON string holding the event code, or an empty body for an unknown preview code.
            app.MapGet("/Api/EventPreview/{code}", (HttpContext context, string code) =>
            {
                var previews = JsonNode.Parse(data.Read("cms/previews") ?? "{}");
                var eventCode = previews[code]?.GetValue<string>();
                if (eventCode == null)
                    return Results.Text("", "application/json");
                return Answer(context, Stamp(Path.Combine(data.Folder, "cms", "previews.json")), JsonValue.Create(eventCode));
            });

            foreach (var api in EventApis)
                app.MapGet("/Api/" + api + "/{code}", (HttpContext context, string code) => EventAnswer(context, data, code, api));

            app.MapGet("/Api/EventNotifications/GetEvent", (HttpContext context, string eventcode) =>
                EventAnswer(context, data, eventcode ?? "", "EventNotifications"));

            app.MapPost("/Api/EventNotifications/register", (int? platform, string eventcode, string token) =>
            {
                if (string.IsNullOrEmpty(token))
                    return Results.BadRequest();
                Registrations[token] = (platform ?? 0, eventcode ?? "");
                Console.WriteLine("push registration: platform " + platform + ", event '" + eventcode + "', token " + token);
                return Results.Ok();
            });
        }

        static IResult EventAnswer(HttpContext context, DataStore data, string code, string api)
        {
            var folder = Path.Combine(data.Folder, "cms", code);
            var json = Directory.Exists(folder) ? data.Read("cms/" + code + "/" + api) : null;
            if (json == null)
                return Results.NotFound();
            var node = JsonNode.Parse(json);
            switch (api)
            {
                case "Event":
                    node["EventCode"] = code;
                    break;
                case "EventSectionProgram":
                    JoinArtists(node, Parse(data, code, "EventSectionArtists"));
                    break;
                case "EventSectionArtists":
                    JoinProgram(node, Parse(data, code, "EventSectionProgram"));
                    break;
                case "EventSectionTeams":
                    ComputeTeams(node);
                    break;
                case "EventNotifications":
                    // Only notifications already sent, newest first.
                    node = new JsonArray(node.AsArray()
                        .Where(n => (DateTime)n["DateTime"] <= DateTime.Now)
                        .OrderByDescending(n => (DateTime)n["DateTime"])
                        .Select(n => n.DeepClone()).ToArray());
                    break;
            }
            var stamp = Directory.GetFiles(folder, "*.json").Select(Stamp).Max();
            return Answer(context, stamp, node);
        }

        static IResult Answer(HttpContext context, string stamp, JsonNode body)
        {
            if (context.Request.Headers["CacheDate"] == stamp)
                return Results.StatusCode(StatusCodes.Status304NotModified);
            context.Response.Headers["CacheDate"] = stamp;
            return Results.Text(body.ToJsonString(), "application/json");
        }

        static string Stamp(string path)
        {
            return File.GetLastWriteTimeUtc(path).ToString("o");
        }

        static JsonNode Parse(DataStore data, string code, string api)
        {
            return JsonNode.Parse(data.Read("cms/" + code + "/" + api) ?? "{\"Items\":[]}");
        }

        /// <summary>Each programme item with an ArtistId gets that artist (without its programme item).</summary>
        static void JoinArtists(JsonNode program, JsonNode artists)
        {
            foreach (var item in program["Items"].AsArray())
            {
                var artistId = item["ArtistId"];
                item.AsObject().Remove("ArtistId");
                var artist = artistId == null ? null : artists["Items"].AsArray().FirstOrDefault(a => (int)a["Id"] == (int)artistId);
                if (artist != null)
                    item["Artist"] = artist.DeepClone();
            }
        }

        /// <summary>Each artist gets its first programme item (without the artist in it).</summary>
        static void JoinProgram(JsonNode artists, JsonNode program)
        {
            foreach (var artist in artists["Items"].AsArray())
            {
                var item = program["Items"].AsArray().FirstOrDefault(p => p["ArtistId"] != null && (int)p["ArtistId"] == (int)artist["Id"]);
                if (item == null)
                    continue;
                var programItem = item.DeepClone().AsObject();
                programItem.Remove("ArtistId");
                artist["ProgramItem"] = programItem;
            }
        }

        /// <summary>
        /// Matches get their team names; each poule gets its standing from the played matches: 3 points a win, 1 a
        /// draw, ranked by points, then goal balance, then goals scored, then name.
        /// </summary>
        static void ComputeTeams(JsonNode teams)
        {
            var all = teams["Teams"].AsArray();
            string Name(JsonNode code) => (string)all.FirstOrDefault(t => (string)t["Code"] == (string)code)?["Name"];
            foreach (var poule in teams["Poules"].AsArray())
            {
                var matches = poule["Matches"].AsArray();
                foreach (var match in matches)
                {
                    match["TeamAName"] = Name(match["TeamACode"]);
                    match["TeamBName"] = Name(match["TeamBCode"]);
                }
                var played = matches.Where(m => m["ScoreA"] != null && m["ScoreB"] != null).ToList();
                var standing = all.Where(t => (string)t["Poule"] == (string)poule["Name"]).Select(team =>
                {
                    var code = (string)team["Code"];
                    int wins = 0, draws = 0, losses = 0, ahead = 0, against = 0;
                    foreach (var m in played.Where(m => (string)m["TeamACode"] == code || (string)m["TeamBCode"] == code))
                    {
                        var own = (string)m["TeamACode"] == code ? (int)m["ScoreA"] : (int)m["ScoreB"];
                        var other = (string)m["TeamACode"] == code ? (int)m["ScoreB"] : (int)m["ScoreA"];
                        ahead += own;
                        against += other;
                        if (own > other) wins++;
                        else if (own == other) draws++;
                        else losses++;
                    }
                    return new JsonObject
                    {
                        ["Code"] = code, ["Name"] = (string)team["Name"], ["Points"] = 3 * wins + draws,
                        ["Wins"] = wins, ["Draws"] = draws, ["Losses"] = losses,
                        ["GoalsAhead"] = ahead, ["GoalsAgainst"] = against, ["GoalBalance"] = ahead - against
                    };
                }).OrderByDescending(s => (int)s["Points"]).ThenByDescending(s => (int)s["GoalBalance"])
                  .ThenByDescending(s => (int)s["GoalsAhead"]).ThenBy(s => (string)s["Name"]).ToArray();
                poule["Standing"] = new JsonArray(standing);
            }
        }
    }
}
