/*
 * A Unity editor screen for designing one-stroke puzzle levels. It lays out a square grid of node
 * controllers and lets the designer mark wormhole pairs, trigger nodes and one-way arrows by
 * typing node indices into two input fields. It then records a solution path through gotoIndex:
 * each move is checked against the current arrows and wormholes, adds a stroke to the edge's line
 * object, grows the OneStrokeNode graph and, on triggers, flips arrows; unDo reverses the last
 * move. load fetches a chapter through OneStrokeLevelManager and either starts a blank level or
 * rebuilds a saved one read-only via initAccordingNodes. save prunes unconnected nodes, puts
 * arrows back in their designed direction and writes the chapter. All these methods share the flat
 * pair lists, steps and nodes, so load must run before any move is accepted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OneStrokeLevelGenerator : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Start, so it only refers to this editor after that object has
    /// started.
    /// </summary>
    public static OneStrokeLevelGenerator instance;

    public GameObject nodePrefab;
    public GameObject nodeLinesPrefab;
    public GameObject nodesPanel;
    public GameObject nodeLinesPanel;

    public GameObject triggerButton;
    public GameObject wormHoleButton;
    public GameObject directionButton;

    public GameObject undoButton;

    /// <summary>
    /// Wormhole pairs stored flat: entries 2k and 2k+1 are the two ends of one wormhole, e.g.
    /// [3,10,4,8] links 3 with 10 and 4 with 8. Every loop over it steps by two and relies on the
    /// count staying even.
    /// </summary>
    public List<int> wormHoleNodeIndexs = new List<int>();
    /// <summary>
    /// Trigger node indices; setTrigger only adds an index that is not already listed.
    /// </summary>
    public List<int> triggerNodeIndexs = new List<int>();
    /// <summary>
    /// One-way arrows as flat (tail, head) pairs, e.g. [5,6] allows travel 5 to 6 only. gotoIndex
    /// and unDo swap pairs when a trigger fires, so during a path this holds the arrows as they
    /// currently point, not as designed.
    /// </summary>
    public List<int> directionNodeIndexs = new List<int>();
    /// <summary>
    /// Copy of directionNodeIndexs taken when the first step of a path is recorded, before any
    /// trigger can swap pairs; save reads it to restore the designed arrow directions.
    /// </summary>
    public List<int> oriDirectionNodeIndexs = new List<int>();

    /// <summary>
    /// Line objects keyed by OneStrokeNodeLines.getNodeLinesString of the two end indices; one
    /// object holds every stroke drawn along that edge.
    /// </summary>
    private Dictionary<string, OneStrokeGeneratorLines> nodeLines = new Dictionary<string, OneStrokeGeneratorLines>();
    /// <summary>
    /// Grid cell controllers keyed by cell index 0 to NODE_COUNT² − 1, rebuilt by init.
    /// </summary>
    private Dictionary<int, OnstrokeGeneratorNodeController> nodeControllers = new Dictionary<int, OnstrokeGeneratorNodeController>();
    /// <summary>
    /// Path recorded so far. When a move lands on a wormhole end, the partner end is stored
    /// instead, so the last entry is where the next move starts.
    /// </summary>
    private List<int> steps = new List<int>();
    /// <summary>
    /// Puzzle graph built from the path, keyed by node index; createNode adds both ends of a
    /// wormhole together.
    /// </summary>
    private Dictionary<int, OneStrokeNode> nodes = new Dictionary<int, OneStrokeNode>();
    private List<int> successSteps = new List<int>();

    public Text level;

    public InputField input1;
    public InputField input2;

    private OneStrokeChapterData chapterData;
    private OneStrokeLevelData levelData;

    private bool foundSuccessSteps = false;
    public Text toast;

    /// <summary>
    /// True while a saved level is on screen; gotoIndex refuses moves until clear resets it, and
    /// save sets it again after writing.
    /// </summary>
    private bool isOriData = false;

    public Sprite oneSpriteAnim;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        // Builds the empty grid; chapterData stays null here, so gotoIndex rejects every move
        // until load runs.
        init();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Resets the editor to an empty grid: clears the setup lists, destroys every line and node
    /// controller object, drops the path, graph, chapter and level, then instantiates a fresh
    /// controller per cell. oriDirectionNodeIndexs and isOriData are left as they are, so load and
    /// clear set isOriData themselves.
    /// </summary>
    private void init()
    {
        level.text = "请先加载关卡";
        disableInitButtons();
        disableUndoButton();
        wormHoleNodeIndexs = new List<int>();
        triggerNodeIndexs = new List<int>();
        directionNodeIndexs = new List<int>();

        foreach (var item in nodeLines)
        {
            var oneStrokeGeneratorLines = item.Value;
            Destroy(oneStrokeGeneratorLines.gameObject);
        }
        // Destroy only takes effect at the end of the frame, so the dictionaries are cleared right
        // away to keep later code away from the old objects.
        nodeLines.Clear();

        foreach (var item in nodeControllers)
        {
            var onstrokeGeneratorNodeController = item.Value;
            Destroy(onstrokeGeneratorNodeController.gameObject);
        }
        nodeControllers.Clear();

        steps = new List<int>();
        nodes = new Dictionary<int, OneStrokeNode>();
        chapterData = null;
        levelData = null;

        // Creates N×N controllers with N = NODE_COUNT, indices 0 to N² − 1 in instantiation order
        // under nodesPanel; initNode receives that index.
        for (int i = 0; i <= OneStrokeAreaUtils.NODE_COUNT * OneStrokeAreaUtils.NODE_COUNT - 1; i++)
        {
            var newNode = Instantiate(nodePrefab, nodesPanel.transform) as GameObject;

            var nodeController = newNode.GetComponent<OnstrokeGeneratorNodeController>();

            nodeControllers[i] = nodeController;

            nodeController.initNode(i);
        }
    }

    /// <summary>
    /// Records one move of the solution path to nodeIndex. The first call only marks the start
    /// node. Later calls validate the move from the last step, add a stroke to the edge, link the
    /// two graph nodes, fire a trigger if the target is one, and append the landing node or its
    /// wormhole partner to steps. Rejected moves return without any change.
    /// </summary>
    public void gotoIndex(int nodeIndex)
    {
        // Without a loaded chapter the move is refused with a toast.
        if (chapterData == null)
        {
            showToast("请先设置加载的关卡");
            return;
        }

        // A saved level stays read-only until clear.
        if (isOriData)
        {
            showToast("要修改这个关卡，请先清除之前的数据");
            return;
        }

        if (steps.Count > 0)
        {
            // 防止连续点击同一个点
            if (nodeIndex == steps[steps.Count - 1])
            {
                return;
            }

            // 如果是传送门
            bool isWormHole = nodes[steps[steps.Count - 1]].getWormHoleIndex() == nodeIndex;
            // The last step is a wormhole exit, and tapping its partner would go straight back
            // through the hole, so the move is ignored. Example: pair (3,10), last step 10,
            // tapping 3 returns here.
            if (isWormHole)
            {
                return;
            }

            // 如果是单行道
            for (int i = 0; i < directionNodeIndexs.Count - 1; i += 2)
            {
                // Pair (nodeIndex, last) means the arrow points from the tapped node to the
                // current one, so this move would go against it. Example: with [5,6], from 6 a tap
                // on 5 is refused, while from 5 a tap on 6 passes.
                if (directionNodeIndexs[i] == nodeIndex && directionNodeIndexs[i + 1] == steps[steps.Count - 1])
                {
                    return;
                }
            }

            int startNode = steps[steps.Count - 1];
            int endNode = nodeIndex;

            string nodeLinesString = OneStrokeNodeLines.getNodeLinesString(startNode, endNode);

            // The first stroke on a new edge creates its line object; later trips along the same
            // edge reuse it and only add strokes.
            if (nodeLines.ContainsKey(nodeLinesString) == false)
            {
                var newNodeLine = Instantiate(nodeLinesPrefab, nodeLinesPanel.transform) as GameObject;
                var nodeLine = newNodeLine.GetComponent<OneStrokeGeneratorLines>();
                nodeLine.init(startNode, endNode);
                nodeLines[nodeLinesString] = nodeLine;
            }

            nodeLines[nodeLinesString].addLine();

            // 如果是新节点
            if (nodes.ContainsKey(endNode) == false)
            {
                // createNode also builds the wormhole partner when endNode is a wormhole end, so
                // both ends exist before linking.
                createNode(endNode);
            }

            // isOneWay ignores pair order, so this only chooses between a link stored on startNode
            // alone and a link stored on both nodes; the direction itself was checked above.
            var isOneWay = this.isOneWay(startNode, endNode);
            if (isOneWay)
            {
                nodes[startNode].addOneWayNode(endNode);
            }
            else
            {
                // 双向添加
                nodes[startNode].addTwoWayNode(endNode);
                nodes[endNode].addTwoWayNode(startNode);
            }

            // 如果是触发器
            if (isTriggerNode(endNode))
            {
                // 根据当前节点的触发器计算哪些节点会变方向
                var affectedNodes = nodes[endNode].changeOneWayDirection(nodes);
                // Flips the drawn arrow on each edge between the trigger and a node it reports as
                // affected.
                for (int i = 0; i < affectedNodes.Count; i++)
                {
                    string lineKey = OneStrokeNodeLines.getNodeLinesString(affectedNodes[i], endNode);
                    nodeLines[lineKey].changeDirection();
                }

                // 修改原始的单行道设置，防止撤回操作时的逻辑错误
                for (int i = 0; i < directionNodeIndexs.Count - 1; i += 2)
                {
                    // Stored arrows that touch the trigger but were not reported are flipped on
                    // screen too and added to affectedNodes, so the swap loop below covers them as
                    // well.
                    if (directionNodeIndexs[i] == endNode)
                    {
                        if (affectedNodes.Contains(directionNodeIndexs[i + 1]) == false)
                        {
                            // 个别箭头方向是反的，那么设置单行道的时候也是相反的，触发器会影响正反的所有节点，但是修改的时候只能修正方向反的
                            string nodeLineA = OneStrokeNodeLines.getNodeLinesString(directionNodeIndexs[i + 1], endNode);
                            nodeLines[nodeLineA].changeDirection();

                            // 防止刚才的单行道方向相反，添加进去时被替换了，下面再次判断的时候还是有个一样的影响节点
                            affectedNodes.Add(directionNodeIndexs[i + 1]);
                        }
                    }
                    else if (directionNodeIndexs[i + 1] == endNode)
                    {
                        if (affectedNodes.Contains(directionNodeIndexs[i]) == false)
                        {
                            string nodeLineA = OneStrokeNodeLines.getNodeLinesString(directionNodeIndexs[i], endNode);
                            nodeLines[nodeLineA].changeDirection();
                            affectedNodes.Add(directionNodeIndexs[i]);
                        }
                    }
                }

                // 恢复下箭头方向
                for (int i = 0; i < affectedNodes.Count; i++)
                {
                    // Swaps every stored pair joining an affected node and the trigger, so later
                    // one-way checks use the new direction. Example: [4,7] with 7 the trigger and
                    // 4 affected becomes [7,4].
                    for (int j = 0; j < directionNodeIndexs.Count - 1; j += 2)
                    {
                        // 箭头方向需要反过来
                        if ((directionNodeIndexs[j] == affectedNodes[i] && directionNodeIndexs[j + 1] == endNode)
                            || (directionNodeIndexs[j] == endNode && directionNodeIndexs[j + 1] == affectedNodes[i]))
                        {
                            var temp = directionNodeIndexs[j];
                            directionNodeIndexs[j] = directionNodeIndexs[j + 1];
                            directionNodeIndexs[j + 1] = temp;
                        }
                        // 箭头方向正确
                        else
                        {
                        }
                    }
                }
            }

            // Only the current position animates: the previous node stops before the new one
            // starts.
            nodeControllers[startNode].stopNodeAnim();

            // Landing on a wormhole end puts the player on its partner, so the partner is recorded
            // and highlighted. Example: pair (3,10), a tap on 3 draws the edge to 3 but steps gets
            // 10.
            if (nodes[endNode].getWormHoleIndex() != -1)
            {
                steps.Add(nodes[endNode].getWormHoleIndex());
                nodeControllers[nodes[endNode].getWormHoleIndex()].playNodeAnim();
                nodeControllers[nodes[endNode].getWormHoleIndex()].setAsSelectedNode();
            }
            else
            {
                steps.Add(endNode);
                nodeControllers[endNode].playNodeAnim();
                nodeControllers[endNode].setAsSelectedNode();
            }
        }
        else
        {
            // First step of a path: snapshot the designed arrows before any trigger can swap them.
            oriDirectionNodeIndexs = new List<int>(directionNodeIndexs);

            if (nodes.ContainsKey(nodeIndex) == false)
            {
                createNode(nodeIndex);
            }

            steps.Add(nodeIndex);
            nodeControllers[steps[steps.Count - 1]].playNodeAnim();
            // The first node gets the start-node look instead of the selected one.
            nodeControllers[steps[steps.Count - 1]].setAsStartNode();

            // 暂时不让重置
            disableInitButtons();
        }
    }

    /// <summary>
    /// Returns the graph node for nodeIndex, creating it on first use. A new node that is a
    /// wormhole end also gets its partner node created, and the two point at each other through
    /// setWormHoleIndex; either end found in the trigger list is flagged. Example: with pairs
    /// [3,10], createNode(3) adds nodes 3 and 10 linked to each other.
    /// </summary>
    private OneStrokeNode createNode(int nodeIndex)
    {
        // 已经存在这个节点了
        if (nodes.ContainsKey(nodeIndex))
        {
            return nodes[nodeIndex];
        }

        // 常规节点
        var newNode = new OneStrokeNode();
        newNode.setNodeIndex(nodeIndex);
        nodes[nodeIndex] = newNode;

        // 是否有传送门以及其他容器自动生成节点
        int wormholeIndex = getNextWormHole(nodeIndex);
        if (wormholeIndex != -1)
        {
            var newNodeExt = new OneStrokeNode();
            newNodeExt.setNodeIndex(wormholeIndex);
            nodes[wormholeIndex] = newNodeExt;

            newNodeExt.setWormHoleIndex(nodeIndex);
            newNode.setWormHoleIndex(wormholeIndex);

            // 目的地是触发器
            if (isTriggerNode(wormholeIndex))
            {
                newNodeExt.setTriggerToChangeDirection(true);
            }
        }

        if (isTriggerNode(nodeIndex))
        {
            newNode.setTriggerToChangeDirection(true);
        }

        return newNode;
    }

    /// <summary>
    /// True when any arrow joins the two nodes in either direction, e.g. [5,6] makes both
    /// isOneWay(5,6) and isOneWay(6,5) true. A trailing unpaired entry is never read because the
    /// loop stops before Count − 1.
    /// </summary>
    private bool isOneWay(int nodeIndex1, int nodeIndex2)
    {
        for (int i = 0; i < directionNodeIndexs.Count - 1; i += 2)
        {
            if ((directionNodeIndexs[i] == nodeIndex1 && directionNodeIndexs[i + 1] == nodeIndex2)
                || ((directionNodeIndexs[i] == nodeIndex2 && directionNodeIndexs[i + 1] == nodeIndex1)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads the designer's trigger list, not the flag on the graph node.
    /// </summary>
    private bool isTriggerNode(int nodeIndex)
    {
        return triggerNodeIndexs.Contains(nodeIndex);
    }

    /// <summary>
    /// Returns the other end of the first wormhole pair containing nodeIndex, or −1 when none does.
    /// Example: [3,10,4,8] gives 4 for 8 and −1 for 5.
    /// </summary>
    private int getNextWormHole(int nodeIndex)
    {
        for (int i = 0; i < wormHoleNodeIndexs.Count - 1; i += 2)
        {
            if (wormHoleNodeIndexs[i] == nodeIndex)
            {
                return wormHoleNodeIndexs[i + 1];
            }
            else if (wormHoleNodeIndexs[i + 1] == nodeIndex)
            {
                return wormHoleNodeIndexs[i];
            }
        }
        return -1;
    }

    /// <summary>
    /// Removes the last recorded move: it steps back to the previous node, takes one stroke off the
    /// edge, runs the trigger flips again on the node that was left, and unlinks the two graph
    /// nodes. Removing the only step clears the start node and shows the setup buttons again.
    /// </summary>
    public void unDo()
    {
        if (steps.Count == 0)
        {
            return;
        }

        // 第一个步骤
        if (steps.Count == 1)
        {
            nodeControllers[steps[steps.Count - 1]].stopNodeAnim();
            nodeControllers[steps[steps.Count - 1]].setAsUnselectedNode();
            steps.RemoveAt(steps.Count - 1);

            enableInitButtons();
        }

        else
        {
            // steps holds landing positions, so the move being undone ran from the second-last
            // entry to the last one, or to that entry's wormhole partner.
            int startNode = steps[steps.Count - 2];
            int endNode = steps[steps.Count - 1];

            // 移除动画
            nodeControllers[endNode].stopNodeAnim();

            // 如果是传送门
            if (nodes[endNode].getWormHoleIndex() != -1)
            {
                // 把当前的控制点置为灰色
                if (nodes[endNode].hasConnectedNode(nodes) == false)
                {
                    nodeControllers[endNode].setAsUnselectedNode();
                }
                // The edge was drawn to the wormhole end that was tapped, so the rest of the undo
                // works on that end. Example: steps [2,10] with pair (3,10) takes a stroke off
                // edge 2–3.
                endNode = nodes[endNode].getWormHoleIndex();
            }

            steps.RemoveAt(steps.Count - 1);
            // The previous position becomes the animated current node again.
            nodeControllers[startNode].playNodeAnim();

            string nodeLinesString = OneStrokeNodeLines.getNodeLinesString(startNode, endNode);

            // Takes one stroke off the edge; the entry itself stays in nodeLines.
            nodeLines[nodeLinesString].deleteLine();

            // 如果是触发器
            if (nodes[endNode].isTriggerToChangeDirection())
            {
                // 根据当前节点的触发器计算哪些节点会变方向
                var affectedNodes = nodes[endNode].changeOneWayDirection(nodes);
                // The same flip sequence as in gotoIndex runs on endNode, so the arrows and stored
                // pairs it changed on entry are changed again.
                for (int i = 0; i < affectedNodes.Count; i++)
                {
                    string lineKey = OneStrokeNodeLines.getNodeLinesString(affectedNodes[i], endNode);
                    nodeLines[lineKey].changeDirection();
                }

                // 修改原始的单行道设置，防止撤回操作时的逻辑错误
                for (int i = 0; i < directionNodeIndexs.Count - 1; i += 2)
                {
                    if (directionNodeIndexs[i] == endNode)
                    {
                        if (affectedNodes.Contains(directionNodeIndexs[i + 1]) == false)
                        {
                            // 个别箭头方向是反的，那么设置单行道的时候也是相反的，触发器会影响正反的所有节点，但是修改的时候只能修正方向反的
                            string nodeLineA = OneStrokeNodeLines.getNodeLinesString(directionNodeIndexs[i + 1], endNode);
                            nodeLines[nodeLineA].changeDirection();

                            // 防止刚才的单行道方向相反，添加进去时被替换了，下面再次判断的时候还是有个一样的影响节点
                            affectedNodes.Add(directionNodeIndexs[i + 1]);
                        }
                    }
                    else if (directionNodeIndexs[i + 1] == endNode)
                    {
                        if (affectedNodes.Contains(directionNodeIndexs[i]) == false)
                        {
                            // 个别箭头方向是反的，那么设置单行道的时候也是相反的，触发器会影响正反的所有节点，但是修改的时候只能修正方向反的
                            string nodeLineA = OneStrokeNodeLines.getNodeLinesString(directionNodeIndexs[i], endNode);
                            nodeLines[nodeLineA].changeDirection();

                            // 防止刚才的单行道方向相反，添加进去时被替换了，下面再次判断的时候还是有个一样的影响节点
                            affectedNodes.Add(directionNodeIndexs[i]);
                        }
                    }
                }

                // 恢复下箭头方向
                for (int i = 0; i < affectedNodes.Count; i++)
                {
                    for (int j = 0; j < directionNodeIndexs.Count - 1; j += 2)
                    {
                        // 箭头方向需要反过来
                        if ((directionNodeIndexs[j] == affectedNodes[i] && directionNodeIndexs[j + 1] == endNode)
                            || (directionNodeIndexs[j] == endNode && directionNodeIndexs[j + 1] == affectedNodes[i]))
                        {
                            var temp = directionNodeIndexs[j];
                            directionNodeIndexs[j] = directionNodeIndexs[j + 1];
                            directionNodeIndexs[j + 1] = temp;
                        }
                        // 箭头方向正确
                        else
                        {
                        }
                    }
                }
            }

            // isOneWay is order-independent, so running it after the swaps above gives the same
            // answer as before them.
            var isOneWay = this.isOneWay(startNode, endNode);

            // 如果是单行道
            if (isOneWay)
            {
                // A one-way link was stored only on startNode, so only that side is removed; a
                // two-way link was stored on both nodes.
                nodes[startNode].deleteOneConnectIndex(endNode);
            }
            else
            {
                nodes[startNode].deleteOneConnectIndex(endNode);
                nodes[endNode].deleteOneConnectIndex(startNode);
            }

            // 把当前的控制点置为灰色
            if (nodes[endNode].hasConnectedNode(nodes) == false)
            {
                nodeControllers[endNode].setAsUnselectedNode();
            }
        }
    }

    /// <summary>
    /// Button handler: reads two node indices from the input fields and toggles a wormhole between
    /// them. int.Parse throws on empty or non-numeric text, in which case nothing changes and the
    /// inputs keep their text.
    /// </summary>
    public void setWormHole()
    {
        int wormhole1 = int.Parse(input1.text);
        int wormhole2 = int.Parse(input2.text);
        setWormHole(wormhole1, wormhole2);

        clearInputText();
    }

    /// <summary>
    /// Toggles a wormhole between two nodes. An existing pair of exactly these two is removed and
    /// both revert to normal. Otherwise each old pair touching either node is broken, both nodes
    /// lose trigger status, an arrow between them is dropped, and the new pair is appended with
    /// both ends marked as wormholes.
    /// </summary>
    private void setWormHole(int wormhole1, int wormhole2)
    {

        // 如果原来有设置，优先级最高，清除旧设置
        if (wormHoleNodeIndexs.Contains(wormhole1) && wormHoleNodeIndexs.Contains(wormhole2))
        {
            // Walks pairs from the end so RemoveAt does not shift pairs still to be checked.
            for (int i = wormHoleNodeIndexs.Count - 2; i >= 0; i -= 2)
            {
                if ((wormHoleNodeIndexs[i] == wormhole1 && wormHoleNodeIndexs[i + 1] == wormhole2) || (wormHoleNodeIndexs[i] == wormhole2 && wormHoleNodeIndexs[i + 1] == wormhole1))
                {
                    nodeControllers[wormHoleNodeIndexs[i + 1]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                    nodeControllers[wormHoleNodeIndexs[i]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                    wormHoleNodeIndexs.RemoveAt(i + 1);
                    wormHoleNodeIndexs.RemoveAt(i);
                    return;
                }
            }
        }

        // 清除旧的其他类型的设置
        if (wormHoleNodeIndexs.Contains(wormhole1) || wormHoleNodeIndexs.Contains(wormhole2))
        {
            // count要减一，因为是两两相等的，只改其中一个就可以
            for (int i = wormHoleNodeIndexs.Count - 1; i >= 0; i--)
            {
                // Example: [1,2,5,6] with setWormHole(2,5): index 2 (value 5) is even and removes
                // 5 and 6; index 1 (value 2) is odd and removes 2 and 1, and the extra i-- skips
                // the slot already gone, leaving an empty list before [2,5] is appended.
                if (wormHoleNodeIndexs[i] == wormhole1 || wormHoleNodeIndexs[i] == wormhole2)
                {
                    if (i % 2 == 0)
                    {
                        nodeControllers[wormHoleNodeIndexs[i + 1]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                        nodeControllers[wormHoleNodeIndexs[i]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                        wormHoleNodeIndexs.RemoveAt(i + 1);
                        wormHoleNodeIndexs.RemoveAt(i);
                    }
                    else
                    {
                        nodeControllers[wormHoleNodeIndexs[i]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                        nodeControllers[wormHoleNodeIndexs[i - 1]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                        wormHoleNodeIndexs.RemoveAt(i);
                        wormHoleNodeIndexs.RemoveAt(i - 1);

                        // 记得处理成偶数下标，因为用到了上一个元素
                        i--;
                    }
                }
            }
        }

        // A wormhole end cannot also be a trigger; List.Remove does nothing when the index is
        // absent.
        triggerNodeIndexs.Remove(wormhole1);
        triggerNodeIndexs.Remove(wormhole2);

        // 清除旧的单行道设置
        for (int i = directionNodeIndexs.Count - 2; i >= 0; i -= 2)
        {
            if ((directionNodeIndexs[i] == wormhole1 && directionNodeIndexs[i + 1] == wormhole2) || (directionNodeIndexs[i] == wormhole2 && directionNodeIndexs[i + 1] == wormhole1))
            {
                directionNodeIndexs.RemoveAt(i + 1);
                directionNodeIndexs.RemoveAt(i);

                string nodeLinesString = OneStrokeNodeLines.getNodeLinesString(wormhole1, wormhole2);
                nodeLines[nodeLinesString].disableArrow();
            }
        }

        wormHoleNodeIndexs.Add(wormhole1);
        wormHoleNodeIndexs.Add(wormhole2);

        nodeControllers[wormhole1].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_WORMHOLE);
        nodeControllers[wormhole2].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_WORMHOLE);
    }

    /// <summary>
    /// Button handler: parses input1 as a node index and toggles it as a trigger; input2 is only
    /// cleared.
    /// </summary>
    public void setTrigger()
    {
        int triggerIndex = int.Parse(input1.text);
        setTrigger(triggerIndex);

        clearInputText();
    }

    /// <summary>
    /// Toggles trigger status. An existing trigger goes back to normal. Otherwise any wormhole pair
    /// containing the node is broken, both former ends turn normal, and the node is listed and
    /// shown as a trigger. Arrows touching it are kept.
    /// </summary>
    private void setTrigger(int triggerIndex)
    {
        // 如果原来有设置，优先级最高，清除旧设置
        if (triggerNodeIndexs.Contains(triggerIndex))
        {
            triggerNodeIndexs.Remove(triggerIndex);
            nodeControllers[triggerIndex].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
            return;
        }

        // 清除旧的其他类型的设置
        if (wormHoleNodeIndexs.Contains(triggerIndex))
        {
            for (int i = wormHoleNodeIndexs.Count - 1; i >= 0; i--)
            {
                // Same pair-breaking walk as in setWormHole: an even index removes itself and the
                // next entry, an odd one removes itself and the previous entry and steps back one
                // more.
                if (wormHoleNodeIndexs[i] == triggerIndex)
                {
                    if (i % 2 == 0)
                    {
                        nodeControllers[wormHoleNodeIndexs[i + 1]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                        nodeControllers[wormHoleNodeIndexs[i]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                        wormHoleNodeIndexs.RemoveAt(i + 1);
                        wormHoleNodeIndexs.RemoveAt(i);
                    }
                    else
                    {
                        nodeControllers[wormHoleNodeIndexs[i]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                        nodeControllers[wormHoleNodeIndexs[i - 1]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                        wormHoleNodeIndexs.RemoveAt(i);
                        wormHoleNodeIndexs.RemoveAt(i - 1);
                        i--;
                    }
                }
            }
        }

        triggerNodeIndexs.Remove(triggerIndex);
        triggerNodeIndexs.Add(triggerIndex);

        nodeControllers[triggerIndex].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_TRIGGER);

    }

    /// <summary>
    /// Button handler: input1 is the arrow's tail and input2 its head; clear is true so repeating
    /// the same arrow removes it.
    /// </summary>
    public void setDirection()
    {
        int startNode1 = int.Parse(input1.text);
        int endNode2 = int.Parse(input2.text);
        setDirection(startNode1, endNode2, true);

        clearInputText();
    }

    /// <summary>
    /// Sets an arrow from startNode1 to endNode2. The same pair already present is removed when
    /// clear is true, or left alone when false, which initAccordingNodes relies on. A reversed pair
    /// is replaced, so setting 7 to 4 over [4,7] turns the arrow round. A wormhole pair between the
    /// two nodes is broken first.
    /// </summary>
    private void setDirection(int startNode1, int endNode2, bool clear)
    {
        // 如果原来有设置，优先级最高，清除旧设置
        if (directionNodeIndexs.Contains(startNode1) && directionNodeIndexs.Contains(endNode2))
        {
            for (int i = directionNodeIndexs.Count - 2; i >= 0; i -= 2)
            {
                if ((directionNodeIndexs[i] == startNode1 && directionNodeIndexs[i + 1] == endNode2))
                {
                    if (clear)
                    {
                        directionNodeIndexs.RemoveAt(i + 1);
                        directionNodeIndexs.RemoveAt(i);

                        string clearNodeLinesString = OneStrokeNodeLines.getNodeLinesString(startNode1, endNode2);
                        nodeLines[clearNodeLinesString].disableArrow();
                    }
                    return;
                }
            }
        }

        // 清除旧的其他类型的设置
        for (int i = wormHoleNodeIndexs.Count - 2; i >= 0; i -= 2)
        {
            if ((wormHoleNodeIndexs[i] == startNode1 && wormHoleNodeIndexs[i + 1] == endNode2)
                || (wormHoleNodeIndexs[i] == endNode2 && wormHoleNodeIndexs[i + 1] == startNode1))
            {
                nodeControllers[wormHoleNodeIndexs[i + 1]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                nodeControllers[wormHoleNodeIndexs[i]].setNodeType(OnstrokeGeneratorNodeController.NODE_TYPE_NORMAL);
                wormHoleNodeIndexs.RemoveAt(i + 1);
                wormHoleNodeIndexs.RemoveAt(i);
            }
        }

        // Drops any arrow between the two nodes in either order, so the append below leaves one
        // arrow for this edge.
        for (int i = directionNodeIndexs.Count - 2; i >= 0; i -= 2)
        {
            if ((directionNodeIndexs[i] == startNode1 && directionNodeIndexs[i + 1] == endNode2)
                || (directionNodeIndexs[i] == endNode2 && directionNodeIndexs[i + 1] == startNode1))
            {
                directionNodeIndexs.RemoveAt(i + 1);
                directionNodeIndexs.RemoveAt(i);
            }
        }

        directionNodeIndexs.Add(startNode1);
        directionNodeIndexs.Add(endNode2);
        string nodeLinesString = OneStrokeNodeLines.getNodeLinesString(startNode1, endNode2);

        // An arrow can be set before the edge is ever walked, so the line object may be created
        // here with no strokes.
        if (nodeLines.ContainsKey(nodeLinesString) == false)
        {
            var newNodeLine = Instantiate(nodeLinesPrefab, nodeLinesPanel.transform) as GameObject;
            var nodeLine = newNodeLine.GetComponent<OneStrokeGeneratorLines>();

            nodeLines[nodeLinesString] = nodeLine;

        }
        // init is called on existing lines too, with the tail first, before the arrow is shown.
        nodeLines[nodeLinesString].init(startNode1, endNode2);

        nodeLines[nodeLinesString].enableArrow();
    }

    /// <summary>
    /// Button handler: input1 is the chapter index and input2 the level index. It resets the grid,
    /// fetches the chapter or starts an empty one, then picks the level with that index. A missing
    /// level is created, appended to the chapter's list and opened for editing; an existing one is
    /// shown with setup and undo hidden and isOriData set. initAccordingNodes then rebuilds the
    /// grid from the level's data.
    /// </summary>
    public void load()
    {
        init();

        string toastMsg = "关卡数据加载成功";
        int chapterIndex = int.Parse(input1.text);
        int levelIndex = int.Parse(input2.text);

        chapterData = OneStrokeLevelManager.LoadChapterDataFromGenerator(chapterIndex);

        if (chapterData == null)
        {
            chapterData = new OneStrokeChapterData();
            chapterData.setChapterIndex(chapterIndex);
        }

        List<OneStrokeLevelData> chapterLevelData = chapterData.getLevels();

        if (chapterLevelData == null)
        {
            chapterLevelData = new List<OneStrokeLevelData>();
            chapterData.setLevels(chapterLevelData);
        }

        // There is no break, so if two levels share the index the later one is used.
        for (int i = 0; i < chapterLevelData.Count; i++)
        {
            if (chapterLevelData[i].getLevelIndex() == levelIndex)
            {
                levelData = chapterLevelData[i];
            }
        }

        // 如果没有改章节下这个关卡的数据，重新生成
        if (levelData == null)
        {
            levelData = new OneStrokeLevelData();
            levelData.setLevelIndex(levelIndex);
            levelData.setNodes(new Dictionary<int, OneStrokeNode>());
            levelData.setSteps(new List<int>());

            chapterLevelData.Add(levelData);

            toastMsg = "还没有该关卡数据， 你可以开始重新设计了";
            enableInitButtons();
            enableUndoButton();

            isOriData = false;
        }
        else
        {
            disableInitButtons();
            disableUndoButton();

            isOriData = true;
        }

        initAccordingNodes(levelData.getSteps(), levelData.getNodes());

        showToast(toastMsg);

        level.text = "第 " + chapterData.getChapterIndex() + " 章节第 " + levelData.getLevelIndex() + " 关";

        clearInputText();
    }

    private void clearInputText()
    {
        input1.text = string.Empty;
        input2.text = string.Empty;
    }

    /// <summary>
    /// Rebuilds the editor from stored graph data. The first pass marks each stored node selected
    /// and the first step as the start. The second recreates wormholes, triggers and arrows from
    /// the node fields through the private setters. The third creates a line object for each stored
    /// link and fills in its stroke count. Finally steps and nodes take the passed collections
    /// themselves, not copies. A null nodesInfo leaves everything as it was.
    /// </summary>
    private void initAccordingNodes(List<int> stepsInfo, Dictionary<int, OneStrokeNode> nodesInfo)
    {
        if (nodesInfo != null)
        {
            foreach (var item in nodesInfo)
            {
                var node = item.Value;
                nodeControllers[node.getNodeIndex()].setAsSelectedNode();
            }

            if (stepsInfo != null && stepsInfo.Count > 0)
            {
                nodeControllers[stepsInfo[0]].setAsStartNode();
            }

            foreach (var item in nodesInfo)
            {
                var node = item.Value;
                if (node.getWormHoleIndex() != -1)
                {
                    // 顺便防止提取出的数据为传送门的数据
                    if (wormHoleNodeIndexs.Contains(node.getWormHoleIndex()) == false && wormHoleNodeIndexs.Contains(node.getNodeIndex()) == false)
                    {
                        setWormHole(node.getNodeIndex(), node.getWormHoleIndex());
                    }
                }

                if (node.isTriggerToChangeDirection())
                {
                    // setTrigger toggles, so one call per stored trigger node turns it on.
                    setTrigger(node.getNodeIndex());
                }

                var oneWayNodes = node.getNextIndexsOneWay();
                if (oneWayNodes != null && oneWayNodes.Count > 0)
                {
                    for (int i = 0; i < oneWayNodes.Count; i++)
                    {
                        // clear is false so a neighbour repeated in the one-way list, an arrow
                        // walked several times, does not remove the arrow just added.
                        setDirection(node.getNodeIndex(), oneWayNodes[i], false);
                    }
                }
            }

            foreach (var item in nodesInfo)
            {
                var node = item.Value;

                var nextTwoWayIndexs = node.getNextIndexsTwoWay();
                if (nextTwoWayIndexs != null)
                {
                    for (int i = 0; i < nextTwoWayIndexs.Count; i++)
                    {
                        string nodeLinesString = OneStrokeNodeLines.getNodeLinesString(node.getNodeIndex(), nextTwoWayIndexs[i]);

                        if (nodeLines.ContainsKey(nodeLinesString) == false)
                        {
                            var newNodeLine = Instantiate(nodeLinesPrefab, nodeLinesPanel.transform) as GameObject;
                            var nodeLine = newNodeLine.GetComponent<OneStrokeGeneratorLines>();

                            nodeLines[nodeLinesString] = nodeLine;

                            nodeLines[nodeLinesString].init(node.getNodeIndex(), nextTwoWayIndexs[i]);
                        }
                        // Strokes are only filled on a line that has none yet, using how often the
                        // neighbour repeats in this list. Example: node 2 with two-way list [5,5]
                        // adds two strokes for the first 5 and nothing for the second.
                        if (nodeLines[nodeLinesString].getLineCount() == 0)
                        {
                            int duplicateCount = nextTwoWayIndexs.FindAll(n => n == nextTwoWayIndexs[i]).Count;
                            for (int k = 0; k < duplicateCount; k++)
                            {
                                nodeLines[nodeLinesString].addLine();
                            }
                        }
                    }
                }

                var nextOneWayIndexs = node.getNextIndexsOneWay();
                if (nextOneWayIndexs != null)
                {
                    for (int i = 0; i < nextOneWayIndexs.Count; i++)
                    {
                        string nodeLinesString = OneStrokeNodeLines.getNodeLinesString(node.getNodeIndex(), nextOneWayIndexs[i]);

                        if (nodeLines.ContainsKey(nodeLinesString) == false)
                        {
                            var newNodeLine = Instantiate(nodeLinesPrefab, nodeLinesPanel.transform) as GameObject;
                            var nodeLine = newNodeLine.GetComponent<OneStrokeGeneratorLines>();

                            nodeLines[nodeLinesString] = nodeLine;

                            nodeLines[nodeLinesString].init(node.getNodeIndex(), nextOneWayIndexs[i]);
                        }

                        if (nodeLines[nodeLinesString].getLineCount() == 0)
                        {
                            int duplicateCount = nextOneWayIndexs.FindAll(n => n == nextOneWayIndexs[i]).Count;
                            for (int k = 0; k < duplicateCount; k++)
                            {
                                nodeLines[nodeLinesString].addLine();
                            }
                        }
                    }
                }
            }

            // From here gotoIndex, unDo and save work on these same collection objects.
            steps = stepsInfo;
            nodes = nodesInfo;
        }
    }

    /// <summary>
    /// Writes the edited chapter. It refuses an empty path, drops graph nodes with no links in or
    /// out, moves one-way links around triggers back to their designed direction using
    /// oriDirectionNodeIndexs, sorts the chapter's levels and saves through OneStrokeLevelManager.
    /// Afterwards undo is hidden and the level is locked as saved data. Any exception on the way
    /// only shows a failure toast.
    /// </summary>
    public void save()
    {
        try
        {
            if (steps.Count == 0)
            {
                showToast("保存失败，你还没有设计完该关卡，无法保存");
                return;
            }

            // 生成数据
            List<int> arrowInvalidNodeIndexs = new List<int>();

            // 修改节点数据
            if (nodes != null)
            {
                // Indices are collected and removed after the loop because a Dictionary cannot
                // change while it is enumerated.
                foreach (var item in nodes)
                {
                    var node = item.Value;

                    // 节点都不存在
                    if (node == null)
                    {
                        if (arrowInvalidNodeIndexs.Contains(item.Key) == false)
                        {
                            arrowInvalidNodeIndexs.Add(item.Key);
                        }
                        continue;
                    }

                    // 没有连接
                    if (node.getWormHoleIndex() == -1)
                    {
                        // A plain node is dropped when it has no outgoing one-way or two-way link
                        // and no other node has a link leading to it.
                        if (node.getNextIndexsOneWay() == null || node.getNextIndexsOneWay().Count == 0)
                        {
                            if (node.getNextIndexsTwoWay() == null || node.getNextIndexsTwoWay().Count == 0)
                            {
                                if (otherNodeCanGoToNode(node) == false)
                                {
                                    if (arrowInvalidNodeIndexs.Contains(item.Key) == false)
                                    {
                                        arrowInvalidNodeIndexs.Add(item.Key);
                                    }
                                }
                            }
                        }
                    }
                    int wormholeA = node.getWormHoleIndex();

                    // 传送门
                    if (wormholeA != -1)
                    {
                        // 双向关系
                        if (node.getNextIndexsOneWay() == null || node.getNextIndexsOneWay().Count == 0)
                        {
                            if (node.getNextIndexsTwoWay() == null || node.getNextIndexsTwoWay().Count == 0)
                            {
                                // A wormhole end is dropped together with its partner only when
                                // neither end has outgoing links and neither can be reached from
                                // another node; both indices are added at once.
                                var nodeB = nodes[wormholeA];
                                if (nodeB == null || (nodeB.getNextIndexsOneWay() == null || nodeB.getNextIndexsOneWay().Count == 0)
                                    && (nodeB.getNextIndexsTwoWay() == null || nodeB.getNextIndexsTwoWay().Count == 0))
                                {
                                    if (otherNodeCanGoToNode(node) == false && otherNodeCanGoToNode(nodeB) == false)
                                    {
                                        if (arrowInvalidNodeIndexs.Contains(item.Key) == false)
                                        {
                                            arrowInvalidNodeIndexs.Add(item.Key);
                                            arrowInvalidNodeIndexs.Add(wormholeA);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // 剔除不存在节点的单行道方向和没有双向关系的传送门
            for (int i = 0; i < arrowInvalidNodeIndexs.Count; i++)
            {
                // Dictionary.Remove on an absent key does nothing, so an index listed twice is
                // harmless.
                nodes.Remove(arrowInvalidNodeIndexs[i]);
            }

            // 修改箭头方向
            foreach (var item in nodes)
            {
                var node = item.Value;

                // For each trigger, every designed arrow touching it is compared with the one-way
                // links in the graph.
                if (node.isTriggerToChangeDirection())
                {
                    // First pass: designed arrows with the trigger as tail. If the trigger has no
                    // one-way link to the other node but that node has one to the trigger, all
                    // those links are moved back onto the trigger. Example: designed [4,7] with 4
                    // the trigger and node 7 holding 4 twice: RemoveAll returns 2 and node 4 gains
                    // 7 twice.
                    for (int i = 0; i < oriDirectionNodeIndexs.Count - 1; i += 2)
                    {
                        if (oriDirectionNodeIndexs[i] == node.getNodeIndex())
                        {
                            // 空节点和有连接点的节点
                            var node1 = node;
                            // Nodes pruned above are skipped.
                            if (nodes.ContainsKey(oriDirectionNodeIndexs[i + 1]) == false)
                            {
                                continue;
                            }
                            var node2 = nodes[oriDirectionNodeIndexs[i + 1]];

                            if (node1.toIndexOneWayLineCount(node2.getNodeIndex()) <= 0 && node2.toIndexOneWayLineCount(node1.getNodeIndex()) > 0)
                            {
                                if (node1.getNextIndexsOneWay() == null)
                                {
                                    node1.setNextIndexsOneWay(new List<int>());
                                }
                                // 清除节点2中的单行道节点1
                                var count = node2.getNextIndexsOneWay().RemoveAll(n => n == node1.getNodeIndex());

                                // 往节点1添加恢复节点2的单行道关系
                                for (int j = 0; j < count; j++)
                                {
                                    node1.getNextIndexsOneWay().Add(node2.getNodeIndex());
                                }
                            }
                        }
                    }

                    // Second pass: designed arrows with the trigger as head; the odd index holds
                    // the head and i − 1 the tail, and links are moved back onto that tail in the
                    // same way.
                    for (int i = 1; i <= oriDirectionNodeIndexs.Count - 1; i += 2)
                    {
                        if (oriDirectionNodeIndexs[i] == node.getNodeIndex())
                        {
                            // 空节点和有连接点的节点
                            if (nodes.ContainsKey(oriDirectionNodeIndexs[i - 1]) == false)
                            {
                                continue;
                            }
                            var node1 = nodes[oriDirectionNodeIndexs[i - 1]];
                            var node2 = node;

                            if (node1.toIndexOneWayLineCount(node2.getNodeIndex()) <= 0 && node2.toIndexOneWayLineCount(node1.getNodeIndex()) > 0)
                            {
                                if (node1.getNextIndexsOneWay() == null)
                                {
                                    node1.setNextIndexsOneWay(new List<int>());
                                }
                                // 清除节点2中的单行道节点1
                                var count = node2.getNextIndexsOneWay().RemoveAll(n => n == node1.getNodeIndex());

                                // 往节点1添加恢复节点2的单行道关系
                                for (int j = 0; j < count; j++)
                                {
                                    node1.getNextIndexsOneWay().Add(node2.getNodeIndex());
                                }
                            }
                        }
                    }
                }
            }

            // 如果当前关卡是第N个，那么要确保清除掉设置后面的第N+1关的时候不会出错
            List<OneStrokeLevelData> currentLevelDatas = chapterData.getLevels();
            // Sorts the chapter's levels in place by ascending level index before writing.
            currentLevelDatas.Sort((x, y) => x.getLevelIndex().CompareTo(y.getLevelIndex()));

            OneStrokeLevelManager.saveChapterDataToGenerator(chapterData);

            showToast("保存成功 第" + chapterData.getChapterIndex() + "章节" + "第" + levelData.getLevelIndex() + "关");

            disableUndoButton();
            // Marks the level as saved data, so further moves are refused until clear.
            isOriData = true;
        }
        catch (Exception)
        {
            showToast("保存失败");
        }
    }

    /// <summary>
    /// True when any node other than the given one, compared by node index, reports through
    /// canGoToIndex that it can reach it. save uses this to keep nodes that have no outgoing links
    /// but are still reached.
    /// </summary>
    private bool otherNodeCanGoToNode(OneStrokeNode node)
    {
        bool canGoTo = false;
        // 判断其他点是否有能按箭头方向抵达此点的
        foreach (var item in nodes)
        {
            var otherNode = item.Value;
            if (otherNode.getNodeIndex() == node.getNodeIndex())
            {
                continue;
            }

            if (otherNode.canGoToIndex(node.getNodeIndex()))
            {
                canGoTo = true;
                break;
            }
        }
        return canGoTo;
    }

    /// <summary>
    /// Wipes the current level's design and path while keeping the loaded chapter and level: init
    /// nulls both, so they are held and restored. The level gets empty nodes and steps and editing
    /// is enabled again. levelData must already be set by load. Nothing is written until save.
    /// </summary>
    public void clear()
    {
        var oriChapterData = chapterData;
        var oriLevelData = levelData;

        init();

        chapterData = oriChapterData;
        levelData = oriLevelData;

        levelData.setNodes(new Dictionary<int, OneStrokeNode>());
        levelData.setSteps(new List<int>());

        // With empty collections this draws nothing and points steps and nodes at what the level
        // now returns.
        initAccordingNodes(levelData.getSteps(), levelData.getNodes());

        enableInitButtons();
        enableUndoButton();

        isOriData = false;

        showToast("数据清除成功，可以开始重新设计这个关卡");

        level.text = "第 " + chapterData.getChapterIndex() + " 章节第 " + levelData.getLevelIndex() + " 关";
    }

    /// <summary>
    /// Shows a message and clears it three seconds later. Invoke finds cancelToast by name, so that
    /// method must keep its name.
    /// </summary>
    public void showToast(string msg)
    {
        toast.text = msg;
        Invoke("cancelToast", 3);
    }

    public void cancelToast()
    {
        toast.text = string.Empty;
    }

    /// <summary>
    /// The setup buttons are shown together for a new or cleared level and when undo removes the
    /// only step, and hidden once the first step is recorded or a saved level is shown.
    /// </summary>
    private void enableInitButtons()
    {
        triggerButton.SetActive(true);
        wormHoleButton.SetActive(true);
        directionButton.SetActive(true);
    }

    private void disableInitButtons()
    {
        triggerButton.SetActive(false);
        wormHoleButton.SetActive(false);
        directionButton.SetActive(false);
    }

    /// <summary>
    /// The undo button is shown for a new or cleared level and hidden after save or when saved data
    /// is loaded.
    /// </summary>
    private void enableUndoButton()
    {
        undoButton.SetActive(true);
    }

    private void disableUndoButton()
    {
        undoButton.SetActive(false);
    }

    /// <summary>
    /// Test handler for FlyPanelController.showFlyAnim. The three playLevel handlers differ only in
    /// the fourth argument, 50, 200 or 1500, and each callback logs a marker line.
    /// </summary>
    public void playLevel1()
    {
        FlyPanelController.showFlyAnim(Vector3.zero, Vector3.zero, new Vector3(5, 8, 0), 50, delegate (FlyPanelController.CoinType coinType, float animTime)
        {
            LogUtil.Log("============first reach");
        });
    }

    public void playLevel2()
    {
        FlyPanelController.showFlyAnim(Vector3.zero, Vector3.zero, new Vector3(5, 8, 0), 200, delegate (FlyPanelController.CoinType coinType, float animTime)
        {
            LogUtil.Log("============first reach");
        });
    }
    public void playLevel3()
    {
        FlyPanelController.showFlyAnim(Vector3.zero, Vector3.zero, new Vector3(5, 8, 0), 1500, delegate (FlyPanelController.CoinType coinType, float animTime)
        {
            LogUtil.Log("============first reach");
        });
    }

    /// <summary>
    /// Test handler for the single-sprite animation using oneSpriteAnim; the two callbacks log
    /// separate marker lines.
    /// </summary>
    public void playOneImage()
    {
        FlyPanelController.showOneSpriteJumpAndFadeOutAnim(oneSpriteAnim, Vector3.zero, Vector3.zero,
            delegate ()
        {
            LogUtil.Log("============first reach");

        }
        , delegate ()
        {
            LogUtil.Log("============last reach");

        });
    }

}
