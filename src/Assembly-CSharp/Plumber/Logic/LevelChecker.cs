/*
 * Checks a plumbing level. The pipes are indexed by grid cell, where cell = row × mMaxCell +
 * column. BuildFlows walks each group of mutually facing pipes breadth-first and gives the whole
 * group the combined colors of its sources. RebuildColor and Check both reread the live pipes from
 * LevelGenerator first, then use those flows to recolor pipes or to judge the level. The
 * connected-pipe count carried between calls is what drives OnConnectedNewPipe.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Plumber
{
    /// <summary>
    /// Check tests for these failures in the order listed and returns the first one found.
    /// </summary>
    public enum ECheckResult
    {
        Success,
        /// <summary>关卡数据错误: 没有水管, 起点或终点</summary>
        DataError,
        /// <summary>有终点没有接通水源</summary>
        NotConnected,
        /// <summary>终点接到的水的颜色不对</summary>
        ColorError,
        /// <summary>有水的管道开口没有接上</summary>
        Leak,
        /// <summary>有管道没有接通水源</summary>
        NotFilled,
    }

    public interface ILevelCheckerCallBack
    {
        void OnLevelDataError(string msg);
        void OnLevelCompleted();
        void OnLevelCheckFailure(ECheckResult e, string msg, List<PipeComponent> failurePipes);
        /// <summary>
        /// Sent by RebuildColor when more pipes hold water than at the last count.
        /// </summary>
        void OnConnectedNewPipe();
    }

    /// <summary>
    /// 关卡检查: 相邻格子的两根水管开口相对即相连, 同一格子的水管互不相连(交叉);
    /// 水从起点流过相连的管道, 多个起点的颜色汇合后混合;
    /// 每个终点接到自己的颜色, 所有管道都有水且没有开口漏水即通关
    /// </summary>
    public class LevelChecker
    {
        private ILevelCheckerCallBack mCallBack;
        private int mMaxRow;
        private int mMaxCell;
        /// <summary>
        /// Cells counted as part of the board. IndexPipes only adds to this set, so a cell stays
        /// valid after its pipes are gone.
        /// </summary>
        private HashSet<int> mVertices;
        private List<PipeComponent> mPipes = new List<PipeComponent>();
        private Dictionary<int, List<PipeComponent>> mVertex2Pipes = new Dictionary<int, List<PipeComponent>>();
        // 有水的管道数, 增加时通知接通了新管道
        private int mConnectedCount;

        public LevelChecker(ILevelCheckerCallBack callBack, int maxRow, int maxCell, List<int> vertices)
        {
            mCallBack = callBack;
            mMaxRow = maxRow;
            mMaxCell = maxCell;
            mVertices = new HashSet<int>(vertices);
        }

        public void SetPipes(List<PipeComponent> pipes)
        {
            IndexPipes(pipes);
            // This sets the starting count, so the first RebuildColor does not report pipes that
            // were already connected.
            mConnectedCount = CountConnected(BuildFlows());
        }

        /// <summary>
        /// 编辑器中水管会增删, 矩阵大小会变: 每次着色和检查前取 LevelGenerator 当前的大小和水管
        /// </summary>
        private void RefreshPipes()
        {
            var generator = MonoSingleton<LevelGenerator>.Instance;
            mMaxRow = generator.MaxRow;
            mMaxCell = generator.MaxCell;
            IndexPipes(new List<PipeComponent>(generator.GetComponentsInChildren<PipeComponent>()));
        }

        private void IndexPipes(List<PipeComponent> pipes)
        {
            mPipes = pipes;
            mVertex2Pipes.Clear();
            foreach (var pipe in pipes)
            {
                // Each pipe's cell joins the board set, so GetNeighbour accepts every cell that
                // holds a pipe.
                mVertices.Add(pipe.Vertex);
                List<PipeComponent> list;
                if (!mVertex2Pipes.TryGetValue(pipe.Vertex, out list))
                {
                    list = new List<PipeComponent>();
                    mVertex2Pipes[pipe.Vertex] = list;
                }
                // A cell can hold several pipes, for example two crossing ones.
                list.Add(pipe);
            }
        }

        private int GetNeighbour(int vertex, EDirection direction)
        {
            // With mMaxCell = 5, vertex 7 is row 1, column 2, and its North neighbour is 0 × 5 + 2
            // = 2.
            int row = vertex / mMaxCell;
            int cell = vertex % mMaxCell;
            switch (direction)
            {
                case EDirection.North: row--; break;
                case EDirection.South: row++; break;
                case EDirection.West: cell--; break;
                case EDirection.East: cell++; break;
            }
            // A step off the grid gives -1. For example, East from column 4 when mMaxCell is 5.
            if (row < 0 || row >= mMaxRow || cell < 0 || cell >= mMaxCell)
            {
                return -1;
            }
            int v = row * mMaxCell + cell;
            return mVertices.Contains(v) ? v : -1;
        }

        /// <summary>
        /// 这个方向上与之相连的管道, 没有为null
        /// </summary>
        private PipeComponent GetConnectedPipe(PipeComponent pipe, EDirection direction)
        {
            int v = GetNeighbour(pipe.Vertex, direction);
            List<PipeComponent> others;
            if (v == -1 || !mVertex2Pipes.TryGetValue(v, out others))
            {
                return null;
            }
            // The neighbour must have an opening facing back, so two pipes connect only when both
            // openings meet. Pipes in the same cell are never tried.
            EDirection back = BasePipe.Opposite(direction);
            foreach (var other in others)
            {
                foreach (var d in other.BasePipe.GetCurrentFrontConnectDirections())
                {
                    // Among several pipes in that cell, the first one facing back is returned.
                    if (d == back) return other;
                }
            }
            return null;
        }

        /// <summary>
        /// 每根管道中水的颜色 (相连的管道中所有起点颜色的混合), 没有水为White
        /// </summary>
        private Dictionary<PipeComponent, EColor> BuildFlows()
        {
            var flows = new Dictionary<PipeComponent, EColor>();
            foreach (var start in mPipes)
            {
                // A pipe already reached belongs to a finished group.
                if (flows.ContainsKey(start)) continue;
                var group = new List<PipeComponent>();
                var queue = new Queue<PipeComponent>();
                int color = 0;
                // Pipes are marked when queued rather than when dequeued, so none is queued twice.
                flows[start] = EColor.White;
                queue.Enqueue(start);
                while (queue.Count > 0)
                {
                    var pipe = queue.Dequeue();
                    group.Add(pipe);
                    if (pipe.BasePipe.IsSource())
                    {
                        // Source colors combine by bitwise OR, so a group with two sources of
                        // different colors carries their union, and a group with no source keeps
                        // 0.
                        color |= (int)pipe.eColor;
                    }
                    foreach (var d in pipe.BasePipe.GetCurrentFrontConnectDirections())
                    {
                        var next = GetConnectedPipe(pipe, d);
                        if (next != null && !flows.ContainsKey(next))
                        {
                            flows[next] = EColor.White;
                            queue.Enqueue(next);
                        }
                    }
                }
                foreach (var pipe in group)
                {
                    // Every pipe in the group gets the final mix, including pipes reached before
                    // the later sources were found.
                    flows[pipe] = (EColor)color;
                }
            }
            return flows;
        }

        private int CountConnected(Dictionary<PipeComponent, EColor> flows)
        {
            int count = 0;
            foreach (var kv in flows)
            {
                if (kv.Value != EColor.White) count++;
            }
            return count;
        }

        /// <summary>
        /// 按水流重新着色: 起点终点为自身颜色, 其他管道为水的颜色
        /// </summary>
        public void RebuildColor()
        {
            RefreshPipes();
            var flows = BuildFlows();
            foreach (var pipe in mPipes)
            {
                // Sources and destinations always show their own color. Only the other pipes show
                // the water they carry.
                EColor eColor = pipe.BasePipe.IsSourceOrDestination() ? pipe.eColor : flows[pipe];
                pipe.GetOrAddComponent<PipeColor>().SetColor(eColor);
            }
            int count = CountConnected(flows);
            // Only a rise notifies: going from 3 to 5 connected pipes calls back, while 5 to 4
            // just lowers the count.
            if (count > mConnectedCount && mCallBack != null)
            {
                mCallBack.OnConnectedNewPipe();
            }
            mConnectedCount = count;
        }

        public void CheckLevelCompleted()
        {
            string msg;
            List<PipeComponent> failurePipes;
            ECheckResult result = Check(out msg, out failurePipes);
            // The check runs even with no callback, though its result is then dropped.
            if (mCallBack == null)
            {
                return;
            }
            if (result == ECheckResult.Success)
            {
                mCallBack.OnLevelCompleted();
            }
            else if (result == ECheckResult.DataError)
            {
                mCallBack.OnLevelDataError(msg);
            }
            else
            {
                mCallBack.OnLevelCheckFailure(result, msg, failurePipes);
            }
        }

        public void CheckLevelCompleted(Action<ECheckResult, string, List<PipeComponent>> callBack)
        {
            string msg;
            List<PipeComponent> failurePipes;
            ECheckResult result = Check(out msg, out failurePipes);
            if (callBack != null)
            {
                // Unlike the overload above, every result, Success included, goes to this one
                // callback.
                callBack(result, msg, failurePipes);
            }
        }

        private ECheckResult Check(out string msg, out List<PipeComponent> failurePipes)
        {
            RefreshPipes();
            // A DataError result returns this empty list.
            failurePipes = new List<PipeComponent>();
            var sources = mPipes.FindAll(s => s.BasePipe.IsSource());
            var destinations = mPipes.FindAll(s => s.BasePipe.IsDestination());
            if (mPipes.Count == 0 || sources.Count == 0 || destinations.Count == 0)
            {
                msg = string.Format("关卡数据错误: 水管{0}个, 起点{1}个, 终点{2}个", mPipes.Count, sources.Count, destinations.Count);
                return ECheckResult.DataError;
            }

            var flows = BuildFlows();
            // A destination with no flow has no source in its group.
            failurePipes = destinations.FindAll(s => flows[s] == EColor.White);
            if (failurePipes.Count > 0)
            {
                msg = string.Format("还有{0}个终点没有接通", failurePipes.Count);
                return ECheckResult.NotConnected;
            }
            // The destination must get exactly its own color. If sources of two colors meet, the
            // destination must be the OR of both.
            failurePipes = destinations.FindAll(s => flows[s] != s.eColor);
            if (failurePipes.Count > 0)
            {
                msg = string.Format("{0}个终点的颜色不对", failurePipes.Count);
                return ECheckResult.ColorError;
            }
            // A pipe with water leaks if any opening meets no facing pipe, whether at the board's
            // edge, at a cell outside the board or at a pipe turned away. Dry pipes are left to
            // the next test.
            failurePipes = mPipes.FindAll(s =>
            {
                if (flows[s] == EColor.White) return false;
                foreach (var d in s.BasePipe.GetCurrentFrontConnectDirections())
                {
                    if (GetConnectedPipe(s, d) == null) return true;
                }
                return false;
            });
            if (failurePipes.Count > 0)
            {
                msg = string.Format("{0}根水管的开口没有接上", failurePipes.Count);
                return ECheckResult.Leak;
            }
            // Reached only when every destination is correct and nothing leaks, so a dry pipe here
            // sits in a group with no source.
            failurePipes = mPipes.FindAll(s => flows[s] == EColor.White);
            if (failurePipes.Count > 0)
            {
                msg = string.Format("{0}根水管没有接通水源", failurePipes.Count);
                return ECheckResult.NotFilled;
            }
            msg = string.Empty;
            return ECheckResult.Success;
        }
    }
}
