/*
 * Builds the playable board for the current level and runs the move rules, undo, hint and win
 * check. init tears down any previous node and line objects, loads the level, spawns one node
 * controller per node and one line object per connected pair, and then hands the solution to the
 * guide manager. Taps arrive through canGoToIndex and gotoNode, which append to steps, the path
 * walked so far. Undo pops from that path, and the hint and reset UI events rebuild the board
 * through init. Direction changes during play are made on nodesCopied.
 */
using System.Collections.Generic;
using Hawk;
using UnityEngine;

public class OneStrokeLevelLoader : MonoBehaviour {

	public static OneStrokeLevelLoader instance;

	public GameObject nodePrefab;
	public GameObject nodeLinesPrefab;

	public GameObject nodesPanel;
	public GameObject nodeLinesPanel;

	private List<int> successSteps;
	private Dictionary<int, OneStrokeNode> nodesCopied;
	private Dictionary<int, OneStrokeNode> nodesOri;

	Dictionary<string, OneStrokeNodeLines> nodeLines = new Dictionary<string, OneStrokeNodeLines>();
	Dictionary<int, OneStrokeNodeController> nodeControllers = new Dictionary<int, OneStrokeNodeController>();

	/// <summary>
	/// Node indexes visited so far. When a move lands on a wormhole node, the index recorded is its
	/// wormhole exit. Only init clears this list.
	/// </summary>
	List<int> steps = new List<int>();

	/// <summary>
	/// In hint mode, hintStep is the position in successSteps the player must reach next. It is -1
	/// and hintMode is false when no hint is running.
	/// </summary>
	private int hintStep = -1;
	private bool hintMode = false;

