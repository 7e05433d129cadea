/*
 * Converts level data between the live representation and compact forms. Points pack into one int
 * with 9-bit fields, colors become indices into a palette, hints become "ci,pi" strings, and a
 * whole level becomes a KamiLevelZip whose board colors are one digit per item. Points go through
 * BaseKamiGame's column-major index, and palettes come from KamiConfigs.GetColorListWithHolder.
 * Compressing and decompressing a level must therefore use the same board size and
 * colorArrayIndex.
 */
using System.Text;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Kami
{
    public class GameUtils
    {

        /// <summary>
        /// 将两个数值，类似(13, 21)，
        /// 合并成 13 & 511后左移9位 | 21 & 511的形式
        /// 这种方式最多可以接受 2^9 也就是512的值相加
        /// </summary>
        /// <returns></returns>
        private const int COMBINE_SHIFT = 9;
        private const int COMBINE_MASK = 511;
        /// <summary>
        /// Each coordinate keeps its low 9 bits, so values 0 to 511 survive and 512 wraps to 0;
        /// (13, 21) gives 13 &lt;&lt; 9 | 21 = 6677.
        /// </summary>
        public static int CombinePointToInt(int x, int y)
        {
            return ((x & COMBINE_MASK) << COMBINE_SHIFT) | (y & COMBINE_MASK);
        }

        /// <summary>
        /// 将整形拆分成数值类型的值
        /// </summary>
        /// <returns></returns>
        public static Point SplitIntToPoint(int value)
        {
            // Reverses CombinePointToInt: 6677 >> 9 = 13 and 6677 & 511 = 21.
            int x = ((value >> COMBINE_SHIFT) & COMBINE_MASK);
            int y = (value & COMBINE_MASK);
            return new Point(x, y);
        }

        public static Dictionary<Color, int> GenerateColorDict(KamiConfigs kamiConfig)
        {
            // Index 0 is the holder color, and each other color takes the next index on its first
            // appearance across all colorArrays. Repeats, including a repeat of the holder, are
            // skipped so Add never meets a duplicate key.
            Dictionary<Color, int> dic = new Dictionary<Color, int>();
            List<Color> colorList = new List<Color>();
            colorList.Add(kamiConfig.holderColor);
            ColorArray[] colorArrays = kamiConfig.colorArrays;
            for (int i = 0; i < colorArrays.Length; i++)
            {
                Color[] colors = colorArrays[i].GetAsArray();
                for (int j = 0; j < colors.Length; j++)
                {
                    if (!colorList.Contains(colors[j]))
                        colorList.Add(colors[j]);
                }
            }

            for (int i = 0; i < colorList.Count; i++)
            {
                dic.Add(colorList[i], i);
            }
            return dic;
        }

        /// <summary>
        /// 把用户操作转换成提示,颜色和点都用索引表示
        /// </summary>
        /// <param name="userStep"></param>
        /// <param name="kamiGame"></param>
        /// <param name="colorList"></param>
        public static KamiHint UserStepToHint(KamiUserStep userStep, BaseKamiGame kamiGame, List<Color> colorList)
        {
            // IndexOf yields -1 for a color missing from colorList.
            int colorIndex = colorList.IndexOf(userStep.color);
            int pointIndex = kamiGame.PointToIndex(userStep.point);
            return new KamiHint()
            {
                ci = colorIndex,
                pi = pointIndex,
            };
        }

        /// <summary>
        /// 把提示转换成用户操作
        /// </summary>
        /// <param name="hint"></param>
        /// <param name="kamiGame"></param>
        /// <param name="colorList"></param>
        public static KamiUserStep HintToUserStep(KamiHint hint, BaseKamiGame kamiGame, List<Color> colorList)
        {
            // hint.ci must be a valid index into colorList, or the lookup throws.
            Color color = colorList[hint.ci];
            Point pointIndex = kamiGame.IndexToPoint(hint.pi);
            return new KamiUserStep()
            {
                color = color,
                point = pointIndex,
            };
        }
        /// <summary>
        /// 颜色列表转换成索引列表
        /// </summary>
        /// <param name="itemColors"></param>
        /// <param name="colorList"></param>
        public static List<int> ColorListToIndexList(List<Color> itemColors, List<Color> colorList)
        {
            List<int> colorIndexList = new List<int>(itemColors.Count);
            for (int i = 0; i < itemColors.Count; i++)
            {
                // Colors missing from colorList become -1.
                colorIndexList.Add(colorList.IndexOf(itemColors[i]));
            }
            return colorIndexList;
        }

        /// <summary>
        /// 索引数据结构对应颜色列表
        /// </summary>
        public static List<Color> IndexListToColorList(List<int> colorIndexList, List<Color> colorList)
        {
            List<Color> colors = new List<Color>(colorIndexList.Count);
            for (int i = 0; i < colorIndexList.Count; i++)
            {
                colors.Add(colorList[colorIndexList[i]]);
            }
            return colors;
        }

        /// <summary>
        /// Values are joined with no separator, so the string reads back correctly only when each
        /// value is a single digit; [0, 3, 12] becomes "0312", which decodes as 0, 3, 1, 2.
        /// </summary>
        public static string IntListToStringNoExtra(List<int> list)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                sb.Append(list[i]);
            }
            return sb.ToString();
        }

        public static List<int> StringToIntListNoExtra(string str)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < str.Length; i++)
            {
                // Char.GetNumericValue returns -1 for a character that is not numeric.
                list.Add((int)Char.GetNumericValue(str[i]));
            }
            return list;
        }

        public static string[] HintArrayToStringArray(KamiHint[] hints)
        {
            string[] strs = new string[hints.Length];
            for (int i = 0; i < hints.Length; i++)
            {
                strs[i] = CompressHintToString(hints[i]);
            }
            return strs;
        }

        public static string CompressHintToString(KamiHint hint)
        {
            // Example: ci 2 and pi 63 give "2,63".
            return string.Format("{0},{1}", hint.ci, hint.pi);
        }

        public static KamiHint DecompressStringToHint(string hintStr)
        {
            // Expects exactly the "ci,pi" form produced by CompressHintToString.
            string[] colorAndPointStr = hintStr.Split(',');
            int ci = colorAndPointStr[0].ToInt32();
            int pi = colorAndPointStr[1].ToInt32();
            return new KamiHint()
            {
                ci = ci,
                pi = pi,
            };
        }

        public static KamiLevelZip CompressKamiLevel(KamiLevel kamiLevel, BaseKamiGame kamiGame)
        {
            // The palette is chosen by colorArrayIndex and includes the holder color, and the
            // decompress side must use the same palette.
            List<Color> colorList = kamiGame.kamiConfigs.GetColorListWithHolder(kamiLevel.colorArrayIndex);
            List<int> colorIndexList = GameUtils.ColorListToIndexList(kamiLevel.itemColors, colorList);
            string colors = GameUtils.IntListToStringNoExtra(colorIndexList);

            // Each step becomes a color index and point index, then a "ci,pi" string.
            List<string> hints = kamiLevel.userSteps.ConvertAll<string>((KamiUserStep s) =>
            {
                KamiHint hint = GameUtils.UserStepToHint(s, kamiGame, colorList);
                return GameUtils.CompressHintToString(hint);
            });
            return new KamiLevelZip()
            {
                h = hints,
                cs = colors,
                ci = kamiLevel.colorArrayIndex
            };
        }

        public static KamiLevel DecompressKamiLevel(KamiLevelZip kamiLevelZip, BaseKamiGame kamiGame)
        {
            // A null zip gives a null level.
            if (kamiLevelZip == null)
                return null;
            KamiLevel kamiLevel = new KamiLevel()
            {
                colorArrayIndex = kamiLevelZip.ci
            };
            // Same palette choice as CompressKamiLevel, so digit i maps back to the color it came
            // from.
            List<Color> colorList = kamiGame.kamiConfigs.GetColorListWithHolder(kamiLevelZip.ci);
            List<int> colorIndexList = GameUtils.StringToIntListNoExtra(kamiLevelZip.cs);
            List<Color> colors = GameUtils.IndexListToColorList(colorIndexList, colorList);
            kamiLevel.itemColors = colors;

            List<KamiUserStep> userSteps = kamiLevelZip.h.ConvertAll<KamiUserStep>((string s) =>
            {
                KamiHint hint = GameUtils.DecompressStringToHint(s);
                return GameUtils.HintToUserStep(hint, kamiGame, colorList);
            });
            kamiLevel.userSteps = userSteps;
            return kamiLevel;
        }
    }
}
