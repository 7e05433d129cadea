/*
 * Sets the render queue of every material on a LineRenderer, either from the inspector value at
 * Start or for any GameObject through the static helper; objects without a LineRenderer are left
 * alone.
 */
using UnityEngine;

public class LineRenderQueueSetter : MonoBehaviour
{
    public int rendererQueueValue;

    // Start is called before the first frame update
    void Start()
    {
        LineRenderer image = this.GetComponent<LineRenderer>();
        if(image != null)
        {
            // Reading Renderer.materials hands back per-renderer material instances, so the new
            // queue applies to this line and not to the shared material assets.
            Material[] materials = image.materials;
            if(materials != null)
            {
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i].renderQueue = rendererQueueValue;
                }
            }
            
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public static void setRendererQueue(GameObject gameObject, int rendererQueueValue)
    {
        LineRenderer image = gameObject.GetComponent<LineRenderer>();
        if(image != null)
        {
            Material[] materials = image.materials;
            if(materials != null)
            {
                for (int i = 0; i < materials.Length; i++)
                {
                   materials[i].renderQueue = rendererQueueValue;
                }
            }
        }
    }
}
