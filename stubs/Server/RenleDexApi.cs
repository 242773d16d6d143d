// Backend stand-in: the RenleDex API calls (Participant, Gamification, Analytics). Every answer is
// computed from data/renledex.json (Sessions, Participants, Interests, GamificationRules, Points,
// SegmentQuestions, SegmentsCompleted) and from what was posted (SegmentResponses among it), kept in
// memory. The "auth" value (form field, or query for GET) names a session: a participant in an event.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class RenleDexApi
    {
        public static void Map(WebApplication app, DataStore data)
        {
            var root = JsonNode.Parse(data.Read("renledex") ?? "{}").AsObject();
            JsonArray List(string name) => root[name] as JsonArray ?? (JsonArray)(root[name] = new JsonArray());
            IEnumerable<JsonObject> Rows(string name) => List(name).OfType<JsonObject>();
            var gate = new object();
            var deleted = new List<(int Id, int EventId, DateTime At)>();
            var responded = new HashSet<int>(List("SegmentsCompleted").Select(x => (int)x));
            var usage = new List<Dictionary<string, string>>();

            JsonObject Me(Session s) => Rows("Participants").FirstOrDefault(p => (int)p["Id"] == s.ParticipantId);
            IResult Response(bool success, string error = null) => Results.Json(new { Success = success, ErrorMessage = success ? null : error });
            JsonArray Titles(IFormCollection form, string name) => new JsonArray(form.Keys.Where(k => k.StartsWith(name + "["))
                .OrderBy(k => int.Parse(k.Substring(name.Length + 1).TrimEnd(']'))).Select(k => (JsonNode)form[k].ToString()).ToArray());
            void Changed(JsonObject p) => p["Modified"] = DateTime.UtcNow.ToString("o");

            void Post(string path, Func<IFormCollection, Session, IResult> answer) => app.MapPost(path, async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (gate)
                {
                    var session = Session.Find(Rows("Sessions"), form["auth"]);
                    return session == null ? Results.Unauthorized() : answer(form, session);
                }
            });
            void Get(string path, Func<Session, IResult> answer) => app.MapGet(path, (HttpRequest request) =>
            {
                lock (gate)
                {
                    var session = Session.Find(Rows("Sessions"), request.Query["auth"]);
                    return session == null ? Results.Unauthorized() : answer(session);
                }
            });

            Post("/Participant/GetMyParticipantInfo", (form, s) => Me(s) is JsonObject me ? Results.Json(me) : Results.NotFound());

            Post("/Participant/UpdateMyParticipantInfo", (form, s) =>
            {
                var me = Me(s);
                if (me == null)
                {
                    return Response(false, "failed");
                }
                foreach (var field in new[] { "FirstName", "LastName" }.Where(f => form.ContainsKey(f)))
                {
                    me[field] = form[field].ToString();
                }
                foreach (var list in new[] { "Interests", "ParticipantGroups" }.Where(l => form.Keys.Any(k => k.StartsWith(l + "["))))
                {
                    me[list] = Titles(form, list);
                }
                Changed(me);
                return Response(true);
            });

            // Participants of the session's event changed after modifiedSince, and those removed since.
            Post("/Participant/Index", (form, s) =>
            {
                DateTime? since = form.ContainsKey("modifiedSince")
                    ? DateTime.Parse(form["modifiedSince"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)
                    : null;
                bool After(DateTime at) => since == null || at > since;
                return Results.Json(new
                {
                    Participants = Rows("Participants").Where(p => (int)p["EventId"] == s.EventId && After(Time(p["Modified"]))).ToList(),
                    DeletedParticipants = deleted.Where(d => d.EventId == s.EventId && After(d.At)).Select(d => d.Id).ToList(),
                    RequestTime = DateTime.UtcNow
                });
            });

            Post("/Participant/ClearMyParticipantData", (form, s) =>
            {
                var me = Me(s);
                if (me == null)
                {
                    return Response(false, "failed");
                }
                List("Participants").Remove(me);
                deleted.Add((s.ParticipantId, s.EventId, DateTime.UtcNow));
                return Response(true);
            });

            Post("/Participant/CheckIfParticipantExistsV2", (form, s) => Response(Me(s) != null));

            Post("/Participant/ListAllInterests", (form, s) =>
                Results.Json(Rows("Interests").Where(i => (int)i["EventId"] == s.EventId).Select(i => (string)i["Name"]).ToList()));

            // Only titles of the event's interests may be chosen.
            Post("/Participant/SetParticipantInterests", (form, s) =>
            {
                var me = Me(s);
                var titles = Titles(form, "Interests");
                var known = Rows("Interests").Where(i => (int)i["EventId"] == s.EventId).Select(i => (string)i["Name"]).ToList();
                if (me == null || titles.Any(t => !known.Contains((string)t)))
                {
                    return Response(false, "failed");
                }
                me["Interests"] = titles;
                Changed(me);
                return Response(true);
            });

            Post("/Participant/SegmentCompleted", (form, s) => Results.Json(new { Completed = responded.Contains(s.ParticipantId) }));

            // The answers (Responses[i].QuestionId and .Option) are kept; each must pick an option of a question.
            Post("/Participant/SegmentResponse", (form, s) =>
            {
                var answers = form.Keys.Where(k => k.StartsWith("Responses[") && k.EndsWith("].QuestionId")).Select(k => new JsonObject
                {
                    ["ParticipantId"] = s.ParticipantId,
                    ["QuestionId"] = int.TryParse(form[k], out int id) ? id : 0,
                    ["Option"] = form[k.Replace(".QuestionId", ".Option")].ToString()
                }).ToList();
                if (answers.Any(a => !Rows("SegmentQuestions").Any(q => (int)q["Id"] == (int)a["QuestionId"]
                    && (q["Options"] as JsonArray ?? new JsonArray()).Any(o => (string)o == (string)a["Option"]))))
                {
                    return Response(false, "failed");
                }
                answers.ForEach(a => List("SegmentResponses").Add(a));
                responded.Add(s.ParticipantId);
                return Response(true);
            });

            Post("/Participant/ParticipantSegmentQuestions", (form, s) =>
                Results.Json(new { Questions = responded.Contains(s.ParticipantId) ? new JsonArray() : List("SegmentQuestions") }));

            Get("/Gamification/GetAllGamificationRulesForEvent", s =>
                Results.Json(Rows("GamificationRules").Where(r => (int)r["EventId"] == s.EventId).ToList()));

            // Ranks by total points in the event; MyRank carries the participant's own points.
            Get("/Gamification/GetTopParticipantRanksinEvent", s =>
            {
                var points = Rows("Points").Where(p => (int)p["EventId"] == s.EventId).ToList();
                var totals = points.GroupBy(p => (int)p["ParticipantId"])
                    .Select(g => new { ParticipantId = g.Key, TotalPoints = g.Sum(p => (int)p["Points"]) })
                    .OrderByDescending(t => t.TotalPoints).ToList();
                var mine = points.Where(p => (int)p["ParticipantId"] == s.ParticipantId).ToList();
                return Results.Json(new
                {
                    MyRank = new
                    {
                        Rank = totals.FindIndex(t => t.ParticipantId == s.ParticipantId) + 1,
                        TotalPoints = mine.Sum(p => (int)p["Points"]),
                        ParticipantGamificationPoints = mine
                    },
                    TopParticipants = totals.Take(10).Select((t, i) => new { Rank = i + 1, t.ParticipantId, t.TotalPoints }).ToList()
                });
            });

            // A rule of the event earns its points times the multiplier; a rule of frequency "1" only once.
            Post("/Gamification/SubmitRule", (form, s) =>
            {
                int.TryParse(form["RuleId"], out int ruleId);
                int.TryParse(form["MultiplierCount"], out int multiplier);
                var rule = Rows("GamificationRules").FirstOrDefault(r => (int)r["EventId"] == s.EventId && (int)r["RuleId"] == ruleId);
                bool once = rule != null && ((string)rule["Frequency"])?.Trim() == "1";
                if (rule == null || (once && Rows("Points").Any(p => (int)p["ParticipantId"] == s.ParticipantId && (int)p["EventId"] == s.EventId && (int)p["RuleId"] == ruleId)))
                {
                    return Response(false, "failed");
                }
                List("Points").Add(new JsonObject
                {
                    ["ParticipantId"] = s.ParticipantId,
                    ["EventId"] = s.EventId,
                    ["RuleId"] = ruleId,
                    ["ItemId"] = form["ItemId"].ToString(),
                    ["Points"] = (int)rule["Points"] * Math.Max(1, multiplier)
                });
                return Response(true);
            });

            // Each record carries its own auth; records of unknown sessions are dropped.
            app.MapPost("/Analytics/ReportUsageData", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var records = form.Keys.Where(k => k.StartsWith("UsageData["))
                    .GroupBy(k => k.Substring(0, k.IndexOf(']') + 1))
                    .Select(g => g.ToDictionary(k => k.Substring(k.IndexOf('.') + 1), k => form[k].ToString()))
                    .ToList();
                lock (gate)
                {
                    var kept = records.Where(r => r.TryGetValue("Auth", out var auth) && Session.Find(Rows("Sessions"), auth) != null).ToList();
                    usage.AddRange(kept);
                    return Results.Json($"{kept.Count} received");
                }
            });
        }

        static DateTime Time(JsonNode value) =>
            value == null ? DateTime.MinValue : DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

        class Session
        {
            public int ParticipantId;
            public int EventId;

            public static Session Find(IEnumerable<JsonObject> sessions, string auth)
            {
                var row = sessions.FirstOrDefault(s => (string)s["Auth"] == auth);
                return row == null ? null : new Session { ParticipantId = (int)row["ParticipantId"], EventId = (int)row["EventId"] };
            }
        }
    }
}
