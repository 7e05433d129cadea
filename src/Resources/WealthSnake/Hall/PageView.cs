/*
 * Snaps or tweens a horizontal ScrollRect to a page, where each child of its content is one page,
 * and reports the new page through OnPageChanged.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 横向翻页: 每页是滚动内容的一个子节点
/// </summary>
public class PageView : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private float smoothTime = 0.3f;

    private int currentPage;

    public Action<int> OnPageChanged;

    private int PageCount
    {
        get { return scrollRect.content == null ? 0 : scrollRect.content.childCount; }
    }

    /// <summary>
    /// Spreads pages evenly over 0..1. With 5 pages, index 2 gives 2 / 4 = 0.5, and with 0 or 1
    /// page every index gives 0.
    /// </summary>
    private float PagePosition(int index)
    {
        return PageCount <= 1 ? 0 : (float)index / (PageCount - 1);
    }

    public void pageTo(int index)
    {
        scrollRect.horizontalNormalizedPosition = PagePosition(index);
        SetPage(index);
    }

    public void smoothPageTo(int index)
    {
        // currentPage and OnPageChanged change only when the tween completes, not when it starts.
        DOTween.To(() => scrollRect.horizontalNormalizedPosition, v => scrollRect.horizontalNormalizedPosition = v, PagePosition(index), smoothTime)
            .OnComplete(() => SetPage(index));
    }

    private void SetPage(int index)
    {
        currentPage = index;
        if (OnPageChanged != null)
        {
            OnPageChanged(currentPage);
        }
    }
}
