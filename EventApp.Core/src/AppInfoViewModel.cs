/*
 * Builds the app-info page. The constructor reads the app version and a library version constant,
 * and turns them and the organizer name into display texts. Each mail command first logs an
 * analytics click. It then opens the platform mail composer when sending is possible, or shows an
 * alert otherwise.
 */
using System;
using System.Linq;
using EventApp.Core.Lib;
using EventApp.Core.Lib.Utils;
using EventApp.Core.Lib.ViewModels;
using Acr.DeviceInfo;
using MvvmCross.Plugins.Email;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Acr.UserDialogs;

namespace EventApp.Core
{
	public class AppInfoViewModel : BaseViewModel
	{
		string _fenvoLiaVerion;
		string _appVersion;

		public string TextTop { get; private set;}
		public string TextBottom { get; private set;}

		public AppInfoViewModel()
			: base("AppInfo")
		{
			_appVersion = DeviceInfo.App.Version;
			_fenvoLiaVerion = Constants.FenvoLiaVersion;

			// The versions are handed to GetText as extra arguments, not to string.Format.
			TextTop = string.Format (TextSource.GetText ("TextTop", _appVersion, _fenvoLiaVerion));
			TextBottom = string.Format (TextSource.GetText ("TextBottom", Event.OrganizerName));
			// Unlike the two lines above, the looked-up text is itself the format string, and the
			// organizer name fills its {0} placeholder.
			ButtonBottomText = string.Format (TextSource.GetText ("ButtonBottom"), Event.OrganizerName);
		}

		public string ButtonBottomText { get; private set;}

		/// <summary>
		/// Shown only when the contact address is non-empty and contains "@".
		/// </summary>
		public bool MailEventButtonVisible
		{
			get
			{
				if (string.IsNullOrEmpty(Event.ContactEmail))
					return false;
				else
					return Event.ContactEmail.Contains("@");
			}
		}

		protected override void InitFromBundle(IMvxBundle parameters)
		{
			base.InitFromBundle(parameters);
		}

		#region Commands

		public MvxCommand MailDeveloperCommand
		{
			get
			{
				// A new command object is created on each get, wrapping the handler below.
				return new MvxCommand(HandleMailDeveloperCommand);
			}
		}
		void HandleMailDeveloperCommand()
		{
			Mvx.Resolve<IAnalyticsService>().TrackEvent (
				"Button", 
				"Click", 
				"AppInfo_MailDeveloper", 
				0);

			var email = "";
			// A failed format leaves the body empty so the mail can still be composed.
			try
			{
				// The body text's placeholders {0} to {6} take, in order, the event title, app
				// version, library version, manufacturer, model and two OS fields.
				email = string.Format(TextSource.GetText("EmailBody"), Event.Title, _appVersion, _fenvoLiaVerion, DeviceInfo.Hardware.Manufacturer, DeviceInfo.Hardware.Model, DeviceInfo.Hardware.OS, DeviceInfo.Hardware.OperatingSystem);
			}
			catch(Exception){}
				
			// Sending ability is asked of the extended email interface, while composing goes
			// through the base task.
			if (Mvx.Resolve<IMvxComposeEmailTaskEx> ().CanSendEmail)
				Mvx.Resolve<IMvxComposeEmailTask> ().ComposeEmail ("info@appdeveloper.example", "", "Support", email, false, null);
			else
			{
				UserDialogs.Instance.Alert (TextSource.GetText ("MessageCannotSendMail"));
			}
		}

		public MvxCommand MailEventCommand
		{
			get
			{
				return new MvxCommand(HandleMailEventCommand);
			}
		}
		void HandleMailEventCommand()
		{
			Mvx.Resolve<IAnalyticsService>().TrackEvent (
				"Button", 
				"Click", 
				"AppInfo_MailEvent", 
				0);

			// Only the recipient is filled; subject and body stay empty for the user to write.
			if (Mvx.Resolve<IMvxComposeEmailTaskEx>().CanSendEmail)
				Mvx.Resolve<IMvxComposeEmailTask> ().ComposeEmail (Event.ContactEmail, "", "", "", false, null);
			else
			{
				UserDialogs.Instance.Alert (TextSource.GetText ("MessageCannotSendMail"), null, null);
			}
		}

		#endregion
	}
}
