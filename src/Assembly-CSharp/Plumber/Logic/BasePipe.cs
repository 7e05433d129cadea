/*
 * Holds the logic state of one pipe: which basic shape it is, its role and two fronts. A front
 * counts 90° clockwise turns from the shape's base openings. Openings for a front come from
 * rotating each base direction by adding the front to the direction's enum value mod 4, so this
 * turns clockwise only if EDirection's values run clockwise. Fronts are kept in range by taking
 * them modulo the shape's count of distinct fronts, and IsFinished compares current with target.
 */
using System.Collections.Generic;

namespace Plumber
{
    /// <summary>
    /// 管道的逻辑数据: 5种基础管道之一, 类型(起点/终点/普通), 当前朝向和目标朝向
    /// 朝向即管道从原图顺时针转过的90度次数: 上0 右1 下2 左3
    /// </summary>
    public class BasePipe
    {
        // 基础管道朝向0时的开口: 0端点 1直管 2弯管 3三通 4十字
        private static readonly EDirection[][] PIPE_DIRECTIONS = new EDirection[][]
        {
            new EDirection[] { EDirection.North },
            new EDirection[] { EDirection.North, EDirection.South },
            new EDirection[] { EDirection.North, EDirection.East },
            new EDirection[] { EDirection.West, EDirection.North, EDirection.East },
            new EDirection[] { EDirection.North, EDirection.East, EDirection.South, EDirection.West },
        };
        // 基础管道各有几种不同的朝向
        private static readonly int[] PIPE_FRONT_COUNTS = new int[] { 4, 2, 4, 4, 1 };

        public static int PipeNumberCount
        {
            get { return PIPE_DIRECTIONS.Length; }
        }

        private int mPipeNumber;
        private EPipeType mPipeType;
        private int mTargetFront;
        private int mCurrentFront;

        public BasePipe(int pipeNumber, EPipeType ePipeType = EPipeType.Normal)
        {
            mPipeNumber = pipeNumber;
            mPipeType = ePipeType;
        }

        public EPipeType ePipeType
        {
            get { return mPipeType; }
        }

        public int FrontCount
        {
            get { return PIPE_FRONT_COUNTS[mPipeNumber]; }
        }

        public int TargetFront
        {
            get { return mTargetFront; }
            // Values are normalized on set, so both fronts stay in 0..FrontCount-1, and a straight
            // pipe set to 2 equals a target of 0.
            set { mTargetFront = NormalizeFront(value); }
        }

        public int CurrentFront
        {
            get { return mCurrentFront; }
            set { mCurrentFront = NormalizeFront(value); }
        }

        private int NormalizeFront(int front)
        {
            // C#'s % keeps the sign of the dividend, hence adding FrontCount. For a 4-front pipe,
            // -1 gives (-1+4)%4 = 3. For a straight pipe, 5 gives (1+2)%2 = 1.
            return (front % FrontCount + FrontCount) % FrontCount;
        }

        public int GetPipeNumber()
        {
            return mPipeNumber;
        }

        public void SetPipeType(EPipeType ePipeType)
        {
            mPipeType = ePipeType;
        }

        public bool IsSource()
        {
            return mPipeType == EPipeType.First;
        }

        public bool IsDestination()
        {
            return mPipeType == EPipeType.Last;
        }

        public bool IsSourceOrDestination()
        {
            return IsSource() || IsDestination();
        }

        public bool IsNormal()
        {
            return mPipeType == EPipeType.Normal;
        }

        /// <summary>
        /// 已转到目标朝向
        /// </summary>
        public bool IsFinished()
        {
            return mCurrentFront == mTargetFront;
        }

        public IEnumerable<EDirection> GetCurrentFrontConnectDirections()
        {
            return GetConnectDirections(mCurrentFront);
        }

        public List<EDirection> GetConnectDirections(int front)
        {
            var result = new List<EDirection>();
            foreach (var d in PIPE_DIRECTIONS[mPipeNumber])
            {
                // Each base opening is turned by front, so an elbow with base openings North and
                // East keeps one opening at a right angle to the other at every front.
                result.Add(Rotate(d, front));
            }
            return result;
        }

        /// <summary>
        /// 朝向对应的z轴角度 (顺时针为负)
        /// </summary>
        public float GetEulerZ(int front)
        {
            // Front 1 gives -90 and front 3 gives -270, matching clockwise turns.
            return -90f * front;
        }

        /// <summary>
        /// 开口正好是这些方向的朝向, 没有返回-1
        /// </summary>
        public int GetFront(List<EDirection> directions)
        {
            // The lowest matching front wins. A cross always answers 0 when all four directions
            // are given.
            for (int front = 0; front < FrontCount; front++)
            {
                var connects = GetConnectDirections(front);
                // The counts must be equal and every given direction must be an opening. Since a
                // shape's openings are distinct, this is a set match when the input has no
                // repeats.
                if (connects.Count != directions.Count) continue;
                bool same = true;
                foreach (var d in directions)
                {
                    if (!connects.Contains(d))
                    {
                        same = false;
                        break;
                    }
                }
                if (same) return front;
            }
            return -1;
        }

        public static EDirection Rotate(EDirection direction, int front)
        {
            // front % 4 + 4 keeps the sum non-negative for negative fronts. A direction of value 0
            // turned by -1 gives (0 - 1 + 4) % 4 = 3, and value 3 turned by 1 gives (3 + 1 + 4) %
            // 4 = 0.
            return (EDirection)(((int)direction + front % 4 + 4) % 4);
        }

        public static EDirection Opposite(EDirection direction)
        {
            return Rotate(direction, 2);
        }
    }
}
