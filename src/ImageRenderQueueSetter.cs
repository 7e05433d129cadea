/*
 * Gives a UI Image its own copy of its material and sets that copy's render queue. This happens
 * either from the inspector value at Start or, for any GameObject, through the static helper.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageRenderQueueSetter : MonoBehaviour
{
    public int rendererQueueValue;

    // Start is called before the first frame update
    void Start()
    {
        Image image = this.GetComponent<Image>();
        if(image != null)
        {
            // Cloning first keeps the queue change on this image only; other images sharing the
            // old material keep their queue.
            image.material = new Material(image.material);
            Material material = image.material;
            if(material != null)
            {
                material.renderQueue = rendererQueueValue;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public static void setRendererQueue(GameObject gameObject, int rendererQueueValue)
    {
        Image image = gameObject.GetComponent<Image>();
        if(image != null)
        {
            image.material = new Material(image.material);
            Material material = image.material;

            if(material != null)
            {
                material.renderQueue = rendererQueueValue;
            }
        }
    }
}
