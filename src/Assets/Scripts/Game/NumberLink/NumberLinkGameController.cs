/*
 * Drives one NumberLink game scene. It subscribes to hint, reset and skip-guide UI events for its
 * whole lifetime, and shortly after start it loads either a guide level or a normal level into
 * NumberLinkGame. It then shows the messages the game reports. On guide levels it builds a guide
 * helper, chosen by guide index, that drives the pointing hand, and it replays the guide after
 * each touch release. A static instance lets NumberLinkLevelManager reload the current level
 * through RefreshLevelData, and a successful finish marks the guide done and completes the level
 * after a short pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace NumberLink
{
    public class NumberLinkGameController : MonoBehaviour
    {

        public NumberLinkGame numberLinkGame;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so RefreshLevelData only reaches a live
        /// controller.
        /// </summary>
        private static NumberLinkGameController instance;

        //注入引导场景的手指
        public GameObject handPrefab;
        public Text textMessage;

        //是否是引导关
        private bool isGuideLevel;

        private GameObject handObj;
        private GuideHand guideHand;
        private int guideType = 0;

        private ILevelGuideHelper levelGuideHelper;

        void Awake()
        {
            instance = this;
            HUIEventHelper.AddHintListener(ShowLevelHint);
            HUIEventHelper.AddResetListener(ResetLevel);
            HUIEventHelper.AddSkipGuideListener(SkipGuide);
        }

        void Start()
        {
            // Defers InitLevel by 0.1 seconds, so it runs in a later frame than this Start call.
            Invoke("InitLevel", 0.1f);
        }

        void OnDestroy()
        {
            instance = null;
            HUIEventHelper.RemoveHintListener(ShowLevelHint);
            HUIEventHelper.RemoveResetListener(ResetLevel);
            HUIEventHelper.RemoveSkipGuideListener(SkipGuide);
        }

        private void Update()
        {
            // During a guide level, each release of the primary mouse button or touch replays the
            // guide after a one second delay; a press does nothing.
            if (isGuideLevel)
            {
                if (Input.GetMouseButtonDown(0))
                {

                }
                else if (Input.GetMouseButtonUp(0))
                {
                    ShowLevelGuide(1.0f);
                }

            }
        }

        #region initLevel

        void InitLevel()
        {
            // The guide flag is set before the level data so that later OnGameMessage calls pick
            // the guide texts.
            if (LevelManager.isGuideLevel())
            {
                isGuideLevel = true;
                numberLinkGame.SetLevelData(NumberLinkLevelManager.GetGuideLevelData());
                InitLevelGuide();
            }
            else
            {
                isGuideLevel = false;
                numberLinkGame.SetLevelData(NumberLinkLevelManager.GetLevelData());
            }

        }


        #endregion

        public void ResetLevel(HUIEvent ev)
        {
            // Hint state is saved before the reset and restored after it, so hints already shown
            // survive the reset; guide levels then get their guide line back.
            numberLinkGame.SaveHint();
            numberLinkGame.ResetLevel();
            numberLinkGame.RestoreHint();
            if (LevelManager.isGuideLevel() && levelGuideHelper != null)
            {
                levelGuideHelper.AddGuideLine();
            }
        }

        public void ShowLevelHint(HUIEvent ev)
        {

            numberLinkGame.ShowHint();
        }

        void SkipGuide(HUIEvent ev)
        {
            // The flag is cleared first so that the OnGameMessage(None) call at the end clears the
            // message text instead of showing guide text again. guideHand exists only once
            // InitLevelGuide has run.
            isGuideLevel = false;
            guideHand.StopGuideAnim();
            numberLinkGame.ClearLockPoints();
            OnGameMessage(GameMessage.None);
        }

        #region GameCallBack

        /// <summary>
        /// Maps each game message to a text key. LineLimitExceeded uses a different key on guide
        /// levels, and None shows the guide text or clears the text.
        /// </summary>
        public void OnGameMessage(GameMessage gameMessage)
        {
            switch (gameMessage)
            {
                case GameMessage.None:
                    if (isGuideLevel)
                    {
                        ShowGuidetext();
                    }
                    else
                    {
                        textMessage.text = string.Empty;
                    }
                    break;
                case GameMessage.LineCrossed:
                    SetTextWithKey("str_Linecannotbe");
                    break;
                case GameMessage.LineLimitExceeded:
                    if (isGuideLevel)
                    {
                        SetTextWithKey("str_Tapoveraline");
                    }
                    else
                    {
                        SetTextWithKey("str_Tapoveraline1");
                    }
                    break;
                case GameMessage.NumberNotAllLinked:
                    SetTextWithKey("str_Allnumbersmu");
                    break;
                default: break;
            }

        }

        public void OnGameSuccess()
        {
            // Records the forced guide level as done (this has no effect outside guide levels) and
            // disables the game view buttons before completion is reported.
            NumberLinkLevelManager.SetForceGuideLevelDone();

            HUIEventHelper.DisableGameViewButtons();
            StartCoroutine(GameSuccessCoroutine());
        }


        IEnumerator GameSuccessCoroutine()
        {
            // Waits half a second before reporting the level complete.
            yield return new WaitForSeconds(0.5f);
            LevelManager.levelComplete();
        }

        #endregion

        /// <summary>
        /// Returns false when no controller is alive, so the caller knows the level was not
        /// reloaded.
        /// </summary>
        public static bool RefreshLevelData()
        {
            if (instance != null)
            {
                instance.InitLevel();
                return true;
            }
            return false;
        }

        private void InitLevelGuide()
        {
            //初始化引导手指
            if (guideHand == null)
            {
                // The hand is created from handPrefab only once and is reused when InitLevel runs
                // again on this controller.
                handObj = GameObject.Instantiate(handPrefab);
                guideHand = handObj.GetComponent<GuideHand>();
            }

            int index = NumberLinkLevelManager.GetGuideLevelIndex();
            // Guide index 0 and index 1 each get their own helper and opening text; any other
            // index gets an empty helper and an error log.
            if (index == 0)
            {
                levelGuideHelper = new LevelGuideHelper1(numberLinkGame, guideHand);
                SetTextWithKey("str_Slidetolink2");
            }
            else if (index == 1)
            {
                levelGuideHelper = new LevelGuideHelper2(numberLinkGame, guideHand);
                SetTextWithKey("str_Tapoveraline");
            }
            else
            {
                levelGuideHelper = new EmptyLevelGuideHelper(numberLinkGame, guideHand);
                LogUtil.LogError("Unexcepted guide level for number link");
            }
            levelGuideHelper.InitLevelGuide();
            ShowLevelGuide(0.5f);
        }

        private void ShowLevelGuide(float delay)
        {
            levelGuideHelper.ShowLevelGuide(delay);
        }

        private void ShowGuidetext()
        {
            // Only the first guide level has a standing text; on the second one the text is
            // cleared.
            int index = NumberLinkLevelManager.GetGuideLevelIndex();
            if (index == 0)
            {
                SetTextWithKey("str_Slidetolink2");
            }
            else
            {
                textMessage.text = string.Empty;
            }
        }

        void SetTextWithKey(string key)
        {
            // Adds a MultiText to the text object when it has none, then hands it the key together
            // with the string MultiUtils returns for that key.
            textMessage.gameObject.GetOrAddComponent<MultiText>().SetFixedText(key, MultiUtils.GetString(key));
        }

    }
}
