// Stand-in for the iOS native bridge (ObjCRuntime): the project only names the namespace in a using line and uses none of
// its types, so it holds no API.
namespace ObjCRuntime
{
    internal static class ObjCRuntimeNamespace { }
}
