/*
 * Drives the drag feedback for one line of the level and keeps its undo steps. When a touch starts
 * on a line item, that item is hidden and two helper segments, startLine and endLine, are drawn
 * from its two end positions to the finger. On release these are hidden and curveLine plays a
 * bounce from the touch point back, after which the real line is shown again. While dragging, the
 * level can test the helper segments against other lines for crossings and overlaps, and dot focus
 * events show or hide a dot wrapper through the level. OnTouchLineStarted must run before the
 * move, end and focus calls, because they use currentLine; isActive picks the main or mirror set
 * of helper lines and colors.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;
using Kami;
namespace DotLine
{
    public class TouchLines
    {
        /// <summary>
        /// Level that creates the helper lines and owns dot circles, dot wrappers, line deletion
        /// and line switching; every visual change beyond the three helper lines goes through it.
        /// </summary>
        private DotLineBaseLevel dotLineLevel = null;
        /// <summary>
        /// Set only between OnTouchLineStarted and OnTouchLineEnded; move and end events that
        /// arrive outside a drag are ignored because of it.
        /// </summary>
        private bool isTouchingLine = false;
        /// <summary>
        /// Straight segment from currentLine.startPosition to the touch point; endLine does the
        /// same from endPosition, and these two are what the cross and overlay tests check.
        /// </summary>
        private DotLineItem startLine = null;
        private DotLineItem endLine = null;
        /// <summary>
        /// Used only for the release bounce animation and hidden otherwise.
        /// </summary>
        private DotLineItem curveLine = null;
        /// <summary>
        /// The line item being dragged; it stays set after the drag ends, and the focus, release
        /// and IsPointOfLine paths dereference it, so a first OnTouchLineStarted must come before
        /// those.
        /// </summary>
        public DotLineItem currentLine = null;
        public ColorPair CurrentColorPair { get; set; }
        /// <summary>
        /// Kept so that a new drag or Undo can finish a bounce that is still running.
        /// </summary>
        private Tween bounceTween = null;
        /// <summary>
        /// True selects the main helper lines and main color, false the mirror ones; only the
        /// active instance tells the level when a bounce ends.
        /// </summary>
        public bool isActive = true;
        /// <summary>
        /// Dot that currently shows a wrapper, or null; it prevents showing or hiding the same
        /// wrapper twice.
        /// </summary>
        public Point focusedPoint = null;

        /// <summary>
        /// Undo history for this instance, newest step on top; Undo pops one step per call.
        /// </summary>
        protected Stack<DotLineStep> userStepStack = new Stack<DotLineStep>();

        /// <summary>
        /// Helper lines are created for the main or mirror set and stay hidden until a drag starts.
        /// </summary>
        public TouchLines(DotLineBaseLevel dotLineBaseLevel, bool isActive)
        {
            this.dotLineLevel = dotLineBaseLevel;
            this.isActive = isActive;
            this.AddLines();
            curveLine.SetLineEnable(false);
            startLine.SetLineEnable(false);
            endLine.SetLineEnable(false);
        }

        public void OnTouchLineStarted(DotLineItem dotLineItem, Vector3 position)
        {
            isTouchingLine = true;
            // Finishing the previous bounce first lets its completion callback re-enable and
            // report the old currentLine before the field is replaced.
            this.StopLineBounceAnim();
            currentLine = dotLineItem;
            currentLine.SetLineEnable(false);
            dotLineLevel.SetDotCircleEnable(currentLine,true);
            startLine.SetLineEnable(true);
            endLine.SetLineEnable(true);
            // Draws the two segments at once at the touch point instead of waiting for the next
            // move event.
            OnTouchLineMoved(position);
        }

        public void OnTouchLineMoved(Vector3 position)
        {
            if (isTouchingLine == false) return;
            // Flattens the touch position onto the z = 0 plane so both segments stay in the plane
            // of the lines.
            position.z = 0;
            startLine.SetupSimpleLine(currentLine.startPosition, position, currentLine.colorPair, isActive);
            endLine.SetupSimpleLine(currentLine.endPosition, position, currentLine.colorPair, isActive);
        }

        public void OnTouchLineEnded(Vector3 position)
        {
            if (isTouchingLine == false) return;
            // The bounce starts while currentLine is still the dragged line; its dot circles are
            // hidden afterwards.
            ResetLineWithBounce(position);
            isTouchingLine = false;
            dotLineLevel.SetDotCircleEnable(currentLine, false);
        }

        public void OnDotFocused(Point point)
        {
            // object.Equals accepts a null point or a null focusedPoint, so focusing the same dot
            // again does nothing.
            if (object.Equals(point, focusedPoint))
                return;
            // The dragged line's own end points never get a wrapper.
            if (currentLine.startPoint.Equals(point) || currentLine.endPoint.Equals(point))
            {
                LogUtil.Log("focused point is the start(end) point of line,return");
                return;
            }
            focusedPoint = point;
            dotLineLevel.ShowDotWapper(point,this);
        }

        public void OnDotFocusLost()
        {
            if (focusedPoint == null)
                return;
            dotLineLevel.HideDotWapper(focusedPoint);
            focusedPoint = null;
        }

        /// <summary>
        /// Ends the drag without a bounce: the real line is shown, all three helpers are hidden,
        /// and the level then acts on the released dot.
        /// </summary>
        public void OnFocusedDotReleased(Point point)
        {
            currentLine.SetLineEnable(true);
            curveLine.SetLineEnable(false);
            startLine.SetLineEnable(false);
            endLine.SetLineEnable(false);
            dotLineLevel.OnFocusedDotReleased(this,point);
        }

        /// <summary>
        /// True when point equals either end point of currentLine; currentLine must be set.
        /// </summary>
        public bool IsPointOfLine(Point point)
        {
            //start point and end point
            if (currentLine.startPoint.Equals(point) || currentLine.endPoint.Equals(point))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The straight segments vanish at once and the curve animates from the touch position back
        /// between the two end positions; the real line reappears only in the completion callback.
        /// </summary>
        private void ResetLineWithBounce(Vector3 touchPosition)
        {
            startLine.SetLineEnable(false);
            endLine.SetLineEnable(false);
            BounceLine(currentLine.startPosition, currentLine.endPosition, touchPosition,() => {
                currentLine.SetLineEnable(true);
                if (isActive)
                    dotLineLevel.OnLineBounceEnd();
            });
        }

        public void StopLineBounceAnim()
        {
            // Kill(true) completes the tween before killing it, so its onComplete still runs; a
            // tween that is absent or not playing is left alone.
            if (bounceTween != null && bounceTween.IsPlaying())
                bounceTween.Kill(true);
        }

        public void BounceLine(Vector3 startPosition, Vector3 endPosition, Vector3 currentPosition, System.Action onComplete)
        {
            bounceTween = GameUtils.BounceLine(curveLine, startPosition, endPosition, currentPosition, dotLineLevel.LineBounceCurve, onComplete);
        }

        /// <summary>
        /// The Mirror suffix gives the mirror instance's helper objects names distinct from the
        /// main ones.
        /// </summary>
        private void AddLines()
        {
            if (isActive)
            {
                startLine = dotLineLevel.AddTouchLine("_startLine");
                endLine = dotLineLevel.AddTouchLine("_endLine");
                curveLine = dotLineLevel.AddTouchLine("_curveLine");
            }
            else
            {
                startLine = dotLineLevel.AddTouchLine("_startLineMirror");
                endLine = dotLineLevel.AddTouchLine("_endLineMirror");
                curveLine = dotLineLevel.AddTouchLine("_curveLineMirror");
            }
            
        }

        /// <summary>
        /// Destroys the three helper objects; afterwards every helper field refers to a destroyed
        /// object, so the instance should no longer draw or hit-test.
        /// </summary>
        public void DestoryLines()
        {
            GameObject.Destroy(startLine.gameObject);
            GameObject.Destroy(endLine.gameObject);
            GameObject.Destroy(curveLine.gameObject);
        }

        /// <summary>
        /// Stores the pair for GetDotLineColor and recolors all three helpers, passing isActive on
        /// to SetupLineColor.
        /// </summary>
        public void SetLineColorPair(ColorPair colorPair)
        {
            CurrentColorPair = colorPair;
            startLine.SetupLineColor(colorPair, isActive);
            endLine.SetupLineColor(colorPair, isActive);
            curveLine.SetupLineColor(colorPair, isActive);
        }

        //被穿过
        public List<Vector3> FindLineCrossPositions(DotLineItem lineItem)
        {
            // Returns 0, 1 or 2 points, one for each helper segment that crosses lineItem; the
            // dragged line itself is never tested against its own helpers.
            List<Vector3> points = new List<Vector3>(2);
            if (lineItem != currentLine)
            {
                Vector2 crossPoint;
                if (GameUtils.IsLineCrossed(startLine.startPosition, startLine.endPosition, lineItem.startPosition, lineItem.endPosition, out crossPoint))
                {
                    // A crossing is dropped when lineItem shares an end position with this segment
                    // within GameUtils.Approximately; for example, if lineItem ends at the dot the
                    // drag started from, startLine yields no point.
                    if (GameUtils.Approximately(lineItem.startPosition, startLine.startPosition)
                        || GameUtils.Approximately(lineItem.endPosition, startLine.startPosition)
                        || GameUtils.Approximately(lineItem.startPosition, startLine.endPosition)
                        || GameUtils.Approximately(lineItem.endPosition, startLine.endPosition)
                    )
                    {
                        LogUtil.Log("Approximately");  
                    }else{
                        // The crossing point is adjusted by FixCrossPosition before it is
                        // recorded.
                        GameUtils.FixCrossPosition(ref crossPoint);
                        points.Add(crossPoint);
                    }
                    
                }
                if (GameUtils.IsLineCrossed(endLine.startPosition, endLine.endPosition, lineItem.startPosition, lineItem.endPosition, out crossPoint))
                {
                    if (GameUtils.Approximately(lineItem.startPosition, endLine.startPosition)
                        || GameUtils.Approximately(lineItem.endPosition, endLine.startPosition)
                        || GameUtils.Approximately(lineItem.startPosition, endLine.endPosition)
                        || GameUtils.Approximately(lineItem.endPosition, endLine.endPosition)
                    )
                    {
                        LogUtil.Log("Approximately");  
                    }else{
                        GameUtils.FixCrossPosition(ref crossPoint);
                        points.Add(crossPoint);
                    }
                }
            }
            return points;
        }

        //被重叠
        public List<Vector3> FindLineOverlayPositions(DotLineItem lineItem)
        {
            // Same shape as FindLineCrossPositions but for overlap, and without the shared end
            // position filter.
            List<Vector3> points = new List<Vector3>(2);
            if (lineItem != currentLine)
            {
                Vector2 crossPoint;
                if (GameUtils.IsLineOverLay(startLine.startPosition, startLine.endPosition, lineItem.startPosition, lineItem.endPosition, out crossPoint))
                {
                    points.Add(crossPoint);
                }
                if (GameUtils.IsLineOverLay(endLine.startPosition, endLine.endPosition, lineItem.startPosition, lineItem.endPosition, out crossPoint))
                {
                    points.Add(crossPoint);
                }
            }
            return points;
        }

        /// <summary>
        /// Tests the two helper segments against each other rather than against another line.
        /// </summary>
        public bool IsLineOverLay(out Vector2 position)
        {
            return GameUtils.IsLineOverLay(startLine.startPosition, startLine.endPosition, endLine.startPosition, endLine.endPosition, out position);
        }

        /// <summary>
        /// Boolean form of the crossing test; it stops at the first crossing and has no shared end
        /// position filter, so it can return true where FindLineCrossPositions returns an empty
        /// list.
        /// </summary>
        public bool QuickCheckLineCross(DotLineItem lineItem)
        {
            if (lineItem != currentLine)
            {
                Vector2 crossPoint;
                if (GameUtils.IsLineCrossed(startLine.startPosition, startLine.endPosition, lineItem.startPosition, lineItem.endPosition, out crossPoint))
                {
                    return true;
                }
                if (GameUtils.IsLineCrossed(endLine.startPosition, endLine.endPosition, lineItem.startPosition, lineItem.endPosition, out crossPoint))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Boolean form of FindLineOverlayPositions that stops at the first overlap found.
        /// </summary>
        public bool QuickCheckLineOverlay(DotLineItem lineItem)
        {
            if (lineItem != currentLine)
            {
                Vector2 crossPoint;
                if (GameUtils.IsLineOverLay(startLine.startPosition, startLine.endPosition, lineItem.startPosition, lineItem.endPosition, out crossPoint))
                {
                    return true;
                }
                if (GameUtils.IsLineOverLay(endLine.startPosition, endLine.endPosition, lineItem.startPosition, lineItem.endPosition, out crossPoint))
                {
                    return true;
                }
            }
            return false;
        }

        #region 步骤

        public void AddDotLineStep(DotLineStep dotLineStep)
        {
            userStepStack.Push(dotLineStep);
        }

        public void ClearDotLineStep()
        {
            userStepStack.Clear();
        }

        /// <summary>
        /// Replaces, not extends, the sub steps of the newest step; Stack.Peek throws
        /// InvalidOperationException when no step has been added.
        /// </summary>
        public void AppendSubDotLineStep(List<DotLineStep> stepList)
        {
            var curStep = userStepStack.Peek();
            curStep.subStepList = stepList;
        }

        #endregion
        
        /// <summary>
        /// Reverts one step: a double-click step only switches the lines back; otherwise each sub
        /// step's line is deleted first with false as the last argument, and the step's own line
        /// last with true.
        /// </summary>
        public void Undo()
        {
            if (userStepStack.Count <= 0)
            {
                LogUtil.Log("No step");
                return;
            }
            // A running bounce is completed first so that its callback runs before the lines
            // change, not after.
            this.StopLineBounceAnim();
            var step = userStepStack.Pop();
            if (step.IsDoubleClick() == true)
            {
                dotLineLevel.SwitchLines();
                return;
            }
            if (step.subStepList != null)
            {
                for (int i = 0; i < step.subStepList.Count; i++)
                {
                    var subStep = step.subStepList[i];
                    dotLineLevel.DeleteLineByPoint(subStep.point,subStep.pointPair,this,false);
                }
            }
            dotLineLevel.DeleteLineByPoint(step.point,step.pointPair, this,true);
        }

        /// <summary>
        /// Returns the live stack, not a copy, so changes made by the caller alter the undo
        /// history.
        /// </summary>
        public Stack<DotLineStep> GetUserStep()
        {
            return userStepStack;
        }

        /// <summary>
        /// Main color for the active instance, mirror color otherwise; CurrentColorPair has to be
        /// set first, through SetLineColorPair or the property.
        /// </summary>
        public Color GetDotLineColor()
        {
            if (isActive)
            {
                return CurrentColorPair.mainColor;
            }else{
                return CurrentColorPair.mirrorColor;
            }
        }
    }
}
