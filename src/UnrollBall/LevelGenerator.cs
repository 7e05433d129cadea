/*
 * Builds puzzle levels in an editor scene through an ordered sequence of steps. GeneratePoint
 * picks a random start cell, and FindPath grows a random walk of pathPointCount cells from it.
 * FillEmptyCell covers most remaining empty cells with distraction or placeholder items, and
 * ShufflePointsOnPath slides items around the locked cells to scramble them. GenerateLevelData
 * then flattens the grid into an UnrollBallLevel. The steps share itemValueArray (item type per
 * cell, 0 for empty), itemObjectArray, lockPoints, pathHints and tempFillPoints; the public steps
 * check the state they depend on and show a toast otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnrollBall
{
    public class LevelGenerator : UnrollBallBaseGame
    {
        /// <summary>
        /// Target number of cells left empty after FillEmptyCell; also the ceiling
        /// ShufflePointsOnPath checks before it will run.
        /// </summary>
        public int emptyCellCount;
        /// <summary>
        /// Length of the generated path, counting the start cell.
        /// </summary>
        public int pathPointCount;
        /// <summary>
        /// How many of the filled cells get a random item type rather than a placeholder.
        /// </summary>
        public int distractionCount;

        public Text toast;

        /// <summary>
        /// Snapshot of every cell value, row by row, taken right after the path is typed and before
        /// filling or shuffling.
        /// </summary>
        private List<int> pathHints = new List<int> ();

        private bool isPathFinding;
        private bool isShuffling;
        /// <summary>
        /// Set when a shuffle finishes and cleared by a new start point or a new path; while set,
        /// FillEmptyCell refuses to run.
        /// </summary>
        private bool hasShuffed;

        /// <summary>
        /// Cells added by the last FillEmptyCell, kept so the next fill can remove them first and
        /// start again from the bare path.
        /// </summary>
        private List<Point> tempFillPoints = new List<Point>();

        protected override void Start ()
        {
            base.Start ();
            CaclulateSize ();
        }

        protected override void Update ()
        {
            base.Update ();
            // The right mouse button toggles the lock on the clicked cell.
            if (Input.GetMouseButtonDown (1)) {
                var worldPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
                Point point;
                if (TouchPointInRect (worldPos, out point)) {
                    AddOrRemoveLock (point);
                }
            }
        }


        public void GeneratePoint ()
        {
            ClearData ();
            var total = cellSize * cellSize;
            // Random.Range with ints excludes the upper bound, so on a 5x5 grid the index is 0 to
            // 24.
            var index = UnityEngine.Random.Range (0, total);
            SetupStartPoint (IndexToPoint (index));
            // A fresh start point invalidates any earlier shuffle.
            hasShuffed = false;
        }

        private void SetupStartPoint (Point point)
        {
            startPoint = point;
            var obj = AddItem (point);
            SquareItem.SetupStart (obj);
        }

        private void ClearData ()
        {
            ClearItems ();
            pathHints.Clear ();
            tempFillPoints.Clear ();
        }


        public void FindPath ()
        {
            if (isPathFinding) {
                ShowToast ("正在寻路...");
                return;
            }
            if (isShuffling) {
                ShowToast ("正在打乱...");
                return;
            }
            if (startPoint == null) {
                ShowToast ("请先生成点");
                return;
            }
            StartCoroutine (PathCoroutine ());
        }

        public void FillEmptyCell ()
        {
            if (startPoint == null || endPoint == null) {
                ShowToast ("请先生成点");
                return;
            }
            if (pathHints.Count == 0) {
                ShowToast ("请先寻路");
                return;
            }
            if (isPathFinding) {
                ShowToast ("请等待寻路结束");
                return;
            }
            if (hasShuffed) {
                ShowToast ("打乱之后不能填充");
                return;
            }

            // Undoes the previous fill, so repeated presses re-roll the filler rather than
            // stacking on it.
            DestroyPointObject (tempFillPoints);

            var emptyList = new List<Point> ();
            for (int row = 0; row < cellSize; row++) {
                for (int col = 0; col < cellSize; col++) {
                    if (itemValueArray [row, col] == 0) {
                        var point = new Point (row, col);
                        emptyList.Add (point);
                    }
                }
            }
            // Example: with 16 empty cells, emptyCellCount 4 and distractionCount 3, 12 cells are
            // filled, the first 3 with random types and 9 with placeholders, leaving 4 empty. If
            // emptyCellCount is 0 or at least the empty count, nothing is filled.
            if (emptyCellCount > 0 && emptyCellCount < emptyList.Count) {
                var removeCount = emptyList.Count - emptyCellCount;
                for (int i = 0; i < removeCount; i++) {
                    var index = UnityEngine.Random.Range (0, emptyList.Count);
                    var point = emptyList [index];
                    emptyList.RemoveAt (index);

                    ItemType itemType;
                    if (i < distractionCount) {
                        itemType = GameUtils.RandomItemType ();
                    } else {
                        itemType = ItemType.PlaceHolder;
                    }
                    itemValueArray [point.x, point.y] = (int)itemType;
                    var obj = AddItem (itemPositionArray [point.x, point.y]);
                    obj.GetComponent<SquareItem> ().SetItemType (itemType);
                    itemObjectArray [point.x, point.y] = obj;

                    tempFillPoints.Add (point);
                }
            }
        }

        private void ShowLockPoint ()
        {
            // Start and end go into lockPoints, so the shuffle's neighbor search skips them and
            // AddOrRemoveLock cannot unlock them.
            lockPoints.Add (startPoint);
            lockPoints.Add (endPoint);
            for (int row = 0; row < cellSize; row++) {
                for (int col = 0; col < cellSize; col++) {
                    // Every existing cell object is refreshed, so cells not in lockPoints have
                    // their lock hidden and the normal color restored.
                    if (itemObjectArray [row, col] != null) {
                        var locked = lockPoints.Contains (new Point (row, col));
                        SquareItem.EnableLock (itemObjectArray [row, col], locked);
                    }
                }
            }
        }

        public void ShufflePointsOnPath ()
        {
            if (startPoint == null || endPoint == null) {
                ShowToast ("请先生成点");
                return;
            }
            if (pathHints.Count == 0) {
                ShowToast ("请先寻路");
                return;
            }
            if (isPathFinding) {
                ShowToast ("请等待寻路结束");
                return;
            }
            if (isShuffling) {
                ShowToast ("正在打乱...");
                return;
            }

            List<Point> emptyList = new List<Point> ();
            for (int row = 0; row < cellSize; row++) {
                for (int col = 0; col < cellSize; col++) {
                    if (itemValueArray [row, col] == 0) {
                        var point = new Point (row, col);
                        emptyList.Add (point);
                    }
                }
            }
            // Requires a fill first: with 16 empty cells and emptyCellCount 4, the shuffle is
            // refused until filling brings the count down.
            if (emptyList.Count > emptyCellCount) {
                ShowToast ("请先填充");
                return;
            }
            StartCoroutine (ShufflePointCorutine (emptyList));
        }

        public void SetCellSize (int size)
        {
            ClearData ();
            // Data is cleared on every call, but the grid is only recalculated when the size
            // actually changes.
            if (cellSize != size) {
                cellSize = size;
                CaclulateSize ();
            }
        }


        private IEnumerator PathCoroutine ()
        {
            isPathFinding = true;
            hasShuffed = false;
            // Each attempt starts from a board holding only the start cell, with locks and fill
            // records reset.
            lockPoints.Clear ();
            tempFillPoints.Clear ();

            DestroyOtherPointObject ();

            Point lastPoint = startPoint;
            Point nextPoint;
            var found = false;
            var pathPoints = new List<Point> ();
            pathPoints.Add (startPoint);
            // Random walk where each step moves to a random empty neighbor. It succeeds once the
            // list, start included, reaches pathPointCount, so a count of 4 means three steps with
            // the fourth cell becoming the end. A dead end abandons the walk.
            while (true) {
                var got = generatePathPoint (cellSize, lastPoint, out nextPoint);
                if (got) {
                    pathPoints.Add (nextPoint);
                    var obj = AddItem (nextPoint);
                    lastPoint = nextPoint;
                    if (pathPoints.Count >= pathPointCount) {
                        endPoint = nextPoint;
                        SquareItem.SetupEnd (obj);
                        found = true;
                        break;
                    }
                } else {
                    break;
                }
            }
            isPathFinding = false;

            if (found) {
                LogUtil.Log ("Done!!!");
                ShowPath (pathPoints);
            } else {
                LogUtil.Log ("Failed,Retry...");
                // A failed walk retries after 0.1 seconds, and the retry clears the partial path
                // through DestroyOtherPointObject.
                Invoke ("FindPath", 0.1f);
            }
            yield break;
        }

        private void DestroyItems (List<GameObject> list)
        {
            for (int i = 0; i < list.Count; i++) {
                Destroy (list [i]);
            }
            list.Clear ();
        }

        private void DestroyPointObject (List<Point> list)
        {
            for (int i = 0; i < list.Count; i++) {
                var pos = list [i];
                // Zeroing the value marks the cell empty again for later scans.
                itemValueArray [pos.x, pos.y] = 0;
                var obj = itemObjectArray [pos.x, pos.y];
                Destroy (obj);
            }
            list.Clear ();
        }

        private void DestroyOtherPointObject ()
        {
            for (int row = 0; row < cellSize; row++) {
                for (int col = 0; col < cellSize; col++) {
                    // Everything but the start cell is wiped, including a previous end cell.
                    if (startPoint.x != row || startPoint.y != col) {
                        itemValueArray [row, col] = 0;
                        var obj = itemObjectArray [row, col];
                        Destroy (obj);
                    }
                }
            }
        }

        private bool generatePathPoint (int size, Point point, out Point nextPoint)
        {
            var directionList = new List<Direction> ();
            // Only in-bounds neighbors whose value is 0 qualify. The x axis maps to Left and
            // Right, the y axis to Up and Down.
            if (point.x > 0 && itemValueArray [point.x - 1, point.y] == 0) {
                directionList.Add (Direction.Left);
            }
            if (point.x < size - 1 && itemValueArray [point.x + 1, point.y] == 0) {
                directionList.Add (Direction.Right);
            }
            if (point.y > 0 && itemValueArray [point.x, point.y - 1] == 0) {
                directionList.Add (Direction.Up);
            }
            if (point.y < size - 1 && itemValueArray [point.x, point.y + 1] == 0) {
                directionList.Add (Direction.Down);
            }
            if (directionList.Count == 0) {
                nextPoint = null;
                return false;
            }
            var index = UnityEngine.Random.Range (0, directionList.Count);
            nextPoint = GameUtils.FindNextPoint (point, directionList [index]);
            return true;
        }


        private void ShowPath (List<Point> points)
        {
            // Locks are applied before item types are set.
            ShowLockPoint ();

            for (int i = 0; i < points.Count; i++) {
                var point = points [i];
                Point nextPoint;
                // The first cell has no previous point and the last has no next one, so each
                // passes null for the missing neighbor.
                if (i == points.Count - 1) {
                    nextPoint = null;
                } else {
                    nextPoint = points [i + 1];
                }
                Point prevPoint;
                if (i == 0) {
                    prevPoint = null;
                } else {
                    prevPoint = points [i - 1];
                }
                var itemType = GameUtils.DetermineItemType (point, prevPoint, nextPoint);
                SquareItem.SetItemType (itemObjectArray [point.x, point.y], itemType);
                itemValueArray [point.x, point.y] = (int)itemType;
            }

            SaveHints ();
        }

        private IEnumerator ShufflePointCorutine (List<Point> list)
        {
            isShuffling = true;
            // Seconds per swap; the coroutine waits this long after each one, so moves play out
            // one at a time.
            var duration = 0.06f;

            for (int i = 0; i < list.Count; i++) {
                Point emptyPoint = list [i];
                Point prevPoint = null;
                // Each empty cell wanders 20 to 29 steps, since the upper bound is exclusive, and
                // stops early when no move is possible.
                var step = UnityEngine.Random.Range (20, 30);
                while (step > 0) {
                    Point nextPoint;
                    var find = FindNextPathPoint (emptyPoint, prevPoint, cellSize, out nextPoint);
                    if (find) {
                        // The empty cell trades places with the chosen neighbor, so the hole
                        // travels across the board and shifts items behind it.
                        SwapPointValue (emptyPoint, nextPoint, duration);
                        prevPoint = emptyPoint;
                        emptyPoint = nextPoint;
                    } else {
                        break;
                    }
                    step--;

                    yield return new WaitForSeconds (duration);
                }
            }
            isShuffling = false;
            hasShuffed = true;
        }

        /// <summary>
        /// Collects in-bounds neighbors that hold an item (value not 0), are not locked and are not
        /// the cell just left, then picks one at random. Excluding prevPoint keeps the hole from
        /// undoing its last swap.
        /// </summary>
        private bool FindNextPathPoint (Point point, Point prevPoint, int size, out Point nextPoint)
        {
            var pointList = new List<Point> ();
            if (point.x > 0 && itemValueArray [point.x - 1, point.y] != 0) {
                var searchPoint = new Point (point.x - 1, point.y);
                if (prevPoint != null) {
                    if (!prevPoint.Equals (searchPoint) && !IsItemLocked (searchPoint)) {
                        pointList.Add (searchPoint);
                    }
                } else {
                    if (!IsItemLocked (searchPoint)) {
                        pointList.Add (searchPoint);
                    }
                }
            }
            if (point.x < size - 1 && itemValueArray [point.x + 1, point.y] != 0) {
                var searchPoint = new Point (point.x + 1, point.y);
                if (prevPoint != null) {
                    if (!prevPoint.Equals (searchPoint) && !IsItemLocked (searchPoint)) {
                        pointList.Add (searchPoint);
                    }
                } else {
                    if (!IsItemLocked (searchPoint)) {
                        pointList.Add (searchPoint);
                    }
                }
            }
            if (point.y > 0 && itemValueArray [point.x, point.y - 1] != 0) {
                var searchPoint = new Point (point.x, point.y - 1);
                if (prevPoint != null) {
                    if (!prevPoint.Equals (searchPoint) && !IsItemLocked (searchPoint)) {
                        pointList.Add (searchPoint);
                    }
                } else {
                    if (!IsItemLocked (searchPoint)) {
                        pointList.Add (searchPoint);
                    }
                }
            }
            if (point.y < size - 1 && itemValueArray [point.x, point.y + 1] != 0) {
                var searchPoint = new Point (point.x, point.y + 1);
                if (prevPoint != null) {
                    if (!prevPoint.Equals (searchPoint) && !IsItemLocked (searchPoint)) {
                        pointList.Add (searchPoint);
                    }
                } else {
                    if (!IsItemLocked (searchPoint)) {
                        pointList.Add (searchPoint);
                    }
                }
            }
            if (pointList.Count == 0) {
                nextPoint = null;
                return false;
            }
            var index = UnityEngine.Random.Range (0, pointList.Count);
            nextPoint = pointList [index];
            return true;

        }

        public bool GenerateLevelData (out UnrollBallLevel level)
        {
            var checkEmpty = true;
            // Cells are flattened row by row, so cell (row, col) lands at row * cellSize + col; in
            // a 5x5 grid, (2, 3) becomes 13.
            var items = new int[cellSize * cellSize];
            var itemIndex = 0;
            for (int row = 0; row < cellSize; row++) {
                for (int col = 0; col < cellSize; col++) {
                    var value = itemValueArray [row, col];
                    items [itemIndex] = value;
                    if (value != 0) {
                        checkEmpty = false;
                    }
                    itemIndex++;
                }
            }
            // A level needs at least one item, saved hints and locks; after a path is found,
            // lockPoints already holds start and end.
            if (checkEmpty || pathHints.Count == 0 || lockPoints.Count == 0) {
                level = null;
                return false;
            }
            var hints = new int[pathHints.Count];
            for (int i = 0; i < pathHints.Count; i++) {
                hints [i] = pathHints [i];
            }
            var locks = new int[lockPoints.Count];
            itemIndex = 0;
            foreach (var p in lockPoints) {
                locks [itemIndex] = PointToIndex (p);
                itemIndex++;
            }

            level = new UnrollBallLevel ();
            level.items = items;
            level.hints = hints;
            level.start = PointToIndex (startPoint);
            level.end = PointToIndex (endPoint);
            level.locked = locks;
            return true;
        }

        private void ShowToast (string text, float duration = 1f)
        {
            toast.text = text;
            toast.gameObject.SetActive (true);
            // The toast hides itself after duration seconds.
            Invoke ("HideToast", duration);
        }

        private void HideToast ()
        {
            toast.gameObject.SetActive (false);
        }

        private void SaveHints ()
        {
            pathHints.Clear ();
            for (int row = 0; row < cellSize; row++) {
                for (int col = 0; col < cellSize; col++) {
                    var items = itemValueArray [row, col];
                    pathHints.Add (items);
                }
            }
        }

        private void AddOrRemoveLock (Point point)
        {
            // Start and end stay locked, and cells without an item cannot be locked.
            if (point.Equals (startPoint) || point.Equals (endPoint)) {
                return;
            }
            if (!HasItem (point)) {
                return;
            }
            if (lockPoints.Contains (point)) {
                lockPoints.Remove (point);
                SquareItem.EnableLock (itemObjectArray [point.x, point.y], false);
            } else {
                lockPoints.Add (point);
                SquareItem.EnableLock (itemObjectArray [point.x, point.y], true);
            }
        }
    }
}
