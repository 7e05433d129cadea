// Stand-in for the third-party library of namespace Hyper: the project only names the namespace in a using line and
// uses none of its types, so it holds no API.
namespace Hyper
{
    internal static class HyperNamespace { }
}
