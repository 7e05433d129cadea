// Stand-in for the SpineInsideParticle add-on (Spine animations inside particles): the project only names the namespace in
// a using line and uses none of its types, so it holds no API.
namespace SpineInsideParticle
{
    internal static class SpineInsideParticleNamespace { }
}
