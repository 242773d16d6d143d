// Backend stand-in: the RenleDex event call (ChangeEvent). Events and their codes come from
// data/events.json ([{"Id":1,"EventCode":"demo"}]), sessions from data/renledex.json: a change moves the
// caller's participant to their session in the event whose code is given.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class EventsApi
    {
        public static void Map(WebApplication app, DataStore data)
        {
            var events = (JsonNode.Parse(data.Read("events") ?? "[]") as JsonArray)?.OfType<JsonObject>().ToList();
            var sessions = (JsonNode.Parse(data.Read("renledex") ?? "{}")["Sessions"] as JsonArray)?.OfType<JsonObject>().ToList();

            IResult Answer(string session, string error) => Results.Json(new { Valid = error == null, SessionIdentifier = session, ErrorMessage = error });

            // An unknown event or a wrong code is Auth_InvalidAppCode; a caller with no session, or whose
            // participant has none in that event, Auth_InvalidCredentials.
            app.MapPost("/Event/ChangeEvent", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                int.TryParse(form["eventId"], out int eventId);
                var target = events?.FirstOrDefault(e => (int)e["Id"] == eventId);
                if (target == null || (string)target["EventCode"] != form["eventCode"])
                {
                    return Answer(null, "Auth_InvalidAppCode");
                }
                var caller = sessions?.FirstOrDefault(s => (string)s["Auth"] == form["auth"]);
                var session = caller == null ? null : sessions.FirstOrDefault(s => (int)s["ParticipantId"] == (int)caller["ParticipantId"] && (int)s["EventId"] == eventId);
                return session == null ? Answer(null, "Auth_InvalidCredentials") : Answer((string)session["Auth"], null);
            });
        }
    }
}
