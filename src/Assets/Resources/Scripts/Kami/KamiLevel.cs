/*
 * Level data shapes: KamiLevelZip is the compact serialized form, and KamiLevel is the expanded
 * form holding the palette index, solution steps and one color per item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Kami
{
    /// <summary>
    ///压缩后的关卡数据
    /// </summary>
    [Serializable]
    public class KamiLevelZip
    {
        public int ci;
        //提示数组
        public List<string> h;
        //存储颜色数。
        public string cs;
    }

    [Serializable]
    public class KamiHint
    {
        //颜色值
        public int ci;
        public int pi;
    }
    
    public class KamiLevel
    {
        public int colorArrayIndex;
        public List<KamiUserStep> userSteps;
        public List<Color> itemColors;
    }
}
