/*
 * Models a square board as a graph of numbered cells and solves it: given pairs of endpoints, it
 * finds one path per pair so that the paths together use every cell. buildRect creates the cells
 * and their neighbor lists, setTarget links each endpoint to its partner, and getAnswer runs a
 * backtracking depth-first search that grows one path at a time. That search is steered by
 * getNextVertex's distance heuristic and pruned by isValid's checks on the cells still free. The
 * search state is kept on the vertices themselves (reachable, pathChildReached, regionVisited,
 * AHead), and reset clears it between uses. toString and fromString store a board as its size plus
 * the solved paths; ASearch is a separate greedy walk that links predecessors through AHead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 棋盘相关逻辑，生成，序列化反序列化，求解，寻路
/// </summary>
public class Graph
{
    //棋盘类型
    private int type = 0;
    //顶点列表
    public List<Vertex> vertexList = new List<Vertex>();
    //求解方案列表
    public List<Path> answer = new List<Path>();

    /// <summary>
    /// Holds both members of every pair, in colorPair order; rebuilt by setTarget and scanned by
    /// selectTarget.
    /// </summary>
    private List<Vertex> targets = new List<Vertex>();

    /// <summary>
    /// 顶点定义
    /// </summary>
    public class Vertex : IEquatable<Vertex>, IComparable<Vertex>
    {
        /// <summary>
        /// The cell number as text (row*N+column from buildRect); equality, hashing, CompareTo and
        /// getVertexByName all use it.
        /// </summary>
        public string name;//顶点名字
        /// <summary>
        /// Holds (row, column) as set by buildRect; getHCost reads it for grid distances.
        /// </summary>
        public Vector2 location;//顶点坐标
        /// <summary>
        /// False while the cell lies on a path being built or already finished; the search and
        /// isValid only treat reachable cells as open.
        /// </summary>
        public bool reachable = true;//顶点可用标志位，在路径中为false，否则为true
        /// <summary>
        /// Non-null marks an endpoint and points at its partner; free cells have null.
        /// getNextVertex sets it briefly on a free cell while testing a step.
        /// </summary>
        public Vertex target;
        public List<Vertex> edge = new List<Vertex>();//顶点邻接表
        /// <summary>
        /// Holds neighbors already tried from this vertex on its current visit, whether accepted or
        /// rejected, and getNextVertex skips them; the list is cleared when the vertex is popped as
        /// a dead end, or by reset.
        /// </summary>
        public List<Vertex> pathChildReached = new List<Vertex>();//路径中顶点对应子路径已经遍历到的不可达邻居
        /// <summary>
        /// Marked by isValid's flood fill; isValid clears it for each vertex it checks before
        /// filling.
        /// </summary>
        public bool regionVisited; //区域联通性分析已经访问到该顶点
        private Vertex _head;//双链表头节点
        private Vertex _next;//双链表尾节点
        /// <summary>
        /// Points at the predecessor in ASearch; clearAHeadStatus clears it after every search.
        /// </summary>
        public Vertex AHead;//寻路中使用，指向前驱

        public Vertex(string name)
        {
            this.name = name;
        }

        public void setTarget(Vertex target)
        {
            this.target = target;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            Vertex personObj = obj as Vertex;

            if (personObj == null)
                return false;
            // Two distinct Vertex objects with the same name compare equal here, although the
            // search in getAnswer compares vertices with ==, which on this class is reference
            // equality.
            return personObj.name == this.name;
        }

        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        public bool Equals(Vertex other)
        {
            if (other == null)
                return false;
            return name.Equals(other.name);
        }


        public int CompareTo(Vertex other)
        {
            // Compares names as numbers, so "9" sorts before "10"; a name that is not a number
            // makes int.Parse throw.
            return int.Parse(this.name).CompareTo(int.Parse(other.name));
        }


        /// <summary>
        /// 双链表结构，当前节点的头节点设置，设置后项目节点不可达
        /// </summary>
        public Vertex head
        {
            // Setting a head links both ways (the head's next becomes this) and marks both
            // vertices unreachable; assigning null still marks this vertex unreachable.
            get { return _head; }
            set
            {
                _head = value;
                reachable = false;
                if (_head != null)
                {
                    _head._next = this;
                    _head.reachable = false;
                }
            }
        }

        /// <summary>
        /// 尾部节点
        /// </summary>
        public Vertex next
        {
            get { return _next; }
            // The mirror of head: it links the new next back to this vertex and marks both
            // unreachable.
            set
            {
                _next = value;
                reachable = false;
                if (_next != null)
                { 
                    _next._head = this;
                    _next.reachable = false;
                }
            }
        }

        /// <summary>
        /// 弹出当前节点的尾部节点
        /// </summary>
        /// <returns></returns>
        public Vertex popNext()
        {
            // Detaches and frees the next vertex, which may be null; this vertex becomes reachable
            // again only if it has no head, that is, when it is the first vertex of its chain.
            var nextVertex = this._next;
            _next = null;
            if (nextVertex != null)
            {
                nextVertex._head = null;
                nextVertex.reachable = true;
            }
            if (_head == null)
            {
                reachable = true;
            }
            return nextVertex;
        }

        /// <summary>
        /// 获取一条子路径的起点
        /// </summary>
        /// <returns></returns>
        public Vertex getPathBegin()
        {
            // An endpoint with no head is its own start. Otherwise it walks back through the heads
            // to the first endpoint found and returns null if there is none; for example, in the
            // chain 5→6→7 with 5 an endpoint, calling this from 7 returns 5.
            if (_head == null && target != null)
            {
                return this;
            }
            var currentVertex = _head;
            while (currentVertex != null)
            {
                if (currentVertex.target != null)
                {
                    return currentVertex;
                }
                currentVertex = currentVertex._head;
            }
            return null;
        }

        /// <summary>
        /// 获取子路径的终点，返回当前顶点对应子路径的尾部
        /// </summary>
        /// <returns></returns>
        public Vertex getPathEnd()
        {
            // Follows the next links to the tail and returns this vertex when there is no next.
            Vertex resultVertex = this;
            while (resultVertex._next != null)
            {
                resultVertex = resultVertex._next;
            }
            return resultVertex;
        }

        /// <summary>
        /// 重置状态
        /// </summary>
        public void reset()
        {
            // Clears the search state only; name, location, edges and target stay, so the
            // endpoints survive a reset.
            this.reachable = true;
            this._head = null;
            this._next = null;
            AHead = null;
            pathChildReached.Clear();
            regionVisited = false;
        }
    }

    /// <summary>
    /// 子路径结构
    /// </summary>
    public class Path
    {
        /// <summary>
        /// Ordered from the starting endpoint to the current tip or to the partner.
        /// </summary>
        public List<Vertex> path = new List<Vertex>();


        public Path()
        {
        }

        /// <summary>
        /// 添加一个顶点
        /// </summary>
        /// <param name="vertex"></param>
        public void push(Vertex vertex)
        {
            path.Add(vertex);
        }

        /// <summary>
        /// 返回指定下标的顶点，默认返回最后一个顶点
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Vertex peek(int index = -1)
        {
            // Returns null on an empty path; -1 selects the last vertex, and any other index is
            // used directly (getAnswer uses 0 to recover the path's starting endpoint).
            if (isEmpty())
            {
                return null;
            }
            if (index == -1)
            {
                index = path.Count - 1;
            }
            return path[index];
        }

        /// <summary>
        /// 返回最后一个顶点并且移除出路径
        /// </summary>
        /// <returns></returns>
        public Vertex pop()
        {
            var result = peek();
            path.RemoveAt(path.Count - 1);
            return result;
        }

        public bool isEmpty()
        {
            return path.Count == 0;
        }
    }


    /// <summary>
    /// 启发式搜索代价函数
    /// </summary>
    /// <param name="vertex1"></param>
    /// <param name="vertex2"></param>
    /// <returns></returns>
    public delegate int HCost(Vertex vertex1, Vertex vertex2);

    /// <summary>
    /// 构建N*N棋盘
    /// </summary>
    /// <param name="vertexCountPerLine">每行顶点数量 N</param>
    /// <returns></returns>
    public static Graph buildRect(int vertexCountPerLine)
    {
        Graph graph = new Graph();
        graph.type = 0;//棋盘类型
        // First pass: all N² vertices are created, so every neighbor exists when the edges are
        // added. Name j*N+i at location (j,i); for example, with N=7, j=1 and i=3 give "10" at
        // (1,3).
        for (int j = 0; j < vertexCountPerLine; j++)
        {
            for (int i = 0; i < vertexCountPerLine; i++)
            {
                Vertex v = new Vertex(j * vertexCountPerLine + i + string.Empty);
                v.location = new Vector2(j, i);
                graph.vertexList.Add(v);
            }
        }
        // Neighbors are added in the order up, left, down, right, which decides ties in
        // getNextVertex. Corners get 2 edges, other border cells 3 and inner cells 4.
        for (int j = 0; j < vertexCountPerLine; j++)
        {
            for (int i = 0; i < vertexCountPerLine; i++)
            {
                var currentVertex = graph.getVertexByName(j * vertexCountPerLine + i + string.Empty);
                if (j > 0)
                {
                    var upVertex = graph.getVertexByName((j - 1) * vertexCountPerLine + i + string.Empty);
                    currentVertex.edge.Add(upVertex);
                }
                if (i > 0)
                {
                    var leftVertex = graph.getVertexByName(j * vertexCountPerLine + i - 1 + string.Empty);
                    currentVertex.edge.Add(leftVertex);
                }

                if (j < vertexCountPerLine - 1)
                {
                    var downVertex = graph.getVertexByName((j + 1) * vertexCountPerLine + i + string.Empty);
                    currentVertex.edge.Add(downVertex);
                }
                if (i < vertexCountPerLine - 1)
                {
                    var rightVertex = graph.getVertexByName(j * vertexCountPerLine + i + 1 + string.Empty);
                    currentVertex.edge.Add(rightVertex);
                }
            }
        }
        return graph;
    }

    /// <summary>
    /// 序列化棋盘，保存到文件中
    /// </summary>
    /// <param name="file"></param>
    public void save(string file=null)
    {
        // The writer opens in append mode, so each call adds one line; a null file name falls back
        // to the Resources path, and ASCII is enough because only digits and separators are
        // written.
        TextWriter tw = new StreamWriter(file==null?"Assets/Resources/level.txt":file, true, Encoding.ASCII);
        tw.Write(toString(this) + "\n");
        tw.Flush();
        tw.Close();
    }

    /// <summary>
    /// 序列化棋盘
    /// </summary>
    /// <param name="graph"></param>
    /// <returns></returns>
    public static string toString(Graph graph)
    {
        string graphStr = string.Empty;
        if (graph.type == 0)
        {
            // The header is "type|N", with N recovered from the vertex count; 49 vertices give 7.
            // Only type 0 writes a header.
            graphStr += graph.type + "|" + (int)Math.Sqrt(graph.vertexList.Count);
        }
        // After the comma, paths are separated by | and the names within a path by &; for example,
        // a 3×3 board solved by its rows gives "0|3,0&1&2|3&4&5|6&7&8". An empty answer gives just
        // "0|7,".
        graphStr += ",";
        for (int i = 0; i < graph.answer.Count; i++)
        {
            for (int j = 0; j < graph.answer[i].path.Count; j++)
            {
                graphStr += graph.answer[i].path[j].name;
                if (j != graph.answer[i].path.Count - 1)
                {
                    graphStr += "&";
                }
            }
            if (i != graph.answer.Count - 1)
            {
                graphStr += "|";
            }
        }
        return graphStr;
    }

    /// <summary>
    /// 反序列化棋盘
    /// </summary>
    /// <param name="graphString"></param>
    /// <returns></returns>
    public static Graph fromString(string graphString)
    {
        string[] graphSlice = graphString.Split(',');
        Graph graph = null;
        // Reads the type from the header and rebuilds the board from the size that follows it.
        int type = int.Parse(graphSlice[0].Split('|')[0]);
        if (type == 0)
        {
            graph = buildRect(int.Parse(graphSlice[0].Split('|')[1]));
        }
        string[] pathSlice = graphSlice[1].Split('|');
        foreach (var path in pathSlice)
        {
            Path currentPath = new Path();
            string[] vertexNameSlice = path.Split('&');
            Vertex targetV1 = null;
            Vertex targetV2 = null;
            for (int i = 0; i < vertexNameSlice.Length; i++)
            {
                var v = graph.getVertexByName(vertexNameSlice[i]);
                currentPath.path.Add(v);
                if (i == 0)
                {
                    targetV1 = v;
                }
                if (i == vertexNameSlice.Length - 1)
                {
                    targetV2 = v;
                }
            }
            // The first and last names of each path become mutual targets, which restores the
            // endpoints; the inner cells stay free. The paths also go back into answer, so
            // toString reproduces the same line.
            targetV1.target = targetV2;
            targetV2.target = targetV1;
            graph.answer.Add(currentPath);
        }
        return graph;
    }

    /// <summary>
    /// 根据顶点名称获取顶点对象
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public Vertex getVertexByName(string name)
    {
        // Linear scan of vertexList; returns null when no vertex has the name.
        foreach (var currentVertex in vertexList)
        {
            if (currentVertex.name == name)
            {
                return currentVertex;
            }
        }

        return null;
    }

    /// <summary>
    /// 给出一个颜色对，根据颜色对分布求解出一条构建出N*N矩阵的顶点路径
    /// </summary>
    /// <param name="colorPair"></param>
    /// <returns></returns>
    public List<Path> getAnswer(List<string> colorPair)
    {
        // setTarget clears the old state and applies the pairs, failing early if the board is
        // already infeasible before any path is drawn.
        if (!setTarget(colorPair))
        {
            LogUtil.LogError("target fail:");
            return null;
        }
        List<Path> answer = new List<Path>();
        Path path = new Path();
        // Starts from the most constrained endpoint, the one with the fewest usable neighbors.
        var currentVertex = selectTarget();//选取一个可达点出发
        if (currentVertex == null)
        {
            LogUtil.LogError("target fail 1:");
            return null;
        }
        // The start is blocked so the path cannot return to it; the path then grows from it toward
        // currentVertex.target.
        currentVertex.reachable = false;
        path.path.Add(currentVertex);
        // passVertex is the path's tip. lastReachVertex is the cell just removed by backtracking:
        // the next getNextVertex call excludes it and uses its distance as a floor.
        Vertex passVertex = null;
        Vertex lastReachVertex = null;
        Vertex nextVertex = null;
        int count = 0;
        while (!path.isEmpty())
        {
            count++;
            passVertex = path.peek();
            string s = passVertex.name;
            if (passVertex == currentVertex.target)//到达终点
            {
                //剪枝
                if (isValid() && path.path.Count != 2)
                {
                    // The finished path is kept only if the remaining free cells still pass
                    // isValid and the path is not just two adjacent endpoints (Count 2); otherwise
                    // the else branch removes the target and searches on from the tip.
                    answer.Add(path);
                    path = new Path();
                    // Picks the next most constrained endpoint; it is null once every endpoint
                    // lies on a finished path.
                    currentVertex = selectTarget();
                    if (currentVertex == null)
                    {
                        // Success needs every cell covered; on a 7×7 board the finished paths must
                        // total 49 vertices.
                        if (isSuccess(answer))
                        {
                            this.answer = answer;
                            LogUtil.LogError("success");
                            return answer;
                        }
                        else
                        {
                            // The pairs are joined but cells remain free, so the last finished
                            // path is reopened: its target is removed and freed, and currentVertex
                            // goes back to that path's start so the target test uses its pair
                            // again.
                            path = answer[answer.Count - 1];
                            answer.RemoveAt(answer.Count - 1);
                            lastReachVertex = path.pop();
                            lastReachVertex.reachable = true;
                            currentVertex = path.peek(0);
                        }
                    }
                    else
                    {
                        //若有其他未完成子路径对应顶点，选择该顶点进行搜索
                        currentVertex.reachable = false;
                        path.push(currentVertex);
                        continue;
                    }
                }
                else
                {
                    // Removing the target makes it lastReachVertex, so the next step from the tip
                    // has to try another neighbor.
                    lastReachVertex = path.pop();
                    lastReachVertex.reachable = true;
                    continue;
                }
            }
            else
            {
                //继续搜索下一个顶点
                nextVertex = getNextVertex(passVertex, currentVertex.target,
                    lastReachVertex);
                // nextVertex is null when every neighbor is blocked, already tried from this tip,
                // belongs to another pair, lies closer than the floor, or was rejected by isValid.
                if (nextVertex != null)
                {
                    path.push(nextVertex);
                    nextVertex.reachable = false;
                    // Recorded so that, if the search later backtracks to passVertex, this
                    // neighbor is not chosen again.
                    passVertex.pathChildReached.Add(nextVertex);
                    // A forward step removes the distance floor.
                    lastReachVertex = null;
                }
                else
                {
                    // Dead end: the tip is removed and freed, and its tried list is cleared so a
                    // later visit to it starts fresh.
                    lastReachVertex = path.pop();
                    lastReachVertex.reachable = true;
                    passVertex.pathChildReached.Clear();
                    // When the removed tip was the path's own start, the path is empty, so the
                    // previous finished path is reopened. With no finished paths left, the loop
                    // ends and null is returned.
                    if (path.isEmpty() && answer.Count != 0)
                    {
                        path = answer[answer.Count - 1];
                        answer.RemoveAt(answer.Count - 1);
                        lastReachVertex = path.pop();
                        lastReachVertex.reachable = true;
                        currentVertex = path.peek(0);
                    }
                }
            }
        }
        LogUtil.LogError("logic fail");
        return null;
    }

    /// <summary>
    /// 路径相关的搜索启发式函数，根据target和lastReachVertex来确定搜索的方向
    /// </summary>
    /// <param name="current"></param>
    /// <param name="target"></param>
    /// <param name="lastReachVertex"></param>
    /// <returns></returns>
    private Vertex getNextVertex(Vertex current, Vertex target, Vertex lastReachVertex)
    {
        // A vertex without neighbors cannot advance.
        if (current.edge.Count == 0)
        {
            return null;
        }
        // With no floor the value is -1. Otherwise only candidates at least as far from the target
        // as the abandoned cell qualify; if the abandoned cell was 3 steps away, a candidate 2
        // steps away is skipped.
        int lastReachHcost = -1;
        if (lastReachVertex != null)
        {
            lastReachHcost = getHCost(target, lastReachVertex);
        }
        // This starting value is larger than any grid distance, so the first qualifying candidate
        // always replaces it.
        int minHcost = 10000;
        int hCost = 0;
        Vertex result = null;
        foreach (var vertex in current.edge)
        {
            // A candidate must be open, must not be the abandoned cell and must not have been
            // tried from this vertex.
            if (vertex != lastReachVertex && vertex.reachable)
            {
                if (current.pathChildReached.Contains(vertex))
                {
                    continue;
                }
                // Endpoints of other pairs never qualify; only free cells and this path's own
                // target do.
                if (vertex.target == null || vertex == target)
                {
                    hCost = getHCost(target, vertex);
                    // The strict < keeps the first candidate of equal cost in edge order (up,
                    // left, down, right).
                    if (hCost >= lastReachHcost && hCost < minHcost)
                    {
                        result = vertex;
                        minHcost = hCost;
                    }
                }
            }
        }

        if (result != null)
        {
            // The trial step: the free candidate briefly acts as an endpoint aimed at the target,
            // while still reachable, and the board is checked through isValid(result); its target
            // is restored to null afterwards.
            if (result.target == null)
            {
                result.target = target;
                var isValid = this.isValid(result);
                result.target = null;

                if (!isValid)
                {
                    // A rejected candidate is marked as tried and the choice is repeated. Each
                    // round excludes one more neighbor, so the recursion goes no deeper than the
                    // edge count, at most 4 on a square board.
                    current.pathChildReached.Add(result);
                    return getNextVertex(current, target, lastReachVertex);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 根据颜色对设置顶点target，并检测棋盘是否有效
    /// </summary>
    /// <param name="colorPair"></param>
    /// <returns></returns>
    private bool setTarget(List<string> colorPair)
    {
        // targets is rebuilt from scratch for each call.
        targets.Clear();
        //初始化
        for (int i = 0; i < vertexList.Count; i++)
        {
            // Resets every vertex's endpoint link, reachable flag and visit flag; pathChildReached
            // and AHead are left to reset.
            vertexList[i].target = null;
            vertexList[i].reachable = true;
            vertexList[i].regionVisited = false;
        }

        //根据颜色对设置顶点target 
        for (int i = 0; i < colorPair.Count; i += 2)
        {
            // Consecutive names form a pair, and both vertices point at each other.
            Vertex v1 = getVertexByName(colorPair[i]);
            Vertex v2 = getVertexByName(colorPair[i + 1]);
            v1.target = v2;
            v2.target = v1;
            targets.Add(v1);
            targets.Add(v2);
        }
        // The board is checked once before any path exists, so layouts that cannot be solved are
        // rejected before searching.
        return isValid();
    }

    /// <summary>
    /// 选择一个可以作为搜索起点的顶点，返回可达邻居最少的一个顶点，用于剪枝
    /// </summary>
    /// <returns></returns>
    private Vertex selectTarget()
    {
        Vertex currentTarget = null;
        // The starting value of 100 is above any neighbor count on this board (at most 4). Ties
        // keep the earliest endpoint in targets, and the method returns null when no endpoint is
        // still reachable.
        int minCount = 100;
        int count = 0;
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i].reachable)
            {
                // Counts free open neighbors plus the partner when it is adjacent.
                count = getReachableVertex(targets[i], targets[i].target).Count;
                if (count < minCount)
                {
                    minCount = count;
                    currentTarget = targets[i];
                }
            }
        }
        return currentTarget;
    }

    /// <summary>
    /// 获取可达点，路径不可达
    /// </summary>
    /// <param name="vertex"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    private List<Vertex> getReachableVertex(Vertex vertex, Vertex target = null)
    {
        List<Vertex> result = new List<Vertex>();
        foreach (var v in vertex.edge)
        {
            if (v.reachable)
            {
                // Without a target, every open neighbor counts, including other endpoints; with
                // one, only free cells and that target count.
                if (target == null)
                {
                    result.Add(v);
                }
                else if (v.target == null || v == target)
                {
                    result.Add(v);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 判断棋盘是否有效，判断条件
    /// 1.每个可达顶点至少要有两个可达邻居，或者有1个可达邻居（target除外）
    /// 2.假设顶点1->3 2->4 1-3 and 2-4 是一个可连通区域，若该区域中没有可已进行搜索分支（即该区域为独立的）且又不足以构成1-2的通路，则认为此棋盘无效
    /// </summary>
    /// <returns></returns>
    private bool isValid(Vertex vertexInPath=null)
    {
        //第一步检测顶点数
        foreach (var vertex in vertexList)
        {
            vertex.regionVisited = false;
            if (vertex.reachable)
            {
                // Step one: an open cell with no open neighbor fails the board. A free open cell
                // with exactly one open neighbor also fails, since a path must enter and leave it;
                // an endpoint needs only one.
                var re = getReachableVertex(vertex);
                if (re.Count == 0)
                {
                    return false;
                }
                else if (re.Count == 1)
                {
                    if (vertex.target == null)
                    {
                        return false;
                    }
                }
            }
        }

        // dirty holds endpoints whose partner has not yet bordered the same free region; valid
        // holds endpoints already seen beside their partner.
        List<Vertex> dirtyVertices = new List<Vertex>();//联通性非法顶点
        List<Vertex> validVertices = new List<Vertex>();//合法顶点，已经判断出可以构成通路的顶点
        while (true)
        {
            Vertex currentVertex = null;
            //选择未被访问的非颜色顶点
            foreach (var v in vertexList)
            {
                if (v.reachable && !v.regionVisited)
                {
                    if (v.target == null)
                    {
                        currentVertex = v;
                        break;
                    }
                }
            }
            if (currentVertex == null)
            {
                break;
            }

            //计算当前顶点所在可连通区域
            List<Vertex> errorTemp = new List<Vertex>();
            List<Vertex> validTemp = new List<Vertex>();
            validTemp.Add(currentVertex);//将当前顶点添加到区域
            currentVertex.regionVisited = true;
            Vertex region = null;
            // An iterative depth-first fill: validTemp works as a stack. Each step pushes one
            // unvisited free neighbor of the top cell or, if there is none, pops the top. Open
            // endpoints touching the region are collected in errorTemp.
            while (validTemp.Count != 0)
            {
                var v = validTemp[validTemp.Count - 1];
                bool foundNewVertex = false;
                foreach (var e in v.edge)
                {
                    if (e.reachable)
                    {
                        //判断相邻顶点是颜色顶点还是路经顶点
                        if (e.target == null)
                        {
                            //路径顶点，未访问则加入区域
                            if (!e.regionVisited)
                            {
                                e.regionVisited = true;
                                region = e;
                                foundNewVertex = true;
                                break;
                            }
                        }
                        else
                        {
                            //颜色顶点，记录到区域边界
                            if (!errorTemp.Contains(e))
                            {
                                errorTemp.Add(e);
                            }
                        }
                    }
                }
                if (!foundNewVertex)
                {
                    // region may still hold the cell found in an earlier step, so it is cleared
                    // when this step found nothing new.
                    region = null;
                }

                if (region != null)
                {
                    validTemp.Add(region);
                }
                else//当前顶点的邻居都已经遍历到了，回溯（深度优先）
                {
                    validTemp.RemoveAt(validTemp.Count - 1);
                }
            }
            //联通测试，判断当前顶点所在区域顶点列表是否包含成对颜色
            if (errorTemp.Count == 0)
            {
                //不联通不构成合法连通区域
                return false;
            }
            // A region that touches no endpoint has already failed, because no path could fill it.
            // Each bordering endpoint whose partner also borders the region marks the pair valid
            // and removes it from dirty; an endpoint whose partner is absent becomes dirty unless
            // an earlier region already validated it.
            for (int i = 0; i < errorTemp.Count; i++)
            {
                if (!errorTemp.Contains(errorTemp[i].target))
                {
                    //区域外全部是不可行顶点，需要筛除已在路径的顶点及其邻点
                    if (vertexInPath != null && (vertexInPath.target == errorTemp[i] || vertexInPath.edge.Contains(vertexInPath.target)))
                    {
                        // While a candidate is being tested, the pursued target's partner is the
                        // path's blocked start, which never appears on a border. Unmatched
                        // endpoints are therefore not marked dirty when that target is the one
                        // being checked, or when the candidate's own edges contain its temporary
                        // target.
                        continue;
                    }
                    if (!validVertices.Contains(errorTemp[i]))
                    {
                        dirtyVertices.Add(errorTemp[i]);
                    }
                }
                else
                {
                    if (dirtyVertices.Contains(errorTemp[i].target) || dirtyVertices.Contains(errorTemp[i]))
                    {
                        dirtyVertices.Remove(errorTemp[i]);
                        dirtyVertices.Remove(errorTemp[i].target);
                    }
                    validVertices.Add(errorTemp[i]);
                    validVertices.Add(errorTemp[i].target);
                }
            }
            // A dirty endpoint fails the board at once if it has no open, unvisited free neighbor,
            // since no region still to be filled could bring it together with its partner.
            foreach (var vertex in dirtyVertices)
            {
                bool isDirty = true;
                foreach (var v in vertex.edge)
                {
                    if (v.reachable && !v.regionVisited && v.target == null)
                    {
                        isDirty = false;
                        break;
                    }
                }
                if (isDirty)
                {
                    return false;
                }
            }
        }
        //检测是否存在独立区域
        if (dirtyVertices.Count != 0)
        {
            // Endpoints still dirty after every region has been filled have no region shared with
            // their partner.
            return false;
        }
        return true;
    }

    /// <summary>
    /// Each path includes both of its endpoints and no cell lies on two paths, so the sum equals
    /// the vertex count exactly when every cell is used; for example, 5 paths totalling 49 vertices
    /// on a 7×7 board.
    /// </summary>
    private bool isSuccess(List<Path> result)
    {
        int count = 0;
        foreach (var path in result)
        {
            count += path.path.Count;
        }
        if (count == vertexList.Count)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取顶点对启发式函数值
    /// </summary>
    /// <param name="vertex1"></param>
    /// <param name="vertex2"></param>
    /// <returns></returns>
    private int getHCost(Vertex vertex1, Vertex vertex2)
    {
        // Grid (Manhattan) distance; (1,3) to (4,0) gives 3+3 = 6.
        int x = Math.Abs((int)vertex1.location.x - (int)vertex2.location.x);
        int y = Math.Abs((int)vertex1.location.y - (int)vertex2.location.y);
        return x + y;
    }

    /// <summary>
    /// 顶点A*搜索函数
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="cost">启发式函数</param>
    /// <returns></returns>
    public List<Vertex> ASearch(Vertex start, Vertex end, HCost cost)
    {
        // opens is only used for membership, vertices in closed are never expanded again, and
        // stack records the walk so the search can back up.
        List<Vertex> opens = new List<Vertex>();//待搜索列表
        List<Vertex> closed = new List<Vertex>();//已经搜索的列表
        Stack<Vertex> stack = new Stack<Vertex>();
        opens.Add(start);
        Vertex currentVertex = start;
        Vertex targetVertex = null;
        while (currentVertex != null)
        {
            // The neighbors considered are open cells that are free or are the end vertex itself.
            List<Vertex> fixedReachableVertex = getReachableVertex(currentVertex, end);//获取无害点
            Vertex lowestVertex = null;
            int lowestVertexCost = 10000;
            foreach (var v in fixedReachableVertex)
            {
                if (!closed.Contains(v))
                {
                    if (!opens.Contains(v))
                    {
                        opens.Add(v);
                        // A vertex gets its predecessor when it is first discovered.
                        v.AHead = currentVertex;
                    }
                    int vertexCost = cost(end, v);
                    // Greedy step: the neighbor with the lowest cost toward end wins, and the
                    // first one wins a tie.
                    if (vertexCost < lowestVertexCost)
                    {
                        lowestVertexCost = vertexCost;
                        lowestVertex = v;
                    }
                }
            }

            closed.Add(currentVertex);
            opens.Remove(currentVertex);
            if (lowestVertex == null)
            {
                //回溯
                if (stack.Count == 0)
                {
                    //路径不可达
                    break;
                }
                // With no usable neighbor, the walk steps back to the vertex it came from.
                currentVertex = stack.Pop();
            }
            else
            {
                stack.Push(currentVertex);

                //更新当前顶点前驱
                if (lowestVertex.AHead != currentVertex)//防止出现环，避免栈溢出
                {
                    // The predecessor is moved to the current vertex when the current vertex's
                    // chain back to the start is shorter.
                    if (getAHeadCount(currentVertex) < getAHeadCount(lowestVertex.AHead))
                    {
                        lowestVertex.AHead = currentVertex;
                    }
                }

                currentVertex = lowestVertex;
                if (currentVertex == end)
                {
                    targetVertex = currentVertex;
                    break;
                }
            }
        }
        if (targetVertex != null)//找到路径
        {
            //回溯获取路径
            List<Vertex> resultPath = new List<Vertex>();
            // Walks back from end through AHead to the start, whose AHead is null, inserting at
            // the front so the list runs from start to end.
            while (targetVertex != null)
            {
                resultPath.Insert(0, targetVertex);
                targetVertex = targetVertex.AHead;
            }
            clearAHeadStatus();//清除路径搜索标志
            return resultPath;
        }
        else
        {
            // Predecessors are also cleared on failure, so the next search starts with none set.
            clearAHeadStatus();
            return null;
        }
    }

    private void clearAHeadStatus()
    {
        foreach (var vertex in vertexList)
        {
            vertex.AHead = null;
        }
    }

    /// <summary>
    /// 顶点的前驱顶点个数
    /// </summary>
    /// <param name="vertex"></param>
    /// <returns></returns>
    private int getAHeadCount(Vertex vertex)
    {
        // Counts the links back to the start: the start gives 0, and a vertex two steps out gives
        // 2.
        int result = 0;
        vertex = vertex.AHead;
        while (vertex != null)
        {
            result++;
            vertex = vertex.AHead;
        }
        return result;
    }

    /// <summary>
    /// Clears the search state on every vertex but keeps the targets and answer, and returns this
    /// so calls can be chained.
    /// </summary>
    public Graph reset()
    {
        foreach (var vertex in vertexList)
        {
            vertex.reset();
        }
        return this;
    }

}
