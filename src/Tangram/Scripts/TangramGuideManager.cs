/*
 * Runs the tutorial on guide levels, leading the player one piece at a time in the order of the
 * list given to init. playAnim moves a hand from the current piece's selection-area position to
 * its correct board position. generatePieceAnim copies the piece's mesh to that board position and
 * pulses it in its shadow color, and increaseIndex moves on to the next piece. skipGuide sets a
 * flag that makes isInGuideLevel false, which silences later guide calls.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class TangramGuideManager : MonoBehaviour {

    public static TangramGuideManager instance;

    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;

    // 当前正在进行的拼图
    private int currentIndex = 0;
    // 当前正在进行的拼图, controller
    private List<PieceController> controllers = new List<PieceController>();

    // 引导拼图切片父节点
    public GameObject GuidePiecePanel;

    public TangramLevelLoader levelLoader;

    // 引导, 引导图标
    public GameObject fingerIns;
    public GuideHand guideHand;
    //引导动画
    Sequence tweenSequence;
    Sequence shineSequence;
    
    bool isSkipNewbie;

    void Awake() {
        instance = this;
    }

    // Start is called before the first frame update
    void Start() {
    }

    void OnDestroy() {
        instance = null;
    }

    // Update is called once per frame
    void Update() {
    }

    public void init(List<PieceController> controllers) {
        this.controllers = controllers;
    }

    // 播放 动画, 根据 currentindex
    public void playAnim() {
        // Does nothing outside guide levels, after the last piece, or once the guide is skipped; a
        // hand animation that is already running is left to finish.
        if (!isInGuideLevel() || currentIndex >= controllers.Count || isSkipNewbie) {
            return;
        }
        // 引导一块一块移动，监测默认渐变都是从第一块开始
        PieceController controller = controllers[currentIndex];
        Vector3 startPos = controller.getSelectAreaPos();
        if (guideHand.IsAnimRunning()) {
            return;
        }
        // Both ends keep the hand's own z, so only x and y move.
        Vector3 startPos_ = new Vector3(startPos.x, startPos.y, fingerIns.transform.position.z);
        Vector3 endPos_ = controller.getCorrectPos();
        endPos_ = new Vector3(endPos_.x, endPos_.y, fingerIns.transform.position.z);
        guideHand.StartMoveAnimCoroutine(new Vector3[] { startPos_, endPos_ }, 1f, 1f);

        // The pulsing shadow is created on the first call; later pieces get theirs from
        // increaseIndex.
        if (shineSequence == null) {
            generatePieceAnim();
        }

    }

    public void increaseIndex() {
        currentIndex++;

        if (!isInGuideLevel() || currentIndex >= controllers.Count || isSkipNewbie) {
            return;
        }

        generatePieceAnim();
    }

    private void generatePieceAnim() {
        Mesh mesh = meshFilter.mesh;
        // Clearing first removes the previous piece's shape.
        mesh.Clear();
        if (currentIndex >= controllers.Count) {
            return;
        }
        PieceController controller = controllers[currentIndex];
        TangramPieceData pieceData = controller.getPieceData();
        mesh.vertices = pieceData.getVertexs().ToArray();
        mesh.triangles = pieceData.getTriangles();
        // The mesh vertices are in cell units, so the board scale makes the shadow match the size
        // of a placed piece.
        GuidePiecePanel.transform.localScale = TangramAreaUtils.Instance.getGameMainScale();
        GuidePiecePanel.transform.position = controller.getCorrectPos();
        // 默认渐变都是从第一块开始
        if (shineSequence != null) {
            shineSequence.Kill();
        }
        shineSequence = DOTween.Sequence();
        
        // colorsIndex maps the piece's position in the guide order to its entry in shadowColors.
        int id = levelLoader.colorsIndex[currentIndex];
        var c = levelLoader.shadowColors[id];
        // Alpha is reset to 1 so each fade starts fully visible, then swings between opaque and
        // transparent once per second.
        meshRenderer.material.color = new Color(c.r, c.g, c.b, 1f);
        shineSequence.Append(meshRenderer.material.DOFade(0f, 1f).SetLoops(-1, LoopType.Yoyo)).
            SetLoops(-1, LoopType.Yoyo);
    }

    public bool isInGuideLevel() {

        return LevelManager.isGuideLevel() && !isSkipNewbie;
    }

    /// <summary>
    /// Returns false once every piece has been guided.
    /// </summary>
    public bool isCurrentPiece(int pieceIndex) {
        if (currentIndex >= controllers.Count) {
            return false;
        }
        PieceController controller = controllers[currentIndex];
        return controller.getIndex() == pieceIndex;
    }

    public void stopAnim() {
        if (!isInGuideLevel()) {
            return;
        }
        guideHand.StopGuideAnim();
    }
    
    public void skipGuide() {
        if (isInGuideLevel()) {
            // stopAnim is called before the flag is set, because stopAnim checks isInGuideLevel,
            // which turns false once isSkipNewbie is true.
            stopAnim();
            isSkipNewbie = true;
            if (shineSequence != null) {
                shineSequence.Kill();
            }
            // Alpha 0 hides the shadow mesh.
            meshRenderer.material.color = new Color(1f, 1f, 1f, 0f);
        }
    }
}
