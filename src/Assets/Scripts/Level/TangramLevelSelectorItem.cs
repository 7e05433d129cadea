/*
 * One recycled cell of the level list. When bound to an index, it draws each piece of that level
 * as a closed black outline and shows whether the level is selected. Its toggle and modify button
 * write back to TangramLevelSelector through the static instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TangramLevelSelectorItem : MonoBehaviour
{

    LevelData levelData;
    public GameObject lineRender;
    List<GameObject> gameObjs = new List<GameObject>();
    public Toggle toggle;
    public Text index;
    int idx;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// The index is stored before the guard, so the toggle and modify button use the current
    /// position. Outlines from the previous binding are destroyed first, because the cell is reused
    /// for other levels.
    /// </summary>
    void ScrollCellIndex(int idx)
    {
        this.idx = idx;
        if (TangramLevelSelector.instance == null || TangramLevelSelector.instance.levels == null || idx >= TangramLevelSelector.instance.levels.Count)
        {
            return;
        }

        for (int i = 0; i < gameObjs.Count; i++)
        {
            gameObjs[i].transform.SetParent(null);
            Destroy(gameObjs[i]);
        }
        gameObjs.Clear();


        index.text = "" + idx;

        // Setting isOn may raise the toggle's change event. If onChecked is bound to it, idx
        // already holds the new index and the value matches selectedIndex, so the selection stays
        // the same.
        if (TangramLevelSelector.instance.selectedIndex.Contains(idx))
        {
            toggle.isOn = true;
        }
        else
        {
            toggle.isOn = false;
        }


        levelData = TangramLevelSelector.instance.levels[idx];
        List<TangramPieceData> pieces = levelData.getPieces();

        for (int i = 0; i < pieces.Count; i++)
        {
            TangramPieceData piece = pieces[i];

            Vector3 pieceCenterXY = getCenterPos(piece);

            GameObject child = Instantiate(lineRender);
            gameObjs.Add(child);
            child.transform.SetParent(this.gameObject.transform);

            LineRenderer lineRenderer = child.GetComponent<LineRenderer>();
            lineRenderer.material.color = new Color(0, 0, 0);

            // One extra position repeats the first vertex so the line closes. Vertices are
            // relative to the piece's centre cell, so that cell's centre is added back before
            // scaling.
            lineRenderer.positionCount = piece.getVertexs().Count + 1;
            for (int j = 0; j < piece.getVertexs().Count; j++)
            {
                lineRenderer.SetPosition(j, piece.getVertexs()[j] * getScale() + pieceCenterXY * getScale());
            }
            lineRenderer.SetPosition(piece.getVertexs().Count, piece.getVertexs()[0] * getScale() + pieceCenterXY * getScale());

            child.transform.localScale = Vector3.one;
            child.transform.position = Vector3.zero;
            child.transform.localPosition = Vector3.zero;
        }
    }

    public float getScale()
    {
        Vector3 screenEdgeInWorld = TangramAreaUtils.Instance.getScreenEdgeInWorld();

        // The screen terms cancel: 2e * (300/W) / 10 * (W / 2e) = 300/10 = 30 for any non-zero
        // screen width W and edge e.
        float scale = 2f * screenEdgeInWorld.x * (300f / Screen.width) / 10f * (Screen.width / (2f * screenEdgeInWorld.x));
        return scale;
    }

    public Vector3 getCenterPos(TangramPieceData pieceData)
    {

        // This is the inverse of the row-major centre index set in computeVertexs: an index of 4 +
        // 4 * CELL_COUNT gives (4.5, 4.5).
        int loc = pieceData.getCenterIndex();
        int locX = loc % TangramAreaUtils.CELL_COUNT;
        int locY = loc / TangramAreaUtils.CELL_COUNT;
        Vector3 locPos = new Vector3(locX + 0.5f, locY + 0.5f);
        return locPos;
    }




    /// <summary>
    /// Adds idx only if it is absent, so a repeated event cannot tick it twice. Remove does nothing
    /// when idx is not selected.
    /// </summary>
    public void onChecked(bool selected)
    {
        if (selected)
        {
            if(!TangramLevelSelector.instance.selectedIndex.Contains(idx))
            {
                 TangramLevelSelector.instance.selectedIndex.Add(idx);
            }
        }
        else
        {
            TangramLevelSelector.instance.selectedIndex.Remove(idx);
        }
        LogUtil.Log("=======" + TangramLevelSelector.instance.selectedIndex);
        TangramLevelSelector.instance.refreshSelectedCount();
    }

    public void modifyButtonClicked()
    {
        TangramLevelSelector.instance.modifyItem(idx);
    }
}
