/*
 * Gives the shared level loader the resource path of the Kami level JSON.
 */
using UnityEngine;
using Newtonsoft.Json;
using Debug = UnityEngine.Debug;

namespace Kami
{
    public class KamiLevelDataHelper : BaseLevelDataHelper<KamiLevelZip>
    {
        public override string GetLevelDataName()
        {
            return "Kami_levels/Kami_section_.json";
        }
    }
}
