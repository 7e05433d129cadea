/*
 * Groups item controllers into one list tagged with an index.
 */
using System.Collections.Generic;
using UnityEngine;

public class Line  {
    public int lineIndex;
    public List<ItemController> line = new List<ItemController>();
}
