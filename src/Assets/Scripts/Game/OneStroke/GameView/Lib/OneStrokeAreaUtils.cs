/*
 * Computes and caches the layout of a square NODE_COUNT by NODE_COUNT node grid inside
 * gameAreaPanel: the area side, the node width and scale, and the position for each node index.
 * Each getter fills its cache on its first call. Zero means a value is not computed yet, and for
 * the start position the -10000 sentinel means the same. The getters build on each other: node
 * width comes from the area width, and positions come from the node width and the start corner.
 * Values are never recomputed, so the panel must already be laid out when the first getter runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class OneStrokeAreaUtils : MonoBehaviour {

	public static OneStrokeAreaUtils instance;

	public static int NODE_COUNT = 9;

	public GameObject gameAreaPanel;

	public static float CELL_ORI_WIDTH_PIXEL = 100;
	public static float NODE_PADDING = 0.5f;

	private Vector3 worldScreenInfo = Vector3.zero;

	private float gameAreaWidth;
	private float maxLineRenderPointDeta;
	private float nodeScale;
	private float nodeWidth;
	private Vector3 gameAreaStartPos = new Vector2(-10000, -10000);
	private List<Vector3> nodePositions;

	void Awake() {
		instance = this;
	}

	void Start () {
		
	}
	/// <summary>
	/// Converts the screen's top-right corner (Screen.width, Screen.height) to world space through
	/// the main camera and keeps the result.
	/// </summary>
	public Vector3 getScreenEdgeInWorld() {
		if (worldScreenInfo.Equals(Vector3.zero)) {
			var ScreenResolution = new Vector3(Screen.width, Screen.height, 0);
			worldScreenInfo = (Camera.main).ScreenToWorldPoint(ScreenResolution);
		}
		return worldScreenInfo;
	}

	public float getGameAreaWidth() {
		if (gameAreaWidth == 0) {
			RectTransform rect = gameAreaPanel.GetComponent<RectTransform>() ;
			gameAreaWidth = Mathf.Min(rect.rect.width, rect.rect.height);
		}
		return gameAreaWidth;
	}

	public float getMaxLineRenderPointDeta() {
		if (maxLineRenderPointDeta == 0) {
			maxLineRenderPointDeta = getNodeWidth() / 2f / 4f;
		}
		return maxLineRenderPointDeta;
	}

	public float getNodeScale() {
		if (nodeScale == 0) {
			nodeScale = getNodeWidth() / CELL_ORI_WIDTH_PIXEL;
		}
		return nodeScale;
	}

	public float getNodeWidth() {
		if (nodeWidth == 0) {
			// The area holds NODE_COUNT nodes with gaps of NODE_PADDING node widths between them.
			// With 9 nodes and 0.5 padding the divisor is 9 + 4.5 - 0.5 = 13, so a 650-wide area
			// gives 50-wide nodes.
			nodeWidth = instance.getGameAreaWidth() / (NODE_COUNT + NODE_COUNT * NODE_PADDING - NODE_PADDING);
		}
		return nodeWidth;
	}


	public Vector3 getGameAreaStartPos() {
		if (gameAreaStartPos.x == -10000 && gameAreaStartPos.y == -10000) {
			RectTransform rect = gameAreaPanel.GetComponent<RectTransform>() ;

			float x = gameAreaPanel.transform.localPosition.x - getGameAreaWidth() / 2;
			float y = gameAreaPanel.transform.localPosition.y - getGameAreaWidth() / 2;

			gameAreaStartPos = new Vector2(x + getNodeWidth() / 2, y + getNodeWidth() / 2);
		}
		return gameAreaStartPos;
	}

	public Vector3 getNodePosition(int nodeIndex) {
		if (nodePositions == null) {

			nodePositions = new List<Vector3>();

			float nodeWidth = getNodeWidth();
			for (int i = 0; i < NODE_COUNT; i ++) {
				for (int j = 0; j < NODE_COUNT; j++) {
					
					// The index is i * NODE_COUNT + j, where j steps x and i steps y by 1.5 node
					// widths. In a 650 area centred at 0 the start is -300, so node 80 sits at
					// -300 + 8 * 75 = 300.
					Vector3 position = new Vector3(j * nodeWidth + j * NODE_PADDING * nodeWidth , i * nodeWidth  + i * NODE_PADDING * nodeWidth , 0);
					
					nodePositions.Add(getGameAreaStartPos() + position);
				}
			}
		}
		return nodePositions[nodeIndex];
	}
}
