using UnityEngine;

namespace Kami
{
    /// <summary> Kami的用户步骤 </summary>
    public class KamiUserStep
    {
        /// <summary> 颜色 </summary>
        public Color color;
        /// <summary> 所在的位置 </summary>
        public Point point;
    }
}
