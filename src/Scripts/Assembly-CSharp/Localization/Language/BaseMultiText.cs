/*
 * Base for localized text components: it fetches the Text on the same GameObject on first use,
 * caches it, and sets mIsQuit when the application quits.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 多语言文本组件基类: 持有同一物体上的 Text
/// </summary>
public class BaseMultiText : MonoBehaviour
{
    private Text text;
    protected bool mIsQuit;

    protected Text textComp
    {
        get
        {
            if (text == null)
            {
                text = GetComponent<Text>();
            }
            return text;
        }
    }

    void OnApplicationQuit()
    {
        mIsQuit = true;
    }
}
