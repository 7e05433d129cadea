/*
 * Data on a pipe node: its connection directions and pipe type, where First and Last count as end
 * points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Plumber
{
    public class ViewPipeNode : MonoBehaviour
    {
        public List<EDirection> Directions;
        public EPipeType ePipeType;
        public bool IsEndPoint
        {
            get
            {
                return ePipeType == EPipeType.First || ePipeType == EPipeType.Last;
            }
        }
    }
}
