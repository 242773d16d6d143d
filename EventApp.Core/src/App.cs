/*
 * Sets up the core app: registers service types, loads the event, builds localized text and
 * configures the image loader, then picks the first screen. The event must be loaded before
 * InitializeText, because that step reads the event's default locale.
 */
using EventApp.Core.Lib;

using EventApp.Core.Lib.Utils;

using FFImageLoading;
using FFImageLoading.Config;

using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.JsonLocalization;

using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Localization;
namespace EventApp.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            // Types whose names end in Service are registered by interface as lazy singletons, so
            // the IEventService resolved next is the same shared instance the view models read
            // later.
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            var eventService = Mvx.Resolve<IEventService>();
            eventService.LoadEvent();

            // text provider
            InitializeText();

            var config = new FFImageLoading.Config.Configuration
            {
                ExecuteCallbacksOnUIThread = true
            };
            if (Constants.FFImageLoadingMD5Helper != null)
            {
                config.MD5Helper = Constants.FFImageLoadingMD5Helper;
            }
                ImageService.Instance.Initialize(config);

            // Demo mode, which is also chosen when the config resource can't be read, starts on
            // the intro screen; otherwise the app starts on event loading.
            if (eventService.AppConfig.IsDemo)
            {
                RegisterAppStart<IntroViewModel>();
            }
            else
            {
                RegisterAppStart<LoadEventViewModel>();
            }
        }

        private void InitializeText()
        {
            var builder = new TextProviderBuilder();
            builder.LoadResources(Mvx.Resolve<IEventService>().Event.DefaultLocale);
            // Registering both lets each view model's language binder look up its texts.
            Mvx.RegisterSingleton<IMvxTextProviderBuilder>(builder);
            Mvx.RegisterSingleton<IMvxTextProvider>(builder.TextProvider);
        }
    }
}
