/*
 * Forwards pointer press and release on the honor strip to two delegates, which HonorView
 * subscribes to so it can pause and later restart its scroll back to the current level.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
public class HonorScrollerView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler{
      
    public Action pointerUpAction;
    public Action pointerDownAction;

    // Use this for initialization
    void Start()
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (pointerUpAction != null)
            pointerUpAction();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (pointerDownAction != null)
            pointerDownAction();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