	/// <summary>
	/// Listeners are registered here and removed in OnDestroy, so the event manager does not keep
	/// calling a destroyed loader.
	/// </summary>
	void Awake() {
		Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Game_Hint, this.hint);
		Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Game_Reset, this.refresh);
		Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Game_Undo, this.undo);
		Singleton<HUIEventManager>.Instance.AddUIEventListener(enUIEventID.UI_Skip_NewbieGuide, this.skipNewbie);
	}

	void OnDestroy() {
		Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Hint, this.hint);
		Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Reset, this.refresh);
		Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Undo, this.undo);
		Singleton<HUIEventManager>.Instance.RemoveUIEventListener(enUIEventID.UI_Skip_NewbieGuide, this.skipNewbie);
	}

	// Use this for initialization
	void Start () {
		instance = this;

		init();
	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Safe to call repeatedly. It resets the hint state, the sound index and the finger line,
	/// destroys every node and line object from the previous build, and clears steps before
	/// building again.
	/// </summary>
	public void init () {
		hintStep = -1;
		hintMode = false;

		OneStrokeNodeController.resetAudioIndex();
		OneStrokeFingerLineController.instance.init();
		foreach(KeyValuePair<int, OneStrokeNodeController> entry in nodeControllers)
		{
			OneStrokeNodeController ctrl = entry.Value;
			Destroy(ctrl.gameObject);
		}
		nodeControllers.Clear();


		foreach(KeyValuePair<string, OneStrokeNodeLines> entry in nodeLines)
		{
			OneStrokeNodeLines lines = entry.Value;
			Destroy(lines.gameObject);
		}
		nodeLines.Clear();
		steps.Clear();


		OneStrokeLevelData levelData = OneStrokeLevelManager.getLevel(LevelManager.getCurrentSection().Id, LevelManager.currentLevel);
		nodesOri = levelData.getNodes();

		// Moves change directions on nodesCopied, while nodesOri keeps what getNodes returned.
		nodesCopied = copyNodes(nodesOri);

		successSteps = levelData.getSteps();

		bool hasWormhole = false;
		bool containsMultiLine = false;
		bool hasOneDirectionLine = false;
		bool hasChangeDirectionNode = false;

		foreach(KeyValuePair<int, OneStrokeNode>  entry in nodesCopied) {
			OneStrokeNode node = entry.Value;

			Vector3 position = OneStrokeAreaUtils.instance.getNodePosition(node.getNodeIndex());

			GameObject nodeObj = Instantiate(nodePrefab, nodesPanel.transform);

			OneStrokeNodeController nodeController = nodeObj.GetComponent<OneStrokeNodeController>();
			nodeController.setNode(node);

			nodeControllers[node.getNodeIndex()] = nodeController;

			if (node.isTriggerToChangeDirection()) {
				hasChangeDirectionNode = true;
			}
			
			if (node.getWormHoleIndex() != -1) {
				hasWormhole = true;
			}

			List<int> twoWayNextIndexs = node.getNextIndexsTwoWay();
			if (twoWayNextIndexs != null) {
				for (int i = 0; i < twoWayNextIndexs.Count; i++) {

					int nodeIndex = twoWayNextIndexs[i];

					string linesString = OneStrokeNodeLines.getNodeLinesString(node.getNodeIndex(), nodeIndex);
					// A pair that already has a line object is skipped, so repeated neighbour
					// entries build only one object.
					if (nodeLines.ContainsKey(linesString)) {
						continue;
					}

					// Repeats of a neighbour index mean parallel lines. A list of [3, 3, 5] gives
					// the pair with node 3 a lineNum of 2 and the pair with node 5 a lineNum of 1.
					int lineNum = twoWayNextIndexs.FindAll(
						delegate(int n) { return n == nodeIndex; }
					).Count;

					GameObject nodeLinesObj = Instantiate(nodeLinesPrefab, nodeLinesPanel.transform);
					OneStrokeNodeLines nodeLinesController = nodeLinesObj.GetComponent<OneStrokeNodeLines>();
					nodeLinesController.setLines(node.getNodeIndex(), nodeIndex, lineNum);

					if (lineNum > 1) {
						containsMultiLine = true;
					}
					
					nodeLines.Add(linesString, nodeLinesController);
				}
			}


			List<int> oneWayNextIndexs = node.getNextIndexsOneWay();


			if (oneWayNextIndexs != null) {
				for (int i = 0; i < oneWayNextIndexs.Count; i++) {

					int nodeIndex = oneWayNextIndexs[i];

					string linesString = OneStrokeNodeLines.getNodeLinesString(node.getNodeIndex(), nodeIndex);
					if (nodeLines.ContainsKey(linesString)) {
						continue;
					}

					int lineNum = oneWayNextIndexs.FindAll(
						delegate(int n) { return n == nodeIndex; }
					).Count;

					GameObject nodeLinesObj = Instantiate(nodeLinesPrefab, nodeLinesPanel.transform);
					OneStrokeNodeLines nodeLinesController = nodeLinesObj.GetComponent<OneStrokeNodeLines>();

					// A one-way line can flip if either endpoint is a direction-changing node, so
					// the line object is told this when it is created.
					bool changeDirection = nodesCopied[node.getNodeIndex()].isTriggerToChangeDirection() || nodesCopied[nodeIndex].isTriggerToChangeDirection();

					nodeLinesController.setOneDirectionLines(node.getNodeIndex(), nodeIndex, lineNum, changeDirection);

					if (lineNum > 1) {
						containsMultiLine = true;
					}
					hasOneDirectionLine = true;
					
					nodeLines.Add(linesString, nodeLinesController);
				}
			}
		}

		// The flags collected above choose which rule explanations the guide view shows. The short
		// timer defers showing it.
		Timer.Register(0.01f, () => OnestrokeUserGuideView.showGuide(containsMultiLine, hasWormhole, hasOneDirectionLine, hasChangeDirectionNode));
		OneStrokeGuideManager.instance.init(successSteps, nodeControllers);
		OneStrokeGuideManager.instance.playAnim();	

		// During a guide level, undo stays disabled until skipNewbie enables it. It starts
		// non-interactable here because steps is empty.
		if (!LevelManager.isGuideLevel()) {
			Timer.Register(0.01f, () => {
				Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Enable_GameViewUndoButton);
			}, null, false, false, null);
		}
		Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Set_UndoButtonInteractable, new stUIEventParams() { bool_param1 = false });

	}

	/// <summary>
	/// Keys of the result come from each source node's getNodeIndex, not from the source
	/// dictionary's keys.
	/// </summary>
	Dictionary<int, OneStrokeNode> copyNodes(Dictionary<int, OneStrokeNode> oriNodes) {
		Dictionary<int, OneStrokeNode> nodes = new Dictionary<int, OneStrokeNode>();
		foreach(KeyValuePair<int, OneStrokeNode>  entry in oriNodes) {
			OneStrokeNode node = entry.Value;
			nodes.Add(node.getNodeIndex(), node.copy());
		}
		return nodes;
	}

	/// <summary>
	/// Builds a four-node level on the grid corners, which are 0, 8, 80 and 72 when NODE_COUNT is
	/// 9, joined in a two-way loop. Node 80 changes direction and has an extra one-way line to 0.
	/// The six-step solution 0, 8, 80, 0, 72, 80 uses every line exactly once.
	/// </summary>
	OneStrokeLevelData getTestLevelData() {
		OneStrokeLevelData levelData = new OneStrokeLevelData();

		#region node
		Dictionary<int, OneStrokeNode> nodes = new Dictionary<int, OneStrokeNode>();

		OneStrokeNode node0 = new OneStrokeNode();
		node0.setNodeIndex(0);
		List<int> nextIndexs0 = new List<int>();
		nextIndexs0.Add(OneStrokeAreaUtils.NODE_COUNT - 1);
		nextIndexs0.Add(OneStrokeAreaUtils.NODE_COUNT * (OneStrokeAreaUtils.NODE_COUNT - 1));
		node0.setNextIndexsTwoWay(nextIndexs0);
		nodes.Add(node0.getNodeIndex(), node0);

		OneStrokeNode node1 = new OneStrokeNode();
		node1.setNodeIndex(OneStrokeAreaUtils.NODE_COUNT - 1);
		List<int> nextIndexs1 = new List<int>();
		nextIndexs1.Add(0);
		nextIndexs1.Add(OneStrokeAreaUtils.NODE_COUNT * OneStrokeAreaUtils.NODE_COUNT - 1);
		node1.setNextIndexsTwoWay(nextIndexs1);
		nodes.Add(node1.getNodeIndex(), node1);

		OneStrokeNode node2 = new OneStrokeNode();
		node2.setNodeIndex(OneStrokeAreaUtils.NODE_COUNT * OneStrokeAreaUtils.NODE_COUNT - 1);
		List<int> nextIndexs2 = new List<int>();
		nextIndexs2.Add(OneStrokeAreaUtils.NODE_COUNT * (OneStrokeAreaUtils.NODE_COUNT - 1));
		nextIndexs2.Add(OneStrokeAreaUtils.NODE_COUNT - 1);

		node2.setTriggerToChangeDirection(true);

		node2.setNextIndexsTwoWay(nextIndexs2);

		List<int> oneNextIndexs2 = new List<int>();
		oneNextIndexs2.Add(0);

		node2.setNextIndexsOneWay(oneNextIndexs2);
		nodes.Add(node2.getNodeIndex(), node2);

		OneStrokeNode node3 = new OneStrokeNode();
		node3.setNodeIndex(OneStrokeAreaUtils.NODE_COUNT * (OneStrokeAreaUtils.NODE_COUNT - 1));
		List<int> nextIndexs3 = new List<int>();
		nextIndexs3.Add(0);
		nextIndexs3.Add(OneStrokeAreaUtils.NODE_COUNT * OneStrokeAreaUtils.NODE_COUNT - 1);
		node3.setNextIndexsTwoWay(nextIndexs3);
		nodes.Add(node3.getNodeIndex(), node3);

		levelData.setNodes(nodes);
		#endregion

		#region steps
		List<int> steps = new List<int>();
		steps.Add(0);
		steps.Add(OneStrokeAreaUtils.NODE_COUNT - 1);
		steps.Add(OneStrokeAreaUtils.NODE_COUNT * OneStrokeAreaUtils.NODE_COUNT - 1);
		steps.Add(0);
		steps.Add(OneStrokeAreaUtils.NODE_COUNT * (OneStrokeAreaUtils.NODE_COUNT - 1));
		steps.Add(OneStrokeAreaUtils.NODE_COUNT * OneStrokeAreaUtils.NODE_COUNT - 1);
		levelData.setSteps(steps);
		#endregion

		return levelData;
	}



	/// <summary>
	/// Three rule sets are tried in order. In a guide level the tap must be the next solution node,
	/// or that node's wormhole partner. In hint mode the same test uses hintStep. Otherwise the tap
	/// must follow a line from the last visited node. When the next solution node has a wormhole, a
	/// first tap (steps.Count or hintStep equal to 0) is accepted anywhere.
	/// </summary>
	public bool canGoToIndex(int nodeIndex) {
		if (OneStrokeGuideManager.instance.isInGuideLevel()) {
			if (nodeControllers[successSteps[steps.Count]].getNode().getWormHoleIndex() != -1) {
				if (steps.Count == 0) {
					return true;
				}
				return nodeIndex == nodeControllers[successSteps[steps.Count]].getNode().getWormHoleIndex();
			} else {
				return nodeIndex == successSteps[steps.Count];
			}
		} else if (hintMode) {
			if (nodeControllers[successSteps[hintStep]].getNode().getWormHoleIndex() != -1) {
				if (hintStep == 0) {
					return true;
				}
				return nodeControllers[successSteps[hintStep]].getNode().getWormHoleIndex() == nodeIndex;
			} else {
				return successSteps[hintStep] == nodeIndex;
			}
		} else {
			if (steps == null || steps.Count == 0) {
				return true;
			}

			if (nodeIndex == steps[steps.Count - 1]) {
				return false;
			}

			string key = OneStrokeNodeLines.getNodeLinesString(steps[steps.Count - 1], nodeIndex);
			if (!nodeLines.ContainsKey(key)) {
				return false;
			}

			OneStrokeNodeLines nodeLinesController = nodeLines[key];
			if (nodeLinesController == null) {
				return false;
			}

			// The pair's line object decides whether travel toward nodeIndex is allowed.
			return nodeLinesController.canGoToIndex(nodeIndex);			

		}
	}

	public OneStrokeNodeController getCurrentFingerNodeController() {
		if (steps.Count == 0) {
			return null;
		}
		return nodeControllers[steps[steps.Count - 1]];
	}

	/// <summary>
	/// Assumes canGoToIndex has passed. The line is looked up with the dictionary indexer, which
	/// throws if the pair has no line.
	/// </summary>
	public void gotoNode(int nodeToIndex) {

		// The first tap only marks the start node, and no line is used.
		if (steps.Count == 0) {
			steps.Add(nodeToIndex);
			nodeControllers[nodeToIndex].playNodeAnim();

			nodeControllers[nodeToIndex].setAsStartNode(true);

		} else {
			string key = OneStrokeNodeLines.getNodeLinesString(steps[steps.Count - 1], nodeToIndex);
			OneStrokeNodeLines nodeLinesController = nodeLines[key];

			// Uses up one of the pair's lines. Undo gives it back with increaseLine.
			nodeLinesController.decreaseLine();

			OneStrokeNodeController nodeToController = nodeControllers[nodeToIndex];

			OneStrokeNode toNode = nodeToController.getNode();

			// Landing on a wormhole moves the finger to its exit, and the exit index is what goes
			// into steps.
			if (toNode.getWormHoleIndex() != -1) {

				nodeControllers[steps[steps.Count - 1]].stopNodeAnim();
				steps.Add(toNode.getWormHoleIndex());
				nodeControllers[steps[steps.Count - 1]].playNodeAnim();

			} else {

				nodeControllers[steps[steps.Count - 1]].stopNodeAnim();

				steps.Add(nodeToIndex);
				nodeControllers[steps[steps.Count - 1]].playNodeAnim();
			}
			
			if (toNode.isTriggerToChangeDirection()) {
				// changeOneWayDirection updates nodesCopied and returns the neighbours whose lines
				// must flip. Each of those lines is keyed by the neighbour and the trigger node.
				List<int> linesToChange = toNode.changeOneWayDirection(nodesCopied);
				for (int i = 0; i < linesToChange.Count; i++) {
					string linesChangeKey = OneStrokeNodeLines.getNodeLinesString(linesToChange[i], toNode.getNodeIndex());
					nodeLines[linesChangeKey].changeDirection();
				}
			}
		}

		// In hint mode, hintNext runs the success check itself after it advances.
		if (hintMode) {
			hintNext();
		} else {
			checkSuccess();
		}

		// The guide manager counts every move, then animates toward its next solution step.
		OneStrokeGuideManager.instance.increaseIndex();
		OneStrokeGuideManager.instance.playAnim();

		Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Set_UndoButtonInteractable, new stUIEventParams() { bool_param1 = true });
	}

	/// <summary>
	/// Enables undo after a short delay and stops the guide. isInGuideLevel then returns false, so
	/// canGoToIndex falls back to the line rules.
	/// </summary>
	public void skipNewbie(HUIEvent huiEvent) {
		Timer.Register(0.01f, () => {
			Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Enable_GameViewUndoButton);
		}, null, false, false, null);
		OneStrokeGuideManager.instance.skipGuide();
	}

	public void undo(HUIEvent huiEvent) {
		
		if (hintMode) {
			return;
		}

		if (steps.Count <= 0) {
			return;
		}

		AudioManager.PlayOneShot(eAudioId.audio_logic_cancel);
		if (steps.Count > 1) {
			

			OneStrokeNode node = nodeControllers[steps[steps.Count - 1]].getNode();
			OneStrokeNode preNode = nodeControllers[steps[steps.Count - 2]].getNode();

			// steps holds a wormhole's exit, but the line was used to reach the entry. The exit's
			// wormhole index is followed back to find the line shared with the previous node.
			if (node.getWormHoleIndex() != -1) {
				node = nodesCopied[node.getWormHoleIndex()];
			}

			string key = OneStrokeNodeLines.getNodeLinesString(node.getNodeIndex(),  preNode.getNodeIndex());
			OneStrokeNodeLines nodeLinesController = nodeLines[key];
			
			nodeLinesController.increaseLine();

			//判断是否应该回滚双向线的方向
			if (nodeControllers[steps[steps.Count - 1]].getNode().isTriggerToChangeDirection()) {

				OneStrokeNode toNode = nodeControllers[steps[steps.Count - 1]].getNode();
				// Calling changeOneWayDirection a second time on the same node reverses the flip
				// made in gotoNode.
				List<int> linesToChange = toNode.changeOneWayDirection(nodesCopied);

				for (int i = 0; i < linesToChange.Count; i++) {
					string linesChangeKey = OneStrokeNodeLines.getNodeLinesString(linesToChange[i], toNode.getNodeIndex());
					nodeLines[linesChangeKey].changeDirection();
				}
			}

			nodeControllers[steps[steps.Count - 1]].stopNodeAnim();
		
			steps.RemoveAt(steps.Count - 1);
			nodeControllers[steps[steps.Count - 1]].playNodeAnim();

		} else {

			// Removing the only step undoes the start tap: the start marker is cleared and undo is
			// disabled again.
			nodeControllers[steps[steps.Count - 1]].stopNodeAnim();
			nodeControllers[steps[steps.Count - 1]].setAsStartNode(false);
			steps.RemoveAt(steps.Count - 1);
			Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Set_UndoButtonInteractable, new stUIEventParams() { bool_param1 = false });
		}

		OneStrokeFingerLineController.instance.clearLineRenderPos();
	}


	/// <summary>
	/// Restarts the level through init and leads the player through successSteps from the first
	/// node. A second request while a hint is running is ignored. The hint button stays disabled
	/// until a reset re-enables it.
	/// </summary>
	public void hint(HUIEvent huiEvent) {
		
		if (hintMode) {
			return;
		}
		init();
		hintMode = true;
		hintStep = 0;

		nodeControllers[successSteps[hintStep]].playNodeAnim();
		Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Set_GameHitButtonInteractable, new stUIEventParams() { bool_param1 = false });

		Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Set_UndoButtonInteractable, new stUIEventParams() { bool_param1 = false });
	}


	/// <summary>
	/// Called after each hint move. It clears the highlights on the node just reached, on the hint
	/// target and on the target's wormhole partner. It then advances hintStep and lights the next
	/// target, or that target's wormhole partner if it has one.
	/// </summary>
	void hintNext() {
		nodeControllers[steps[steps.Count - 1]].stopNodeAnim();
		nodeControllers[successSteps[hintStep]].stopNodeAnim();
		if (nodeControllers[successSteps[hintStep]].getNode().getWormHoleIndex() != -1) {
			nodeControllers[nodeControllers[successSteps[hintStep]].getNode().getWormHoleIndex()].stopNodeAnim();
		}


		hintStep++;
		// hintStep now equals steps.Count. Once the path is complete there is no next target, and
		// successSteps[hintStep] would be out of range.
		if (checkSuccess()) {
			return;
		}
		
		if (nodeControllers[successSteps[hintStep]].getNode().getWormHoleIndex() != -1) {
			nodeControllers[nodeControllers[successSteps[hintStep]].getNode().getWormHoleIndex()].playNodeAnim();
		} else {
			nodeControllers[successSteps[hintStep]].playNodeAnim();
		}
		
	}

	/// <summary>
	/// A win means having as many steps as the solution has. It finishes the finger line, stops the
	/// last highlight, ends any guide and reports completion to LevelManager.
	/// </summary>
	bool checkSuccess () {
		if (steps.Count == successSteps.Count) {
			LogUtil.Log("=========Success");
			OneStrokeFingerLineController.instance.complete();
			nodeControllers[steps[steps.Count - 1]].stopNodeAnim();
			OneStrokeGuideManager.instance.skipGuide();
			LevelManager.levelComplete();
			return true;
		}
		return false;
	}


	/// <summary>
	/// Reset rebuilds the board and re-enables the hint button that hint disabled.
	/// </summary>
	public void refresh(HUIEvent huiEvent) {
		init();
		Singleton<HUIEventManager>.Instance.DispatchUIEvent(enUIEventID.UI_Set_GameHitButtonInteractable, new stUIEventParams() { bool_param1 = true });
	}
	
	public void toHome() {
		UnityEngine.SceneManagement.SceneManager.LoadScene("Home");
		
	}

}
