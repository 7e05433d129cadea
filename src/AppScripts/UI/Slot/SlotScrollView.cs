/*
 * Drives a slot reel built on FancyScrollView. Awake routes the position controller's updates to
 * the view and installs a context whose click callback scrolls to the pressed cell and selects it.
 * UpdateData must run before spinning so the controller knows the item count. Setting IsSpin stops
 * every coroutine on this component and, when true, starts LoopSpin, which scrolls to nextIndex,
 * waits, and advances the index.
 */
using UnityEngine;
using FancyScrollView;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class SlotScrollView : FancyScrollView<SlotScrollData, SlotScrollContext>
{
    [SerializeField] ScrollPositionController scrollPositionController = default;
    private int nextIndex;
    private bool isSpin;
    private Coroutine coroutine;
    private float delay = 0.1f;
    [SerializeField] private float startSpeed = 0.4f;
    [SerializeField] private float intervalSpeed = 10f;
    [SerializeField] private float endLoopSpeed = 0.25f;


    void Awake()
    {
        scrollPositionController.OnUpdatePosition(UpdatePosition);
        SetContext(new SlotScrollContext
        {
            OnPressedCell = OnPressedCell,
        });
    }

    public bool IsSpin
    {
        get => isSpin;
        private set
        {
            isSpin = value;
            StopAllCoroutines();
            if(value)
            {
                coroutine = StartCoroutine(LoopSpin());
            }else
            {
            }
        }
    }

    IEnumerator LoopSpin()
    {

        float t = 0;
        while ( isSpin)
        {
            // Lerp clamps t to 0..1, so step time falls from startSpeed to endLoopSpeed and then
            // stays there; t grows once per step by one frame's deltaTime times intervalSpeed,
            // e.g. 0.016 × 10 = 0.16, reaching 1 after about seven steps.
            float realDelay =Mathf.Lerp(startSpeed, endLoopSpeed, t);
            t += Time.deltaTime * intervalSpeed;
            scrollPositionController.ScrollTo(nextIndex, realDelay);
            yield return new WaitForSeconds( realDelay);
            nextIndex = CoreExtension.GetNextIndex(cellData, nextIndex);
        }
    }
    public void UpdateData(List<SlotScrollData> data)
    {
        cellData = data;
        scrollPositionController.SetDataCount(cellData.Count);
        UpdateContents();
    }

    void OnPressedCell(SlotCell cell)
    {
        scrollPositionController.ScrollTo(cell.DataIndex, 0.4f);
        context.SelectedIndex = cell.DataIndex;
        UpdateContents();
    }
   
    public void BeginSpin(bool isSpin)
    {
        IsSpin = isSpin;
    }

}
