/*
 * Takes a preview code, either typed in or passed in a bundle, and checks it with the data
 * service. On success it opens event loading with the returned event code. A code passed in the
 * bundle is checked automatically only on the first PreviewCodeCheck call.
 */
using System;
using System.Threading.Tasks;
using EventApp.Core.Lib.Service.Api;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Acr.UserDialogs;

namespace EventApp.Core
{
    public class PreviewCodeViewModel : BaseViewModel
    {
        /// <summary>
        /// Stays true until the first PreviewCodeCheck call, which limits the automatic check to a
        /// single run.
        /// </summary>
        private bool _initialViewLoaded = true;

        public PreviewCodeViewModel() : base("PreviewCode")
        {
            ButtonEnterCodeColor = Event.Theme.PrimaryColor;
        }

        public MvvmCross.Platform.UI.MvxColor BackgroundColor { get; private set; }

        public MvvmCross.Platform.UI.MvxColor ButtonEnterCodeColor { get; private set; }

        public string PreviewCode { get; set; }

        public MvxCommand BackCommand
        {
            get
            {
                return new MvxCommand(HandleBackCommand);
            }
        }

        private void HandleBackCommand()
        {
            Close(this);
        }

        public MvxCommand PreviewCodeCommand
        {
            get
            {
                return new MvxCommand(HandlePreviewCodeCommand);
            }
        }

        private void HandlePreviewCodeCommand()
        {
            // The validation task is not awaited, so the command returns at once while the loading
            // dialog shows.
            ValidateCode().ContinueWith(tr => { });
        }

        #region Lifecycle

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);

            // Without this key, PreviewCode stays as it was and the user enters a code by hand.
            if (parameters.Data.ContainsKey("PreviewCode"))
            {
                PreviewCode = parameters.Data["PreviewCode"];
            }
        }

        public void PreviewCodeCheck()
        {
            if (_initialViewLoaded && !string.IsNullOrEmpty(PreviewCode))
            {
                ValidateCode().ContinueWith(tr => { } );
            }
            _initialViewLoaded = false;
        }

        private async Task ValidateCode()
        {
            Mvx.Resolve<IAnalyticsService>().TrackEvent("Button", "Click", "PreviewCode_ValidateCode");

            UserDialogs.Instance.ShowLoading(TextSource.GetText("Loading"));
            // The code is sent to the data service, whose tuple Item1 holds the event code as a
            // string.
            var deserializedEventCodeResult = await Mvx.Resolve<IDataService>().GetDataFromApiAsync<string>(PreviewCode);
            UserDialogs.Instance.HideLoading();

            var eventCode = deserializedEventCodeResult.Item1;
            // A null or empty result counts as invalid: an alert is shown and the screen stays
            // open.
            if (string.IsNullOrEmpty(eventCode))
            {
                Mvx.Resolve<IAnalyticsService>().TrackEvent("Event", "Info", "PreviewCode_CodeIsInvalid");
                await UserDialogs.Instance.AlertAsync(TextSource.GetText("InvalidCode"));
                return;
            }

            Mvx.Resolve<IAnalyticsService>().TrackEvent("Event", "Info", "PreviewCode_CodeIsValid");

            // Valid
            var parameterSet = new MvxBundle();
            // Every double quote is removed, so a returned value wrapped in quotes, such as
            // "demo1", becomes demo1 before it is passed under EventCode.
            var sanitizedEventCode = eventCode.Replace("\"", "");
            parameterSet.Data.Add("EventCode", sanitizedEventCode);
            ShowViewModel<LoadEventViewModel>(parameterSet);
        }

        #endregion
    }
}
