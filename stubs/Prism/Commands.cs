// Stand-in for Prism.Commands: the app's files only import this namespace.
namespace Prism.Commands
{
    internal static class NamespacePlaceholder
    {
    }
}
