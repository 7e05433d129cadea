/*
 * At start, puts the attached LineRenderer into the sorting layer and order set in the inspector.
 */
using UnityEngine;

public class LineRendererLayer : MonoBehaviour {
    public int order;
    public string layer = "Default";

    void Start() {
        var line = GetComponent<LineRenderer>();
        line.sortingLayerName = layer;
        line.sortingOrder = order;
    }

    void Update() {

    }


}
