/*
 * Plays one level of the ball-rolling puzzle on top of the sliding-tile board. ResetLevel builds
 * the board from an UnrollBallLevel, and after every finished tile move CheckLevelConnection walks
 * from the start cell through connected tiles. If the walk reaches the end cell with a matching
 * shape, OnGameSuccess ends input, turns the path into world points and tweens the ball along
 * them. It fires successAction at once and successAnimEndAction when the animation ends. Hint
 * tiles are kept outside the grid and are removed, with hintRemoveAction fired, whenever a tile
 * move starts or a level is set.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.Events;

namespace UnrollBall
{
/// <summary>
/// Level data as read by JsonUtility. items and hints hold one value per cell in column-major index
/// order, and items must have a square length. start, end and locked are cell indices.
/// </summary>
[System.Serializable]
public class UnrollBallLevel
{
    public int[] items;
    public int[] hints;

    public int start;
    public int end;

    public int[] locked;
}

[System.Serializable]
public class UnrollBallLevelList
{
    public List<UnrollBallLevel> list;
}

public class UnrollBallGame : UnrollBallBaseGame
{
    /// <summary>
    /// Seconds of ball travel per path point.
    /// </summary>
    const float ITEM_ANIM_DURATION = 0.25f;

    UnrollBallLevel levelData;
    /// <summary>
    /// Hint value per cell from the level; ShowLevelHint draws the values above 0.
    /// </summary>
    protected int[,] hintValueArray;
    List<GameObject> hintItems = new List<GameObject>();

    public GameObject ballPrefab;
    GameObject ball;

    /// <summary>
    /// Offset in sprite units, multiplied by itemScale, that shifts the ball's path points on
    /// corner tiles towards the tile's corner.
    /// </summary>
    public float circlePointOffset;

    public Action successAnimEndAction;
    public UnityAction successAction;
    public Action hintRemoveAction;
    private AudioSource loopAudioSource;


    /// <summary>
    /// Creates the ball once and reuses it across levels, rescaling it in case cellSize changed.
    /// </summary>
    protected void SetupBall()
    {
        if (ball == null)
        {
            ball = Instantiate(ballPrefab, transform);
        }
        ball.transform.localScale = new Vector3(itemScale, itemScale, itemScale);
        ball.transform.position = GetBallStartPosition();
    }

    /// <summary>
    /// Start cell centre raised by itemHeight - itemWidth, the extra height of a tall cell.
    /// Example: width 1.2 and height 1.5 raise it by 0.3.
    /// </summary>
    private Vector3 GetBallStartPosition()
    {
        var startPos = itemPositionArray[startPoint.x, startPoint.y];
        startPos.y += itemHeight - itemWidth;
        return startPos;
    }

    protected override void OnItemMoveStarted()
    {
        base.OnItemMoveStarted();
    }

    /// <summary>
    /// The base call comes first, so the state is Started again before the connection check, which
    /// may set it to Ended.
    /// </summary>
    protected override void OnItemMoveEnded()
    {
        base.OnItemMoveEnded();

        AudioManager.PlayOneShot(eAudioId.audio_block_move);

        CheckLevelConnection();
    }

    protected override void OnItemCanNotBeMoved()
    {
        base.OnItemCanNotBeMoved();

        AudioManager.PlayOneShot(eAudioId.audio_block_static);
    }

    /// <summary>
    /// The current cell's type gives the next cell. A step is accepted only if that cell is on the
    /// grid and holds a large enough value, and if DetermineItemType for the last, current and next
    /// cells returns the current cell's own type. Any failed check returns without changing
    /// anything.
    /// </summary>
    public void CheckLevelConnection()
    {
        //根据起点方向，找nextpoint，如果有，根据nextpoint的类型，确定nextpoint->lastpoint结合为哪种类型
        // 根据nextpoint类型＋lastpoint->nextpoint方向，确定是否可以到达NextPoint
        // 如果不可达，到此为止，如果可达，继续下一轮循环，整个流程走完到达终点,如果可达，而NextPoint为空，到此为止
        Point lastPoint = null;

        Point currPoint = startPoint;
        int currValue = itemValueArray[startPoint.x, startPoint.y];
        // Never updated, so a neighbour must hold a value greater than 1 to continue the walk.
        int oldValue = 1;

        List<Point> pathPoints = new List<Point>();
        pathPoints.Add(startPoint);

        while (true)
        {
            ItemType currItemType = GameUtils.GetTypeByValue(currValue);
            Point nextPoint = GameUtils.FindNextPointByType(currPoint, lastPoint, currItemType);
            if (nextPoint == null)
            {
                //没有下一个节点而且没有到终点退出就是
                return;
            }

            if (!IsPointInArray(nextPoint.x, nextPoint.y))
            {
                //节点在视野之外也算失败
                return;
            }

            currValue = itemValueArray[nextPoint.x, nextPoint.y];
            if (currValue <= oldValue)
            {
                //没有块或者两节不相连
                return;
            }

            ItemType nextItemType = GameUtils.DetermineItemType(currPoint, lastPoint, nextPoint);
            if (nextItemType != currItemType)
            {
                //线路不可达不准走
                return;
            }

            pathPoints.Add(nextPoint);

            lastPoint = currPoint;
            currPoint = nextPoint;

            if (endPoint.Equals(nextPoint))
            {
                //到底啦
                ItemType finalItemType = GameUtils.DetermineItemType(nextPoint, lastPoint, null);
                // Cell values double as ItemType numbers, so the enum is compared with the stored
                // value by cast.
                if ((int)finalItemType != itemValueArray[endPoint.x, endPoint.y])
                {
                    return;
                }

                pathPoints.Add(endPoint);

                OnGameSuccess(pathPoints);

                break;
            }
        }
    }


    /// <summary>
    /// Ended is set first so no tile input is accepted while the ball runs; ResetLevel sets Started
    /// again.
    /// </summary>
    void OnGameSuccess(List<Point> pathPoints)
    {
        gameState = GameState.Ended;

        OnGameSuccess();

        Vector3[] pathPositions = new Vector3[pathPoints.Count];

        for (int i = 0; i < pathPoints.Count; i++)
        {
            Point point = pathPoints[i];

            Vector3 pathPosition = itemPositionArray[point.x, point.y];

            ItemType itemType = GameUtils.GetTypeByValue(itemValueArray[point.x, point.y]);
            // 是不是拐弯?
            float estrogenX = circlePointOffset * itemScale;
            float estrogenY = circlePointOffset * itemScale;
            float padding = itemHeight - itemWidth;
            float offsetX = 0;
            float offsetY = 0;
            switch (itemType)
            {
                case ItemType.CircleLeftTop:
                    {
                        offsetX = (-1) * estrogenX;
                        offsetY = estrogenY + padding;
                    }
                    break;
                case ItemType.CircleLeftBottom:
                    {
                        offsetX = (-1) * estrogenX;
                        offsetY = (-1) * estrogenY + padding;
                    }
                    break;
                case ItemType.CircleRightTop:
                    {
                        offsetX = estrogenX;
                        offsetY = estrogenY + padding;
                    }
                    break;
                case ItemType.CircleRightBottom:
                    {
                        offsetX = estrogenX;
                        offsetY = (-1) * estrogenY + padding;
                    }
                    break;
                case ItemType.RayLeft:
                case ItemType.RayRight:
                case ItemType.LineHorizontal:
                    {
                        offsetY = padding;
                    }
                    break;
                case ItemType.RayUp:
                    break;
                case ItemType.RayDown:
                    break;
                case ItemType.LineVertical:
                    break;
                case ItemType.CircleLeftBottomDouble:
                    break;
                case ItemType.CircleLeftTopDouble:
                    break;
                case ItemType.CircleRightBottomDouble:
                    break;
                case ItemType.CircleRightTopDouble:
                    break;
                case ItemType.RayDownDouble:
                    break;
                case ItemType.RayLeftDouble:
                    break;
                case ItemType.RayRightDouble:
                    break;
                case ItemType.RayUpDouble:
                    break;
                default:
                    break;
            }

            if (offsetX != 0 || offsetY != 0)
            {
                pathPosition = new Vector3(pathPosition.x + offsetX,pathPosition.y+offsetY,0);
            }
            pathPositions[i] = pathPosition;
        }

        // 修改Ball的初始位置
        ball.transform.position = GetBallStartPosition();

        // Example: 6 path points give 6 x 0.25 = 1.5 seconds.
        float duration = pathPositions.Length * ITEM_ANIM_DURATION;
        // Catmull-Rom path in the XY plane. Its own OnComplete stops the rolling loop sound. The
        // sequence then shrinks the ball to 0.8 of cell scale before firing OnGameSuccessAnimEnd.
        Tweener tw = ball.transform.DOPath(pathPositions, duration, PathType.CatmullRom, PathMode.TopDown2D, 10, Color.green).SetEase(Ease.InOutQuad).OnComplete(() =>
        {
            OnBallMoveEnd();
        });
        Tweener tweenerScale = ball.transform.DOScale(0.8f * itemScale, 0.15f);

        Sequence seq = DOTween.Sequence();
        seq.Append(tw);
        seq.Append(tweenerScale);
        seq.OnComplete(() =>
        {
            OnGameSuccessAnimEnd();
        });
    }

    void OnGameSuccess()
    {
        if (successAction != null)
        {
            successAction.Invoke();
        }
        AudioManager.PlayOneShot(eAudioId.audio_ball_start);
        // The loop handle is kept so OnBallMoveEnd can stop it.
        loopAudioSource = AudioManager.PlayLoop(eAudioId.audio_ball_move);
    }

    void OnBallMoveEnd()
    {
        AudioManager.Stop(loopAudioSource);
        AudioManager.PlayOneShot(eAudioId.audio_ball_goal);
    }

    void OnGameSuccessAnimEnd()
    {
        if (successAnimEndAction != null)
        {
            successAnimEndAction.Invoke();
        }
        AudioManager.PlayOneShot(eAudioId.audio_ball_over);
    }

    /// <summary>
    /// Clearing hints first fires hintRemoveAction, which lets the controller re-enable its hint
    /// button.
    /// </summary>
    public void SetLevelData(UnrollBallLevel level)
    {
        this.levelData = level;

        ClearHintItems();

        ResetLevel();
    }

    public override void ClearHintItems()
    {
        for (int i = 0; i < hintItems.Count; ++i)
        {
            Destroy(hintItems[i]);
        }

        hintItems.Clear();

        HintRemoveEvent();
    }

    /// <summary>
    /// Shows the hints once; later calls do nothing until ClearHintItems empties the list. Hint
    /// objects come from the position-only AddItem, so they never occupy a grid cell.
    /// </summary>
    public void ShowLevelHint()
    {
        if (hintItems.Count > 0)
        {
            return;
        }
        for (int i = 0; i < cellSize; i++)
        {
            for (int j = 0; j < cellSize; j++)
            {
                var hintValue = hintValueArray[i, j];
                if (hintValue > 0)
                {
                    var position = itemPositionArray[i, j];

                    var obj = AddItem(position);
                    ItemType itemType = GameUtils.GetTypeByValue(hintValue);
                    SquareItem.ShowHint(obj, itemType);

                    hintItems.Add(obj);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the current level from levelData, or only empties the board when none is set.
    /// </summary>
    public void ResetLevel()
    {
        if (levelData == null)
        {
            ClearItems();
            return;
        }
        UnrollBallLevel level = levelData;
        
        int totalCount = level.items.Length;
        // Example: 16 items give size 4, while 15 items give 3, and since 9 != 15 it throws.
        int size = (int)Mathf.Sqrt(totalCount);
        if (size * size != totalCount)
        {
            throw (new UnityException("Wrong items"));
        }
        
        // Clears with the old cellSize before CaclulateSize reallocates the arrays for the new
        // size.
        ClearItems();
        
        if (size != cellSize)
        {
            cellSize = size;
            CaclulateSize();
        }
        startPoint = IndexToPoint(level.start);
        endPoint = IndexToPoint(level.end);

        hintValueArray = new int[cellSize, cellSize];
        int index = 0;
        // Column-major fill: index runs down each column, matching IndexToPoint.
        for (int i = 0; i < cellSize; i++)
        {
            for (int j = 0; j < cellSize; j++)
            {
                var value = level.items[index];
                itemValueArray[i, j] = value;

                if (value != 0)
                {
                    var position = itemPositionArray[i, j];

                    var obj = AddItem(position);
                    ItemType itemType = GameUtils.GetTypeByValue(value);
                    
                    SquareItem.SetItemType(obj, itemType);
                    itemObjectArray[i, j] = obj;
                }

                // hints is read with the same index as items, so it needs at least as many
                // entries.
                var hintValue = level.hints[index];
                hintValueArray[i, j] = hintValue;

                ++index;
            }
        }

        // Marks the tiles placed at the start and end cells.
        SquareItem.SetupStart(itemObjectArray[startPoint.x, startPoint.y]);
        SquareItem.SetupEnd(itemObjectArray[endPoint.x, endPoint.y]);

        // Level locks are visible: each locked cell joins lockPoints and its tile shows a lock.
        for (int i = 0; i < level.locked.Length; i++)
        {
            var lockedPoint = IndexToPoint(level.locked[i]);
            lockPoints.Add(lockedPoint);
            SquareItem.EnableLock(itemObjectArray[lockedPoint.x, lockedPoint.y], true);
        }

        SetupBall();

        // Re-enables input, including after a finished level had set Ended.
        gameState = GameState.Started;
    }
    
    private void HintRemoveEvent()
    {
        if (hintRemoveAction != null)
        {
            hintRemoveAction.Invoke();
        }
    }
}
}
