/*
 * Backs the intro screen shown in demo mode: fixed colors plus two buttons, each of which logs a
 * click and opens the preview code screen.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;

namespace EventApp.Core
{
    public class IntroViewModel : BaseViewModel
    {
        public IntroViewModel() : base ("IntroView")
        {
            // These colors are fixed here rather than taken from the event theme.
            ButtonPreviewCodeColor = new MvxColor(28, 154, 195);
            ButtonDemoColor = new MvxColor(51, 196, 60);
            BackgroundColor = new MvxColor(228, 228, 228);
        }

        public MvxColor ButtonPreviewCodeColor { get; private set; }
        public MvxColor ButtonDemoColor { get; private set; }
        public MvxColor BackgroundColor { get; private set; }

        public MvxCommand PreviewCodeCommand
        {
            get
            {
                // Opens the code screen with no code, so the user types one in.
                return new MvxCommand(HandlePreviewCodeCommand);
            }
        }

        private void HandlePreviewCodeCommand()
        {
            Mvx.Resolve<IAnalyticsService>().TrackEvent("Button", "Click", "Intro_PreviewCode");
            ShowViewModel<PreviewCodeViewModel>();
        }

        public MvxCommand DemoCommand
        {
            get
            {
                return new MvxCommand(HandleDemoCommand);
            }
        }

        private void HandleDemoCommand()
        {
            Mvx.Resolve<IAnalyticsService>().TrackEvent("Button", "Click", "Intro_Demo");

            var parameterSet = new MvxBundle();
            // The demopreview code is read by PreviewCodeViewModel.InitFromBundle and checked
            // automatically on its first PreviewCodeCheck call.
            parameterSet.Data.Add("PreviewCode", "demopreview");
            ShowViewModel<PreviewCodeViewModel>(parameterSet);
        }
    }
}
