/*
 * Represents one node of a One Stroke graph and answers questions about its links. Each node lists
 * the nodes it links to both ways and one way, and the same index may appear more than once, one
 * entry per line. Incoming one-way links are found by scanning the whole nodes dictionary passed
 * in, so methods that take it need every referenced index present as a key. A node can name a
 * wormhole index that it never counts as reachable. changeOneWayDirection reverses all one-way
 * links touching the node and edits the other nodes in place.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class OneStrokeNode
{
    [SerializeField]
    [JsonProperty("1")]
    int nodeIndex = 0;
    [JsonProperty("2")]
    [SerializeField]
    List<int> nextIndexsTwoWay = null;
    [SerializeField]
    [JsonProperty("3")]
    List<int> nextIndexsOneWay = null;
    [SerializeField]
    [JsonProperty("4")]
    int wormHoleIndex = -1;
    [JsonProperty("5")]
    [SerializeField]
    bool triggerToChangeDirection = false;
    public OneStrokeNode() { }

    public void setNodeIndex(int nodeIndex)
    {
        this.nodeIndex = nodeIndex;
    }

    public int getNodeIndex()
    {
        return nodeIndex;
    }
    public void setNextIndexsTwoWay(List<int> nextIndexsTwoWay)
    {
        this.nextIndexsTwoWay = nextIndexsTwoWay;
    }

    public List<int> getNextIndexsTwoWay()
    {
        return nextIndexsTwoWay;
    }
    public void setNextIndexsOneWay(List<int> nextIndexsOneWay)
    {
        this.nextIndexsOneWay = nextIndexsOneWay;
    }

    public List<int> getNextIndexsOneWay()
    {
        return nextIndexsOneWay;
    }
    public void setWormHoleIndex(int wormHoleIndex)
    {
        this.wormHoleIndex = wormHoleIndex;
    }

    public int getWormHoleIndex()
    {
        return wormHoleIndex;
    }
    public void setTriggerToChangeDirection(bool triggerToChangeDirection)
    {
        this.triggerToChangeDirection = triggerToChangeDirection;
    }
    public bool isTriggerToChangeDirection()
    {
        return triggerToChangeDirection;
    }

    /// <summary>
    /// Copies the lists into new lists so that edits to the copy leave this node untouched; a null
    /// list stays null in the copy.
    /// </summary>
    public OneStrokeNode copy()
    {
        OneStrokeNode copyNode = new OneStrokeNode();
        copyNode.setNodeIndex(getNodeIndex());
        if (nextIndexsTwoWay != null)
        {
            copyNode.setNextIndexsTwoWay(new List<int>(nextIndexsTwoWay));
        }
        if (nextIndexsOneWay != null)
        {
            copyNode.setNextIndexsOneWay(new List<int>(nextIndexsOneWay));
        }
        copyNode.setWormHoleIndex(getWormHoleIndex());
        copyNode.setTriggerToChangeDirection(isTriggerToChangeDirection());
        return copyNode;
    }

    public bool canGoToIndex(int nodeIndex)
    {
        // The wormhole index is refused even when it also appears in one of the link lists.
        if (wormHoleIndex == nodeIndex)
            return false;
        if ((nextIndexsTwoWay != null && nextIndexsTwoWay.Contains(nodeIndex)) ||
        (nextIndexsOneWay != null && nextIndexsOneWay.Contains(nodeIndex)))
            return true;
        return false;
    }

    /// <summary>
    /// Removes one entry only: from the two-way list when the index is there, otherwise from the
    /// one-way list. A target listed twice needs two calls.
    /// </summary>
    public void deleteOneConnectIndex(int nodeIndex)
    {
        if (nextIndexsTwoWay != null && nextIndexsTwoWay.Contains(nodeIndex))
        {
            nextIndexsTwoWay.Remove(nodeIndex);
        }
        else if (nextIndexsOneWay != null && nextIndexsOneWay.Contains(nodeIndex))
        {
            nextIndexsOneWay.Remove(nodeIndex);
        }
    }

    public void addOneWayNode(int nodeIndex)
    {
        if (nextIndexsOneWay == null)
        {
            nextIndexsOneWay = new List<int>();
        }
        nextIndexsOneWay.Add(nodeIndex);
    }

    public void addTwoWayNode(int nodeIndex)
    {
        if (nextIndexsTwoWay == null)
        {
            nextIndexsTwoWay = new List<int>();
        }
        nextIndexsTwoWay.Add(nodeIndex);
    }


    /// <summary>
    /// Returns the indices of the nodes whose links were reversed, each index once. Every index in
    /// the one-way list must be a key in nodes, or the lookup throws KeyNotFoundException.
    /// </summary>
    public List<int> changeOneWayDirection(Dictionary<int, OneStrokeNode> nodes)
    {
        List<int> changedIndex = new List<int>();
        //如果自己的单向指向有node，则这些node改为单向指向自己
        if (nextIndexsOneWay != null)
        {
            // Walks backwards so that RemoveAt does not shift entries still to be visited. Each
            // outgoing link to X becomes a link from X to this node, and the emptied list is kept
            // rather than set to null.
            for (int i = nextIndexsOneWay.Count - 1; i >= 0; i--)
            {
                OneStrokeNode node = nodes[nextIndexsOneWay[i]];
                List<int> indexs = node.getNextIndexsOneWay();
                if (indexs == null)
                {
                    indexs = new List<int>();
                    node.setNextIndexsOneWay(indexs);
                }
                indexs.Add(nodeIndex);
                nextIndexsOneWay.RemoveAt(i);
                if (!changedIndex.Contains(node.getNodeIndex()))
                {
                    changedIndex.Add(node.getNodeIndex());
                }
            }
        }
        foreach (KeyValuePair<int, OneStrokeNode> pair in nodes)
        {
            OneStrokeNode node = pair.Value;
            if (node.getNodeIndex() == nodeIndex)
            {
                continue;
            }
            // Nodes reversed in the first pass are skipped so that the links just added to them
            // are not flipped back.
            if (changedIndex.Contains(node.getNodeIndex()))
            {
                continue;
            }
            List<int> oneIndexsTmp = node.getNextIndexsOneWay();
            if (oneIndexsTmp != null && oneIndexsTmp.Contains(nodeIndex))
            {
                // Every occurrence of this node is moved, so a node with two one-way lines here
                // gives this node two lines back to it. Example: this node A links one way to B,
                // and C links one way to A. The first pass leaves B linking to A, the second
                // leaves A linking to C, and the method returns B and C.
                for (int j = oneIndexsTmp.Count - 1; j >= 0; j--)
                {
                    if (oneIndexsTmp[j] == this.nodeIndex)
                    {
                        if (nextIndexsOneWay == null)
                        {
                            nextIndexsOneWay = new List<int>();
                        }
                        nextIndexsOneWay.Add(node.getNodeIndex());
                        oneIndexsTmp.RemoveAt(j);
                        if (!changedIndex.Contains(node.getNodeIndex()))
                        {
                            changedIndex.Add(node.getNodeIndex());
                        }
                    }
                }
            }
        }
        return changedIndex;
    }

    public bool hasConnectedNode(Dictionary<int, OneStrokeNode> nodes)
    {
        // This node's own lists are checked first; otherwise it counts as connected when any node
        // in the dictionary can reach it by a two-way or one-way link.
        if ((nextIndexsTwoWay != null && nextIndexsTwoWay.Count > 0) || (nextIndexsOneWay != null && nextIndexsOneWay.Count > 0))
        {
            return true;
        }
        foreach (KeyValuePair<int, OneStrokeNode> pair in nodes)
        {
            OneStrokeNode node = pair.Value;
            if (node.canGoToIndex(nodeIndex))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts repeated entries, so a one-way list of 3, 5, 3 gives 2 lines to node 3; the result is
    /// 0 when the target is the wormhole index.
    /// </summary>
    public int toIndexOneWayLineCount(int nodeIndex)
    {
        if (wormHoleIndex == nodeIndex)
            return 0;
        if (nextIndexsOneWay != null && nextIndexsOneWay.Contains(nodeIndex))
        {
            return nextIndexsOneWay.FindAll(n => n == nodeIndex).Count;
        }
        return 0;
    }

    /// <summary>
    /// Adds this node's two-way and one-way entries to every one-way line other nodes point at it.
    /// Incoming two-way links are not looked up; only this node's own two-way list counts. With
    /// two-way 2, one-way 4, 4 and one node pointing one way here, the result is 1 + 2 + 1 = 4.
    /// </summary>
    public int getConnectedNodeCount(Dictionary<int, OneStrokeNode> nodes)
    {
        int count = 0;
        if (nextIndexsTwoWay != null && nextIndexsTwoWay.Count > 0)
        {
            count += nextIndexsTwoWay.Count;
        }
        if (nextIndexsOneWay != null && nextIndexsOneWay.Count > 0)
        {
            count += nextIndexsOneWay.Count;
        }
        foreach (KeyValuePair<int, OneStrokeNode> pair in nodes)
        {
            OneStrokeNode node = pair.Value;
            int oneCount = node.toIndexOneWayLineCount(nodeIndex);
            count += oneCount;
        }
        return count;
    }
}
