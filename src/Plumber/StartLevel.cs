/*
 * Declares level-loading statuses and LoadLevelObj, which pairs one status with a parameter that
 * starts as an empty string.
 */
namespace Plumber
{
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public enum ELevelStatu
    {
        Templete,Prefab,Json,LoadLevelFailure,Success
    }

    public class LoadLevelObj
    {
        public ELevelStatu eElevelStatu;
        public object param = string.Empty;

    }
}
