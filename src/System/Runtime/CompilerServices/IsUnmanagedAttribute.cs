// ReSharper disable once CheckNamespace
namespace System.Runtime.CompilerServices
{
    // ReSharper disable once InconsistentNaming
    internal sealed class IsUnmanagedAttribute : Attribute
    {
    }
}
