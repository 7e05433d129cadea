/*
 * Holds the editor's grid model: every cell, the drawn cells, the clone pairs and the straight
 * lines the drawn cells form. checkSelectedValidate must run after GeneratorSelectItems, because
 * it splits selectedItemList into selectedLines and records crossPointList wherever lines share a
 * cell. Fill, checkSelectedColorValidate, isVertex and SetDefalutShow all work on those lines.
 * Fill spreads colours along each line by linear interpolation and carries them through cross
 * points into the lines that meet there. Clone pairs are built two clicks at a time in
 * FillCloneItem, with needCloneIndex holding the first cell of an unfinished pair.
 */
using System.Collections.Generic;
using UnityEngine;
using Blendoku;
using System;

public class BlendokuItemManager
{
    /// <summary>
    /// Colour shared by both halves of the pair being built. It is set on the first click and
    /// reused on the second.
    /// </summary>
    private Color randomColor;
    private List<ItemController> allItemList = new List<ItemController>();

    private List<ItemController> selectedItemList = new List<ItemController>();

    /// <summary>
    /// Holds both cells of each finished pair plus any pending first cell, so its count is even
    /// only when no pair is half built.
    /// </summary>
    private List<ItemController> cloneItemList = new List<ItemController>();
    private List<ItemController> tempList = new List<ItemController>();

    /// <summary>
    /// Grid indices of cells that lie on more than one line. checkSelectedValidate fills it, and
    /// only Clear empties it.
    /// </summary>
    private List<int> crossPointList = new List<int>();

    private List<Line> selectedLines = new List<Line>();

    /// <summary>
    /// A line needs this many selected cells besides its starting cell, so at least three in a row.
    /// </summary>
    private int MIN_COUNT = 2;
    private int cellCount = 5;
    /// <summary>
    /// -1 when no pair is half built; otherwise the index of the first cell clicked.
    /// </summary>
    private int needCloneIndex = -1;

    /// <summary>
    /// selectedLines is not emptied here; checkSelectedValidate rebuilds it.
    /// </summary>
    public void Clear()
    {
        allItemList.Clear();
        selectedItemList.Clear();
        crossPointList.Clear();
        cloneItemList.Clear();
    }

    public void ClearCloneTag()
    {
        foreach (ItemController item in cloneItemList)
        {
            item.setClone(false, -1, Color.clear);
        }
        needCloneIndex = -1;
        cloneItemList.Clear();
    }

    public void setCellCount(int count)
    {
        this.cellCount = count;
    }

    public List<ItemController> GetAllItemList()
    {
        return allItemList;
    }

    public List<ItemController> GetSelectItemList()
    {
        return selectedItemList;
    }

    /// <summary>
    /// Clicking a cell that is already marked removes every clone entry whose own index or partner
    /// index matches it, which is either the whole pair or a lone pending cell. Two removals mean a
    /// finished pair was undone, and any other pending start is kept. One removal means the pending
    /// cell itself was cleared, so needCloneIndex resets.
    /// </summary>
    public void FillCloneItem(int index)
    {
        if (allItemList[index].isClone())
        {
            int resetCount = 0;
            for (int i = 0; i < cloneItemList.Count; i++)
            {
                ItemController item = cloneItemList[i];
                if (item.getIndex() == index || item.getCloneIndex() == index)
                {
                    item.setClone(false, -1, Color.clear);
                    resetCount++;
                    cloneItemList.Remove(item);
                    // Step back, because Remove shifted the next entry into slot i.
                    i--;
                }
            }
            if (resetCount != 2)
            {
                needCloneIndex = -1;
            }

        }
        else
        {
            if (needCloneIndex == -1)
            {
                needCloneIndex = index;
                // The first cell of a new pair gets a fresh random colour and no partner yet.
                randomColor = Blendoku.ColorUtil.getRandomColor();
                allItemList[index].setClone(true, -1, randomColor);
            }
            else
            {
                // On the second click, both cells are linked to each other's index and share
                // randomColor.
                allItemList[index].setClone(true, needCloneIndex, randomColor);
                allItemList[needCloneIndex].setClone(true, index, randomColor);
                needCloneIndex = -1;
            }
            // Only the clicked cell is added here; the first cell of a pair was added on its own
            // click.
            cloneItemList.Add(allItemList[index]);
        }

    }

