// Stand-in for Coffee's UIParticle (Coffee.UIParticleExtensions): the project only names the namespace in a using line
// and uses none of its types, so it holds no API.
namespace Coffee.UIParticleExtensions
{
    internal static class UIParticleExtensionsNamespace { }
}
