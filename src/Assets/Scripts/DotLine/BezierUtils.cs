/*
 * Turns a start, a control and an end point into a fixed number of evenly parameterised points on
 * the quadratic Bezier curve they define.
 */
using UnityEngine;
namespace DotLine
{
    public class BezierUtils
    {
        /// <summary>
        /// Evaluates the quadratic form u²·p0 + 2ut·p1 + t²·p2 with u = 1 − t, so t = 0 returns p0
        /// and t = 1 returns p2.
        /// </summary>
        private static Vector3 CalculateCubicBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            float u = 1 - t;
            float tt = t * t;
            float uu = u * u;
            Vector3 p = uu * p0; //first term
            p += 2 * u * t * p1; //second term
            p += tt * p2; //third term
            return p;
        }

        /// <summary>
        /// 传入贝塞尔曲线的起始点坐标，转折点，终点坐标个数
        /// 利用贝塞尔曲线公式生成一段贝塞尔曲线
        /// </summary>
        /// <param name="startPoint">起始点坐标</param>
        /// <param name="controlPoint">贝塞尔曲线上的控制点</param>
        /// <param name="endPoint">终点坐标</param>
        /// <param name="segmentNum">点的个数</param>
        /// <returns>返回贝塞尔曲线上的所有点坐标集合</returns>
        public static Vector3[] GetBeizerList(Vector3 startPoint, Vector3 controlPoint, Vector3 endPoint, int segmentNum)
        {
            Vector3[] path = new Vector3[segmentNum];
            //计算贝塞尔公式并添加到Vector3的数组中
            float t = (float)(segmentNum - 1);
            for (int i = 0; i < segmentNum; i++)
            {
                // Dividing by segmentNum − 1 puts the first sample on startPoint and the last on
                // endPoint; segmentNum 5 gives rates 0, 0.25, 0.5, 0.75 and 1.
                float rate = i / t;
                Vector3 pixel = CalculateCubicBezierPoint(rate, startPoint, controlPoint, endPoint);
                path[i] = pixel;
            }
            return path;
        }
    }
}
