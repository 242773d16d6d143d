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
    }
}
