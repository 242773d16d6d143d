// Backend stand-in: an ASP.NET Core minimal API that stands in for the apps' servers (the CMS of the
// MvvmCross app, the RenleDex API of the other). Every answer is computed from the JSON files in the
// data folder (--data, default: the data folder beside this file) and from what was posted, kept in memory.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static class BackendServer
    {
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var app = builder.Build();
            var data = new DataStore(builder.Configuration["data"] ?? DefaultDataFolder());
            CmsApi.Map(app, data);
            RenleDexApi.Map(app, data);
            DialogueApi.Map(app, data);
            EventsApi.Map(app, data);
            FeedApi.Map(app, data);
            return app;
        }

        static string DefaultDataFolder()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Server.csproj")))
                dir = dir.Parent;
            return dir == null ? Path.Combine(AppContext.BaseDirectory, "data") : Path.Combine(dir.FullName, "data");
        }
    }

    /// <summary>Reads the JSON data files of the stand-in.</summary>
    public class DataStore
    {
        public string Folder { get; }
        public DataStore(string folder) { Folder = folder; }

        /// <summary>The text of data/{name}.json, or null when there is no such file.</summary>
        public string Read(string name)
        {
            var path = Path.Combine(Folder, name + ".json");
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}
