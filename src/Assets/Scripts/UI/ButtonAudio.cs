/*
 * Plays the configured sound on each click of the required Button. It subscribes while enabled and
 * unsubscribes when disabled, and a ButtonAudioIgnore on the same object silences it.
 */
using UnityEngine;
using UnityEngine.UI;
using EventSystems = UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class ButtonAudio : MonoBehaviour
{
    public eAudioId audioId;
    private Button button;
    public EventSystems.EventTriggerType eventTriggerType = EventSystems.EventTriggerType.PointerClick;

    void Awake()
    {
        button = GetComponent<Button>();
    }

    void OnEnable()
    {
        //监听按钮点击
        button.onClick.AddListener(PlayOneShot);
    }

    void OnDisable()
    {
        //取消事件监听
        button.onClick.RemoveListener(PlayOneShot);
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    private void PlayOneShot()
    {
		
		// The ignore component is checked on every click, so adding or removing it at runtime
		// takes effect at once.
		if (GetComponent<ButtonAudioIgnore>() == null) {
            AudioManager.PlayOneShot (audioId);
		} 
    }
}
