/*
 * One grid cell. It forwards pointer down, enter and up to its controller, which draws the paths,
 * and it shows its vertex's state through a color-pair marker, a translucent cover and a flashing
 * unfilled marker. Dragging across cells reaches the controller as a series of enter events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class VertexUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler {
    public Image Cover;
    public Image colorPair;
    public Image unfill;
    public GameObject anchor;

    [HideInInspector]
    public Graph.Vertex vertex;
    public Color color;
    [HideInInspector]
    public FlowGameController controller;
    /// <summary>
    /// Set by hint replay; the controller's down and enter handlers ignore cells with it set.
    /// </summary>
    public bool isHint;
    private bool isShine = false;

    // Use this for initialization
    void Start() {
        // The pair marker shows only on endpoints.
        colorPair.gameObject.SetActive(vertex.target != null);
        
    }

    /// <summary>
    /// Called by the controller on reset: unlocks the cell and hides the flash and the cover.
    /// </summary>
    public void reset() {
        isHint = false;
        stopShine();
        setCoverVisibility(false);
    }

    public void shine() {
        isShine = true;
        unfill.gameObject.SetActive(isShine);
        StartCoroutine(realShine());
    }

    public void stopShine() {
        isShine = false;
        unfill.gameObject.SetActive(isShine);
    }

    /// <summary>
    /// Repaints the marker with a random board color every 0.15 s; it ends at the first check after
    /// stopShine clears isShine.
    /// </summary>
    IEnumerator realShine() {
        var TargetColors = FlowGameController.Instance.TargetColors;
        while (isShine) {
            int i = UnityEngine.Random.Range(0, TargetColors.Count);
            unfill.color = TargetColors[i];
            yield return new WaitForSeconds(0.15f);
        }
    }

    //#移动到already filled的元素时，不改变这个元素的颜色
    public void setColor(Color color, bool force = false) {
        // A cell whose cover is showing keeps its color unless forced; the cover takes the color
        // at alpha 0.2.
        if (!force && Cover.gameObject.activeSelf) {
            return;
        }
        this.color = color;
        colorPair.color = color;
        Cover.color = new Color(color.r, color.g, color.b, 0.2f);
    }

    public void setCoverVisibility(bool visible) {
        Cover.gameObject.SetActive(visible);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (controller != null) {
            controller.onVertexEnter(this);
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (controller != null) {
            controller.onVertexUp(this);
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (controller != null) {
            controller.onVertexDown(this);
        }
    }

}
