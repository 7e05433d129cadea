// Stand-in for the in-game log viewer plugin (Unity Logs Viewer's Reporter): doShow prints the recent log lines.
using System;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public void doShow()
    {
        Console.WriteLine("[log viewer] " + Debug.Recent.Count + " recent lines");
        foreach (string line in Debug.Recent)
        {
            Console.WriteLine("[log viewer] " + line);
        }
    }
}
