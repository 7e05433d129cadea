/*
 * Runs one Kami level on top of BaseKamiGame. SetLevelData stores a level, and ResetGame paints
 * its item colors, loads its solution steps into the hint stack and fills the color menu. CanPlay
 * then allows moves while steps remain and, during hints, only with the hinted color. Each
 * finished fill animation either advances hint playback or checks whether a single non-holder
 * color is left. If one is, it raises gameSuccessEvent, plays a diagonal wave and then raises
 * successAnimEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Kami
{
    public class KamiGame : BaseKamiGame, IGame<KamiLevel>
    {
        public KamiColorMenu kamiColorMenu;
        public Action gameSuccessEvent;
        public Action successAnimEnd;
        public SpriteRenderer fullBGRenderer;
        public KamiHintArrow hintArrow;

        private KamiLevel levelData;

        //数据
        protected Color AliveColor { get; set; }
        //用于锁定颜色
        protected bool IsColorLocked { get; set; }

        /// <summary>
        /// Solution steps, pushed in list order, so Pop yields the last list entry first; refilled
        /// by each ResetGame.
        /// </summary>
        private Stack<KamiUserStep> hints = new Stack<KamiUserStep>();
        private int maxCount;

        private bool isUsingHint;

        protected override void Start()
        {
            base.Start();
            //颜色切换
            kamiColorMenu.colorChanged += OnColorChanged;

            //投掷面板的拉伸比例，根据游戏矩形的上下边加上padding确定。
            float height = squareRect.height + screenPadding * 2;
            // Screen corner (Screen.width, Screen.height) in world space; twice its x spans the
            // screen when the camera is centered on x = 0.
            Vector2 worldRightBottom = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
            fullBGRenderer.size = new Vector2(worldRightBottom.x * 2, height);

            kamiColorMenu.SetGameRect(squareRect);
        }

        private void OnColorChanged(Color color)
        {
            CurrentColor = color;
        }

        public void SetLevelData(KamiLevel level)
        {
            levelData = level;
            ResetGame();
        }

        /// <summary>
        /// Ignored while no level is running or a hint is already playing; a board the user already
        /// changed is reset, so playback starts from the level's initial state.
        /// </summary>
        public void ShowGameHint()
        {
            if (!IsGameOn)
            {
                return;
            }
            if (isUsingHint)
            {
                return;
            }
            
            if (HasUserStep())
            {
                ResetGame();
            }
            isUsingHint = true;
            ShowHintAnim();
        }

        private void ShowHintAnim()
        {
            if (!IsGameOn || !isUsingHint)
            {
                hintArrow.StopAnimAndHide();
                return;
            }
            if (hints.Count <= 0)
            {
                LogUtil.Log("No hint step");
                hintArrow.StopAnimAndHide();
                return;
            }
            KamiUserStep hintStep = hints.Pop();
            ShowHintAnim(hintStep);
        }

        /// <summary>
        /// Limits playable points to the region sharing the hinted point's color and locks play to
        /// the step's color. It then points the arrow from that color's toggle to the item.
        /// </summary>
        private void ShowHintAnim(KamiUserStep hintStep)
        {
            IsAllPointAlive = false;
            List<Point> points = 
                FindItemBySameColor(PointToItem(hintStep.point))
                .ConvertAll(item => item.Point);
            ClearAlivePoints();
            AddAlivePoint(points);
            IsColorLocked = true;
            AliveColor = hintStep.color;
            Vector3 colorPosition = kamiColorMenu.GetColorPosition(hintStep.color);
            Vector3 itemPosition = PointToPosition(hintStep.point);
            hintArrow.SetPositions(colorPosition, itemPosition, 0);
            hintArrow.StartAnimAndShow();
        }

        public void StopHintAnim()
        {
            isUsingHint = false;
            hintArrow.StopAnimAndHide();
        }

        public void Undo()
        {
            
        }

        /// <summary>
        /// Without level data the board is filled with the holder color and the count shows 0,
        /// returning before IsGameOn is set to true.
        /// </summary>
        public void ResetGame()
        {
            ClearGameData();
            if (levelData == null)
            {
                maxCount = 0;
                kamiColorMenu.SetSolveCount(maxCount);
                FillItemWithColor(kamiConfigs.holderColor);
                return;
            }

            SetItemColors(levelData.itemColors);


            hints.Clear();
            for (int i = 0; i < levelData.userSteps.Count; i++)
            {
                hints.Push(levelData.userSteps[i]);
            }
            maxCount = hints.Count;
            kamiColorMenu.SetSolveCount(maxCount);

            //修改颜色为用户需要的颜色。
            List<Color> destColorList = levelData.itemColors.Where(color => color != kamiConfigs.holderColor).Distinct().ToList();
            kamiColorMenu.SetColors(destColorList);

            IsGameOn = true;
        }

        protected override bool CanPlay()
        {
            return IsGameOn && maxCount > userSteps.Count && IsCurrentColorAlive();
        }

        protected override void OnUserStepChanged(int stepCount)
        {
            base.OnUserStepChanged(stepCount);
            // Shows moves left: 4 steps with 1 made shows 3.
            kamiColorMenu.SetSolveCount(maxCount - stepCount);
        }

        public bool IsGameOn { get; set; }

        //颜色都填满后
        protected override void OnKamiItemColorAnimDone()
        {
            base.OnKamiItemColorAnimDone();
            // During hint playback the next hint is shown and the success check is skipped; after
            // the last hint, playback stops and the check runs.
            if (isUsingHint)
            {
                if (hints.Count > 0)
                {
                    ShowHintAnim();
                    return;
                }
                else
                {
                    StopHintAnim();
                }
            }
            // Success means exactly one distinct non-holder color is left, e.g. holder, red, red
            // gives 1.
            int count = GetItemColors().Distinct().Where(color => color != kamiConfigs.holderColor).Count();
            if (count == 1)
            {
                OnGameSuccess();
            }
        }

        /// <summary>
        /// Clearing IsGameOn makes CanPlay refuse moves and hints get ignored during the animation.
        /// </summary>
        private void OnGameSuccess()
        {
            if (gameSuccessEvent != null)
            {
                gameSuccessEvent();
            }
            IsGameOn = false;
            ShowSuccessAnim();
        }

        private void OnSuccessAnimEnd()
        {
            if (successAnimEnd != null)
            {
                successAnimEnd();
            }
        }

        /// <summary>
        /// Animates the board in diagonal waves, each starting at (itemX, yOffset). yOffset climbs
        /// by 2 while it stays below the row count; after that, itemX advances by 1 from column 0
        /// and then by 2, ending once it reaches the column count. Each wave starts 0.05 s after
        /// the previous one and lasts 0.4 s.
        /// </summary>
        private void ShowSuccessAnim()
        {
            int xCount = itemArray.GetLength(0);
            int yCount = itemArray.GetLength(1);

            /**
             * 成功动画：
             * 0  3  5 7
             *  1  4  6
             * 则动画顺序：
             * 0,1,3,4
             * 3,4,5,6,7,
             * 5,6
             * */
            float animDelay = 0;
            int circleCount = 0;
            int itemX = 0;
            int itemY = 0;
            int yOffset = 0;
            float animDuration = 0.4f;
            while (true)
            {
                animDelay = circleCount * 0.05f;
                List<KamiItem> itemList = new List<KamiItem>();
                if (itemX == 0)
                {
                    FindItemListBlowRight(itemList, itemX, yOffset);
                }
                else
                {
                    FindItemListRightBottom(itemList, itemX, yOffset);
                }
                ShowSuccessAnim(itemList, animDelay, animDuration);
                circleCount++;

                if (yOffset + 2 < yCount)
                {
                    yOffset += 2;
                }
                else
                {
                    if (itemX == 0)
                    {
                        itemX++;
                    }
                    else
                    {
                        itemX += 2;
                    }
                }
                if (itemX >= xCount)
                {
                    break;
                }
            }
            // Invoke looks the method up by name, so renaming OnSuccessAnimEnd breaks the callback
            // without a compile error; three waves end at 0.1 + 0.4 = 0.5 s.
            Invoke("OnSuccessAnimEnd", animDelay + animDuration);
        }

        /// <summary>
        /// Collects the item at (x, y) and the one below it, then repeats one column right and one
        /// row down until a grid edge.
        /// </summary>
        private void FindItemListBlowRight(List<KamiItem> list, int x, int y)
        {
            int xCount = itemArray.GetLength(0);
            int yCount = itemArray.GetLength(1);
            list.Add(itemArray[x, y]);
            if (y - 1 >= 0)
            {
                list.Add(itemArray[x, y - 1]);
            }
            if (x + 1 < xCount && y - 1 >= 0)
            {
                FindItemListBlowRight(list, x + 1, y - 1);
            }
        }

        /// <summary>
        /// Collects the item at (x, y) and its right neighbour, then repeats one column right and
        /// one row down until a grid edge.
        /// </summary>
        private void FindItemListRightBottom(List<KamiItem> list, int x, int y)
        {
            int xCount = itemArray.GetLength(0);
            int yCount = itemArray.GetLength(1);
            list.Add(itemArray[x, y]);
            if (x + 1 < xCount)
            {
                list.Add(itemArray[x + 1, y]);
            }
            if (x + 1 < xCount && y - 1 >= 0)
            {
                FindItemListRightBottom(list, x + 1, y - 1);
            }
        }

        private void ShowSuccessAnim(List<KamiItem> itemList, float delay, float duration)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].ShowSuccessAnim(delay, duration);
            }
        }

        //判断颜色是否正确
        private bool IsCurrentColorAlive()
        {
            // While a hint has locked the color, only the hinted color may be played.
            if (IsColorLocked)
            {
                return CurrentColor == AliveColor;
            }
            return true;
        }

        //为了保存提示步骤，增加一个清理模块
        private void ClearGameData()
        {
            // Resets base data and stops hint playback but leaves the hint stack, which ResetGame
            // refills.
            ResetAllData();
            StopHintAnim();
            IsColorLocked = false;
        }

        public void ShowLevelGuide()
        {
            kamiColorMenu.ShowLevelGuide();
        }

        public void HideLevelGuide()
        {
            kamiColorMenu.HideLevelGuide();
        }
    }
}
