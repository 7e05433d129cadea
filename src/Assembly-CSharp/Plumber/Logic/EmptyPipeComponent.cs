/*
 * Backs one grid cell. Pipes are placed under a PipeRoot child, which GetPipeRoot finds or creates
 * on first use. Colored markers for paths crossing the cell are spawned from the "Pipes" pool
 * under the cell. Each marker's color is recorded, so RecyleSigns can return only the markers of
 * one color to the pool.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

namespace Plumber
{
    /// <summary>
    /// 格子(对象池的PipesEmpty): 水管放在子节点PipeRoot下, 编辑器里路径经过的空格子显示标记
    /// </summary>
    public class EmptyPipeComponent : MonoBehaviour
    {
        public const string PIPE_ROOT_NAME = "PipeRoot";
        public const string RES_PIPE_SIGN_NAME = "PipeSign";

        [SerializeField]
        private Transform pipeRoot;
        private Dictionary<PipeSign, EColor> signColors = new Dictionary<PipeSign, EColor>();

        /// <summary>
        /// The cell's index in the grid.
        /// </summary>
        public int Vertex { get; set; }

        public Transform GetPipeRoot()
        {
            if (pipeRoot == null)
            {
                // The serialized reference is tried first, then a child named PipeRoot, and only
                // then is a new RectTransform child made. Passing false to SetParent keeps its
                // local transform values.
                pipeRoot = transform.Find(PIPE_ROOT_NAME);
            }
            if (pipeRoot == null)
            {
                pipeRoot = new GameObject(PIPE_ROOT_NAME, typeof(RectTransform)).transform;
                pipeRoot.SetParent(transform, false);
            }
            return pipeRoot;
        }

        public bool HasPipeComponents
        {
            // Only pipes under the pipe root count, and only active ones, since
            // GetComponentsInChildren skips inactive objects by default.
            get { return GetPipeRoot().GetComponentsInChildren<PipeComponent>().Length > 0; }
        }

        public bool HasSigns
        {
            get { return GetComponentsInChildren<PipeSign>().Length > 0; }
        }

        public void AddSign(EColor eColor)
        {
            Transform t = PoolManager.Pools["Pipes"].Spawn(RES_PIPE_SIGN_NAME, transform);
            t.localPosition = Vector3.zero;
            PipeSign sign = t.GetOrAddComponent<PipeSign>();
            t.GetOrAddComponent<PipeColor>().SetBackGroundColor(PipeColor.GetColor(eColor));
            // Keying by the sign component lets RecyleSigns tell which color each marker was
            // spawned for.
            signColors[sign] = eColor;
        }

        public void RecyleSigns(EColor eColor)
        {
            SpawnPool spawnPool = null;
            foreach (var sign in GetComponentsInChildren<PipeSign>())
            {
                EColor signColor;
                // Markers with no recorded color, or another color, stay in place.
                if (signColors.TryGetValue(sign, out signColor) && signColor == eColor)
                {
                    if (spawnPool == null)
                    {
                        spawnPool = PoolManager.Pools["Pipes"];
                    }
                    signColors.Remove(sign);
                    // The despawned marker is parented back under the pool's own transform and its
                    // entry is dropped, so a second call for the same color finds nothing.
                    spawnPool.Despawn(sign.transform, spawnPool.transform);
                }
            }
        }
    }
}
