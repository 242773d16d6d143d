/*
 * Holds a team code, and a display text used as a placeholder list row.
 */
namespace EventApp.Core
{
    public class SelectedTeam
    {
        public string Code { get; set; }
    }

    public class DummyTeam
    {
        public string Text { get; set; }
    }

}