    /// <summary>
    /// Rebuilds the selection from the cells' own selected flags, in grid-index order.
    /// </summary>
    public int GeneratorSelectItems()
    {
        selectedItemList.Clear();
        foreach (ItemController item in allItemList)
        {
            if (item.isSelected())
            {
                selectedItemList.Add(item);
            }
        }
        return selectedItemList.Count;
    }

    public int getCloneItemsCount()
    {
        return cloneItemList.Count;
    }

    public bool isAllItemFillColor()
    {
        bool isFillColor = true;
        foreach (ItemController item in selectedItemList)
        {
            if (!item.isColorFill())
            {
                isFillColor = false;
                break;
            }
        }
        return isFillColor;
    }

    /// <summary>
    /// Counts selected cells reached by stepping away from index, not counting index itself.
    /// stepSize 1 walks a row, stepSize cellCount walks a column, and desc chooses the direction of
    /// rising index. The walk stops at the grid edge, at an unselected cell, or when a row step
    /// wraps into another row (y differs from baseNum). Forward cells are appended and backward
    /// cells inserted at the front, so lineItems stays in grid order. For example, on a 5 x 5 grid
    /// with cells 1, 2 and 3 selected, starting at 2 gives 2, and lineItems becomes 1, 2, 3.
    /// </summary>
    private int getContinuousItemNum(bool desc, int index, int stepSize, List<ItemController> lineItems, int baseNum)
    {
        int lineCount = 0;
        
        int nextItemIndex = 0;
        if (desc)
        {
            nextItemIndex = index + stepSize;
            if (nextItemIndex < allItemList.Count)
            {
                ItemController item = allItemList[nextItemIndex];
                if (stepSize == 1)
                {
                    if (item.getY() != baseNum)
                    {
                        return 0;
                    }
                }
                else
                {
                    if (item.getX() != baseNum)
                    {
                        return 0;
                    }
                }
                
                if (item.isSelected())
                {
                    lineItems.Add(item);
                    lineCount++;
                    lineCount += getContinuousItemNum(desc, nextItemIndex, stepSize, lineItems, baseNum);
                }
                else
                {
                    lineCount = 0;
                }
            }
            else
            {
                lineCount = 0;
            }
        }
        else
        {
            nextItemIndex = index - stepSize;
            if (nextItemIndex >= 0)
            {
                ItemController item = allItemList[nextItemIndex];
                if (stepSize == 1)
                {
                    if (item.getY() != baseNum)
                    {
                        return 0;
                    }
                }
                else
                {
                    if (item.getX() != baseNum)
                    {
                        return 0;
                    }
                }
                if (item.isSelected())
                {
                    lineItems.Insert(0, item);
                    lineCount++;
                    lineCount += getContinuousItemNum(desc, nextItemIndex, stepSize, lineItems, baseNum);
                }
                else
                {
                    lineCount = 0;
                }
            }
            else
            {
                lineCount = 0;
            }
        }
        return lineCount;
    }

    /// <summary>
    /// Splits the selection into straight lines. It takes the first cell left in tempList and tries
    /// a row through it, falling back to a column when the row has fewer than MIN_COUNT extra
    /// cells. If neither qualifies, the whole check fails. The walk tests isSelected rather than
    /// membership in tempList, so a cell already used by an earlier line is picked up again, which
    /// is how cross points are found. An empty selection counts as valid.
    /// </summary>
    public bool checkSelectedValidate()
    {
        selectedLines.Clear();
        bool isValidate = true;
        tempList.Clear();
        tempList.AddRange(selectedItemList);
        if (tempList.Count == 0) return isValidate;
        int lineIndex = 0;
        while (tempList.Count > 0)
        {
            List<ItemController> lineItems = new List<ItemController>();
            ItemController selectedItem = tempList[0];
            int selectIndex = selectedItem.getIndex();
            lineItems.Add(selectedItem);

            int lineCount = getContinuousItemNum(true, selectIndex, 1, lineItems, selectedItem.getY());
            lineCount += getContinuousItemNum(false, selectIndex, 1, lineItems, selectedItem.getY());

            if (lineCount < MIN_COUNT)
            {
                lineItems.Clear();
                lineItems.Add(selectedItem);
                lineCount = getContinuousItemNum(true, selectIndex, cellCount, lineItems, selectedItem.getX());
                lineCount += getContinuousItemNum(false, selectIndex, cellCount, lineItems, selectedItem.getX());
            }
            if (lineCount < MIN_COUNT)
            {
                isValidate = false;
                break;
            }
            // Cross points are computed before this line joins selectedLines, so only overlaps
            // with earlier lines are recorded.
            generatorCrossPoint(lineItems);
            Line line = new Line();
            line.line = lineItems;
            line.lineIndex = lineIndex;
            selectedLines.Add(line);
            lineIndex++;
            // lineItems is in grid order, so its first and last entries are the line's two end
            // cells.
            lineItems[0].setSelectColorAvailable(true);
            lineItems[lineItems.Count - 1].setSelectColorAvailable(true);
            foreach (ItemController item in lineItems)
            {
                tempList.Remove(item);
            }
        }
        return isValidate;
    }


