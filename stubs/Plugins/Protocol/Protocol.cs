// Stand-in for the third-party library of namespace Protocol: the project only names the namespace in a using line and
// uses none of its types, so it holds no API.
namespace Protocol
{
    internal static class ProtocolNamespace { }
}
