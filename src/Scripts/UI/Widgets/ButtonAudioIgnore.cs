using UnityEngine;

/// <summary>
/// 标记: 此按钮不加点击音效 (UIManager 跳过)
/// </summary>
public class ButtonAudioIgnore : MonoBehaviour
{
}
