/*
 * Sets each child Renderer, inactive ones included, to the given sorting order plus a serialized
 * offset, 1 by default.
 */
using UnityEngine;

/// <summary>
/// 画布中的粒子/网格渲染层级跟随所在画布的排序
/// </summary>
public class BaseAutoLayer : MonoBehaviour
{
    [SerializeField]
    private int offset = 1;

    public virtual void RefreshLayer(int sortingOrder)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.sortingOrder = sortingOrder + offset;
        }
    }
}
