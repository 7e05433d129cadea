/*
 * Shop item base that starts at zero scale and tweens to full size over 0.3 seconds on Start.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 商店条目基类: 记录商店打开位置, 出现时放大入场
/// </summary>
public class BaseShopAnimItem : MonoBehaviour
{
    public IAPFrom iAPFrom;

    protected virtual void Start()
    {
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 0.3f);
    }
}
