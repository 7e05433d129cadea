using UnityEngine;

/// <summary>
/// 真机上显示实时FPS帧率
/// </summary>
public class HUDFPS : MonoBehaviour
{
    
    [SerializeField]
    private GUISkin skin;

    private Rect rect = new Rect(10, 10, 100, 100);
	
    public float updateInterval = 0.5f;
 
    private float accum = 0; //FPS accumulated over the interval
    private int frames = 0; //Frames drawn over the interval
    private float timeleft; //Left time for current interval
    private float fps = 0;
    // Use this for initialization
    void Start()
    {

        timeleft = updateInterval;
        
    }

    // Update is called once per frame
    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds the instantaneous rate scaled by timeScale. A 0.02 s frame at timeScale 1 adds 50,
        // and a paused game adds 0.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        //Interval ended - update fps and start new interval
        if (timeleft <= 0.0)
        {
            // The shown value is the mean of per-frame rates over the interval, not frames divided
            // by elapsed time.
            fps = accum / frames;
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }

    private void OnGUI()
    {
        string text = string.Format("FPS:{0:F2} ", fps);
        GUI.skin = skin;
        GUI.Button(rect, text);
    }
}
