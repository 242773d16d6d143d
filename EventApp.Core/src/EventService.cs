/*
 * Holds the current event and the app config for the whole app. LoadEvent fills in a built-in demo
 * event only once, while AppConfig is read lazily from a JSON resource embedded in the assembly
 * and falls back to demo mode when that read fails.
 */
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using EventApp.Core.Lib.Extensions;
using Newtonsoft.Json;

namespace EventApp.Core
{
    public class EventService : IEventService
    {
        private Event _event;
        private AppConfig _appConfig;

        public void LoadEvent()
        {
            // Quick exit, was already retrieved
            if (_event != null)
            {
                return;
            }

            // The demo event's default locale, nl, is what App uses to load its texts.
            _event = new Event
            {
                Title = "Demo Event",
                DefaultLocale = "nl",
                Theme = new Theme
                {
                    PrimaryColor = new MvvmCross.Platform.UI.MvxColor(226, 52, 57),
                    SecondaryColor = new MvvmCross.Platform.UI.MvxColor(76, 154, 235),
                    TabbarColor = new MvvmCross.Platform.UI.MvxColor(50, 50, 50),
                    CountDownBackgroundColor = new MvvmCross.Platform.UI.MvxColor(50, 50, 50),
                    Style = Style.Light
                },
                OrganizerName = "Demo Organizer",
                ContactEmail = "info@organizer.example"
            };
        }

        public Event Event
        {
            get { return _event;}
            // The setter lets another event replace the demo one; LoadEvent then leaves it alone
            // because _event is no longer null.
            set { _event = value; }
        }

        public AppConfig AppConfig
        {
            get
            {
                if (_appConfig == null)
                {
                    // A failed read returns a fresh demo config without storing it, so every later
                    // read tries the resource again and returns a new object.
                    try
                    {
                        var assembly = typeof (MainViewModel).GetTypeInfo().Assembly;
                        // Builds the name EventApp.Configuration.AppConfig.json, which is looked
                        // up among the assembly's embedded resources.
                        var resourcePath = string.Format("{0}.Configuration.{1}.json", "EventApp", "AppConfig");

                        string appConfigJson;
                        // A missing resource yields a null stream, which makes the StreamReader
                        // throw and sends control to the catch below.
                        using (var reader = new StreamReader(assembly.GetManifestResourceStream(resourcePath)))
                        {
                            appConfigJson = reader.ReadToEnd();
                        }

                        // Map the json string to an object using Newtonsoft.Json nuget package
                        _appConfig = JsonConvert.DeserializeObject<AppConfig>(appConfigJson);
                    }
                    catch (Exception)
                    {
                        // If there is no config file, automatically build in demo mode
                        return new AppConfig() {IsDemo = true};
                    }
                }

                return _appConfig;
            }
        }
    }
}