    /// <summary>
    /// Adds each index of the new line that also appears in an earlier line, skipping indices
    /// already listed.
    /// </summary>
    private void generatorCrossPoint(List<ItemController> line)
    {
        foreach (Line sl in selectedLines)
        {
            foreach (ItemController existItem in sl.line)
            {
                foreach (ItemController newItem in line)
                {
                    if (existItem.getIndex() == newItem.getIndex() && !crossPointList.Contains(newItem.getIndex()))
                    {
                        crossPointList.Add(newItem.getIndex());
                    }
                }
            }
        }

    }

    public bool isCrossPoint(int index)
    {
        bool isCross = false;
        foreach (int point in crossPointList)
        {
            if (point == index)
            {
                isCross = true;
            }
        }
        return isCross;
    }

    /// <summary>
    /// After filling from the clicked cell, a clone partner takes the same colour, is marked manual
    /// and locked, and its own lines are filled from it.
    /// </summary>
    public void Fill(int index)
    {
        FillItems(index, new List<int>(), true);
        foreach (ItemController item in cloneItemList)
        {
            if (item.getIndex() == index)
            {
                allItemList[item.getCloneIndex()].setColor(item.getColor());
                allItemList[item.getCloneIndex()].setManual(true);
                allItemList[item.getCloneIndex()].setColorCanChangeed(false);
                FillItems(item.getCloneIndex(), new List<int>(), true);
                break;
            }
        }
    }


    /// <summary>
    /// Fills every line through index that is not yet in lineArray. For each such line it finds the
    /// clicked cell (startIndex), cells with locked colours and coloured cross points. The one of
    /// these farthest from startIndex becomes endIndex, and the line is recoloured by interpolating
    /// between the two. Cross points on a recoloured line then recurse into their other lines with
    /// isClick false.
    /// </summary>
    private void FillItems(int index, List<int> lineArray, bool isClick)
    {
        foreach (Line sl in selectedLines)
        {
            if (lineArray.Contains(sl.lineIndex))
            {
                continue;
            }
            int startIndex = -1;
            int endIndex = -1;
            int fillCount = 0;
            int colorHasFilledCount = 0;
            Boolean isClickLine = false;
            int hasSelectedCount = 0;
            List<int> crossResetArray = new List<int>();
            for (int i = 0; i < sl.line.Count; i++)
            {
                ItemController item = sl.line[i];
                if (item.isManualSelect())
                {
                    hasSelectedCount++;
                }
                if (item.getIndex() == index)
                {
                    startIndex = i;
                    fillCount++;
                    isClickLine = true;
                    continue;
                }
                if (!item.isItemColorCanChanged())
                {
                    endIndex = i;
                    fillCount++;
                    colorHasFilledCount++;
                    crossResetArray.Add(i);
                    continue;
                }
                if (item.isColorFill() && isCrossPoint(item.getIndex()))
                {
                    crossResetArray.Add(i);
                    fillCount++;
                }
            }
            // Two manually chosen colours fix the whole line, so every cell on it is locked.
            if (hasSelectedCount >= 2)
            {
                foreach (ItemController item in sl.line)
                {
                    item.setColorCanChangeed(false);
                }
            }
            // A non-click pass leaves a line alone once two of its cells are locked; a click
            // always recolours.
            if (colorHasFilledCount < 2 || isClick)
            {
                int resetIndex = 0;
                foreach (int item in crossResetArray)
                {
                    int steps = Mathf.Abs(item - startIndex);
                    if (steps > resetIndex)
                    {
                        endIndex = item;
                        resetIndex = steps;
                    }
                }

                // fillCount reaching 2 means the clicked cell plus at least one other anchor. Only
                // then is there a pair to interpolate between.
                if (fillCount > 2)
                {
                    fillCount = 2;
                }
                int swap = startIndex;
                if (startIndex > endIndex)
                {
                    startIndex = endIndex;
                    endIndex = swap;
                }
                if (isClickLine && fillCount == 2)
                {
                    Color startColor = sl.line[startIndex].getColor();
                    Color endColor = sl.line[endIndex].getColor();
                    float red = endColor.r - startColor.r;
                    float green = endColor.g - startColor.g;
                    float blue = endColor.b - startColor.b;

                    // Colours run linearly across the whole line, and cells outside start..end
                    // continue the same slope. For example, red 0 at 0 and red 1 at 4 give dvalue
                    // 0.25 and red 0.5 at j = 2.
                    float dvalue = 1f / (endIndex - startIndex);
                    for (int j = 0; j < sl.line.Count; j++)
                    {
                        float redValue = startColor.r + (j - startIndex) * dvalue * red;
                        float greenValue = startColor.g + (j - startIndex) * dvalue * green;
                        float blueValue = startColor.b + (j - startIndex) * dvalue * blue;
                        Color vvv = new Color(redValue, greenValue, blueValue);
                        vvv = Blendoku.ColorUtil.CorrectColor(vvv);
                        // Manually chosen cells keep their own colour.
                        if (sl.line[j].isItemColorCanChanged() || isClick)
                        {
                            if (!sl.line[j].isManualSelect())
                            {
                                sl.line[j].setColor(vvv);
                            }
                        }

                        // The line is marked done before recursing, so the cross-point fill does
                        // not come back to it.
                        lineArray.Add(sl.lineIndex);
                        if (isCrossPoint(sl.line[j].getIndex()) && !sl.line[j].isManualSelect())
                        {
                            FillItems(sl.line[j].getIndex(), lineArray, false);
                        }
                    }


                }
            }
        }

    }

