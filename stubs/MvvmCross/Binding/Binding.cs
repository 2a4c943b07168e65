// Stand-in for MvvmCross 5 (MvvmCross.Binding, portable part): MvvmCross.Binding is only imported;
// IMvxBindingContext is the type of an Android view's BindingContext property, which nothing reads.
namespace MvvmCross.Binding
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
    }
}
