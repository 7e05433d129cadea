/*
 * Drives one draggable tangram piece. It builds the piece's mesh, outline mesh and colliders from
 * TangramPieceData, then moves the piece in response to EasyTouch touch, drag and release events.
 * setPieceData and setSelectAreaPosition must run before touches arrive, because the handlers read
 * the loader, the extents and the select-area pose these methods store. On touch start the piece
 * is enlarged and lifted above the finger, and while it is dragged its outline previews an
 * adjusted position. On release the piece stays at that adjusted position, returns to the select
 * area, or goes back to its pose at touch start, and then the loader checks for success. The
 * static fingerIndex is shared by all pieces, so a new piece can be picked only while no piece is
 * held.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;
using Hawk;

public class PieceController : MonoBehaviour
{
    public GameObject outRectangle;
    public MeshFilter meshFilter;
    public MeshFilter outRectangleMeshFilter;
    public MeshRenderer meshRenderer;
    public MeshRenderer outRectangleMeshRenderer;

    public PolygonCollider2D colliderGameArea;
    public PolygonCollider2D colliderSelectArea;

    TangramPieceData pieceData;

    TangramLevelLoader gameManager;

    //记住上次鼠标的位置
    Vector3 startPosition;
    /// <summary>
    /// Pose at the start of the current touch; a release that collides with another piece restores
    /// exactly these values.
    /// </summary>
    Vector3 oriPos;
    Vector3 oriScale;
    /// <summary>
    /// Resting pose in the select area. The piece tells that it is still there by exact equality of
    /// its x and y with selectAreaPos.
    /// </summary>
    Vector3 selectAreaPos;
    Vector3 selectAreaScale;
    /// <summary>
    /// Solved position on the board, used by setToCorrectPos and returned by getCorrectPos.
    /// </summary>
    Vector3 correctAreaPos;
    /// <summary>
    /// World-space distances from the pivot to the lowest, leftmost and rightmost outline vertex,
    /// at the main game scale. They keep the lifted piece on screen and decide whether a drop
    /// landed over the select area.
    /// </summary>
    float centerToBottom, centerToLeft, centerToRight;
    /// <summary>
    /// Horizontal offset subtracted from the touch point when the piece is lifted.
    /// </summary>
    float selectAreaDetaX;
    int pieceCount;
    /// <summary>
    /// Position of the piece within the level. It indexes the loader's colour and texture tables
    /// and is checked against hintedIndex and the guide's current piece.
    /// </summary>
    public int index = 0;

    /// <summary>
    /// The EasyTouch events are static, so the piece subscribes on enable and unsubscribes on both
    /// disable and destroy; this keeps an inactive or destroyed piece from receiving calls.
    /// </summary>
    void OnEnable()
    {
        EasyTouch.On_Drag += On_Drag;
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchUp += On_TouchUp;
    }

    void OnDisable()
    {
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        UnsubscribeEvent();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnApplicationFocus(bool focus)
    {
    }

    public int getIndex()
    {
        return index;
    }

    public bool isInSelectedArea()
    {
        // Exact float comparison works here because every return to the select area assigns
        // selectAreaPos directly. Any other placement makes this false.
        if (transform.position.x == this.selectAreaPos.x)
        {
            if (transform.position.y == this.selectAreaPos.y)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Both meshes are rebuilt from the data. The loader's colorsIndex and texturesIndex must have
    /// an entry at index.
    /// </summary>
    public void setPieceData(int pieceCount, TangramPieceData pieceData, int index, TangramLevelLoader gameManager, bool isEdge, List<Vector2> selectColliderPos, float selectAreaDetaX)
    {
        this.pieceCount = pieceCount;
        this.selectAreaDetaX = selectAreaDetaX;
        this.index = index;
        this.gameManager = gameManager;
        this.pieceData = pieceData;
        // meshFilter.mesh is this renderer's own mesh instance, so clearing it does not change
        // other pieces that share the source asset.
        Mesh mesh = meshFilter.mesh;
        mesh.Clear();
        mesh.vertices = pieceData.getVertexs().ToArray();
        // UVs are taken directly from the vertex x and y values.
        mesh.uv = V3ToV2(pieceData.getVertexs().ToArray());
        mesh.triangles = pieceData.getTriangles();
        // Edge pieces get no active collider, so touches cannot hit them. Other pieces start in
        // the select area with only the select-area collider enabled, while the game-area path is
        // set up for later use.
        if (!isEdge)
        {
            colliderGameArea.enabled = false;
            colliderGameArea.SetPath(0, V3ToV2(pieceData.getVertexs().ToArray()));
            colliderSelectArea.enabled = true;
            colliderSelectArea.SetPath(0, selectColliderPos.ToArray());
        }
        else
        {
            colliderGameArea.enabled = false;
            colliderSelectArea.enabled = false;
        }

        Mesh mesh2 = outRectangleMeshFilter.mesh;
        mesh2.Clear();
        mesh2.vertices = pieceData.getOutRectangleVertexs().ToArray();
        mesh2.triangles = pieceData.getOutRectangleTriangles();

        // The min searches start at 10 and the max at 0, so the results hold only for outline
        // vertices within those bounds around the pivot. For example, vertices with x from -1.5 to
        // 2 and lowest y -1 give centerToLeft 1.5, centerToRight 2 and centerToBottom 1 before
        // scaling.
        centerToBottom = 10;
        centerToLeft = 10;
        centerToRight = 0;
        for (int i = 0; i < pieceData.getOutRectangleVertexs().Count; i++)
        {
            centerToBottom = Mathf.Min(centerToBottom, pieceData.getOutRectangleVertexs()[i].y * 1f);
            centerToLeft = Mathf.Min(centerToLeft, pieceData.getOutRectangleVertexs()[i].x * 1f);
            centerToRight = Mathf.Max(centerToRight, pieceData.getOutRectangleVertexs()[i].x * 1f);
        }
        // Multiplying by the main game scale turns local extents into world distances for the
        // enlarged piece that is being dragged.
        centerToBottom = Mathf.Abs(centerToBottom * TangramAreaUtils.Instance.getGameMainScale().y);
        centerToLeft = Mathf.Abs(centerToLeft * TangramAreaUtils.Instance.getGameMainScale().x);
        centerToRight = Mathf.Abs(centerToRight * TangramAreaUtils.Instance.getGameMainScale().x);

        outRectangleMeshRenderer.material.color = gameManager.shadowColors[gameManager.colorsIndex[index]];
        meshRenderer.materials[0].color = gameManager.pieceColors[gameManager.colorsIndex[index]];
        Texture pieceTex = gameManager.pieceTextures[gameManager.texturesIndex[index]];
        meshRenderer.materials[1].mainTexture = pieceTex;
        // Material slot 0 carries the flat colour and slot 1 the texture. The x tiling is height
        // divided by width, so a texture 512 wide and 256 high gets 0.5.
        meshRenderer.materials[1].mainTextureScale = new Vector2(pieceTex.height * 1.0f / pieceTex.width, 1f);

    }

    /// <summary>
    /// Layering is set through z rather than a material render queue: pieces rest at z 0 and the
    /// raised piece sits at -1. The touch handlers copy the current z, so a dragged piece keeps its
    /// layer.
    /// </summary>
    public void setRenderQueueToNormal()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
    }

    public void setRenderQueueToTop()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, -1f);
    }

    /// <summary>
    /// Finger that currently holds a piece, shared by all instances; -1000 means no piece is held.
    /// processOnTouchUp clears it before the guide check, so even a rejected release frees it.
    /// </summary>
    static public int fingerIndex = -1000;

    Vector2[] V3ToV2(Vector3[] tmp)
    {
        Vector2[] ret = new Vector2[tmp.Length];
        for (int i = 0; i < tmp.Length; i++)
        {
            ret[i] = new Vector2(tmp[i].x, tmp[i].y);
        }
        return ret;
    }

    void UnsubscribeEvent()
    {
        EasyTouch.On_Drag -= On_Drag;
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    void On_TouchStart(Gesture gesture)
    {
        //已经放到目标中的三角形不能动
        if (gameManager.hintedIndex.Contains(index))
        {
            return;
        }
        // A touch is taken only when it picked this piece and no finger already holds a piece. In
        // a guide level only the guided piece responds.
        if (gesture.pickedObject == gameObject && fingerIndex == -1000)
        {
            if(TangramGuideManager.instance.isInGuideLevel())
            {
                if(!TangramGuideManager.instance.isCurrentPiece(getIndex()))
                {
                    return;
                }
            }
            AudioManager.PlayOneShot(eAudioId.audio_shape_Choice);
            //参照游戏原型把节点排到前面
            gameManager.setPieceToTop(this);
            //引导关卡
            TangramGuideManager.instance.stopAnim();
            // The pose is saved before scaling and moving so that a colliding drop can restore it.
            oriPos = transform.position;
            oriScale = transform.localScale;
            fingerIndex = gesture.fingerIndex;
            transform.localScale = TangramAreaUtils.Instance.getGameMainScale();//变大，变大
            // hitPoint takes the piece's z, so later finger deltas stay in the piece's plane.
            Vector3 hitPoint = gesture.GetTouchToWorldPoint(gesture.pickedObject.transform.position);
            hitPoint = new Vector3(hitPoint.x, hitPoint.y, transform.position.z);
            //让图形中心置于触点的上方
            //新位置
            Vector3 newPos = new Vector3(hitPoint.x - selectAreaDetaX, hitPoint.y + centerToBottom + TangramAreaUtils.Instance.getGameSelectBounds().y / 3, transform.position.z);
            // The side margin is the screen width minus the main area width, halved, and the piece
            // is clamped to the screen minus half of that margin on each side. Example: screen
            // half-width 5 and main width 8 give margin 1 and edges at ±4.5, so a piece with
            // centerToLeft 1 cannot sit left of x = -3.5.
            float upDownWidth = (TangramAreaUtils.Instance.getScreenEdgeInWorld().x * 2 - TangramAreaUtils.Instance.getGameMainWidth()) / 2;
            float leftEdge = -TangramAreaUtils.Instance.getScreenEdgeInWorld().x + upDownWidth / 2;
            float rightEdge = TangramAreaUtils.Instance.getScreenEdgeInWorld().x - upDownWidth / 2;
            if (newPos.x - centerToLeft < leftEdge)
            {
                newPos = new Vector3(leftEdge + centerToLeft, newPos.y, newPos.z);
            }
            if (newPos.x + centerToRight > rightEdge)
            {
                newPos = new Vector3(rightEdge - centerToRight, newPos.y, newPos.z);
            }
            transform.position = newPos;
            // startPosition holds the touch point, not the piece position, so On_Drag moves the
            // piece by finger deltas and keeps the offset added by the lift.
            startPosition = hitPoint;
            //检测是否出界
            if (gameManager.checkOutRectangleOutSideEdge(this))
            {
                outRectangle.SetActive(false);
            }
            else
            {
                outRectangle.SetActive(true);
            }
        }

    }

    void On_Drag(Gesture gesture)
    {
        // Only the finger that lifted this piece can drag it.
        if (gesture.pickedObject == gameObject && fingerIndex == gesture.fingerIndex)
        {
            if(TangramGuideManager.instance.isInGuideLevel())
            {
                if(!TangramGuideManager.instance.isCurrentPiece(getIndex()))
                {
                    return;
                }
            }
            Vector3 hitPoint = gesture.GetTouchToWorldPoint(gesture.pickedObject.transform.position);
            hitPoint = new Vector3(hitPoint.x, hitPoint.y, transform.position.z);
            // The piece moves by the finger's change since the last event instead of jumping to
            // the finger, which keeps the lift offset.
            transform.position += (hitPoint - startPosition);
            startPosition = hitPoint;
            // The piece follows the finger freely, while the outline shows the adjusted position
            // where it would land.
            Vector3 adjustPosition = TangramAreaUtils.Instance.adjustPosition(transform.position);
            outRectangle.transform.position = new Vector3(adjustPosition.x, adjustPosition.y, adjustPosition.z);
            //检测框出界
            if (gameManager.checkOutRectangleOutSideEdge(this))
            {
                outRectangle.SetActive(false);
            }
            else
            {
                outRectangle.SetActive(true);
            }
        }
    }


    void On_TouchUp(Gesture gesture)
    {
        if (gesture.pickedObject == gameObject && fingerIndex == gesture.fingerIndex)
        {
            processOnTouchUp(true);
        }
    }

    /// <summary>
    /// playAudio lets a caller suppress the placement sound. The first statement clears
    /// fingerIndex, so another touch can begin however this call ends.
    /// </summary>
    void processOnTouchUp(bool playAudio)
    {
        fingerIndex = -1000;

        if (TangramGuideManager.instance.isInGuideLevel())
        {
            if (!TangramGuideManager.instance.isCurrentPiece(getIndex()))
            {
                return;
            }
        }
        // The position passes through adjustPosition before any test, so the select-area and
        // collision checks use the landing spot.
        Vector3 pos = TangramAreaUtils.Instance.adjustPosition(transform.position);
        transform.position = pos;

        // Top edge of the select area in world units: its centre y plus half its height.
        float maxSelectAreaTop = TangramAreaUtils.Instance.getGameSelectCenter().y + TangramAreaUtils.Instance.getGameSelectBounds().y / 2;
        // In a guide level the guided piece either lands where checkPositionCorrect accepts it for
        // its centre index, which advances the guide, or goes back to the select area. Free
        // placement is not possible there.
        if (TangramGuideManager.instance.isInGuideLevel() && TangramGuideManager.instance.isCurrentPiece(getIndex()))
        {
            if (TangramAreaUtils.Instance.checkPositionCorrect(base.gameObject.transform.position, this.pieceData.getCenterIndex()))
            {
                transform.position = TangramAreaUtils.Instance.adjustPosition(transform.position);
                outRectangle.transform.position = transform.position;

                TangramGuideManager.instance.increaseIndex();

                if (playAudio)
                {
                    AudioManager.PlayOneShot(eAudioId.audio_shape_complete1);
                }
            }
            else
            {
                transform.position = selectAreaPos;
                transform.localScale = selectAreaScale;
            }
        }
        else if (pos.y - centerToBottom < maxSelectAreaTop)
        {
            // Reached when the piece's lowest point is below the select area's top. Example:
            // centre y 1 with centerToBottom 1.5 gives -0.5, which is below a top of -0.2, so the
            // piece returns to the select area.
            transform.position = selectAreaPos;
            transform.localScale = selectAreaScale;
        }
        else if (gameManager.checkCollision(this) != TangramLevelLoader.COLLISION_NO)
        {
            // Any result other than COLLISION_NO sends the piece back to its pose at touch start.
            transform.position = oriPos;
            transform.localScale = oriScale;
            outRectangle.transform.position = oriPos;

        }
        else
        {
            // Otherwise the drop stays at the adjusted position, and the outline is aligned with
            // it.
            transform.position = TangramAreaUtils.Instance.adjustPosition(transform.position);
            outRectangle.transform.position = transform.position;
            if (playAudio)
            {
                AudioManager.PlayOneShot(eAudioId.audio_shape_complete1);
            }
        }
        // The outline is hidden after every release. checkSuccess runs even when the piece was
        // sent back, so the loader re-evaluates the board on each release.
        outRectangle.SetActive(false);
        gameManager.checkSuccess();
        // The active collider follows where the piece rests: the select-area shape only when it
        // sits exactly on selectAreaPos, otherwise the game-area collider.
        if (transform.position.x == this.selectAreaPos.x)
        {
            if (transform.position.y == this.selectAreaPos.y)
            {
                colliderGameArea.enabled = false;
                colliderSelectArea.enabled = true;
            }
            else
            {
                colliderGameArea.enabled = true;
                colliderSelectArea.enabled = false;
            }
        }
        else
        {
            colliderGameArea.enabled = true;
            colliderSelectArea.enabled = false;
        }
        TangramGuideManager.instance.playAnim();
    }

    public TangramPieceData getPieceData()
    {
        return pieceData;
    }

    /// <summary>
    /// This must run before the first touch. Until then selectAreaPos is zero, and the area checks
    /// compare against the origin.
    /// </summary>
    public void setSelectAreaPosition(Vector3 selectAreaPos, Vector3 selectAreaScale, Vector3 correctAreaPos)
    {
        this.selectAreaPos = selectAreaPos;
        this.selectAreaScale = selectAreaScale;
        this.correctAreaPos = correctAreaPos;
    }

    /// <summary>
    /// Puts the piece at its solved pose with the game-area collider. It swaps slot 1 to the
    /// loader's hint texture, using the same height/width tiling as setPieceData.
    /// </summary>
    public void setToCorrectPos()
    {
        transform.position = correctAreaPos;
        transform.localScale = TangramAreaUtils.Instance.getGameMainScale();
        colliderGameArea.enabled = true;
        colliderSelectArea.enabled = false;
        meshRenderer.materials[1].mainTexture = gameManager.hintTexture;
        meshRenderer.materials[1].mainTextureScale = new Vector2(gameManager.hintTexture.height * 1.0f / gameManager.hintTexture.width, 1f);
    }

    public void setToSelectArea()
    {
        transform.position = selectAreaPos;
        transform.localScale = selectAreaScale;
        colliderGameArea.enabled = false;
        colliderSelectArea.enabled = true;
    }

    public Vector3 getSelectAreaPos()
    {
        return selectAreaPos;
    }

    public Vector3 getCorrectPos()
    {
        return correctAreaPos;
    }
}
