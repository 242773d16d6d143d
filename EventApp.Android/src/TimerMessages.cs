using MvvmCross.Plugins.Messenger;

namespace EventApp.Android
{
	/// <summary>
	/// Published when the main screen pauses or stops; the home countdown stops ticking.
	/// </summary>
	public class AndroidPauseTimerMessage : MvxMessage
	{
		public AndroidPauseTimerMessage(object sender) : base(sender)
		{
		}
	}

	/// <summary>
	/// Published when the main screen resumes; the home countdown ticks again.
	/// </summary>
	public class AndroidResumeTimerMessage : MvxMessage
	{
		public AndroidResumeTimerMessage(object sender) : base(sender)
		{
		}
	}
}
