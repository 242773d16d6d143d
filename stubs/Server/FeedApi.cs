// Backend stand-in: the RenleDex activity-feed calls (posts, comments, likes, edits, deletes, the
// interactions with my posts). Posts come from data/feed.json and what was posted, kept in memory; the
// "auth" form field names a session of data/renledex.json (a participant in an event). Photos are kept
// as uploaded and served back under /ActivityFeed/Photo/{id}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class FeedApi
    {
        const int Like = 1, Comment = 2;

        public static void Map(WebApplication app, DataStore data)
        {
            var sessions = (JsonNode.Parse(data.Read("renledex") ?? "{}")["Sessions"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
            var posts = (JsonNode.Parse(data.Read("feed") ?? "{}")["Posts"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
            var photos = new Dictionary<string, byte[]>();
            var gate = new object();
            int nextPost = posts.Count + 1;
            int nextInteraction = posts.SelectMany(Interactions).Select(i => (int)i["Id"]).DefaultIfEmpty(0).Max() + 1;

            IResult Done(bool ok, string commentId = null) => Results.Json(new { ErrorOccured = !ok, ErrorMessage = ok ? null : "failed", FeedPostCommentId = commentId });
            JsonObject Post(JsonObject s, string id) => posts.FirstOrDefault(p => (string)p["FirebaseId"] == id && (int)p["EventId"] == (int)s["EventId"]);
            bool Mine(JsonObject s, JsonNode row, string field = "ParticipantId") => (int)row[field] == (int)s["ParticipantId"];
            string Now() => DateTime.UtcNow.ToString("o");

            void Call(string path, Func<IFormCollection, JsonObject, HttpRequest, IResult> answer) => app.MapPost("/ActivityFeed/" + path, async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (gate)
                {
                    var session = sessions.FirstOrDefault(s => (string)s["Auth"] == form["auth"]);
                    return session == null ? Results.Unauthorized() : answer(form, session, request);
                }
            });

            // A post as the app gets it: counts of its likes and comments, photo URLs on this server.
            JsonObject Shown(JsonObject p, HttpRequest request)
            {
                var shown = (JsonObject)p.DeepClone();
                var all = Interactions(p).ToList();
                shown["ActivityFeedLikeCounts"] = all.Count(i => (string)i["CommentType"] == "Like");
                shown["ActivityFeedCommentsCount"] = all.Count(i => (string)i["CommentType"] == "Comment");
                shown["ActivityFeedCommentsDtos"] = new JsonArray(all.Select(i => i.DeepClone()).ToArray());
                shown.Remove("Interactions");
                if (photos.ContainsKey((string)p["FirebaseId"]))
                {
                    shown["ImageUrl"] = $"{request.Scheme}://{request.Host}/ActivityFeed/Photo/{p["FirebaseId"]}";
                    shown["SmallImageUrl"] = (string)shown["ImageUrl"];
                }
                return shown;
            }

            Call("Index", (form, s, request) =>
                Results.Json(posts.Where(p => (int)p["EventId"] == (int)s["EventId"]).Select(p => Shown(p, request)).ToList()));

            Call("GetActivityFeed", (form, s, request) =>
                Post(s, form["FirebaseId"]) is JsonObject p ? Results.Json(Shown(p, request)) : Results.NotFound());

            // PostType Comment, Image or ImageWithComment; the photo comes as the file part "Photo".
            Call("CreatePost", (form, s, request) =>
            {
                var photo = form.Files["Photo"];
                string type = form["PostType"];
                int typeId = type == "Comment" ? 1 : type == "Image" ? 2 : type == "ImageWithComment" ? 3 : 0;
                if (typeId == 0 || (typeId > 1) != (photo != null) || (typeId != 2 && string.IsNullOrWhiteSpace(form["Comment"])))
                    return Done(false);
                string id = "post" + nextPost++;
                if (photo != null)
                {
                    using (var bytes = new MemoryStream())
                    {
                        photo.CopyTo(bytes);
                        photos[id] = bytes.ToArray();
                    }
                }
                posts.Add(new JsonObject
                {
                    ["FirebaseId"] = id, ["EventId"] = (int)s["EventId"], ["ParticipantId"] = (int)s["ParticipantId"],
                    ["Comment"] = form["Comment"].ToString(), ["IsApproved"] = true, ["ActivityFeedPostTypeId"] = typeId,
                    ["CreatedOn"] = Now(), ["Interactions"] = new JsonArray()
                });
                return Done(true);
            });

            app.MapGet("/ActivityFeed/Photo/{id}", (string id) =>
            {
                lock (gate)
                    return photos.TryGetValue(id, out var photo) ? Results.File(photo, "image/jpeg") : Results.NotFound();
            });

            // Only the author edits or deletes a post.
            Call("EditPost", (form, s, request) =>
            {
                var p = Post(s, form["FirebaseId"]);
                if (p == null || !Mine(s, p) || string.IsNullOrWhiteSpace(form["Comment"]))
                    return Done(false);
                p["Comment"] = form["Comment"].ToString();
                return Done(true);
            });

            Call("DeletePost", (form, s, request) =>
            {
                var p = Post(s, form["FirebaseId"]);
                if (p == null || !Mine(s, p))
                    return Done(false);
                posts.Remove(p);
                photos.Remove((string)p["FirebaseId"]);
                return Done(true);
            });

            Call("PostComment", (form, s, request) =>
            {
                var p = Post(s, form["FirebaseId"]);
                if (p == null || string.IsNullOrWhiteSpace(form["Comment"]))
                    return Done(false);
                int id = nextInteraction++;
                ((JsonArray)p["Interactions"]).Add(Interaction(id, s, "Comment", form["Comment"], Now()));
                return Done(true, id.ToString(CultureInfo.InvariantCulture));
            });

            // Only the author edits a comment.
            Call("UpdateComment", (form, s, request) =>
            {
                var comment = posts.Where(p => (int)p["EventId"] == (int)s["EventId"]).SelectMany(Interactions)
                    .FirstOrDefault(i => ((int)i["Id"]).ToString(CultureInfo.InvariantCulture) == form["CommentId"] && (string)i["CommentType"] == "Comment");
                if (comment == null || !Mine(s, comment, "participantId") || string.IsNullOrWhiteSpace(form["Comment"]))
                    return Done(false);
                comment["Comment"] = form["Comment"].ToString();
                return Done(true);
            });

            // IsLiked true adds my like (once), false removes it.
            Call("LikeUnlike", (form, s, request) =>
            {
                var p = Post(s, form["FirebaseId"]);
                if (p == null)
                    return Done(false);
                var list = (JsonArray)p["Interactions"];
                var mine = Interactions(p).Where(i => (string)i["CommentType"] == "Like" && Mine(s, i, "participantId")).ToList();
                if (form["IsLiked"] == "true" && mine.Count == 0)
                    list.Add(Interaction(nextInteraction++, s, "Like", null, Now()));
                if (form["IsLiked"] == "false")
                    mine.ForEach(i => list.Remove(i));
                return Done(true);
            });

            // Everyone's likes and comments on my posts.
            Call("Interactions", (form, s, request) =>
                Results.Json(posts.Where(p => (int)p["EventId"] == (int)s["EventId"] && Mine(s, p)).SelectMany(p => Interactions(p).Select(i => new
                {
                    Id = (int)i["Id"],
                    ParticipantId = (int)i["participantId"],
                    ActivityFeedId = (string)p["FirebaseId"],
                    CommentTypeId = (string)i["CommentType"] == "Like" ? Like : Comment,
                    TimeStamp = (string)i["CreatedOn"]
                })).ToList()));
        }

        static IEnumerable<JsonObject> Interactions(JsonObject post) => (post["Interactions"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();

        static JsonObject Interaction(int id, JsonObject session, string type, string comment, string at) => new JsonObject
        {
            ["Id"] = id, ["FireBaseId"] = null, ["participantId"] = (int)session["ParticipantId"], ["CommentType"] = type,
            ["Comment"] = comment, ["CreatedOn"] = at
        };
    }
}
