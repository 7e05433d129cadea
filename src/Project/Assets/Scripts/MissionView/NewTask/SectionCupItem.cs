using UnityEngine;
using UnityEngine.UI;

public class SectionCupItem : MonoBehaviour {
	public Image cup;

	public Sprite cupIcon;
	public Sprite cupGray;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// true shows the colored cup, false the gray one.
	/// </summary>
	public void setCup(bool got)
    {
		cup.sprite = got ?cupIcon : cupGray;
	}
}
