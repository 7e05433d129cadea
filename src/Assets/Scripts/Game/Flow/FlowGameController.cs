/*
 * Runs one Flow board: it builds a grid cell per graph vertex, turns pointer down, enter and up
 * events from those cells into colored paths drawn with one LineRenderer per path, and judges
 * completion. A drag starts in onVertexDown at an endpoint or a path cell, then grows or
 * backtracks in onVertexEnter through lastTouchVertex. onVertexUp commits the drag, snaps it to an
 * adjacent pair endpoint and checks the board. Crossing another path cuts it, and the cut piece is
 * kept in lineConflictVertexs until release so that backtracking can restore it. Hints and the
 * guide level replay answer paths through the same three handlers.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Hawk;

public class FlowGameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; FlowLevelManager and VertexUI reach the live board
    /// through it.
    /// </summary>
    public static FlowGameController Instance;
    public GridLayoutGroup UIGroup;
    public GameObject VertexUIPrefab;
    public GameObject LinePrefab;
    public GameObject hintPrefab;
    public GameObject TouchTip;
    public GameObject Hand;
    /// <summary>
    /// Pair colors are taken in vertexList order by initGraph, so the list needs at least one entry
    /// per endpoint pair; VertexUI also picks its flash colors from it.
    /// </summary>
    public List<Color> TargetColors;

    protected Graph LevelInfo;

    /// <summary>
    /// Color per endpoint name; both endpoints of a pair are stored, so the second one met reuses
    /// the first one's color.
    /// </summary>
    private Dictionary<string, Color> targetColorCache = new Dictionary<string, Color>();
    /// <summary>
    /// One LineRenderer per path, keyed by the name of the vertex the path begins at; a pair may
    /// hold a line under either endpoint name.
    /// </summary>
    private Dictionary<string, LineRenderer> lines = new Dictionary<string, LineRenderer>();
    /// <summary>
    /// For each path begin, the pieces the current drag has cut from that path, newest first; they
    /// are restored on backtrack or dropped on release.
    /// </summary>
    private Dictionary<Graph.Vertex, List<List<Graph.Vertex>>> lineConflictVertexs = new Dictionary<Graph.Vertex, List<List<Graph.Vertex>>>();
    private Dictionary<string, VertexUI> vertexToUI = new Dictionary<string, VertexUI>();
    /// <summary>
    /// True only after onVertexDown has accepted a press, and cleared on release; it gates drag
    /// handling and the touch tip.
    /// </summary>
    private bool downValid = false;

    private Vector3 temp;

    //当前操作的终点
    private VertexUI lastTouchVertex;
    //解决了拖拽到一半，就关闭app，再重新打开，发现局部成功的bug
    private bool currentOperFinish = false;

    //#是否是引导关
    private bool isGuide;
    //#引导公路径
    private List<Graph.Vertex> GuidePath;
    /// <summary>
    /// Whether the current press began on the first guide vertex; on the guide level, enter and up
    /// ignore input otherwise.
    /// </summary>
    private bool validGuideTouch = false;

    /// <summary>
    /// Set only while onHint replays a path, so that the connect and cancel sounds stay silent.
    /// </summary>
    private bool isHintClick;
    /// <summary>
    /// Every hint given on this level, in order, so onReset can replay them; reloadData clears it.
    /// </summary>
    private List<Graph.Path> hintPathCache = new List<Graph.Path>();

    /// <summary>
    /// Keeps the unfilled-cells tip to once per level load.
    /// </summary>
    private bool unfillTipShowed;
    /// <summary>
    /// Cells flashed by checkComplete, kept so stopUnfillShine can stop them.
    /// </summary>
    private List<VertexUI> unfillVertexUI = new List<VertexUI>();

    List<GameObject> hints = new List<GameObject>();

    private GuideHand guideHand;

    /// <summary>
    /// Connect sounds indexed by the filled-pair count, rising and then falling back.
    /// </summary>
    private eAudioId[] successSound;

    protected virtual void Awake()
    {
        Instance = this;

        successSound = new eAudioId[]
        {
            eAudioId.connect1,
            eAudioId.connect2,
            eAudioId.connect3,
            eAudioId.connect4,
            eAudioId.connect5,
            eAudioId.connect6,
            eAudioId.connect7,
            eAudioId.connect6,
            eAudioId.connect5,
            eAudioId.connect4,
            eAudioId.connect3,
            eAudioId.connect2
        };

        Hawk.Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Game_Hint, onHint);
        Hawk.Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Game_Reset, onReset);
        Hawk.Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Skip_NewbieGuide, onSkipGuide);
    }

    protected virtual void Start()
    {
        // isGuide is read before the board is built; initGraph runs before the guide coroutine
        // because the guide reads the cells' anchors.
        isGuide = LevelManager.isGuideLevel();
        LevelInfo = FlowLevelManager.getLevel(LevelManager.currentSection, LevelManager.currentLevel);
        initGraph();
        if (isGuide) {
            StartCoroutine(ShowLevelGuide());
        }
    }

    private void OnDestroy() {
        Instance = null;
        Hawk.Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Hint, onHint);
        Hawk.Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Reset, onReset);
        Hawk.Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Skip_NewbieGuide, onSkipGuide);
    }

    /// <summary>
    /// Moves the touch tip with the held pointer while an accepted press is in progress and the
    /// pointer is over the grid; z is set to 0 because ScreenToWorldPoint keeps the camera's z for
    /// a mouse position.
    /// </summary>
    private void Update() {
        if (Input.GetMouseButton(0) && isInputValid() && touchInFlow()) {
            temp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            temp.z = 0;
            TouchTip.gameObject.transform.position = temp;
        }
    }

    /// <summary>
    /// 进入节点
    /// </summary>
    public virtual void onVertexEnter(VertexUI vertexUI, bool isHint = false)
    {
        // Simulated hint moves skip the input gate. lastTouchVertex must already be set by
        // onVertexDown, since it is dereferenced below.
        if (!isHint && !isInputValid()) {
            return;
        }
        if (isGuide && !validGuideTouch) {
            return;
        }
        Graph.Vertex pathBegin = lastTouchVertex.vertex.getPathBegin();

        //当判定完成之后，拖拽只能往回滑，或者滑到结尾
        if (currentOperFinish) {
            // Only stepping back onto the vertex before the reached endpoint (its head) reopens
            // the path; clearPathUntilVertex then removes the endpoint.
            if (vertexUI.vertex == lastTouchVertex.vertex.head) {
                clearPathUntilVertex(vertexUI.vertex);
                currentOperFinish = false;
                lastTouchVertex = vertexUI;
            }
            return;
        }

        // Cells on a hinted path are locked.
        if (vertexUI.isHint) {
            return;
        }

        //如果节点是空白节点，拖拽只有两种情况
        if (vertexUI.vertex.reachable) {
            //拖拽到邻近的空白节点
            if (lastTouchVertex.vertex.edge.Contains(vertexUI.vertex)) {
                // An adjacent endpoint is taken only if it is the pair of this path's begin, which
                // finishes the path; endpoints of other colors block the drag.
                if (vertexUI.vertex.target != null) {
                    if (pathBegin.target == vertexUI.vertex) {
                        addVertexToOperPath(vertexUI);
                        currentOperFinish = true;
                        lastTouchVertex = vertexUI;
                    }
                } else {
                    addVertexToOperPath(vertexUI);
                    lastTouchVertex = vertexUI;
                }
            }
            //拖拽到不邻近的空白节点
            else if (vertexUI.vertex.target == null || vertexUI.vertex == pathBegin.target) {
                List<Graph.Vertex> path = LevelInfo.ASearch(lastTouchVertex.vertex, vertexUI.vertex, (vertex1, vertex2) => {
                    return Math.Abs((int)(vertexToUI[vertex1.name].transform.position.x) - (int)(vertexToUI[vertex2.name].transform.position.x))
                        + Math.Abs((int)(vertexToUI[vertex1.name].transform.position.y) - (int)(vertexToUI[vertex2.name].transform.position.y));
                });
                if (path != null) {
                    // path[0] is the current end, so adding starts at 1; lastTouchVertex follows
                    // each step, so every vertex is linked to the one before it.
                    for (int i = 1; i < path.Count; i++) {
                        addVertexToOperPath(vertexToUI[path[i].name]);
                        lastTouchVertex = vertexToUI[path[i].name];
                    }
                    if (lastTouchVertex.vertex == pathBegin.target) {
                        currentOperFinish = true;
                    }
                }
            }
        }
        //如果拖拽到了正在操作的路径中,回退到该节点
        else if (vertexUI.vertex.getPathBegin() == pathBegin) {
            // Backtracking within the current path also gives back any pieces of other paths that
            // the removed cells had cut.
            var removedInPath = clearPathUntilVertex(vertexUI.vertex);
            resetConflict(removedInPath);
            lastTouchVertex = vertexUI;
        }
        //非操作起点的冲突路径。如果闭合了一个环，阻塞的路径就要移动过来
        else if (vertexUI.vertex.target == null && lastTouchVertex.vertex.edge.Contains(vertexUI.vertex) && !isGuide) {
            // Crossing a middle cell of another color cuts that path at this cell, keeps the cut
            // piece for restoring, and adds the cell to the current path; this is not allowed on
            // the guide level.
            addPathVertexToConflict(vertexUI.vertex);
            addVertexToOperPath(vertexUI);
            lastTouchVertex = vertexUI;
        }
    }

    //#终点节点抬起事件，操作的起点改变了（从old->new），同时内部绑定起点关系也替换了。
    public virtual void onVertexUp(VertexUI downVertexUI)
    {       
        // Unity delivers pointer-up to the object that received pointer-down, so downVertexUI is
        // the cell where the drag began.
        if (isGuide && !validGuideTouch) {
            return;
        }
        downValid = false;
        TouchTip.SetActive(false);

        if (lastTouchVertex != null) {
            //操作起点
            var pathBegin = lastTouchVertex.vertex.getPathBegin();

            // Releasing next to the pair endpoint completes the path automatically; the
            // positionCount check keeps a bare press on an endpoint beside its pair from joining
            // them.
            var twinTarget = lastTouchVertex.vertex.edge.Find(x => x == pathBegin.target);
            if (twinTarget != null && getLineByVertex(lastTouchVertex.vertex).positionCount != 1) {
                var twinVertexUI = vertexToUI[twinTarget.name];
                addVertexToOperPath(twinVertexUI);
                if (!isHintClick) {
                    playSuccessSound();
                }
                checkComplete();
            } else if (lastTouchVertex.vertex.target != null) {
                if (lastTouchVertex.vertex.target.next != null || lastTouchVertex.vertex.target.target.next != null){
                    if (!isHintClick){
                        playSuccessSound();
                    }
                }
                checkComplete();
            }
            // Release makes the cuts permanent, and covers then show the committed path; a path
            // made only of its start point is discarded instead.
            clearConflict();
            setPathCoverVisibility(lastTouchVertex.vertex, true);
            if (getLineByVertex(lastTouchVertex.vertex).positionCount == 1) {
                setPathCoverVisibility(lastTouchVertex.vertex, false);
                clearTargetPath(pathBegin);
            }
        }
        lastTouchVertex = null;
        currentOperFinish = false;

        //新手关玩家点击后抬手，如果未完成引导闯关目标，继续重复显示新手引导路径
        if (!isComplete()) {
            // Walks the drawn chain from the pressed vertex along next. If it matches GuidePath
            // vertex for vertex, the guide moves on to the next undrawn answer path; otherwise the
            // attempt is wiped.
            if (isGuide) {
                bool startAgain = true;
                Graph.Vertex vertex = downVertexUI.vertex;
                foreach(var item in GuidePath) {
                    if (item != vertex) {
                        startAgain = false;
                        break;
                    }
                    vertex = vertex.next;
                }
                if (startAgain) {
                    guideHand.StopGuideAnim();
                    showRealGuide();
                } else {
                    stopUnfillShine();
                    setPathCoverVisibility(downVertexUI.vertex, false);
                    clearTargetPath(downVertexUI.vertex);
                }
            }
        } else {
            if (guideHand) {
                guideHand.StopGuideAnim();
            }
        }
    }

    public virtual void onVertexDown(VertexUI vertexUI, bool isHint = false)
    {
        //#防止多点触摸,捏脸什么的
        if (!isHint && Input.touchCount > 1) {
            return;
        }

        //#引导关，点击非起点时，直接返回
        if (isGuide) {
            // On the guide level, only the first vertex of the guide path may start a drag.
            if (GuidePath[0] != vertexUI.vertex) {
                validGuideTouch = false;
                return;
            } else {
                validGuideTouch = true;
            }
        }

        if (vertexUI.isHint) {
            return;
        }

        // A press counts only on an endpoint or on a cell already in a path; empty cells are
        // ignored.
        if (vertexUI.vertex.reachable == false || vertexUI.vertex.target != null) {
            downValid = true;
            TouchTip.SetActive(true);

            var Image = TouchTip.GetComponent<Image>();
            // The tip takes the cell's color but keeps its own alpha.
            Image.color = new Color(vertexUI.color.r, vertexUI.color.g, vertexUI.color.b, Image.color.a);

            //操作起点
            stopUnfillShine();
            // Covers of this path, and of the path reached from its begin's pair, are hidden while
            // the path is edited.
            setPathCoverVisibility(vertexUI.vertex, false);
            setPathCoverVisibility(vertexUI.vertex.getPathBegin().target, false);

            //down的是已经完成的色对的起点
            if (vertexUI.vertex.target != null) {
                if (vertexUI.vertex.target.next != null || vertexUI.vertex.target.target.next != null){
                    if (!isHintClick){
                        AudioManager.PlayOneShot(eAudioId.audio_Cancel_connection);
                    }
                }
                // Pressing an endpoint discards the pair's whole path and starts a new one here;
                // when lastTouchVertex is null, as after a release, the endpoint gets no head link
                // and becomes the line's first point.
                clearTargetPath(vertexUI.vertex);
                addVertexToOperPath(vertexUI);
                lastTouchVertex = vertexUI;
            }
            //down的是未完成的色对的终点
            else if (vertexUI.vertex.reachable == false) {
                // Pressing a middle cell cuts its path after that cell and resumes the drag from
                // there.
                clearPathUntilVertex(vertexUI.vertex);
                lastTouchVertex = vertexUI;
            }
        }
    }

    /// <summary>
    /// Picks the sound from the filled-pair count minus one, wrapped by the table length: 3 pairs
    /// give index 2 (connect3), and 13 pairs give 12, which wraps to 0 (connect1).
    /// </summary>
    private void playSuccessSound(){
        var filledColorPairCount = getFilledColorPairCount();
        if (filledColorPairCount > 0){
            filledColorPairCount -=1;
        }
        if (filledColorPairCount >= successSound.Length){
            filledColorPairCount = filledColorPairCount % successSound.Length;
        }
        AudioManager.PlayOneShot(successSound[filledColorPairCount]);
    }

    /// <summary>
    /// The hint is cached before the replay so onReset can apply it again; a null hint is cached
    /// too, and doPathHint skips it.
    /// </summary>
    public void onHint(HUIEvent ev) {
        isHintClick = true;
        Graph.Path hintPath = getHintPath();
        hintPathCache.Add(hintPath);
        doPathHint(hintPath);
        isHintClick = false;
    }

    /// <summary>
    /// Replays an answer path as a press on its first vertex, an enter on each later vertex and a
    /// release after the last, with isHint bypassing the touch checks.
    /// </summary>
    private void doPathHint(Graph.Path hintPath) {
        if (hintPath != null) {
            for (int i = 0; i < hintPath.path.Count; i++) {
                if (i == 0) {
                    onVertexDown(vertexToUI[hintPath.path[i].name], true);
                } else {
                    onVertexEnter(vertexToUI[hintPath.path[i].name], true);
                    if (i == hintPath.path.Count - 1) {
                        onVertexUp(vertexToUI[hintPath.path[0].name]);
                    }
                }
                // Each cell is locked only after its simulated event, because down and enter
                // ignore hint cells.
                vertexToUI[hintPath.path[i].name].isHint = true;

                // Endpoints of the hinted path get a marker.
                if (hintPath.path[i].target != null) {
                    instantiateHint(vertexToUI[hintPath.path[i].name].anchor.transform.position);
                }
            }
        }
    }

    private void instantiateHint(Vector3 pos) {
        GameObject hint = GameObject.Instantiate(hintPrefab, pos, Quaternion.identity);
        hints.Add(hint);
        // The marker scale shrinks with board size: 25 cells give sqrt(45/25) ≈ 1.34, and 81 cells
        // give about 0.75.
        float ScaleRatio = Mathf.Sqrt(45 / (float)LevelInfo.vertexList.Count);
        hint.transform.localScale = new Vector3(ScaleRatio, ScaleRatio, 1);
    }

    /// <summary>
    /// Starts another level in the current scene; it clears the per-level hint cache and tip flag,
    /// which initGraph leaves alone, and drops guide mode.
    /// </summary>
    public void reloadData() {
        unfillTipShowed = false;
        isGuide = false;
        hintPathCache.Clear();
        LevelInfo = FlowLevelManager.getLevel(LevelManager.currentSection, LevelManager.currentLevel);
        initGraph();
    }

    /// <summary>
    /// Clears all drawn paths and markers, then replays the cached hints so that hints already
    /// given survive a reset; guide mode ends.
    /// </summary>
    public void onReset(HUIEvent ev) {
        isGuide = false;
        LevelInfo.reset();
        foreach (var kv in vertexToUI) {
            kv.Value.reset();
        }
        foreach (var kv in lines) {
            GameObject.Destroy(kv.Value.gameObject);
        }
        foreach (var item in hints) {
            GameObject.Destroy(item);
        }
        lineConflictVertexs.Clear();
        lines.Clear();
        unfillVertexUI.Clear();
        hints.Clear();

        foreach (var hintPath in hintPathCache) {
            doPathHint(hintPath);
        }
    }

    public void onSkipGuide(HUIEvent ev) {
        isGuide = false;
        guideHand.StopGuideAnim();
    }

    /// <summary>
    /// Returns the first answer path that is drawn neither forward nor backward, or null if every
    /// one is drawn. The forward check looks for some path[i+1] that is not path[i].next, and the
    /// backward check for some path[k-1] that is not path[k].next. For an answer A-B-C drawn as
    /// C-B-A, the forward check fails at A→B, but the backward check finds every link, so that path
    /// is skipped.
    /// </summary>
    public Graph.Path getHintPath() {
        Graph.Path res = null;
        for (int j = 0; j < LevelInfo.answer.Count; j++) {
            Graph.Path path = LevelInfo.answer[j];
            Graph.Vertex head = path.path[0];
            for (int i = 0; i < path.path.Count - 1; i++) {
                if (path.path[i + 1] != path.path[i].next) {
                    res = path;
                    break;
                }
            }
            if (res != null) {
                bool finished = false;
                for (int k = path.path.Count - 1; k >= 1;k--) {
                    if (path.path[k-1]!= path.path[k].next) {
                        finished = true;
                        break;
                    }
                }
                if (!finished) {
                    res = null;
                }
            }
            if (res != null) {
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// Rebuilds the board from LevelInfo after destroying the previous cells, lines and markers.
    /// </summary>
    protected void initGraph() {

        //销毁上个关卡的节点
        foreach (var kv in vertexToUI) {
            Destroy(kv.Value.gameObject);
        }
        foreach (var kv in lines) {
            Destroy(kv.Value.gameObject);
        }
        foreach (var item in hints) {
            GameObject.Destroy(item);
        }
        lineConflictVertexs.Clear();
        lines.Clear();
        vertexToUI.Clear();

        targetColorCache.Clear();
        unfillVertexUI.Clear();
        hints.Clear();
        //#根据不同的宏格数，调整网格的大小
        float winWidth = (UIGroup.gameObject.transform as RectTransform).rect.width;
        float winHeight = (UIGroup.gameObject.transform as RectTransform).rect.height;

        // The grid is taken as square, so 25 vertices give 5 per row. With width 1000, padding 20
        // on each side and spacing 10, each cell is (1000-40-40)/5 = 184.
        int vertexCount = (int)Mathf.Sqrt(LevelInfo.vertexList.Count);
        float cellCize = (winWidth - UIGroup.padding.left - UIGroup.padding.right - (vertexCount - 1) * UIGroup.spacing.x) / vertexCount;
        UIGroup.cellSize = new Vector2(cellCize, cellCize);
        int index = 0;
        foreach (var vertex in LevelInfo.vertexList) {
            var instance = GameObject.Instantiate(VertexUIPrefab);
            instance.name = vertex.name + string.Empty;
            instance.transform.SetParent(UIGroup.transform);
            instance.transform.localScale = Vector3.one;

            VertexUI ui = instance.GetComponent<VertexUI>();
            ui.controller = this;
            ui.vertex = vertex;
            vertexToUI.Add(vertex.name, ui);

            // Pairs are colored in vertexList order: the first endpoint met takes the next
            // TargetColors entry and stores it under both names, and the second endpoint reuses
            // it.
            if (vertex.target != null) {
                Color color;
                if (!targetColorCache.ContainsKey(vertex.name)) {
                    color = TargetColors[index];
                    targetColorCache.Add(vertex.target.name, color);
                    targetColorCache.Add(vertex.name, color);
                    index++;
                } else {
                    color = targetColorCache[vertex.name];
                }
                ui.setColor(color);
            }

        }
    }

    /// <summary>
    /// A press must have been accepted, and only one finger may be down.
    /// </summary>
    private bool isInputValid() {
        return downValid && !(Input.touchCount > 1);
    }

    private bool touchInFlow() {
        if (RectTransformUtility.RectangleContainsScreenPoint(UIGroup.transform as RectTransform, Input.mousePosition, Camera.main)) {
            return true;
        }
        return false;
    }

    private void checkComplete() {
        if (isComplete()) {
            if (LevelManager.gameType == GameType.FLOW) LevelManager.levelComplete(); //生成器(UIContoller)的棋盘不结算
        }
        else if (isAllColorFilled()) {
            if (!unfillTipShowed) {
                unfillTipShowed = true;
                Timer.Register(0.5f, () =>
                {
                    FlowUnfillTipView.Show();
                });
            }
            foreach (var vertex in LevelInfo.vertexList) {
                if (vertex.reachable) {
                    var ui = vertexToUI[vertex.name];
                    ui.shine();
                    unfillVertexUI.Add(ui);
                }
            }
        }
        // Restarting the timer on each call keeps the flash going for 3 seconds after the latest
        // check.
        CancelInvoke("stopUnfillShine");
        Invoke("stopUnfillShine", 3);
    }

    private void stopUnfillShine()
    {
        foreach (var ui in unfillVertexUI)
        {
            ui.stopShine();
        }
    }

    /// <summary>
    /// The level is won when no vertex is reachable, meaning no blank cell is left.
    /// </summary>
    private bool isComplete() {
        foreach (var vertex in LevelInfo.vertexList) {
            if (vertex.reachable) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when no endpoint is still reachable.
    /// </summary>
    private bool isAllColorFilled() {
        foreach (var vertex in LevelInfo.vertexList) {
            //#有未连接的
            if (vertex.target != null && vertex.reachable) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Counts endpoints that are no longer reachable; both ends of a connected pair are counted,
    /// hence the halving: 6 such endpoints give 3.
    /// </summary>
    private int getFilledColorPairCount(){
        var filledColorPairCount = 0;
        foreach (var vertex in LevelInfo.vertexList) {
            if (vertex.target != null && vertex.reachable == false) {
                filledColorPairCount +=1;
            }
        }
        return filledColorPairCount / 2;
    }

    /// <param name="target">任意一个节点</param>
    private void clearTargetPath(Graph.Vertex target) {
        if (lines.ContainsKey(target.name)) {
            lines[target.name].positionCount = 0;
        }
        if (lines.ContainsKey(target.target.name)) {
            lines[target.target.name].positionCount = 0;
        }
        if (target.next != null) {
            for (var vertex = target.popNext(); vertex != null; vertex = vertex.popNext()) ;
        } else if (target.target.next != null) {
            clearTargetPath(target.target);
        }
    }

    /// <summary>
    /// Pops every vertex after normalVertex, trims as many points off the path's line and returns
    /// the removed vertices in order. It relies on the line holding one point per path vertex:
    /// clearing S-A-B-C until A removes B and C and leaves 2 points.
    /// </summary>
    private List<Graph.Vertex> clearPathUntilVertex(Graph.Vertex normalVertex) {
        List<Graph.Vertex> removedInPath = new List<Graph.Vertex>();
        for (var vertex = normalVertex.popNext(); vertex != null; vertex = vertex.popNext()) {
            removedInPath.Add(vertex);
        }
        var pathBegin = normalVertex.getPathBegin();
        clearLineOnEnd(lines[pathBegin.name], removedInPath.Count);
        return removedInPath;
    }

    /// <summary>
    /// Walks the whole path from its begin, toggling covers and forcing each cell to the begin's
    /// color; force is needed because setColor ignores cells whose cover is showing.
    /// </summary>
    private void setPathCoverVisibility(Graph.Vertex vertexInPath, bool visible) {
        var pathBegin = vertexInPath.getPathBegin();
        for (var vertex = pathBegin; vertex != null; vertex = vertex.next) {
            vertexToUI[vertex.name].setCoverVisibility(visible);
            vertexToUI[vertex.name].setColor(vertexToUI[pathBegin.name].color, true);
        }
    }

    /// <summary>
    /// Keeps the first positionCount - clearCount points, so clearCount must not exceed
    /// positionCount.
    /// </summary>
    private void clearLineOnEnd(LineRenderer line, int clearCount) {
        var poss = new Vector3[line.positionCount];
        line.GetPositions(poss);

        var temp = new Vector3[poss.Length - clearCount];
        for (int i = 0; i < temp.Length; i++) {
            temp[i] = poss[i];
        }

        line.positionCount = temp.Length;
        line.SetPositions(temp);
    }

    private LineRenderer getLineByVertex(Graph.Vertex vertex) {
        //根据Vertex regionBeginName 获取当前路径的Line，如果不存在就创建
        var pathBegin = vertex.getPathBegin();
        LineRenderer line = null;
        if (!lines.ContainsKey(pathBegin.name)) {

            var instance = GameObject.Instantiate(LinePrefab);
            line = instance.GetComponent<LineRenderer>();
            line.gameObject.name = "line_" + pathBegin.name;
            // The line is parented beside the grid rather than in it, so the layout group does not
            // place it as a cell.
            line.transform.SetParent(UIGroup.transform.parent);
            line.transform.localScale = Vector3.one;
            line.startColor = vertexToUI[pathBegin.name].color;
            line.endColor = vertexToUI[pathBegin.name].color;
            // Width shrinks with board size: 25 cells scale by sqrt(35/25) ≈ 1.18, and 49 cells by
            // about 0.85.
            float ScaleRatio = Mathf.Sqrt(35 / (float)LevelInfo.vertexList.Count);
            line.endWidth *= ScaleRatio;
            line.startWidth *= ScaleRatio;
            lines.Add(pathBegin.name, line);

        } else {
            line = lines[pathBegin.name];
        }

        return line;
    }

    /// <summary>
    /// Appends to the path being dragged, after lastTouchVertex.
    /// </summary>
    private void addVertexToOperPath(VertexUI vertexUI) {
        addVertexToPath(lastTouchVertex, vertexUI);
    }

    /// <summary>
    /// head is set before getLineByVertex runs, so the new vertex resolves to its path's begin; the
    /// first vertex of a path gets no head.
    /// </summary>
    private void addVertexToPath(VertexUI pathEnd, VertexUI vertexUI) {
        if (pathEnd != null) {
            vertexUI.vertex.head = pathEnd.vertex;
        }
        addVertexToLine(getLineByVertex(vertexUI.vertex), vertexUI.vertex);
    }

    /// <summary>
    /// Copies the existing points and appends the vertex's anchor position.
    /// </summary>
    private void addVertexToLine(LineRenderer line, Graph.Vertex vertex) {
        var beginPoints = new Vector3[line.positionCount];
        line.GetPositions(beginPoints);

        var points = new Vector3[beginPoints.Length + 1];
        if (line.positionCount == 0) {
            points[0] = vertexToUI[vertex.name].anchor.transform.position;
        } else {
            for (int i = 0; i < beginPoints.Length; i++) {
                points[i] = beginPoints[i];
            }
            points[points.Length - 1] = vertexToUI[vertex.name].anchor.transform.position;
        }

        line.positionCount = points.Length;
        line.SetPositions(points);
    }

    /// <summary>
    /// Saves the run from vertex to the end of its path at the front of that path's list, then cuts
    /// the path from vertex on by clearing after vertex.head.
    /// </summary>
    private void addPathVertexToConflict(Graph.Vertex vertex) {
        List<List<Graph.Vertex>> list = null;
        var pathBegin = vertex.getPathBegin();
        if (lineConflictVertexs.ContainsKey(pathBegin)) {
            list = lineConflictVertexs[pathBegin];
        } else {
            list = new List<List<Graph.Vertex>>();
            lineConflictVertexs.Add(pathBegin, list);
        }
        List<Graph.Vertex> confictPath = new List<Graph.Vertex>();
        for (var temp = vertex; temp != null; temp = temp.next) {
            confictPath.Add(temp);
        }
        list.Insert(0, confictPath);
        clearPathUntilVertex(vertex.head);
    }

    /// <summary>
    /// For each removed vertex, any path whose latest cut piece starts at that vertex gets the
    /// piece back, attached from its current end; the loop expects each attached vertex to become
    /// pathPre.next.
    /// </summary>
    private void resetConflict(List<Graph.Vertex> removedInPath) {
        //#移除后面的路径时，从队尾开始对比，避免错位。
        for (int i = removedInPath.Count - 1; i >= 0; i--) {
            foreach (var kv in lineConflictVertexs) {
                if (kv.Value.Count == 0) {
                    continue;
                }
                if (kv.Value[0][0] == removedInPath[i]) {
                    var pathPre = kv.Key.getPathEnd();
                    foreach (var vertex in kv.Value[0]) {
                        addVertexToPath(vertexToUI[pathPre.name], vertexToUI[vertex.name]);
                        pathPre = pathPre.next;
                    }
                    kv.Value.RemoveAt(0);
                }
            }
        }
    }

    /// <summary>
    /// On release, the cut pieces stay off their old paths: their covers are hidden and the lists
    /// are emptied.
    /// </summary>
    private void clearConflict() {
        foreach (var kv in lineConflictVertexs) {
            if (kv.Value.Count == 0) {
                continue;
            }
            foreach (var path in kv.Value) {
                foreach (var vertex in path) {
                    vertexToUI[vertex.name].setCoverVisibility(false);
                }
            }
            kv.Value.Clear();
        }
    }

    /// <summary>
    /// Waits one frame so the grid layout has placed the cells before the hand reads their anchors.
    /// </summary>
    private IEnumerator ShowLevelGuide() {
        yield return 0;
        guideHand = GameObject.Instantiate(Hand, Vector3.zero, Quaternion.identity).GetComponent<GuideHand>();
        showRealGuide();
    }

    /// <summary>
    /// Guides along the first answer path not yet drawn; the hand moves for 0.2 s per cell, so 5
    /// cells take 1 s.
    /// </summary>
    private void showRealGuide() {
        GuidePath = getHintPath().path;
        var points = new Vector3[GuidePath.Count];
        for (int i = 0; i < GuidePath.Count; i++) {
            points[i] = vertexToUI[GuidePath[i].name].anchor.transform.position;
        }
        guideHand.StartMoveAnimCoroutine(points, 0.2f * points.Length, 0.5f);
    }
}
