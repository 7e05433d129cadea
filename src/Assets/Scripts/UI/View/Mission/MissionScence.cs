using UnityEngine;

/// <summary>
/// Holds a reference to the mission content root and has no behaviour of its own.
/// </summary>
public class MissionScence : MonoBehaviour
{
    public GameObject content;

    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }
}
