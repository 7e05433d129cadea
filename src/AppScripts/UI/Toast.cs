/*
 * Shows short messages through one shared instance, created from the Prefabs/Toast resource on
 * first use. Each message replaces the text and schedules a hide three seconds later. A count of
 * pending hides lets the object destroy itself and clear the static reference only when the last
 * hide runs.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Toast消息提示
/// </summary>
public class Toast : MonoBehaviour {

    public Text messageText;

    public RectTransform rectTransform;

	void Start () {
   
	}
	
	void Update () {
	
	}

    /// <summary>
    /// 设置消息文本的内容
    /// </summary>
    /// <param name="message">文本内容</param>
    public void setMessage(string message)
    {
        showTimes++;
        messageText.text = message;
        //立即渲染组件
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);

        //显示消息3秒钟
        Invoke("hideMessage", 3.0f);  
    }

    /// <summary>
    /// 隐藏提示框，销毁自己
    /// </summary>
    void hideMessage()
    {
        // Example: two messages 1s apart raise the count to 2; the hide at 3s drops it to 1 and
        // keeps the toast, and the hide at 4s drops it to 0 and destroys it.
        showTimes--;
        if (showTimes == 0)
        {
            toast = null;
            Destroy(gameObject);
        }
        
    }


    ///静态变量，保证当前只有一个toast实例
    public static Toast toast;

    private int showTimes;

    /// <summary>
    /// 静态方法，外界通过此方法调用显示Toast消息
    /// </summary>
    /// <param name="message"></param>
    public static void showToast(string message)
    {
        //如果存在toast示例，直接设置消息文本内容即可
        if (null != toast)
        {
            toast.setMessage(message);
        }
        else//不存在时，实例化toast的UI预设体
        {
            //实例toast的预设体
            GameObject prefab_target = (GameObject)Resources.Load("Prefabs/Toast");
            //生成toast
            GameObject toast_target = GameObject.Instantiate(prefab_target); 
            //获取toast的Toast脚本组件
            toast = toast_target.GetComponent<Toast>();
            //设置Toast的文本内容
            toast. setMessage(message);
        }
    }

}
