/*
 * Builds and runs a plumber puzzle level inside a UI grid. It loads a section's level data through
 * GameConfig, spawns one pooled empty cell per grid vertex and places each level pipe from
 * PipeManager into the cell with the matching vertex. The pipes go to a lazily built LevelChecker,
 * which recolors the network and reports back through the ILevelCheckerCallBack methods. Start
 * must run first, since it fetches the "Pipes" pool, hooks the load callback and loads
 * LevelManager's current section and level. After a successful load outside editor mode, the
 * callback either starts the step-by-step guide or hides the guide hand. Hints, front resets and
 * completion share mCachesPipe and the cached checker, which the load callback and completion
 * discard so the next access rebuilds it from the current children.
 */
using Hawk;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Plumber
{
    public class LevelGenerator : MonoSingleton<LevelGenerator>, ILevelCheckerCallBack
    {
        /// <summary>
        /// Prefix for section data paths; LoadLevel(int, int) appends the section id to it.
        /// </summary>
        private static string RES_LEVEL_DATA_STR = System.IO.Path.Combine("LevelData", "plumber_section_");
        /// <summary>
        /// Pool prefab name spawned for every empty grid cell.
        /// </summary>
        public const string RES_PIPES_EMPTY_NAME = "PipesEmpty";
        /// <summary>
        /// Raised through a short timer at the end of LoadLevel(Ls_Pipe), with true only when the
        /// level loaded successfully; Start subscribes and OnDestroy unsubscribes.
        /// </summary>
        private event System.Action<bool> onLoadLevelCallback;

        /// <summary>
        /// Grid size; SetMatrix overwrites both from each loaded level, and MaxCell also sets the
        /// layout column count and the cell size.
        /// </summary>
        public int MaxRow = 5;
        public int MaxCell = 5;
        /// <summary>
        /// When true, the load callback is not raised and the checker is built with no callback
        /// target.
        /// </summary>
        public bool IsEditor = false;
        public Transform TempRoot;
        [SerializeField]
        protected List<EmptyPipeComponent> emptyTransList = new List<EmptyPipeComponent>();
        protected SpawnPool spawnPool; //pool
        /// <summary>
        /// Pipes placed by the latest load; used for the multi-color check, guide setup and locking
        /// every pipe on completion.
        /// </summary>
        public List<PipeComponent> mCachesPipe = new List<PipeComponent>();
        UnityEngine.UI.GridLayoutGroup gridLayoutGroup;

        /// <summary>
        /// One slot per grid cell, sized to the level at load; Clear destroys whatever objects are
        /// stored here.
        /// </summary>
        GameObject[,] m_PipesData;
        PipeComponent[,] GetV;
        /// <summary>
        /// Level index resolved by LoadNextLevel and overwritten with the level's Id when a
        /// non-null level is loaded.
        /// </summary>
        int m_CurrentLevelIndex;
        protected int mCurrentSectionIndex;
        protected int mCurrentLevelIndex;
        protected Section mCurrentSection;
        private Ls_Pipe _mCurrentLevel;
        protected Ls_Pipe mCurrentLevel
        {
            get
            {
                return _mCurrentLevel;
            }
            set
            {
                _mCurrentLevel = value;

            }
        }
        Transform guideHand;
        CanvasGroup canvas;
        Canvas plumberCanvas;
        /// <summary>
        /// Normal pipes of a guide level in mCachesPipe order; the head is the only one made
        /// clickable and pointed at by the guide hand.
        /// </summary>
        private Queue<PipeComponent> guideQueue = new Queue<PipeComponent>();
        protected override void Awake()
        {
            gridLayoutGroup = GetComponent<UnityEngine.UI.GridLayoutGroup>();
        }
        /// <summary>
        /// Subtracts 4 units of spacing for each gap between columns from both width and height,
        /// then divides by MaxCell. Example: a 500x500 rect with MaxCell 5 gives space 16 and (484,
        /// 484) / 5 = (96.8, 96.8). Height is divided by MaxCell as well, not MaxRow.
        /// </summary>
        public Vector2 GetCellSize()
        {
            var size = this.GetComponent<RectTransform>().rect.size;
            var space = 4 * (MaxCell - 1);

            var width = size.x - space;
            var height = size.y - space;
            var s = new Vector2(width, height);
            return s / MaxCell;
        }
        public void SetMatrix(int maxRow, int maxCell)
        {
            MaxRow = maxRow;
            MaxCell = maxCell;
        }

        /// <summary>
        /// Resets each cell's point data and white background before returning it to the pool, so a
        /// reused cell starts clean.
        /// </summary>
        protected void RecyleEmptyGrid()
        {
            foreach (var v in emptyTransList)
            {
                var pp = v.GetComponent<PipePoint>();
                if (pp)
                {
                    pp.Reset();
                }
                var colors = v.GetComponent<PipeColor>();
                if (colors)
                {
                    colors.SetBackGroundColor(PipeColor.COLOR_WHITE);
                }
                spawnPool.Despawn(v.transform, spawnPool.transform);
            }
            emptyTransList.Clear();
        }
        /// <summary>
        /// Cell at row i, column j gets vertex i * cell + j and a name such as "1x2x7" with 5
        /// columns. Spawning in row-major order lets the GridLayoutGroup, constrained to MaxCell
        /// columns, lay cells out where their vertices say.
        /// </summary>
        protected void GenEmptyGrid(int row, int cell)
        {
            RecyleEmptyGrid();
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < cell; j++)
                {
                    var x = i;
                    var y = j;
                    var v = x * cell + y;

                    Transform t = spawnPool.Spawn(RES_PIPES_EMPTY_NAME, this.transform);
                    EmptyPipeComponent ep = t.GetOrAddComponent<EmptyPipeComponent>();
                    t.name = string.Format("{0}x{1}x{2}", x, y, v);
                    t.localPosition = UnityEngine.Vector3.zero;
                    ep.Vertex = v;
                    emptyTransList.Add(ep);

                    PipePoint pp = t.GetOrAddComponent<PipePoint>();
                    pp.SetValue(x, y, v);
                    // Ensures the cell carries a PipeColor, which RecyleEmptyGrid later resets.
                    var pc = t.GetOrAddComponent<PipeColor>();
                }
            }
            ResetGridLayoutGroup();
        }
        /// <summary>
        /// Must run after MaxCell is set, so the column constraint and cell size match the new
        /// grid.
        /// </summary>
        void ResetGridLayoutGroup()
        {
            gridLayoutGroup.constraintCount = MaxCell;
            gridLayoutGroup.cellSize = GetCellSize();
        }

        /// <summary>
        /// Destroys the stored pipe objects and takes LevelManager.currentLevel as the index,
        /// wrapping to 0 when it reaches the section's level count (10 levels, index 10 → 0). The
        /// index is then passed on as a level Id and loaded after the delay through a coroutine.
        /// </summary>
        public void LoadNextLevel(float delay = 0f)
        {
            Clear();
            m_CurrentLevelIndex = LevelManager.currentLevel;
            if (m_CurrentLevelIndex >= mCurrentSection.Levels.Count)
            {
                m_CurrentLevelIndex = 0;
            }
            StartCoroutine(__LoadLevelDelay(m_CurrentLevelIndex, delay));
        }
        IEnumerator __LoadLevelDelay(int levelId, float delay)
        {
            yield return new WaitForSeconds(delay);
            LoadLevel(levelId);
        }
        public void Clear()
        {
            int w = m_PipesData.GetLength(0);
            int h = m_PipesData.GetLength(1);
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    GameObject.DestroyImmediate(m_PipesData[x, y]);
                }
            }
        }
        /// <summary>
        /// Fetches and deserializes the section only when none is cached or its id differs, so
        /// repeated loads within one section reuse it.
        /// </summary>
        public void LoadLevel(int sectionId, int levelId)
        {
            string path = RES_LEVEL_DATA_STR + sectionId;
            string str = string.Empty;
            if (mCurrentSection == null || mCurrentSection.Id != sectionId)
                mCurrentSection = GameConfig.GetSectionObject<Section>(GameType.PLUMBER, sectionId, (string sectionStr) => { return JsonHelper.DeserializeObject<Section>(sectionStr); });
            LoadLevel(levelId);
        }
        /// <summary>
        /// Looks the level up by its Id, not by list position; when that lookup finds nothing, Find
        /// yields null and LoadLevel(Ls_Pipe) builds a blank level.
        /// </summary>
        public void LoadLevel(int levelId)
        {
            if (mCurrentSection != null || mCurrentSection.Id != LevelManager.currentSection)
            {
                mCurrentLevel = mCurrentSection.Levels.Find(s => { return s.Id == levelId; });
            }
            LoadLevel(mCurrentLevel);
        }
        /// <summary>
        /// Returns every PipeComponent under this transform to PipeManager, then empties
        /// mCachesPipe.
        /// </summary>
        void RecylePipeComponents()
        {
            var pipeComponents = this.transform.GetComponentsInChildren<PipeComponent>();
            foreach (var pipe in pipeComponents)
            {
                if (pipe != null)
                {
                    MonoSingleton<PipeManager>.Instance.Recyle(pipe.gameObject);
                }
            }
            mCachesPipe.Clear();
        }
        /// <summary>
        /// The result starts as LoadLevelFailure and becomes Success only after every pipe is
        /// placed; any exception is logged and its message becomes result.param.
        /// </summary>
        public LoadLevelObj LoadLevel(Ls_Pipe pipes)
        {
            var result = new LoadLevelObj()
            {
                eElevelStatu = ELevelStatu.LoadLevelFailure
            };
            string str = string.Empty;
            try
            {

                if (pipes == null)
                {
                    // A null level becomes a blank MaxRow x MaxCell level whose Id is
                    // mCurrentLevelIndex.
                    mCurrentLevel = new Ls_Pipe(MaxRow, MaxCell);
                    mCurrentLevel.Id = mCurrentLevelIndex;
                }
                else
                {
                    mCurrentLevel = pipes;
                    m_CurrentLevelIndex = pipes.Id;
                }
                // Old pipes are recycled and the empty grid rebuilt at the level's size before
                // validation, so an invalid level still leaves an empty grid of its dimensions.
                RecylePipeComponents();
                SetMatrix(mCurrentLevel.MaxRow, mCurrentLevel.MaxCell);
                GenEmptyGrid(MaxRow, MaxCell);
                PipeRecording.SetBaseDirectedDenseGraph(MaxRow, MaxCell);
                if (mCurrentLevel == null)
                {
                    // Failure message for a missing level; the result stays a failure.
                    str = "关卡数据为空";
                }
                else if (!mCurrentLevel.IsValid())
                {
                    str = "关卡数据基本校验失败：" + JsonHelper.SerializeObject(pipes);
                }
                else
                {
                    m_PipesData = new GameObject[mCurrentLevel.MaxRow, mCurrentLevel.MaxCell];
                    GetV = new PipeComponent[mCurrentLevel.MaxRow, mCurrentLevel.MaxCell];
                    //生成管道
                    foreach (var v in mCurrentLevel.Pipes)
                    {
                        var node = v;

                        // Each pipe takes its type from the level via the node's vertex, plus its
                        // target and current fronts.
                        PipeComponent trans = MonoSingleton<PipeManager>.Instance.GetPipeComponent(node.PipeNumber, node.CurrentFront);
                        trans.BasePipe.SetPipeType(mCurrentLevel.GetPipeType(node.Value));
                        trans.BasePipe.TargetFront = node.TargetFront;
                        trans.SetFront(node.CurrentFront);
                        trans.transform.localPosition = Vector3.zero;
                        if (trans != null)
                        {
                            mCachesPipe.Add(trans);
                        }

                        // The pipe is parented under the empty cell whose Vertex equals the node
                        // value, so the vertex alone decides where it appears.
                        EmptyPipeComponent emptyPipe = emptyTransList.Find(s => { return s.Vertex == node.Value; });
                        trans.transform.SetParent(emptyPipe.GetPipeRoot());
                        trans.transform.localPosition = Vector3.zero;
                        trans.transform.localEulerAngles = Vector3.zero;
                        var deltaSize = MonoSingleton<LevelGenerator>.Instance.GetCellSize();

                        // Scale is relative to 188 units: a 96.8 cell rounds to 97, giving 97 /
                        // 188 ≈ 0.516.
                        float scaleX = Mathf.RoundToInt(deltaSize.x) / 188f;
                        float scaleY = Mathf.RoundToInt(deltaSize.y) / 188f;
                        trans.transform.localScale = new Vector3(scaleX, scaleY, 1);
                        // Sources and destinations keep the level's color; all other pipes start
                        // white.
                        if (trans.BasePipe.IsSource())
                        {
                            trans.eColor = node.eColor;
                        }
                        else if (trans.BasePipe.IsDestination())
                        {
                            trans.eColor = node.eColor;
                        }
                        else
                        {
                            trans.eColor = EColor.White;
                        }
                        trans.Vertex = node.Value;
                        trans.SetTestName();
                        var canvas = trans.transform.GetOrAddComponent<CanvasGroup>();
                        canvas.blocksRaycasts = false;
                    }
                    // The first color rebuild and completion check run once all pipes are placed,
                    // creating the checker from the current children if none is cached.
                    GetLevelResultObj();
                    str = string.Empty;
                    result.eElevelStatu = ELevelStatu.Success;
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogException(ex);
                str = ex.Message;
            }
            result.param = str;

            // Only destinations are examined, and the loop stops at the first multi-color one, so
            // the flag ends true exactly when any destination is multi-color.
            bool hasMulColor = false;
            foreach (var pipe in mCachesPipe)
            {
                if (pipe.BasePipe.IsDestination())
                {
                    hasMulColor = PipeColor.isMulColor(pipe.eColor);
                    if (hasMulColor)
                    {
                        break;
                    }
                }
            }
            MainUi.Instance.SetHasMulColor(hasMulColor);
            // Outside editor mode, the callback is deferred by a 0.01 s timer.
            if (!IsEditor && onLoadLevelCallback != null)
            {
                Timer.Register(0.01f, () => { onLoadLevelCallback.Invoke(result.eElevelStatu == ELevelStatu.Success); });
            }
            return result;
        }

        /// <summary>
        /// Initialize comes first because GenEmptyGrid spawns from the pool it fetches.
        /// </summary>
        protected virtual void Start()
        {
            Initialize();
            onLoadLevelCallback += LevelGenerator_onLoadLevelCallback;
            LoadLevel(LevelManager.currentSection, LevelManager.currentLevel);
        }

        /// <summary>
        /// Drops the checker so the next access rebuilds it from the new pipes. On a guide level,
        /// every normal pipe is queued, locked and given the guide click callback. After a short
        /// timer, the head is unlocked and the hand is moved to it.
        /// </summary>
        private void LevelGenerator_onLoadLevelCallback(bool obj)
        {
            mLevelChecker = null;
            if (obj)
            {
                if (LevelManager.isGuideLevel())
                {
                    foreach (PipeComponent p in mCachesPipe)
                    {
                        if (p != null && p.BasePipe.IsNormal())
                        {
                            this.guideQueue.Enqueue(p);
                            p.OnDoNextFrontCallback = OnClickedPipeComponentForGuide;
                            p.SetCanClick(false, true);
                        }
                    }

                    Timer.Register(0.01f, () =>
                    {
                        PipeComponent peek = this.guideQueue.Peek();
                        peek.SetCanClick(true, true);
                        guidePipe(peek);
                    });
                }
                else if (guideHand != null)
                {
                    guideHand.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The hand is spawned from the pool on first use and parented to the scene object named
        /// "Canvas"; later calls only reactivate it. It is placed at the RectTransform two levels
        /// above the pipe.
        /// </summary>
        private void guidePipe(PipeComponent pipeComponent)
        {
            if (!pipeComponent) return;
            if (guideHand == null)
            {
                guideHand = spawnPool.Spawn("GuideHand");
                plumberCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
                guideHand.SetParent(plumberCanvas.transform);
                guideHand.localScale = Vector3.one;
            }
            else
            {
                guideHand.gameObject.SetActive(true);
            }
            var pipeSize = pipeComponent.transform.parent.parent.GetComponent<RectTransform>();
            var rect = guideHand.GetComponent<RectTransform>().rect;
            var pos = new Vector3(pipeSize.position.x + rect.width * 0.5f, pipeSize.position.y - rect.height * 0.5f, 0);
            guideHand.GetComponent<RectTransform>().position = pipeSize.position;
        }
        private void guideNext()
        {
            this.guideQueue.Dequeue();
        }

        /// <summary>
        /// Hides the hand and unlocks every queued pipe, emptying the queue so later guide clicks
        /// find nothing to advance.
        /// </summary>
        public void SkipNewbieGuide()
        {
            if (guideHand != null)
            {
                guideHand.gameObject.SetActive(false);
            }
            while (this.guideQueue.Count > 0)
            {
                PipeComponent pipe = this.guideQueue.Dequeue();
                pipe.SetCanClick(true, true);
            }
        }
        /// <summary>
        /// Only the head is clickable, so dequeuing the head removes the clicked pipe, which is
        /// then locked; the new head, if any, is unlocked and pointed at.
        /// </summary>
        void OnClickedPipeComponentForGuide(PipeComponent pipeComponent)
        {
            if (this.guideQueue.Contains(pipeComponent))
            {
                guideNext();
                pipeComponent.SetCanClick(false, true);
            }
            if (this.guideQueue.Count > 0)
            {
                PipeComponent pc = this.guideQueue.Peek();
                pc.SetCanClick(true, true);
                guidePipe(pc);
            }
        }

        /// <summary>
        /// Only clickable pipes get their front reset, so hinted or guide-locked pipes keep theirs;
        /// colors are rebuilt afterwards.
        /// </summary>
        public void ResetPipesFront()
        {
            PipeComponent[] pipeComponents = this.transform.GetComponentsInChildren<PipeComponent>();
            foreach (var pipe in pipeComponents)
            {
                if (pipe.GetCanClick())
                {
                    pipe.ResetFront();
                }
            }
            mLevelChecker.RebuildColor();
        }
        /// <summary>
        /// Candidates are unfinished pipes that are neither source nor destination, and count is
        /// capped at their number (count 3 with 2 candidates → 2). A random vertex is drawn from
        /// those of all pipes, every candidate on it moves into the hints, and that vertex leaves
        /// the pool. Hinted pipes are set to their finished front and locked, then colors are
        /// rebuilt and completion is checked.
        /// </summary>
        public void RandomHintPipes(int count)
        {
            PipeComponent[] pipeComponents = this.transform.GetComponentsInChildren<PipeComponent>();
            var cachesPipes = new List<PipeComponent>(pipeComponents);
            cachesPipes = cachesPipes.FindAll(s => { return !s.BasePipe.IsSourceOrDestination() && !s.BasePipe.IsFinished(); });
            List<int> vertices = new List<int>();
            System.Array.ForEach(pipeComponents, a => { if (!vertices.Contains(a.Vertex)) { vertices.Add(a.Vertex); } });
            List<PipeComponent> hintPipes = new List<PipeComponent>();
            if (cachesPipes.Count < count)
                count = cachesPipes.Count;
            while (hintPipes.Count < count)
            {
                var randomIndex = UnityEngine.Random.Range(0, vertices.Count);
                var vertex = vertices[randomIndex];
                var hintPipe = cachesPipes.FindAll(s => { return s.Vertex == vertex; });
                foreach (var pc in hintPipe)
                {
                    hintPipes.Add(pc);
                    cachesPipes.Remove(pc);
                }
                vertices.Remove(vertex);
            }
            foreach (var pipe in hintPipes)
            {
                pipe.SetFinishFront();
                pipe.SetCanClick(false, true);
            }
            mLevelChecker.RebuildColor();
            mLevelChecker.CheckLevelCompleted();
        }
        /// <summary>
        /// Fetches the pool named "Pipes" that cells, pipes' cells and the guide hand are spawned
        /// from.
        /// </summary>
        protected void Initialize()
        {
            spawnPool = PoolManager.Pools["Pipes"];
        }

        LevelChecker _levelChecker;
        /// <summary>
        /// Built on first read from every PipeComponent under this transform and their vertices;
        /// the setter ignores its value and only clears the cache, so the next read rebuilds it.
        /// </summary>
        protected LevelChecker mLevelChecker
        {
            get
            {
                if (_levelChecker == null)
                {
                    PipeComponent[] pipeComponents = this.transform.GetComponentsInChildren<PipeComponent>();
                    List<int> vertices = new List<int>();
                    System.Array.ForEach(pipeComponents, s => { vertices.Add(s.Vertex); });
                    _levelChecker = new LevelChecker(IsEditor ? null : this, MaxRow, MaxCell, vertices);
                    _levelChecker.SetPipes(new List<PipeComponent>(pipeComponents));
                }
                return _levelChecker;
            }
            private set
            {
                _levelChecker = null;
            }
        }
        public LevelChecker LLevelChecker
        {
            get
            {
                return mLevelChecker;
            }
        }
        /// <summary>
        /// 获取关卡结果
        /// </summary>
        public void GetLevelResultObj()
        {
            mLevelChecker.RebuildColor();
            mLevelChecker.CheckLevelCompleted();
        }
        protected void RebuildColor()
        {
            mLevelChecker.RebuildColor();
        }

        /// <summary>
        /// Data errors are only logged here.
        /// </summary>
        public virtual void OnLevelDataError(string msg)
        {
            LogUtil.LogError(msg);
        }
        /// <summary>
        /// When MainUi exists, clears the tip and marks the level complete. Then disables the game
        /// view buttons, locks every cached pipe, hides the hand and drops the checker. After 0.5
        /// s, LevelManager is told the level is complete.
        /// </summary>
        public void OnLevelCompleted()
        {
            if (MainUi.Instance)//Editor
            {
                MainUi.Instance.SetTipText(string.Empty);
                MainUi.Instance.SetCompleted(true);
            }
            HUIEventManager.Instance.DispatchUIEvent(enUIEventID.UI_Disable_GameViewButtons);
            foreach (PipeComponent p in mCachesPipe)
            {
                p.SetCanClick(false, false);
            }
            if (guideHand)
            {
                guideHand.gameObject.SetActive(false);
            }
            mLevelChecker = null;
            Timer.Register(0.5f, () =>
            {
                LevelManager.levelComplete();
            });
        }

        /// <summary>
        /// When MainUi exists, shows the checker's message and marks the level as not complete.
        /// </summary>
        public void OnLevelCheckFailure(ECheckResult e, string msg, List<PipeComponent> failurePipes)
        {
            if (MainUi.Instance)//Editor
            {
                MainUi.Instance.SetTipText(msg);
                MainUi.Instance.SetCompleted(false);
            }
        }

        /// <summary>
        /// Unhooks the handler that Start added.
        /// </summary>
        private void OnDestroy()
        {
            onLoadLevelCallback -= LevelGenerator_onLoadLevelCallback;
        }

        /// <summary>
        /// Plays the link-up sound when the checker reports a newly connected pipe.
        /// </summary>
        public void OnConnectedNewPipe()
        {
            AudioManager.PlayOneShot(eAudioId.audio_plumber_link_up);
        }
    }

    /// <summary>
    /// Holds a level status; ToString returns the status name.
    /// </summary>
    public class LevelResultObj
    {
        public ELevelStatu eLevelStatu;

        public override string ToString()
        {
            return eLevelStatu.ToString();
        }
    }
}
