/*
 * Links the game board, the target graph view and the HUI buttons for one dot-line level. Start
 * subscribes to the board's two success events and, after 0.1 s, places the graph above the board
 * and loads the level. Reset, hint, undo and skip-guide events are passed to the board while the
 * hint and undo buttons are switched. Success marks the forced guide done and disables the view
 * buttons; the level completes only when the success animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DotLine
{
    public class DotLineGameController : BaseGameController
    {

        public DotLineTopGraph dotLineGraph;
        public DotLineGame dotLineGame;
        public float gameSapce;

        // Use this for initialization
        void Start()
        {
            dotLineGame.gameSuccessEvent += OnGameSuccess;
            dotLineGame.gameSuccessAnimEndEvent += OnGameSuccessAnimEnd;
            // ChangeGameLocation ends by calling InitLevel, so loading the level also waits for
            // this delay.
            Invoke("ChangeGameLocation", 0.1f);
        }

        void ChangeGameLocation()
        {
            Vector2 gameSize = dotLineGame.GetSquareSize();
            //图形需要在棋盘上面
            Vector2 graphSize = dotLineGraph.GetSquareSize();
            // Half of each height plus gameSapce: with a board at y 0, a board height of 4, a
            // graph height of 2 and gameSapce of 0.5, the graph is placed at y 3.5.
            float floatY = dotLineGame.transform.position.y + gameSize.y / 2f + graphSize.y / 2f + gameSapce;
            Vector2 graphPosition = new Vector2(dotLineGraph.transform.position.x, floatY);
            dotLineGraph.SetSquarePosition(graphPosition);
            InitLevel();
        }

        /// <summary>
        /// The hint button is off during the guide. Puzzle gets one text plus SwitchLineText for
        /// double-click steps; Mirror gets two, and other modes three. DotLineGame consumes one
        /// text per step outside Puzzle mode.
        /// </summary>
        private void ShowLevelGuide()
        {
            HUIEventHelper.SetGameHintButtonEnable(false);
            List<string> guideTextList = new List<string>();
            GameMode gameMode = DotLineLevelManager.GetLevelMode();
            if (gameMode == GameMode.Puzzle)
            {
                guideTextList.Add("str_Dragthelinea");
                dotLineGame.SwitchLineText = "str_Switchthelin";
            }
            else if (gameMode == GameMode.Mirror)
            {
                guideTextList.Add("str_Dragthelinea");
                guideTextList.Add("str_Canonlycontr1");
            }
            else
            {
                guideTextList.Add("str_Dragthelinea");
                guideTextList.Add("str_Transformthe");
                guideTextList.Add("str_Linescannoti");
            }
            dotLineGame.SetGuideTextList(guideTextList);
            dotLineGame.ShowLevelGuide();
        }


        private void OnGameSuccess()
        {
            DotLineLevelManager.SetForceGuideLevelDone();
            HUIEventHelper.DisableGameViewButtons();
        }

        private void OnGameSuccessAnimEnd()
        {
            LevelManager.levelComplete();
        }

        IEnumerator GameSuccessCoroutine()
        {
            yield return new WaitForSeconds(0.5f);
            LevelManager.levelComplete();
        }


        /// <summary>
        /// A new line color is picked before the reset rebuilds the lines.
        /// </summary>
        protected override void ResetLevel(HUIEvent ev)
        {
            dotLineGame.RandomLineColor();
            dotLineGame.ResetGame();
            HUIEventHelper.SetGameHintButtonEnable(true);
        }

        protected override void LevelHint(HUIEvent ev)
        {
            HUIEventHelper.SetGameHintButtonEnable(false);
            dotLineGame.ShowGameHint();
        }

        protected override void SkipGuide(HUIEvent ev)
        {
            HUIEventHelper.SetGameHintButtonEnable(true);
            HUIEventHelper.ShowGameUndoButton(0.1f);
            dotLineGame.StopLevelGuide();
        }

        protected override void Undo(HUIEvent ev)
        {
            dotLineGame.Undo();
        }

        /// <summary>
        /// Colors are picked first, then the graph view is filled. SetLevelData then resets the
        /// board, and only after that is the guide or the undo button shown.
        /// </summary>
        protected override void InitLevel()
        {
            dotLineGame.RandomLineColor();
            DotLineLevel levelData = BaseLevelHelper<DotLineLevel>.GetLevelData();
            dotLineGraph.SetGraphPoints(levelData.graphs);
            dotLineGame.SetLevelData(levelData);
            if (LevelManager.isGuideLevel())
            {
                ShowLevelGuide();
            }
            else
            {
                HUIEventHelper.ShowGameUndoButton(0.1f);
            }
        }


    }
}
