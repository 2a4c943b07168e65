// Stand-in for MvvmCross 5 (MvvmCross.Localization): the app's files only import this namespace.
namespace MvvmCross.Localization
{
    internal static class NamespacePlaceholder
    {
    }
}
