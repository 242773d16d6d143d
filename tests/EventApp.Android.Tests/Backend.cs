using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EventApp.Android.Tests
{
    [CollectionDefinition("device")]
    public class DeviceCollection : ICollectionFixture<Backend>
    {
    }

    /// <summary>
    /// The backend stand-in on a free loopback port with the small event "demo" written here (Home and Info tabs).
    /// The app reads its base URL once per process, so StopAsync and StartAsync take it down and up on that port.
    /// </summary>
    public class Backend : IAsyncLifetime
    {
        public string DataFolder { get; } = Directory.CreateTempSubdirectory("eventapp-cms").FullName;
        WebApplication _server;
        string _url = "http://127.0.0.1:0";

        public async Task InitializeAsync()
        {
            Write("previews", "{'demopreview':'demo','gone':'missing'}");
            Write("demo/Event", "{'MinAppVersion':2,'Title':'Testfestival','DefaultLocale':'nl','Theme':{'HexPrimaryColor':'#E23439'},'EventSections':[0,3]}");
            WriteHome("Tijden bekend");
            Write("demo/EventTweets", "[{'Text':'Bijna!','Url':'t/1','Name':'Fest'}]");
            Write("demo/EventWeather", "{'Current':{'Currently':{'PrecipProbability':10,'WindSpeed':12,'Temperature':23.4}}}");
            Write("demo/EventSectionInfo", "{'Items':[{'Title':'Praktisch','Items':[{'Title':'Parkeren','Content':'P1 bij de ingang.'}]}]}");
            await StartAsync();
            Environment.SetEnvironmentVariable("EVENTAPP_API_ENDPOINT", _url + "/");
        }

        public void WriteHome(string newsTitle)
        {
            Write("demo/EventSectionHome", "{'BannerUri':'b.png','HasCountDown':true,'CountDownTo':'" + DateTime.Now.AddDays(10).ToString("s") +
                "','TwitterTag':'#t','IsWeatherEnabled':true,'News':[{'Title':'" + newsTitle + "','Content':'Het programma staat online.'}]}");
        }

        void Write(string name, string json)
        {
            var path = Path.Combine(DataFolder, "cms", name + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json.Replace('\'', '"'));
        }

        public async Task StartAsync()
        {
            _server = Server.BackendServer.Build(new[] { "--urls", _url, "--data", DataFolder, "--Logging:LogLevel:Default", "Warning" });
            await _server.StartAsync();
            _url = _server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        public async Task StopAsync()
        {
            await _server.StopAsync();
            await _server.DisposeAsync();
        }

        public Task DisposeAsync()
        {
            return StopAsync();
        }
    }

    /// <summary>
    /// The app built with a config (test AppConfig.json, event "demo"): the same EventApp.Android with the second
    /// EventApp.Core that the build puts in config/; everything else is shared with the default context.
    /// </summary>
    public class ConfiguredApp : AssemblyLoadContext
    {
        public static readonly Assembly Android = new ConfiguredApp().LoadFromAssemblyName(new AssemblyName("EventApp.Android"));

        protected override Assembly Load(AssemblyName name)
        {
            var dir = AppContext.BaseDirectory;
            switch (name.Name)
            {
                case "EventApp.Core":
                    return LoadFromAssemblyPath(Path.Combine(dir, "config", "EventApp.Core.dll"));
                case "EventApp.Android":
                    return LoadFromAssemblyPath(Path.Combine(dir, "EventApp.Android.dll"));
            }
            return null;
        }
    }
}
