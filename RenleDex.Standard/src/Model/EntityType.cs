/*
 * CustomCategory is an alias of Information (1), so the two compare equal.
 */
namespace RenleDex.Standard.Model
{
    public enum EntityType : int
    {
        Program = 0,
        Information = 1,
        CustomCategory = Information
    }
}
