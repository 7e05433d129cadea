/*
 * Connects the puzzle board to the HUI buttons and the level flow. It subscribes to the hint,
 * reset and skip-guide events and to the board's success and hint callbacks, then loads either the
 * guide level or the current level. In the guide level, every cell stays invisibly locked except
 * the two cells of the current step, a hand animates between them, and progress is re-checked
 * after each pointer release. A static instance lets the level manager reload the level through
 * RefreshLevelData while the controller exists.
 */
using UnityEngine;

namespace UnrollBall
{
    /// <summary>
    /// Animing blocks board input during a tile tween; Ended blocks it after success until the
    /// level is reset.
    /// </summary>
    public enum GameState
    {
        Started,
        Animing,
        Ended,
    }

    public class UnrollBallGameController : MonoBehaviour
    {
        public UnrollBallGame game;
        public GameObject handPrefab;
    
        /// <summary>
        /// Set in Awake and cleared in OnDestroy; RefreshLevelData returns false while it is null.
        /// </summary>
        static UnrollBallGameController instance;
    
        private bool showGuide = false;
        private GameObject handObj;
        private GuideHand guideHand;

        /// <summary>
        /// Guide step currently shown (0 for none, 1 or 2), so a step's hand animation is not
        /// restarted on every release.
        /// </summary>
        private int guideType = 0;
    
        private void Awake()
        {
            instance = this;
    
            HUIEventHelper.AddHintListener(LevelHint);
            HUIEventHelper.AddResetListener(ResetLevel);
            HUIEventHelper.AddSkipGuideListener(SkipGuide);
        }
    
        private void Start()
        {
            // Subscribed before InitLevel, so the hintRemoveAction fired by SetLevelData already
            // reaches OnGameHintRemoved.
            game.successAnimEndAction += OnGameSuccessAnimEnd;
            game.successAction += OnGameSuccess;
            game.hintRemoveAction += OnGameHintRemoved;
    
            InitLevel();
        }
    
        private void OnDestroy()
        {
            instance = null;
    
            HUIEventHelper.RemoveHintListener(LevelHint);
            HUIEventHelper.RemoveResetListener(ResetLevel);
            HUIEventHelper.RemoveSkipGuideListener(SkipGuide);
        }
        
        void Update()
        {
            if (showGuide)
            {
                // Re-evaluates the guide after a pointer release. SwapPointValue updates
                // itemObjectArray at once, so a completed step is visible without waiting for the
                // tween.
                if (!Input.GetMouseButtonDown(0) && Input.GetMouseButtonUp(0))
                {
                    ShowLevelGuide(1f);
                }
            }
        }
    
        void InitLevel()
        {
            UnrollBallLevel level;
            // The guide level locks the board, and the first hand animation starts after half a
            // second.
            if (LevelManager.isGuideLevel())
            {
                level = UnrollBallLevelManager.GetGuideLevel();
                game.SetLevelData(level);
                showGuide = true;
                InitLevelGuide();
                ShowLevelGuide(0.5f);
            }
            else
            {
                showGuide = false;
                level = UnrollBallLevelManager.GetLevelData();
                game.SetLevelData(level);
            }
        }
    
        void ResetLevel(HUIEvent ev)
        {
            game.ResetLevel();
        }
    
        /// <summary>
        /// Disables the hint button until the board reports that hints were removed.
        /// </summary>
        void LevelHint(HUIEvent ev)
        {
            HUIEventHelper.SetGameHintButtonEnable(false);
            game.ShowLevelHint();
        }
    
        /// <summary>
        /// Removes only the guide's invisible locks, leaving level locks in place.
        /// </summary>
        void SkipGuide(HUIEvent ev)
        {
            showGuide = false;
            guideHand.StopGuideAnim();
            game.ClearLockPoints();
        }
    
        void OnGameSuccess()
        {
            HUIEventHelper.DisableGameViewButtons();
        }
    
        void OnGameSuccessAnimEnd()
        {
            LevelManager.levelComplete();
        }
    
        void OnGameHintRemoved()
        {
            HUIEventHelper.SetGameHintButtonEnable(true);
        }
    
        public static bool RefreshLevelData()
        {
            if (instance != null)
            {
                instance.InitLevel();
                return true;
            }
            return false;
        }
    
        /// <summary>
        /// Locks every cell and gets the hand component, creating the hand object only once.
        /// </summary>
        private void InitLevelGuide()
        {
            game.LockAllPoints();
            if (handObj == null)
            {
                handObj = Instantiate(handPrefab, Vector3.zero, Quaternion.identity);
            }
            guideHand = handObj.GetComponent<GuideHand>();
        }
    
        /// <summary>
        /// Step 1 runs until the cell at index 8 holds a tile, and step 2 until index 14 does. Each
        /// step unlocks only its two cells and animates the hand from the first to the second. With
        /// cellSize 4, index 9 is (2, 1), 8 is (2, 0), 10 is (2, 2) and 14 is (3, 2).
        /// </summary>
        void ShowLevelGuide(float delay)
        {
            if (!IsGuide1Completed())
            {
                if (guideType == 1)
                {
                    return;
                }
                guideType = 1;
                Point pt1 = game.IndexToPoint(9);
                var pos1 = game.PointPosition(pt1);
                
                Point pt2 = game.IndexToPoint(8);
                var pos2 = game.PointPosition(pt2);
                
                // Re-locking everything first drops the unlocks left by the earlier step.
                game.LockAllPoints();
                game.RemoveInvisibleLockPoint(pt1);
                game.RemoveInvisibleLockPoint(pt2);
    
                Vector3[] pathPositions = new Vector3[] { pos1, pos2 };
                guideHand.StartMoveAnimCoroutine(pathPositions, 0.5f, delay);
            }
            else if (!IsGuide2Completed())
            {
                if (guideType == 2)
                {
                    return;
                }
                guideHand.StopGuideAnim();
                guideType = 2;
                Point pt1 = game.IndexToPoint(10);
                var pos1 = game.PointPosition(pt1);
                
                Point pt2 = game.IndexToPoint(14);
                var pos2 = game.PointPosition(pt2);
                
                game.LockAllPoints();
                game.RemoveInvisibleLockPoint(pt1);
                game.RemoveInvisibleLockPoint(pt2);
    
                Vector3[] pathPositions = new Vector3[] { pos1, pos2 };
                guideHand.StartMoveAnimCoroutine(pathPositions, 0.5f, delay);
            }
            else
            {
                guideHand.StopGuideAnim();
            }
        }
    
        bool IsGuide1Completed()
        {
            Point pt = game.IndexToPoint(8);
            return game.HasItem(pt);
        }
        
        bool IsGuide2Completed()
        {
            Point pt = game.IndexToPoint(14);
            return game.HasItem(pt);
        }
    }
}
