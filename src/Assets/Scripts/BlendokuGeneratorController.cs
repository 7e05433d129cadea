/*
 * Drives a level editor for a colour-blending grid puzzle. It builds a square grid of
 * ItemController cells inside cellArea and hands them to a BlendokuItemManager, then walks the
 * user through four steps (draw the lines, choose a game type, fill colours, mark default-shown
 * cells) before saving. Levels live in levelDataList, which is loaded once from leveldata.txt in
 * the working directory at Start and rewritten in full on every save. CurrentLevelNum is a 1-based
 * position in that list, and a value past its end means the next save appends a new level. The
 * static currentStep is the shared state that doNext advances and removeAllItem resets.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;
using System.IO;
using Blendoku;

public class BlendokuGeneratorController : MonoBehaviour
{
    public GameObject cellArea;
    public GameObject cellItemPrefab;
    public Dropdown cellDropdown;
    public Dropdown typeDropdown;
    public GameObject typeObject;
    public GameObject levelControl;
    public Text stepDesc;
    public Text nextText;

    /// <summary>
    /// Grid side length. The dropdown index maps to it as value + 5, so it runs from 5 through 8.
    /// </summary>
    private int cellCount = 5;
    /// <summary>
    /// Index of the chosen typeDropdown entry. doNext compares it with 1, and the clone code
    /// compares it with GameType.GAME_TYPE_CLONE.
    /// </summary>
    private int gameType = 0;
    /// <summary>
    /// 1-based level being shown or edited. 0 means no level is loaded.
    /// </summary>
    private int CurrentLevelNum = 0;
    private BlendokuItemManager _blendokuItemManager;

    private List<Blendoku.LevelData> levelDataList = new List<Blendoku.LevelData>();

    /// <summary>
    /// Static, so other scripts can read the active editing step. It is Step.None between levels.
    /// </summary>
    public static Step currentStep = Step.None;
    // Start is called before the first frame update
    void Start()
    {
        // The manager must exist before InitData, because ShowLevelData passes it the cell count
        // and reads its item list.
        _blendokuItemManager = new BlendokuItemManager();
        Init();
        InitData();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void Init()
    {
        // Option order matters: OnCellSizeChanged turns index 0..3 into sizes 5..8 by adding 5.
        String[] choices = { "5 x 5", "6 x 6", "7 x 7", "8 x 8" };
        cellDropdown.ClearOptions();
        cellDropdown.AddOptions(new List<String>(choices));
        cellDropdown.onValueChanged.AddListener(OnCellSizeChanged);
        cellDropdown.RefreshShownValue();
        // The position in this list becomes gameType, so entry 1 is the one doNext checks for
        // clone pairs.
        String[] typechoices = { "默认", "克隆", "无序", "乱序", "陷阱" };
        typeDropdown.ClearOptions();
        typeDropdown.AddOptions(new List<String>(typechoices));
        typeDropdown.onValueChanged.AddListener(OnTypeChanged);
        typeDropdown.RefreshShownValue();
        ChooseColor.instance.Hide();
    }


    private void InitData()
    {
        ReadLevelData();
        // Opens on the last saved level. With an empty or unreadable file, CurrentLevelNum stays 0
        // and ShowLevelData returns without building a grid.
        CurrentLevelNum = levelDataList.Count;
        ShowLevelData();
    }

    private void ShowLevelData()
    {
        if (CurrentLevelNum == 0) return;
        Blendoku.LevelData levelData = levelDataList[CurrentLevelNum - 1];
        cellCount = levelData.getItemSize();
        _blendokuItemManager.setCellCount(cellCount);
        // Keeps the dropdown showing the loaded size; for example, a 7 x 7 level selects index 2.
        cellDropdown.value = cellCount - 5;
        // The grid is rebuilt at the loaded size before colours are applied, because level.index
        // addresses cells in row-major order. The rebuild also resets the step and the manager's
        // state.
        GeneratorItems();
        List<ItemController> itemControllers = _blendokuItemManager.GetAllItemList();
        foreach (Level level in levelData.getLevelList())
        {
            ItemController itemController = itemControllers[level.index];
            itemController.setColor(Blendoku.ColorUtil.HexToColor(level.color));
            itemController.setDefaultShow(level.defaultShow);
        }
        stepDesc.text = "第 " + CurrentLevelNum + " 关";
    }

    void OnCellSizeChanged(int value)
    {
        cellCount = value + 5;
        // Only records the size. The grid is not rebuilt until GeneratorItems runs from a generate
        // or reset click.
        _blendokuItemManager.setCellCount(cellCount);
    }

    void OnTypeChanged(int value)
    {
        gameType = value;
        // Leaving the clone type drops every pairing made so far.
        if (gameType != 1)
        {
            _blendokuItemManager.ClearCloneTag();
        }
    }

    /// <summary>
    /// Destroys the cell objects and resets the manager and the step UI to the drawing state. Unity
    /// destroys objects at the end of the frame, so childCount stays the same while this loop runs.
    /// </summary>
    private void removeAllItem()
    {
        for (int i = 0; i < cellArea.transform.childCount; i++)
        {
            Destroy(cellArea.transform.GetChild(i).gameObject);
        }
        currentStep = Step.None;
        _blendokuItemManager.Clear();
        stepDesc.text = "构建关卡图";
        nextText.text = "下一步";
        typeObject.SetActive(false);
        levelControl.SetActive(true);
    }

    public void onGeneratorClick()
    {
        GeneratorItems();
        currentStep = Step.One;
        // Pointing past the end of the list makes the later save append a new level instead of
        // replacing one.
        CurrentLevelNum = levelDataList.Count + 1;
    }

    public void onResetClick()
    {
        // Unlike onGeneratorClick, this leaves CurrentLevelNum alone, so saving replaces the level
        // in that slot when one exists.
        GeneratorItems();
        currentStep = Step.One;
    }

    private void GeneratorItems()
    {
        removeAllItem();
        List<ItemController> items = _blendokuItemManager.GetAllItemList();
        // Cells are squares with side cellWidth; a 500-wide area at size 5 gives 100. Index 7
        // becomes x = 2, y = 1 and sits at (200, height - 100), so rows run downward from the top,
        // each cellWidth tall.
        int cellWidth = (int)cellArea.GetComponent<RectTransform>().rect.width / cellCount;
        int cellHeight = (int)cellArea.GetComponent<RectTransform>().rect.height;
        for (int index = 0; index < (cellCount * cellCount); index++)
        {
            GameObject newItem = Instantiate(cellItemPrefab, cellArea.transform);
            newItem.transform.localScale = Vector3.one;
            int x = index % cellCount;
            int y = index / cellCount;
            newItem.transform.localPosition = new Vector3(x * cellWidth, cellHeight - y * cellWidth, 0);
            newItem.name = "item" + (index + 1);
            newItem.GetComponent<RectTransform>().sizeDelta = new Vector2(cellWidth, cellWidth);
            ItemController controller = newItem.GetComponent<ItemController>();
            controller.setPosition(index, x, y);
            items.Add(controller);
            // Each cell reports selection, clone clicks and colour-pick checks back through these
            // callbacks, which forward them to the manager.
            controller.setSelectedCallBack(itemSelectedCallback);
            controller.setCloneCallBack(itemCloneCallback);
            controller.setSelectedColorValidate(isSelectedColorValidate);
        }

    }



    private bool isSelectedColorValidate(int index)
    {
        // Uses a fresh visited-line list with recursion on, so the check starts from every line
        // through this cell.
        return _blendokuItemManager.checkSelectedColorValidate(index, new List<int>(), true);
    }

    private void itemSelectedCallback(int index)
    {
        _blendokuItemManager.Fill(index);
    }

    private void itemCloneCallback(int index)
    {
        // Clone pairing works only while the clone type is chosen, and only on the end cells of a
        // line.
        if (gameType != Blendoku.GameType.GAME_TYPE_CLONE)
            return;
        if (_blendokuItemManager.isVertex(index))
        {
            _blendokuItemManager.FillCloneItem(index);
        }
    }

    public void onPrevClick()
    {
    }

    public void onNextClick()
    {
        doNext();
    }

    private void doNext()
    {
        // Step One collects the drawn cells, requires at least one, and then requires that they
        // split into straight lines.
        if (currentStep == Step.One)
        {
            int selectCount = _blendokuItemManager.GeneratorSelectItems();
            if (selectCount == 0)
            {
                Toast.showToast("请先构建关卡图");
                return;
            }
            bool isValidate = _blendokuItemManager.checkSelectedValidate();
            if (isValidate)
            {
                currentStep = Step.Two;
                stepDesc.text = "设置游戏类型";
                typeObject.SetActive(true);
                levelControl.SetActive(false);
            }
            else
            {
                Toast.showToast("关卡图不正确");
            }
        }
        else if (currentStep == Step.Two)
        {
            int cloneItemCount = _blendokuItemManager.getCloneItemsCount();
            if (gameType == 1)
            {
                // For type 1 the clone list must be non-empty and even. A half-built pair leaves
                // an odd count; for example, two pairs plus one pending cell gives 5.
                if ((cloneItemCount == 0) || (cloneItemCount % 2 != 0))
                {
                    Toast.showToast("请选择正确的克隆点");
                    return;
                }
            }
            currentStep = Step.Three;
            stepDesc.text = "选定起终点";
            typeObject.SetActive(false);
            levelControl.SetActive(true);
        }
        else if (currentStep == Step.Three)
        {
            // Every selected cell must be coloured, not only the end cells.
            bool isAllFillColor = _blendokuItemManager.isAllItemFillColor();
            if (isAllFillColor)
            {
                currentStep = Step.Four;
                stepDesc.text = "设置默认显示";
                _blendokuItemManager.SetDefalutShow();
                nextText.text = "保存";
            }
            else
            {
                Toast.showToast("请填充所有点的颜色");
            }

        }
        else if (currentStep == Step.Four)
        {
            // Saves and returns to Step.None, leaving the grid on screen.
            WriteLevelData();
            currentStep = Step.None;
            stepDesc.text = "第 " + CurrentLevelNum + "关";
        }
    }

    private void WriteLevelData()
    {
        Blendoku.LevelData levelData = new Blendoku.LevelData();
        levelData.setType(gameType);
        levelData.setItemSize(cellCount);
        List<ItemController> itemControllers = _blendokuItemManager.GetSelectItemList();
        List<Level> levelList = new List<Level>();
        for (int i = 0; i < itemControllers.Count; i++)
        {
            ItemController itemController = itemControllers[i];
            Level level = new Level();
            // Each saved entry keeps the cell's grid index and coordinates, its colour string and
            // its default-show flag.
            level.index = itemController.getIndex();
            level.x = itemController.getX();
            level.y = itemController.getY();
            if (gameType == Blendoku.GameType.GAME_TYPE_CLONE)
            {
                // The partner index is copied only for the clone type.
                level.cloneIndex = itemController.getCloneIndex();
            }
            level.color = itemController.getColorStr();
            level.defaultShow = itemController.getDefalutShow();
            levelList.Add(level);
        }
        levelData.setLevelList(levelList);

        // Levels 1..Count are replaced in place. Zero or anything past the end appends.
        if (CurrentLevelNum <= 0 || CurrentLevelNum > levelDataList.Count)
        {
            levelDataList.Add(levelData);
        }
        else
        {
            levelDataList[CurrentLevelNum - 1] = levelData;
        }
        // The file is truncated first and then opened in append mode, so it ends up with exactly
        // one serialized line per level, in list order.
        clearLevelFile();
        TextWriter tw = new StreamWriter(Directory.GetCurrentDirectory() + "/leveldata.txt", true, System.Text.Encoding.ASCII);
        foreach (var item in levelDataList)
        {
            String id = Blendoku.LevelData.SerializeData(item);
            tw.WriteLine(id);
        }
        tw.Flush();
        tw.Close();
        Toast.showToast("保存成功");
    }

    private void clearLevelFile()
    {
        TextWriter tw = new StreamWriter(Directory.GetCurrentDirectory() + "/leveldata.txt", false, System.Text.Encoding.ASCII);
        tw.Write(string.Empty);
        tw.Flush();
        tw.Close();
    }


    /// <summary>
    /// Reads one level per line until end of file or the first empty line, so lines after a blank
    /// one are ignored. If the file cannot be opened, the exception is swallowed and the list stays
    /// empty.
    /// </summary>
    private void ReadLevelData()
    {
        TextReader tr = null;
        try
        {
            tr = new StreamReader(Directory.GetCurrentDirectory() + "/leveldata.txt", System.Text.Encoding.ASCII, true);
        }
        catch (Exception)
        {
        }
        if (tr != null)
        {
            String content = string.Empty;
            while (true)
            {
                content = tr.ReadLine();

                if (content != null && content != string.Empty)
                {
                    levelDataList.Add(Blendoku.LevelData.ParseData(content));
                }
                else
                {
                    break;
                }
            }
            tr.Close();
        }
    }


    public void OnPrevLevelClick()
    {
        // Navigation stays within 1..levelDataList.Count.
        if (CurrentLevelNum <= 1)
            return;
        CurrentLevelNum--;
        ShowLevelData();

    }

    public void OnNextLevelClick()
    {
        if (CurrentLevelNum >= levelDataList.Count)
            return;
        CurrentLevelNum++;
        ShowLevelData();

    }


}
