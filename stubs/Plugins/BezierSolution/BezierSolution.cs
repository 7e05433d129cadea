// Stand-in for BezierSolution (Bezier splines): the project only names the namespace in using lines and uses none of its
// types, so it holds no API.
namespace BezierSolution
{
    internal static class BezierSolutionNamespace { }
}
