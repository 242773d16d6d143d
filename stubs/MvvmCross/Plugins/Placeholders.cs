// Stand-in for MvvmCross 4.x namespaces that the app's files only import with `using` and take nothing from.
namespace MvvmCross.Binding
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace MvvmCross.Platform.Plugins
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace MvvmCross.Plugins.File
{
    internal static class NamespacePlaceholder
    {
    }
}
