/*
 * Interface for types that expose participant groups as a single read-write string property.
 */
namespace RenleDex.Standard.Interface
{
    public interface FilterGroups
    {
        string ParticipantstringGroups { get; set; }
    }
}
