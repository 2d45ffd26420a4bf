// Stand-in for Google Classroom's REST API (v1), served under /classroom/v1/ beside the game's server
// stand-in (the game's settings point GoogleClassroomEndpoints here). It is not rebuilt and invents nothing:
// a read lists what the stand-in's user has posted to the same path (a course to classroom/v1/courses, a
// student to classroom/v1/courses/{id}/students, the signed-in user's profile to classroom/v1/userProfiles/me),
// kept in memory. Its user is the one signed-in Google user: teacherId=me matches the courses posted with
// "ownerId": "me". Reads need a Bearer token, as Google's do.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Backend
{
    internal static class GoogleClassroomStandIn
    {
        private static readonly ConcurrentDictionary<string, List<JsonObject>> posted = new ConcurrentDictionary<string, List<JsonObject>>();

        public static void Map(IEndpointRouteBuilder app)
        {
            app.MapPost("classroom/v1/{**path}", async (HttpContext ctx) =>
            {
                using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
                if (!(JsonNode.Parse(await reader.ReadToEndAsync()) is JsonObject item)) return Results.BadRequest();
                var items = posted.GetOrAdd((string)ctx.Request.RouteValues["path"], _ => new List<JsonObject>());
                lock (items) items.Add(item);
                return Results.Text(item.ToJsonString(), "application/json");
            });
            app.MapGet("classroom/v1/{**path}", (HttpContext ctx) =>
            {
                if (!ctx.Request.Headers.Authorization.ToString().StartsWith("Bearer ")) return Results.Unauthorized();
                var path = (string)ctx.Request.RouteValues["path"];
                var items = new List<JsonObject>();
                if (posted.TryGetValue(path, out var list)) lock (list) items = list.ToList();
                var segment = path.Split('/').Last();
                if (segment == "me") return items.Count == 0 ? Results.NotFound() : Results.Text(items.Last().ToJsonString(), "application/json");

                string teacherId = ctx.Request.Query["teacherId"], states = ctx.Request.Query["courseStates"];
                var listed = items.Where(i => string.IsNullOrEmpty(teacherId) || (string)i["ownerId"] == teacherId)
                    .Where(i => string.IsNullOrEmpty(states) || i["courseState"] == null || (string)i["courseState"] == states)
                    .Select(i => (JsonNode)i.DeepClone());
                return Results.Text(new JsonObject { [segment] = new JsonArray(listed.ToArray()) }.ToJsonString(), "application/json");
            });
        }
    }
}
