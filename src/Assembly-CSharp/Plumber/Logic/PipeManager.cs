/*
 * Supplies pipe objects from the "Pipes" spawn pool, choosing the prefab named Pipe plus the
 * BasePipe's pipe number and binding it with SetBasePipe. A pipe can be asked for by its open
 * directions, which searches the pipe numbers for one with a matching front, or directly by number
 * and front. Recyle despawns an object back under the pool's transform.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

namespace Plumber
{
    /// <summary>
    /// 从对象池 Pipes 取水管 (预制体 Pipe0..Pipe4 对应5种基础管道) 和回收水管
    /// </summary>
    public class PipeManager : MonoSingleton<PipeManager>
    {
        public const string POOL_NAME = "Pipes";
        public const string RES_PIPE_NAME = "Pipe";

        private SpawnPool Pool
        {
            // Looked up on every access rather than cached, so the pool must be registered under
            // POOL_NAME before any spawn or recycle.
            get { return PoolManager.Pools[POOL_NAME]; }
        }

        /// <summary>
        /// 开口为这些方向的管道, front 为其朝向
        /// </summary>
        public PipeComponent GetPipeComponent(List<EDirection> directions, EPipeType ePipeType, out int front)
        {
            BasePipe basePipe = GetBasePipe(directions, ePipeType);
            // When no pipe number matches the directions, front is whatever BasePipe(0, type)
            // starts with.
            front = basePipe.CurrentFront;
            return GetPipeComponent(basePipe);
        }

        public PipeComponent GetPipeComponent(int pipeNumber, int currentFront)
        {
            BasePipe basePipe = new BasePipe(pipeNumber);
            basePipe.CurrentFront = currentFront;
            return GetPipeComponent(basePipe);
        }

        public PipeComponent GetPipeComponent(BasePipe basePipe)
        {
            // Pipe number 3, for example, spawns the prefab named "Pipe3".
            Transform t = Pool.Spawn(RES_PIPE_NAME + basePipe.GetPipeNumber());
            // Adds the component if the prefab lacks it.
            PipeComponent pc = t.GetOrAddComponent<PipeComponent>();
            pc.SetBasePipe(basePipe);
            return pc;
        }

        /// <summary>
        /// 开口正好是这些方向的基础管道, 当前和目标朝向都对准这些方向; 没有开口时为朝上的端点
        /// </summary>
        public BasePipe GetBasePipe(List<EDirection> directions, EPipeType ePipeType)
        {
            // Pipe numbers are tried from 0 upward and the first whose GetFront is not -1 wins, so
            // this order decides which pipe is used when more than one fits.
            for (int n = 0; n < BasePipe.PipeNumberCount; n++)
            {
                BasePipe basePipe = new BasePipe(n, ePipeType);
                int front = basePipe.GetFront(directions);
                if (front != -1)
                {
                    basePipe.TargetFront = front;
                    // Current and target are set to the same front, so the pipe starts in its
                    // finished orientation.
                    basePipe.CurrentFront = front;
                    return basePipe;
                }
            }
            // Fallback when no number fits, an empty list included; its fronts keep the values the
            // BasePipe constructor gives them.
            return new BasePipe(0, ePipeType);
        }

        public void Recyle(GameObject obj)
        {
            SpawnPool pool = Pool;
            pool.Despawn(obj.transform, pool.transform);
        }
    }
}
