/*
 * Place where a program item happens, given by numeric ID and name.
 */
namespace EventApp.Core
{
    public class EventProgramLocation
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
