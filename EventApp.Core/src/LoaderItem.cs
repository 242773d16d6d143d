/*
 * Empty class that declares no members, so its instances carry no data.
 */
namespace EventApp.Core
{
    public class LoaderItem
    {
    }
}
