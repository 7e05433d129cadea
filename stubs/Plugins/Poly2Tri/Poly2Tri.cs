// Stand-in for Poly2Tri (Algorithms.Poly2Tri): the project only names the namespace (and its parent, Algorithms) in
// using lines and calls nothing from it, so it holds no API.
namespace Algorithms.Poly2Tri
{
    internal static class Poly2TriNamespace { }
}
