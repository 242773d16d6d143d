// Backend stand-in: the dialogue calls of the RenleDex app. The event's dialogue items (with their
// options and linked items), programme items and information items come from data/dialogue.json;
// the sessions ("auth": a participant in an event) from data/renledex.json. Responses and the
// user state are kept in memory:
// - POST /Dialogue/GetNotifications, /Program/GetPrograms, /CustomCategory/GetCustomCategories;
// - POST /Dialogue/SubmitOptionsResponse (a ranking), /Dialogue/SubmitSurveyResponse (a survey);
// - POST /api/UserState (the state-management post, JSON, token in the Authorization header) and
//   GET /UserState/GetUserState (the state changed since modifiedSince);
// - GET /api/GetResultsClient/Dialogue/{id}/{token}: the results page of a ranking (average rank).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class DialogueApi
    {
        public static void Map(WebApplication app, DataStore data)
        {
            var root = JsonNode.Parse(data.Read("dialogue") ?? "{}").AsObject();
            var sessions = (JsonNode.Parse(data.Read("renledex") ?? "{}")["Sessions"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
            IEnumerable<JsonObject> Rows(string name) => (root[name] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
            var gate = new object();
            // (participant, dialogue id) -> option id -> the option as answered
            var answers = new Dictionary<(int, int), Dictionary<int, Dictionary<string, string>>>();
            // (participant, event) -> user state
            var states = new Dictionary<(int, int), (HashSet<int> Read, HashSet<int> Answered, DateTime Modified)>();

            (int Participant, int Event)? Find(string auth)
            {
                var row = sessions.FirstOrDefault(s => (string)s["Auth"] == auth);
                return row == null ? null : ((int)row["ParticipantId"], (int)row["EventId"]);
            }
            JsonObject Item(int eventId, int id) => Rows("Notifications").FirstOrDefault(n => (int)n["EventId"] == eventId && (int)n["Id"] == id);
            IResult Response(bool success) => Results.Json(new { Success = success, ErrorMessage = success ? null : "failed" });
            // The options posted under prefix ("Options" or "Items[0].Options"), by option id.
            Dictionary<int, Dictionary<string, string>> Options(IFormCollection form, string prefix) =>
                form.Keys.Where(k => k.StartsWith(prefix + "[")).GroupBy(k => k.Substring(0, k.IndexOf(']', prefix.Length) + 1))
                    .Select(g => g.ToDictionary(k => k.Substring(g.Key.Length + 1), k => form[k].ToString()))
                    .Where(o => o.ContainsKey("Id")).ToDictionary(o => int.Parse(o["Id"]), o => o);
            bool Known(JsonObject item, IEnumerable<int> optionIds) =>
                optionIds.All(id => (item["Options"] as JsonArray ?? new JsonArray()).Any(o => (int)o["Id"] == id));

            void Post(string path, Func<IFormCollection, (int Participant, int Event), IResult> answer) => app.MapPost(path, async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (gate)
                {
                    var session = Find(form["auth"]);
                    return session == null ? Results.Unauthorized() : answer(form, session.Value);
                }
            });

            // The event's items as this participant sees them: answered when responded to, each
            // option with the rank the participant gave it.
            Post("/Dialogue/GetNotifications", (form, s) => Results.Json(Rows("Notifications").Where(n => (int)n["EventId"] == s.Event).Select(n =>
            {
                var copy = n.DeepClone().AsObject();
                answers.TryGetValue((s.Participant, (int)n["Id"]), out var given);
                copy["IsAnswered"] = given != null;
                foreach (var option in (copy["Options"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    var mine = given?.GetValueOrDefault((int)option["Id"]);
                    option["NotificationId"] = (int)n["Id"];
                    option["NotificationItemGivenRank"] = int.TryParse(mine?.GetValueOrDefault("NotificationItemGivenRank"), out int rank) ? rank : 0;
                }
                foreach (var linked in (copy["NotificationLinkedItems"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                {
                    linked["NotificationId"] = (int)n["Id"];
                }
                return copy;
            }).ToList()));

            Post("/Program/GetPrograms", (form, s) => Results.Json(Rows("Programs").Where(p => (int)p["EventId"] == s.Event).ToList()));

            Post("/CustomCategory/GetCustomCategories", (form, s) => Results.Json(Rows("CustomCategories").Where(c => (int)c["EventId"] == s.Event).ToList()));

            // A response to a top-level item of the event with its own options; an item answered
            // once may not be answered again when it allows one response only.
            Post("/Dialogue/SubmitOptionsResponse", (form, s) =>
            {
                var options = Options(form, "Options");
                var item = options.Count == 0 ? null : Item(s.Event, int.Parse(options.First().Value.GetValueOrDefault("NotificationId") ?? "0"));
                if (item == null || (int?)item["ParentQuestionnaireId"] > 0 || !Known(item, options.Keys)
                    || ((bool?)item["IsRespondOnlyOnce"] == true && answers.ContainsKey((s.Participant, (int)item["Id"]))))
                {
                    return Response(false);
                }
                answers[(s.Participant, (int)item["Id"])] = options;
                return Response(true);
            });

            // The responses to the steps of a survey of the event; the survey counts as answered.
            Post("/Dialogue/SubmitSurveyResponse", (form, s) =>
            {
                int.TryParse(form["SurveyId"], out int surveyId);
                var survey = Item(s.Event, surveyId);
                var steps = form.Keys.Where(k => k.StartsWith("Items[") && k.EndsWith("].NotificationId"))
                    .Select(k => (Prefix: k.Substring(0, k.IndexOf(']') + 1), Item: Item(s.Event, int.Parse(form[k])))).ToList();
                if (survey == null || (string)survey["NotificationType"] != "Questionnaire" || steps.Count == 0
                    || steps.Any(x => x.Item == null || (int?)x.Item["ParentQuestionnaireId"] != surveyId))
                {
                    return Response(false);
                }
                foreach (var step in steps)
                {
                    var options = Options(form, step.Prefix + ".Options");
                    if (!Known(step.Item, options.Keys))
                    {
                        return Response(false);
                    }
                    answers[(s.Participant, (int)step.Item["Id"])] = options;
                }
                answers[(s.Participant, surveyId)] = new Dictionary<int, Dictionary<string, string>>();
                return Response(true);
            });

            // The state-management post: the read and answered ids are added to what is stored.
            app.MapPost("/api/UserState", async (HttpRequest request) =>
            {
                var posted = await request.ReadFromJsonAsync<JsonObject>();
                lock (gate)
                {
                    var session = Find(request.Headers.Authorization.ToString());
                    if (session == null || (int?)posted?["EventId"] != session.Value.Event)
                    {
                        return Results.Unauthorized();
                    }
                    var key = (session.Value.Participant, session.Value.Event);
                    var state = states.GetValueOrDefault(key, (Read: new HashSet<int>(), Answered: new HashSet<int>(), Modified: DateTime.MinValue));
                    state.Read.UnionWith(Ids(posted["ReadIds"]));
                    state.Answered.UnionWith(Ids(posted["AnsweredIds"]));
                    states[key] = (state.Read, state.Answered, DateTime.UtcNow);
                    return Results.Json(State(states[key], null));
                }
            });

            app.MapGet("/UserState/GetUserState", (HttpRequest request) =>
            {
                lock (gate)
                {
                    var session = Find(request.Query["auth"]);
                    if (session == null)
                    {
                        return Results.Unauthorized();
                    }
                    var state = states.GetValueOrDefault((session.Value.Participant, session.Value.Event), (new HashSet<int>(), new HashSet<int>(), DateTime.MinValue));
                    return Results.Json(State(state, request.Query["modifiedSince"]));
                }
            });

            // The results of a ranking: its options by the average rank the participants gave.
            app.MapGet("/api/GetResultsClient/Dialogue/{id}/{token}", (int id, string token) =>
            {
                lock (gate)
                {
                    var session = Find(WebUtility.UrlDecode(token));
                    var item = session == null ? null : Item(session.Value.Event, id);
                    if (item == null)
                    {
                        return Results.Unauthorized();
                    }
                    var given = answers.Where(a => a.Key.Item2 == id).Select(a => a.Value).ToList();
                    var rows = (item["Options"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(o => (Text: (string)o["Text"],
                        Rank: given.Select(g => g.GetValueOrDefault((int)o["Id"])?.GetValueOrDefault("NotificationItemGivenRank")).Where(r => r != null).Select(double.Parse).DefaultIfEmpty(0).Average()))
                        .OrderBy(r => r.Rank).Select(r => $"<li>{WebUtility.HtmlEncode(r.Text)}: {r.Rank.ToString("0.0", CultureInfo.InvariantCulture)}</li>");
                    return Results.Content($"<html><body><h1>{WebUtility.HtmlEncode((string)item["Title"])}</h1><p>{given.Count} responses</p><ol>{string.Concat(rows)}</ol></body></html>", "text/html");
                }
            });
        }

        static IEnumerable<int> Ids(JsonNode list) => (list as JsonArray ?? new JsonArray()).Select(x => (int)x);

        // The whole state when it changed after modifiedSince (or none is given), else no ids.
        static object State((HashSet<int> Read, HashSet<int> Answered, DateTime Modified) state, string modifiedSince)
        {
            bool changed = !DateTime.TryParse(modifiedSince, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var since)
                || state.Modified > since;
            return new
            {
                ReadIds = changed ? state.Read.ToList() : new List<int>(),
                AnsweredIds = changed ? state.Answered.ToList() : new List<int>(),
                LastModified = state.Modified == DateTime.MinValue ? "" : state.Modified.ToString("o", CultureInfo.InvariantCulture)
            };
        }
    }
}
