using System;

namespace EventApp
{
    /// <summary>
    /// State shared by the screens: list positions to come back to and display flags.
    /// </summary>
    public static class Utils
    {
        public static bool ShowProgramsInLocalTimeZone;
        public static bool showSlider;
        public static int programComeBackPosition;
        public static int MyProgramComeBackPosition;
        public static int programPos;
        public static int MyprogramPos;
        public static int DialogueComeBackPosition;

        /// <summary>
        /// The launcher build hosts several apps (RENLEDEX_LAUNCHER_APP=1); the plain build is one app.
        /// </summary>
        public static bool IsLauncherApp()
        {
            return Environment.GetEnvironmentVariable("RENLEDEX_LAUNCHER_APP") == "1";
        }
   
        public static bool ShowMoreBind;
        /// <summary>
        /// The app keeps the user state of its dialogues with the state-management server.
        /// </summary>
        public static bool SyncStateWithStateManagement = true;
        /// <summary>
        /// The top bar colours of the screens that have no ApplicationInformation at hand (the
        /// dialogue filter sheet); the dialogue screen sets them from the app's colour profile.
        /// </summary>
        public static string topNavBackgroundColor = "#FFFFFF";
        public static string topNavForegroundColor = "#000000";
        /// <summary>
        /// The dialogue folder whose items are listed.
        /// </summary>
        public static string FolderName;

        /// <summary>
        /// "dialogue FOLDERS" gives "Dialogue folders".
        /// </summary>
        public static string CapitalFirstLetterAndLowerOthers(string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1).ToLower();
        }
    }
}
