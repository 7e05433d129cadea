/*
 * Sets a line object's colour through the LineItem component on it.
 */
using UnityEngine;

namespace NumberLink
{
    public class GameUtils
    {
        //修改连线的颜色
        public static void ChangeLineColor(GameObject line, Color color)
        {
            line.GetComponent<LineItem>().SetLineColor(color);
        }
    }
}
