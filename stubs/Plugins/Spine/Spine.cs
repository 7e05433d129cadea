// Stand-in for the Spine runtime (Spine.Unity): the project only names the namespace in using lines and uses none of its
// types, so it holds no API.
namespace Spine.Unity
{
    internal static class SpineUnityNamespace { }
}