    /// <summary>
    /// Decides whether a colour may be picked at index. Any line through index that already holds
    /// two anchors (manual cells or coloured cross points) rejects the pick. Otherwise, with
    /// needRecursion on, every cell of that line is checked once against the other lines, and the
    /// pick is rejected when two or more of those checks fail. A cell on no line is valid.
    /// </summary>
    public bool checkSelectedColorValidate(int index, List<int> lineArray, bool needRecursion)
    {
        bool isValidate = true;
        int hasSelectedCount = 0;
        Boolean isInList = false;
        foreach (Line sl in selectedLines)
        {
            if (lineArray.Contains(sl.lineIndex))
            {
                continue;
            }

            hasSelectedCount = 0;
            isInList = false;
            foreach (ItemController item in sl.line)
            {
                if (item.isManualSelect() || (item.isColorFill() && isCrossPoint(item.getIndex())))
                {
                    hasSelectedCount++;
                }
                if (item.getIndex() == index)
                {
                    isInList = true;
                }
            }
            if (isInList)
            {
                if (hasSelectedCount >= 2)
                {
                    isValidate = false;
                }
                else
                {
                    lineArray.Add(sl.lineIndex);
                    if (needRecursion)
                    {
                        int failedCount = 0;
                        foreach (ItemController item in sl.line)
                        {
                            bool resultTemp = checkSelectedColorValidate(item.getIndex(), lineArray, false);
                            if (!resultTemp)
                            {
                                failedCount++;
                            }
                        }
                        if (failedCount >= 2)
                        {
                            isValidate = false;
                        }
                    }
                }
            }
            if (!isValidate)
            {
                break;
            }
        }
        return isValidate;
    }

    /// <summary>
    /// True when index is the first or last cell of any line; the generator allows clone pairing
    /// only on those cells.
    /// </summary>
    public bool isVertex(int index)
    {
        bool isContains = false;
        foreach (Line sl in selectedLines)
        {
            if (sl.line[0].getIndex() == index || sl.line[sl.line.Count - 1].getIndex() == index)
            {
                isContains = true;
                break;
            }
        }
        return isContains;
    }

    /// <summary>
    /// Every manually coloured cell is flagged as default-shown for the saved level.
    /// </summary>
    public void SetDefalutShow()
    {
        foreach (Line sl in selectedLines)
        {
            foreach (ItemController item in sl.line)
            {
                if (item.isManualSelect())
                {
                    item.setDefaultShow(true);
                }
            }
        }
    }
}
