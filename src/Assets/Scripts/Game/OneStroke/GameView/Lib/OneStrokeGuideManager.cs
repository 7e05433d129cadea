/*
 * Drives the tutorial hand and the node highlights along a level's solution path (successSteps)
 * while a guide level is active. The level loader passes in the solution and the node controllers
 * through init. After each accepted move it calls increaseIndex and then playAnim, so
 * currentStepIndex counts the moves made. playAnim shows a tap on the first node, and after that a
 * drag from the previous step to the next one. skipGuide sets isSkipNewbie, which ends guidance
 * for the rest of this component's life.
 */
using System.Collections.Generic;
using UnityEngine;

public class OneStrokeGuideManager : MonoBehaviour {

	public static OneStrokeGuideManager instance;
	

	private List<int> successSteps;
	private int currentStepIndex = 0;
	private Dictionary<int, OneStrokeNodeController> nodeControllers;

	public GameObject fingerIns;
	public GuideHand guideHand;

	private bool isSkipNewbie = false;


	void Awake() {
		instance = this;
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void init(List<int> successSteps, Dictionary<int, OneStrokeNodeController> nodeControllers) {
		this.successSteps = successSteps;
		this.nodeControllers = nodeControllers;
	}

	public void playAnim() {
		if (!isInGuideLevel() || currentStepIndex >= successSteps.Count) {
			return;
		}
		if (currentStepIndex == 0) {
			nodeControllers[successSteps[0]].playNodeAnim();

			Vector3 position = OneStrokeAreaUtils.instance.getNodePosition(successSteps[0]);
			fingerIns.transform.localPosition = position;
			// fingerIns works as a converter: setting its local position to a grid position and
			// reading back its world position gives the target for the hand.
			Vector3 targetPosition = fingerIns.transform.position;
			guideHand.StartTapAnimCoroutine(targetPosition, 1.0f, 1.0f);

		} else {
			// Clear the highlight on the previous step's node and, if that node has a wormhole, on
			// its partner too.
			if (nodeControllers[successSteps[currentStepIndex - 1]].getNode().getWormHoleIndex() != -1 ) {
				
				nodeControllers[nodeControllers[successSteps[currentStepIndex - 1]].getNode().getWormHoleIndex()].stopNodeAnim();
				nodeControllers[successSteps[currentStepIndex - 1]].stopNodeAnim();
			} else {
				
				nodeControllers[successSteps[currentStepIndex - 1]].stopNodeAnim();
			}

			Vector3 position0 = OneStrokeAreaUtils.instance.getNodePosition(successSteps[currentStepIndex - 1]);
			Vector3 position1 = OneStrokeAreaUtils.instance.getNodePosition(successSteps[currentStepIndex]);
			// When the next solution node has a wormhole, the partner is lit and the drag ends
			// there instead.
			if (nodeControllers[successSteps[currentStepIndex]].getNode().getWormHoleIndex() != -1 ) {
				int holeIndex = nodeControllers[successSteps[currentStepIndex]].getNode().getWormHoleIndex();
				nodeControllers[holeIndex].playNodeAnim();
				position1 = OneStrokeAreaUtils.instance.getNodePosition(holeIndex);
			} else {
				nodeControllers[successSteps[currentStepIndex]].playNodeAnim();
				position1 = OneStrokeAreaUtils.instance.getNodePosition(successSteps[currentStepIndex]);
			}
			guideHand.StopGuideAnim();

			fingerIns.transform.localPosition = position0;
			Vector3 targetPosition0 = fingerIns.transform.position;

			fingerIns.transform.localPosition = position1;
			Vector3 targetPosition1 = fingerIns.transform.position;

			// Put the finger back on the start point so the move animation begins there.
			fingerIns.transform.localPosition = position0;
			
			guideHand.StartMoveOnlyAnimCoroutine(new Vector3[]{targetPosition0, targetPosition1}, 0.5f, 0.2f);
		}
		
	}

	public bool isInGuideLevel() {
		
		return LevelManager.isGuideLevel() && !isSkipNewbie;
	}
	
	public void increaseIndex() {
		currentStepIndex++;
	}

	public void skipGuide() {
		if (isInGuideLevel()) {
			guideHand.StopGuideAnim();
			isSkipNewbie = true;
			// Removes the highlight from the pending target, or from its wormhole partner,
			// matching what playAnim lit. The previous step's node is then lit again.
			if (nodeControllers[successSteps[currentStepIndex]].getNode().getWormHoleIndex() != -1 ) {
				nodeControllers[nodeControllers[successSteps[currentStepIndex]].getNode().getWormHoleIndex()].stopNodeAnim();
			} else {
				nodeControllers[successSteps[currentStepIndex]].stopNodeAnim();
			}
			if (currentStepIndex > 0) {
				nodeControllers[successSteps[currentStepIndex - 1]].playNodeAnim();
			}
		}


	}
}
