/*
 * Gives the app's own names to FontAwesomeHelper glyph constants. They cover solid and hollow
 * circles, check and cross marks, calendar, clock, up and down angles, and filled and outline
 * bookmarks. Each is a compile-time constant equal to the helper's value.
 */
using RenleDex.Standard.HelperClasses;

namespace EventApp.HelperClasses
{
    /// <summary>
    /// The app's names for the Font Awesome glyphs of FontAwesomeHelper.
    /// </summary>
    public static class FontAwesomeCodeHelper
    {
        public const string SolidCircle = FontAwesomeHelper.circle;
        public const string HollowCircle = FontAwesomeHelper.circle_o;
        public const string REDCHECKICON = FontAwesomeHelper.check_circle;
        public const string CircularCrossIcon = FontAwesomeHelper.times_circle_o;
        public const string CALENDAR = FontAwesomeHelper.calendar;
        public const string CLOCK = FontAwesomeHelper.clock_o;
        public const string ARROWUP = FontAwesomeHelper.angle_up;
        public const string ARROWDOWN = FontAwesomeHelper.angle_down;
        public const string FAVOURITEFILLTAG = FontAwesomeHelper.bookmark;
        public const string FAVOURITEHOLOTAG = FontAwesomeHelper.bookmark_o;
    }
}
