/*
 * Staggers each list row's enter or exit animation by the row's position among its siblings,
 * whenever the row is enabled or disabled. The first row turns the parent's VerticalLayoutGroup on
 * for one frame and then off again. The last row turns the layout group back on 0.5s after its own
 * animation starts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameItem : MonoBehaviour
{
    void OnDisable()
    {
        StartCoroutine(PlayAnimation(true));
    }

    void OnEnable()
    {
        StartCoroutine(PlayAnimation(false));
    }

    
    private IEnumerator PlayAnimation(bool isExit = false)
    {
        int index = GetComponent<RectTransform>().GetSiblingIndex();

        LogUtil.LogError("PlayAnimation 1:" + name + " " + index);

        if (index == 0)
        {
            GetComponentInParent<VerticalLayoutGroup>().enabled = true;
            yield return new WaitForEndOfFrame();
            GetComponentInParent<VerticalLayoutGroup>().enabled = false;
        }

        // Each row waits 0.1s per index, so the row at index 3 starts 0.3s after the first and
        // rows play top to bottom.
        yield return new WaitForSeconds(index * 0.1f);

        LogUtil.LogError("PlayAnimation 2:" + name + " " + Time.realtimeSinceStartup);

        Animator animator = GetComponent<Animator>();
        animator.Update(0);
        animator.Play(isExit ? "OnExit" : "OnEnter");

        if (index == transform.parent.childCount - 1)
        {
            yield return new WaitForSeconds(0.5f);
            GetComponentInParent<VerticalLayoutGroup>().enabled = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
    
    }
}
