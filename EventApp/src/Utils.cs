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
        public static bool ShowMoreBind;
        public static bool SyncStateWithStateManagement;
        public static string topNavBackgroundColor;
        public static string topNavForegroundColor;
        public static string FolderName;

        /// <summary>
        /// "dIALOGUE" to "Dialogue".
        /// </summary>
        public static string CapitalFirstLetterAndLowerOthers(string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1).ToLower();
        }

        /// <summary>
        /// The launcher build hosts several apps (RENLEDEX_LAUNCHER_APP=1); the plain build is one app.
        /// </summary>
        public static bool IsLauncherApp()
        {
            return Environment.GetEnvironmentVariable("RENLEDEX_LAUNCHER_APP") == "1";
        }
    }
}
