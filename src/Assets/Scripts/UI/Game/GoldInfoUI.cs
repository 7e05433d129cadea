using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GoldInfoUI : MonoBehaviour
{
    public Image goldImage;

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void showCoinReachAnim(float animTime)
    {
        float segTime = 0.1f;
        // Rounds up so the pulses cover all of animTime: 0.25 s gives 2 whole segments plus a
        // remainder, so 3 loops (0.3 s).
        int loopCount = (int)(animTime / segTime);
        if (animTime % segTime > 0)
        {
            loopCount++;
        }

        var seq = DOTween.Sequence();
        seq.Append(goldImage.transform.DOScale(1.4f, segTime / 2));
        seq.Append(goldImage.transform.DOScale(1, segTime / 2));
        seq.SetLoops(loopCount);
    }
}
