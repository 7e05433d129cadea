/*
 * Image that swaps its sprite by name and switches to a gray material.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 可按名称切换图片、可置灰的 Image
/// </summary>
public class StatuImage : Image
{
    [SerializeField]
    private Sprite[] sprites;
    [SerializeField]
    private Material grayMaterial;

    /// <summary>
    /// 预设中配置的同名图片, 没有时从 Resources 加载
    /// </summary>
    public Sprite GetSprite(string spriteName)
    {
        // A sprite in the serialized array with the same name wins; otherwise Resources.Load is
        // tried, which gives null when nothing matches.
        if (sprites != null)
        {
            foreach (Sprite s in sprites)
            {
                if (s != null && s.name == spriteName)
                {
                    return s;
                }
            }
        }
        return Resources.Load<Sprite>(spriteName);
    }

    public void SetSprite(string spriteName)
    {
        sprite = GetSprite(spriteName);
    }

    public void SetGray(bool gray)
    {
        // A null material makes the Image fall back to its default material.
        material = gray ? grayMaterial : null;
    }
}
