/*
 * Runs one Blendoku color-sorting level. It reads the section's level lines and lays out an answer
 * grid plus a shuffled tray of color cells. The player swaps colors by clicking two cells or by
 * dragging one onto another, until every answer cell holds its target color. The level type
 * changes the setup: pre-shown cells, clone cells that mirror a partner, two extrapolated decoy
 * colors, a grid that starts fully filled in shuffled order, or no pre-shown cells at all. Hints
 * fix a cell in place and are remembered in TipItemIndex, so a reset rebuilds the level with those
 * cells still solved. On guide levels a coroutine limits input to one scripted move, and
 * BlendokuTouchManager draws the drag line from the cell stored in downController.
 */
using System.Collections;
using System.Collections.Generic;
using Blendoku;
using DG.Tweening;
using Hawk;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class BlendokuController : MonoBehaviour
{
    public GameObject answerArea;

    public GameObject selectArea;

    public GameObject itemPrefab;

    public GameObject root;
    
    public Image cycleImage;
     
    /// <summary>
    /// The cell picked as the first half of a swap, either by a click or by holding it for 0.12 s;
    /// the next click on another cell swaps filled colors with it. It is null when nothing is
    /// picked.
    /// </summary>
    private GameItemController selectedItem = null; 

    private Blendoku.LevelData currentLevelData;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; BlendokuTouchManager reaches the drag source through
    /// it.
    /// </summary>
    public static BlendokuController Instance;

    /// <summary>
    /// True while a hint is armed but not yet spent: the next click on an unfixed cell runs doHint
    /// instead of a swap, and the flag stays true if that hint places nothing.
    /// </summary>
    private bool hasAwardHint;

//=============================================== Guide ===========================
    private bool isGuide;
    public Image maskImage;

    public Image realBgImage;
    
    public GameObject GuideLayout;

    public GameObject contentLayout;

    public Text GudieText;

    /// <summary>
    /// While true, clicks are accepted only on the cells whose ids are startGuideIndex or
    /// endGuideIndex, and hint and reset requests are ignored.
    /// </summary>
    private bool isGuideShowing;
    public GameObject GuideHandPrefab;

    /// <summary>
    /// These hold cell ids, not list positions; HideGuide turns the start id into a list position
    /// by subtracting 1.
    /// </summary>
    private int startGuideIndex;

    private int endGuideIndex;

    /// <summary>
    /// Cleared during the guide's intro animation so that no click lands before the scripted move
    /// is set up.
    /// </summary>
    private bool isClickable = true;

    /// <summary>
    /// Holds answer cells first, then tray cells, in the order their ids were assigned; FreeData
    /// destroys them before a rebuild.
    /// </summary>
    private List<GameItemController> answerControlList = new List<GameItemController>();
    
    /// <summary>
    /// Grid size taken from the level data; the answer area's height is first split into this many
    /// rows before the cell size is clamped.
    /// </summary>
    private int cellCount = 5;
    
    /// <summary>
    /// Set once all answer cells are correct; it blocks clicks and presses until FreeData resets it
    /// on the next load.
    /// </summary>
    private bool isGameComplete = false;
    
    /// <summary>
    /// Every level of the current section, refilled on each load; LoadLevel picks an entry by using
    /// the level id as a 0-based position.
    /// </summary>
    private List<Blendoku.LevelData> levelDataList = new List<Blendoku.LevelData>();

    /// <summary>
    /// Where the guide text is put back before each hint tip animates.
    /// </summary>
    private Vector3 originGuideDescPosition;


    /// <summary>
    /// The same three handlers are removed in OnDestroy, so the event manager keeps no handler of a
    /// destroyed controller.
    /// </summary>
    void Awake()
    {
        Instance = this;
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.UI_Game_Hint, onHint);
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.UI_Game_Reset, onReset);
        HUIEventManager.Instance.AddUIEventListener(enUIEventID.UI_Skip_NewbieGuide, onSkipGuide);   
    }


    /// <summary>
    /// ShowLevelGuide runs synchronously up to its first wait inside StartCoroutine; its 3 s wait
    /// covers the 0.7 s delayed build, so the cells it looks up already exist.
    /// </summary>
    void Start()
    {
        Load(true);
        isGuide = LevelManager.isGuideLevel();
        if (isGuide)
        {
            StartCoroutine(ShowLevelGuide());
        }

        // In guide levels FlyTo has already lowered the text by 0.2 before this position is
        // recorded.
        originGuideDescPosition = GudieText.transform.position;
    }

    /// <summary>
    /// On the first load the background scales up to 6x over 0.8 s, and the parameterless delayLoad
    /// builds the level 0.7 s later, clearing earlier hints. Later loads, such as a reset, build at
    /// once and keep the hinted cells.
    /// </summary>
    private void Load(bool isInit = false)
    {
        cycleImage.gameObject.SetActive(false);
        if (isInit)
        {
            realBgImage.transform.DOScale(Vector3.one * 6, 0.8f);
            // Invoke finds the method by name and calls it without arguments, so it reaches the
            // parameterless overload.
            Invoke("delayLoad", 0.7f);
        }
        else
        {
            delayLoad(false);
        }
    }

    private void delayLoad()
    {
        contentLayout.SetActive(true);
        delayLoad(true);
    }

    private void delayLoad(bool isClearTip)
    {
        contentLayout.SetActive(true);
        LoadLevel(LevelManager.currentSection, LevelManager.currentLevel, isClearTip);
    }

    void OnDestroy()
    {
        Instance = null;
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Hint, onHint);
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.UI_Game_Reset, onReset);
        HUIEventManager.Instance.RemoveUIEventListener(enUIEventID.UI_Skip_NewbieGuide, onSkipGuide);
        // Passing false clears the lists without calling Destroy on each cell.
        FreeData(false);
    }

    /// <summary>
    /// Must run before a rebuild: ReadLevelData and Init append to these lists, so stale entries
    /// would otherwise shift level positions and cell ids.
    /// </summary>
    private void FreeData(bool isManualDestroy = true)
    {
        if (isManualDestroy)
        {
            foreach (var item in answerControlList)
            {
                item.Destroy();
            }
        }
        isGameComplete = false;
        answerControlList.Clear();
        levelDataList.Clear();
    }

    /// <summary>
    /// Falls back to the default type when no level has been loaded yet.
    /// </summary>
    public int getGameType()
    {
        if (currentLevelData == null)
        {
            return Blendoku.GameType.GAME_TYPE_DEFAULT;
        }
        
        return currentLevelData.getType();
    }

    /// <summary>
    /// The record starts as "0" and grows as comma-joined type numbers. When a type's text already
    /// appears in it, nothing happens; otherwise the type is appended and the guide is pushed 0.1 s
    /// later, so each type's guide shows at most once per stored record.
    /// </summary>
    private void CheckGuideByType(int type)
    {
        string history = HPrefs.GetValue<string>("KEY_BLENDOKU_GUIDE_RECORD", "0");

        if(!history.Contains(type + ""))
        {
            history = history + "," + type;
            HPrefs.SetValue<string>("KEY_BLENDOKU_GUIDE_RECORD", history);
            Invoke("ShowGuide", 0.1f);
        }
    }

    private void ShowGuide()
    {
        Hawk.Singleton<ContextManager>.Instance.Push(new BlendokuGuideContext());
    }

    /// <summary>
    /// Data indexes, stored as strings, of the cells fixed by hints; Init reads them to fill and
    /// fix those cells again, and the list is cleared only when a load passes isClearTip.
    /// </summary>
    List<string> TipItemIndex = new List<string>();

    /// <summary>
    /// The whole section is read again on every load and the level is picked by position, so
    /// levelId must be below the number of non-empty lines in the section; FreeData destroys the
    /// old cells before new ones are spawned.
    /// </summary>
    public void LoadLevel(int sectionId, int levelId, bool isClearTip = true)
    {
        if(isClearTip)
        {
            TipItemIndex.Clear();
        }
        FreeData();
        ReadLevelData(sectionId, levelId);
        currentLevelData = levelDataList[levelId];

        cellCount = currentLevelData.getItemSize();
        Init();
        CheckGuideByType(currentLevelData.getType());
    }

    private void ReadLevelData(int sectionId, int levelId)
    {
        string sectionStr = GameConfig.GetSectionStr(GameType.BLENDOKU, sectionId);
        // Splitting on both CR and LF and dropping empty entries gives one entry per level for
        // either line ending.
        string[] levelStrs = sectionStr.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        
        foreach (var item in levelStrs)
        {
            levelDataList.Add(Blendoku.LevelData.ParseData(item));
        }
    }

    /// <summary>
    /// Builds both areas in one pass. It decides which colors go to the tray, sizes the cells so
    /// grid and tray both fit, spawns answer cells with their starting fill, adds the trap decoys,
    /// then spawns the shuffled tray. Ids come from one counter starting at 1, so a cell's id
    /// equals its position in answerControlList plus 1.
    /// </summary>
    private void Init()
    {
        // First estimate: the area height split into cellCount rows, clamped later to the tray
        // cell size.
        int answerCellSize = (int)answerArea.GetComponent<RectTransform>().rect.height / cellCount;
        int areaHeight = (int)answerArea.GetComponent<RectTransform>().rect.height;

        List<Level> answerList = new List<Level>();
        answerList.AddRange(currentLevelData.getLevelList());

        List<Level> selectList = new List<Level>();
        List<string> selectColorList = new List<string>();

        // A color goes to the tray when its cell is hidden (or always, in unordered levels),
        // unless a hint has already fixed that cell. A later cell whose color is already in the
        // tray is added again only if its cloneIndex is -1: cell A (red, -1) followed by cell B
        // (red, cloneIndex 3) gives a single red tray cell.
        for (int i = 0; i < answerList.Count; i++)
        {
            Level item = answerList[i];
            if (!item.defaultShow || currentLevelData.getType() == Blendoku.GameType.GAME_TYPE_UNORDER)
            {
                if (!TipItemIndex.Contains(item.index + string.Empty))
                {
                    if (!selectColorList.Contains(item.color) || item.cloneIndex == -1)
                    {
                        selectList.Add(item);
                        selectColorList.Add(item.color);
                    }
                }
            }
        }

        // A shuffled order of every answer position, used by chaos levels to hand out starting
        // colors.
        int[] randIndexs = GetRandomUnrepeatArray(0, answerList.Count - 1, answerList.Count);

        int selectCount = selectList.Count;

        // Leaves room for the two decoy colors that are added after the answer cells.
        if (currentLevelData.getType() == Blendoku.GameType.GAME_TYPE_TRAP)
        {
            selectCount += 2;
        }

        // Tray rows grow with the count: up to 5 cells fit one row, up to 14 take two, and more
        // take three. The column count is the cell count divided by the rows, rounded up, so 8
        // cells give 2 rows of 4 and 15 give 3 rows of 5.
        int rows; //行数
        int line = 0; // 列数
        if (selectCount <= 5)
        {
            rows = 1;
        }
        else if (selectCount <= 14)
        {
            rows = 2;
        }
        else
        {
            rows = 3;
        }

        line = (int)System.Math.Ceiling(selectCount / (float)rows);

        RectTransform rect = selectArea.GetComponent<RectTransform>();
        int selectCellSize =
            (int)(rect.rect.height - 40) / System.Math.Max(rows, 2); //candys 可能只有一行 这里再限制最小大小为2行
        // The cell size is also capped by the tray width divided by the row count.
        int size2 = (int)rect.rect.width / rows;
        selectCellSize = System.Math.Min(selectCellSize, size2);

        // Answer cells take the smaller of the two sizes, so grid cells and tray cells share one
        // size.
        answerCellSize = System.Math.Min(answerCellSize, selectCellSize);
        
        //answer area
        int startW = (int)answerArea.GetComponent<RectTransform>().rect.width - answerCellSize * cellCount;
        // startW and startH are the margins that center the grid; startH is floored at 0, so a
        // grid taller than the area starts at its top edge.
        startW /= 2;
        
        int startH = (int)answerArea.GetComponent<RectTransform>().rect.height - answerCellSize * cellCount;
        startH /= 2;
        startH = System.Math.Max(startH, 0);

        // One counter shared by the answer loop and the tray loop, so tray ids continue after the
        // last answer id.
        int autoIncreaseId = 0;
        // Read position in randIndexs for chaos levels; it only moves forward, so each shuffled
        // color is handed out once.
        int stepFilledIndex = 0;
        //answer
        for (int i = 0; i < answerList.Count; i++)
        {
            Level item = answerList[i];
            GameObject itemObj = Instantiate(itemPrefab, answerArea.transform);
            itemObj.transform.localScale = Vector3.one;

            // Column x runs right and row y runs down from the top of the area. With an area
            // height of 500, a cell size of 100 and no margins, a cell at y 0 is centered at 450
            // and one at y 1 at 350.
            itemObj.transform.localPosition = new Vector3(item.x * answerCellSize + answerCellSize / 2 + startW, areaHeight - (item.y + 1) * answerCellSize + answerCellSize / 2 - startH, 0);
            itemObj.name = "item" + (i + 1);
            itemObj.GetComponent<RectTransform>().sizeDelta = new Vector2(answerCellSize, answerCellSize);
            GameItemController controller = itemObj.GetComponent<GameItemController>();
            controller.setId(++autoIncreaseId);
            controller.setCellSize(answerCellSize);
            // Pre-shown cells start filled with their target color, except in unordered levels,
            // where every color comes from the tray.
            if (item.defaultShow && currentLevelData.getType() != Blendoku.GameType.GAME_TYPE_UNORDER)
            {
                item.filledColor = item.color;
            }

            string filledColor = string.Empty;
            // Chaos levels start with every answer cell filled. Pre-shown and hinted cells get
            // their own color; every other cell takes the color of the next shuffled entry that is
            // neither pre-shown nor hinted.
            if (currentLevelData.getType() == Blendoku.GameType.GAME_TYPE_CHAOS)
            {
                if (item.defaultShow || TipItemIndex.Contains(item.index + string.Empty))
                {
                    item.filledColor = item.color;
                }
                else
                {
                    // Steps past shuffled entries that point to pre-shown or hinted cells, since
                    // those cells keep their own color.
                    for (int index = stepFilledIndex; index < randIndexs.Length; index++)
                    {
                        if (answerList[randIndexs[stepFilledIndex]].defaultShow || TipItemIndex.Contains(answerList[randIndexs[stepFilledIndex]].index + string.Empty))
                        {
                            stepFilledIndex++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    item.filledColor = answerList[randIndexs[stepFilledIndex]].color;
                    stepFilledIndex++;
                }

                filledColor = item.filledColor;
            }else if (currentLevelData.getType() == Blendoku.GameType.GAME_TYPE_UNORDER)
            {
                item.defaultShow = false;
            }

            // Hinted cells are rebuilt filled and marked as shown, so they come back solved after
            // a reset.
            if (TipItemIndex.Contains(item.index + string.Empty))
            {
                item.filledColor = item.color;
                item.defaultShow = true;
            }
            
            controller.setType(ItemType.ANSWER);
            controller.setColorItem(item);
            controller.setOnclickListener(onItemClick);
            controller.setPointerDownListener(OnPointerDown);
            controller.setPointerUpListener(OnPointerUp);
            controller.setPointerEnterListener(OnPointerEnter);
            // Only chaos levels pass a color here; other types pass the empty string set above.
            controller.setImageColor(filledColor, false);
            answerControlList.Add(controller);
        }

        // Trap levels add two decoys by extrapolating one step past each end of the gradient. The
        // first later cell in list order that shares a row or column with the first cell gives a
        // step, which is applied backward. The first earlier cell aligned with the last cell gives
        // a step applied forward. With red channels of 0.5 and then 0.6, the first decoy gets 0.4
        // before CorrectColor. If no aligned cell is found, that decoy keeps an empty color.
        if (currentLevelData.getType() == Blendoku.GameType.GAME_TYPE_TRAP)
        {
            string firstColor = string.Empty;
            string lastColor = string.Empty;
            Level item;
            int count = answerList.Count;
            for (int i = 1; i < count; i++)
            {
                item = answerList[i];
                if (answerList[0].x == item.x || answerList[0].y == item.y)
                {
                    Color color = ColorUtil.HexToColor(answerList[0].color);
                    Color color2 = ColorUtil.HexToColor(item.color);
                    float diffR = color2.r - color.r;
                    float diffG = color2.g - color.g;
                    float diffB = color2.b - color.b;
                    Color c = new Color(color.r -= diffR, color.g -= diffG, color.b -= diffB);
                    c = ColorUtil.CorrectColor(c);
                    firstColor = ColorUtil.ColorToHex(c);
                    break;
                }
            }

            for (int i = count - 2; i > 0; i--)
            {
                item = answerList[i];
                if (answerList[count - 1].x == item.x || answerList[count - 1].y == item.y)
                {
                    Color color = ColorUtil.HexToColor(item.color);
                    Color color2 = ColorUtil.HexToColor(answerList[count - 1].color);
                    float diffR = color2.r - color.r;
                    float diffG = color2.g - color.g;
                    float diffB = color2.b - color.b;
                    Color c = new Color(color2.r += diffR, color2.g += diffG, color2.b += diffB);
                    c = ColorUtil.CorrectColor(c);
                    lastColor = ColorUtil.ColorToHex(c);
                    break;
                }
            }

            // Decoys are new Level objects with only a color, so they exist only in the tray.
            Level item1 = new Level();
            item1.color = firstColor;
            item1.defaultShow = false;
            selectList.Add(item1);

            Level lastItem = new Level();
            lastItem.color = lastColor;
            lastItem.defaultShow = false;
            selectList.Add(lastItem);
        }
        // A fresh shuffle over the tray entries, decoys included, so the tray order does not
        // follow the grid order.
        randIndexs = GetRandomUnrepeatArray(0, selectList.Count - 1, selectList.Count);

        // start is the center of the first column, with the block centered across the width.
        // height works out to about size times (rows - 1) / 2, so with 2 rows of 100 the first row
        // sits 50 above the area center and the second 50 below it.
        int start = ((int)rect.rect.width - answerCellSize * line) / 2 + answerCellSize / 2;
        int height = (int)rect.rect.height / 2 - ((int)rect.rect.height - answerCellSize * rows) / 2 - answerCellSize / 2;
        int index2 = 0;
        //select area
        for (int i = 0; i < selectList.Count; i++)
        {
            Level item = selectList[randIndexs[i]];
            // Pre-shown colors are left out of the tray, except in unordered levels.
            if (item.defaultShow && currentLevelData.getType() != Blendoku.GameType.GAME_TYPE_UNORDER)
            {
                continue;
            }

            GameObject itemObj = Instantiate(itemPrefab, selectArea.transform);
            itemObj.transform.localScale = Vector3.one;
            // index2 counts only the cells actually placed, so skipped entries leave no gap; the
            // negated integer division moves down one row per full line, since -5 / 4 gives -1.
            itemObj.transform.localPosition = new Vector3((index2 % line) * answerCellSize + start, (-index2 / line) * answerCellSize + height, 0);
            itemObj.name = "item" + (index2 + 1);
            itemObj.GetComponent<RectTransform>().sizeDelta = new Vector2(answerCellSize, answerCellSize);
            GameItemController controller = itemObj.GetComponent<GameItemController>();
            controller.setId(++autoIncreaseId);
            controller.setCellSize(answerCellSize);

            // Tray cells get a new Level that carries only a filled color, which is why doHint
            // reads a tray cell's filled color. Chaos trays start empty because their colors are
            // already on the grid.
            Level selectItem = new Level();
            if (currentLevelData.getType() != Blendoku.GameType.GAME_TYPE_CHAOS)
            {
                selectItem.filledColor = item.color;
            }

            selectItem.index = controller.getId() + 100;
            controller.setType(ItemType.SELECT);
            controller.setColorItem(selectItem);
            controller.setOnclickListener(onItemClick);
            controller.setPointerDownListener(OnPointerDown);
            controller.setPointerUpListener(OnPointerUp);
            controller.setPointerEnterListener(OnPointerEnter);
            controller.setImageColor(selectItem.filledColor, false);
            controller.setSelectAreaBg();
            answerControlList.Add(controller);
            index2++;
        }

        doAnimation();
    }

    /// <summary>
    /// The cell being dragged. pointerDown sets it after the hold delay and it is cleared on
    /// release; BlendokuTouchManager draws the finger line from it.
    /// </summary>
    private GameItemController downController = null;
    /// <summary>
    /// The last cell the pointer entered since the press; a release over it counts as a drop onto
    /// it.
    /// </summary>
    private GameItemController currentController = null;

    public GameItemController getDownController()
    {
        return downController;
    }

    public void setDownController(GameItemController controller)
    {
        downController = controller;
    }

    public void setCurrentController(GameItemController controller)
    {
        currentController = controller;
    }

    /// <summary>
    /// Fixed cells cannot be dragged; any other cell starts the hold timer.
    /// </summary>
    private void OnPointerDown(GameItemController item)
    {
        if (isGameComplete)
        {
            return;
        }

        if (!item.isFixed())
        {
            StartCoroutine(pointerDown(item));
        }
    }
    private bool isDownClick = false;

    /// <summary>
    /// A press becomes a drag only if it is held for 0.12 s without a click, because onItemClick
    /// clears isDownClick and a quick tap therefore stays a plain click. Empty cells cannot be
    /// dragged, and during the guide only the guide's start cell can. The drag source also becomes
    /// selectedItem, so the drop reuses the click swap.
    /// </summary>
    IEnumerator pointerDown(GameItemController item)
    {
        // Forgets the hover from any earlier gesture, so a release only counts cells entered
        // during this press.
        currentController = null;
        isDownClick = true;
        yield return new WaitForSeconds(0.12f);
        if (isDownClick)
        {
            if (!item.getFilledColor().Equals(string.Empty))
            {
                if (!isGuideShowing || item.getId() == startGuideIndex)
                {
                    downController = item;
                    selectedItem = item;
                    selectedItem.showCycle(cycleImage, false);
                }
            }
        }
    }

    /// <summary>
    /// Releasing over a cell other than the released one sends a click to that cell, which swaps it
    /// with selectedItem. A pick still resting on the released cell is then dropped, so a drag
    /// released in place does not stay selected.
    /// </summary>
    private void OnPointerUp(GameItemController item)
    {
        if (currentController != null)
        {
            if (currentController != item)
            {
                onItemClick(currentController);
                currentController = null;
            }
        }
        
        if(selectedItem == item)
        {
            selectedItem = null;
        }

        // During the guide, a drag that ends anywhere but a guide cell sends a click to the
        // released cell; since only the start cell can be dragged then, this picks it again.
        if (isGuideShowing)
        {
            if (currentController == null || (currentController.getId() != startGuideIndex && currentController.getId() != endGuideIndex))
            {
                if (downController != null)
                {
                    onItemClick(item);
                }
            }
        }
        downController = null;
    }

    private void OnPointerEnter(GameItemController item)
    {
        if (item != null)
        {
            currentController = item;
        }
    }

    /// <summary>
    /// Clicks and drops both end here, and the checks run in a set order. Fixed cells only shake,
    /// an armed hint is spent before any swap, the first click on a filled cell picks it, and a
    /// click on another cell swaps the two filled colors; clicking the picked cell again does
    /// nothing. In clone levels, every cell whose cloneIndex equals a swapped cell's data index
    /// takes that cell's new color.
    /// </summary>
    private void onItemClick(GameItemController select)
    {
        if (!isClickable || isGameComplete)
        {
            return;
        }
        // Cancels a drag start still pending in pointerDown.
        isDownClick = false;
        if (isGuideShowing && select.getId() != startGuideIndex && select.getId() != endGuideIndex)
        {
            return;
        }
        
        if (select.isFixed())
        {
            select.doShakeAnimation();
        }
        else if (hasAwardHint)
        {
            // The hint stays armed when it places nothing, so the player can try another cell.
            hasAwardHint = !doHint(select);
        }
        else
        {
            if(selectedItem == null)
            {
                if(!select.getFilledColor().Equals(string.Empty))
                {
                    selectedItem = select;
                    selectedItem.showCycle(cycleImage, true);
                }
                return;
            }
            if (selectedItem.getId() != select.getId())
            {
                string temp = selectedItem.getFilledColor();
                string temp2 = select.getFilledColor();
                selectedItem.setImageColor(temp2, true);
                select.setImageColor(temp, true);

                if (currentLevelData.getType() == Blendoku.GameType.GAME_TYPE_CLONE)
                {
                    foreach (var item in answerControlList)
                    {
                        if (selectedItem.getData().index == item.getData().cloneIndex)
                        {
                            item.setImageColor(temp2, true);
                        }

                        if (select.getData().index == item.getData().cloneIndex)
                        {
                            item.setImageColor(temp, true);
                        }
                    }
                }

                selectedItem.showCycle(cycleImage, false);

                selectedItem = null;
                // The guide ends after its first completed swap.
                if (isGuideShowing)
                {
                    HideGuide();
                }

                checkComplete();
            }

        }
    }

    /// <summary>
    /// For a tray cell, finds the first not-yet-correct cell whose target color equals the tray
    /// color, moves that color in, fixes the cell, and puts the displaced color in the tray cell.
    /// For an answer cell, finds a cell that already holds the clicked cell's target color and is
    /// not correct (or is the clicked cell itself), then swaps it in and fixes the clicked cell.
    /// Fixed cells and their clone partners are added to TipItemIndex. Returns true only when a
    /// color was placed; an empty tray cell returns false at once.
    /// </summary>
    private bool doHint(GameItemController select)
    {
        bool hint = false;
        string color = string.Empty;
        if (select.getType() == ItemType.SELECT)
        {
            color = select.getFilledColor();
        }
        else
        {
            color = select.getColor();
        }
        
        if (color.Equals(string.Empty) && select.getType() == ItemType.SELECT)
        {
            return hint;
        }

        bool foundCorrect = false;

        foreach (var item in answerControlList)
        {
            if (select.getType() == ItemType.SELECT)
            {
                if (item.getColor().Equals(color) && !item.isCorrect())
                {
                    string temp = item.getFilledColor();
                    item.setImageColor(color, true);
                    item.setFixed(true);
                    TipItemIndex.Add(item.getData().index + string.Empty);
                    select.setImageColor(temp, true);
                    if (currentLevelData.getType() == Blendoku.GameType.GAME_TYPE_CLONE)
                    {
                        foreach (var item2 in answerControlList)
                        {
                            if (item.getData().index == item2.getData().cloneIndex)
                            {
                                item2.setImageColor(color, true);
                                item2.setFixed(true);
                                TipItemIndex.Add(item2.getData().index + string.Empty);
                                break;
                            }
                        }
                    }

                    hint = true;
                    foundCorrect = true;
                    break;
                }
            }
            else
            {
                // Set for every cell scanned, so only a tray color that matches no cell makes the
                // clicked cell shake.
                foundCorrect = true;
                if (!item.isCorrect() || (item.isCorrect() && item.getId() == select.getId()))
                {
                    if (item.getFilledColor().Equals(color))
                    {
                        string temp = select.getFilledColor();
                        select.setImageColor(item.getFilledColor(), true);
                        select.setFixed(true);
                        TipItemIndex.Add(select.getData().index + string.Empty);
                        item.setImageColor(temp, true);
                        if (currentLevelData.getType() == Blendoku.GameType.GAME_TYPE_CLONE)
                        {
                            foreach (var item2 in answerControlList)
                            {
                                if (select.getData().index == item2.getData().cloneIndex)
                                {
                                    item2.setImageColor(color, true);
                                    item2.setFixed(true);
                                    TipItemIndex.Add(item2.getData().index + string.Empty);
                                    break;
                                }
                            }

                            // When the source is an answer cell, its clone partner also takes the
                            // displaced color.
                            if (item.getType() == ItemType.ANSWER)
                            {
                                foreach (var item2 in answerControlList)
                                {
                                    if (item.getData().index == item2.getData().cloneIndex)
                                    {
                                        item2.setImageColor(temp, true);
                                        break;
                                    }
                                }
                            }
                        }

                        hint = true;
                        break;
                    }
                }
            }
        }

        if (!foundCorrect)
        {
            select.doShakeAnimation();
        }
        
        // The pick is cleared whether or not the hint worked.
        if (selectedItem != null)
        {
            selectedItem.showCycle(cycleImage, false);
            selectedItem = null;
        }
        
        checkComplete();
        // The hint button, disabled by onHint, is enabled again only after a hint has actually
        // placed a color.
        if(hint)
            HUIEventManager.Instance.DispatchUIEvent(enUIEventID.UI_Set_GameHitButtonInteractable, new stUIEventParams() {bool_param1 = true});
        return hint;
    }

    /// <summary>
    /// Only answer cells count, so the tray may hold anything. Setting isGameComplete stops all
    /// further input before the end animation starts.
    /// </summary>
    private void checkComplete()
    {
        bool complete = true;
        foreach (var item in answerControlList)
        {
            if (item.getType() == ItemType.ANSWER && !item.isCorrect())
            {
                complete = false;
                break;
            }
        }

        if (complete)
        {
            AudioManager.PlayOneShot(eAudioId.heoduko_success);
            HUIEventHelper.DisableGameViewButtons();
            isGameComplete = true;
            StartCoroutine(doComplete());
        }
    }

    /// <summary>
    /// Zooms the answer cells one by one, 0.067 s apart, waits 0.3 s, then reports the level
    /// complete.
    /// </summary>
    IEnumerator doComplete()
    {
        foreach (var item in answerControlList)
        {
            if (item.getType() == ItemType.ANSWER)
            {
                item.doZoomAnimation();
                yield return new WaitForSeconds(0.067f);
            }
        }

        yield return new WaitForSeconds(0.3f);
        LevelManager.levelComplete();
    }


    //随机index
    private int[] GetRandomUnrepeatArray(int minValue, int maxValue, int count)
    {
        // Shuffles the values minValue through maxValue by sorting them against random byte keys,
        // then returns the first count of them. With count equal to the range size this is a full
        // permutation, and a range of 0 to -1 with count 0 returns an empty array.
        System.Random random = new System.Random();

        int cout = maxValue - minValue + 1;//获取可选数的个数
        byte[] guidByteArray = new byte[cout];
        random.NextBytes(guidByteArray);
        int[] seedArray = new int[cout];
        for (int i = 0; i < cout; i++)
        {
            seedArray[i] = i + minValue;
        }

        System.Array.Sort(guidByteArray, seedArray);//根据guidByteArray进行排序，变换seedArray的位置。
        int[] resultArray = new int[count];
        System.Array.Copy(seedArray, resultArray, count);
        return resultArray;
    }

    private void doAnimation()
    {
        foreach (var item in answerControlList)
        {
            item.doInitAnimation();
        }
    }
    
    //          是否是引导过程中
    private void onHint(HUIEvent ev)
    {
        // Ignored during the guide. The hint button is disabled at once. If a cell is already
        // picked, the hint is tried on it; otherwise, or if that fails, the hint is armed for the
        // next click and the tip text is shown.
        if (!isGuideShowing)
        {
            HUIEventManager.Instance.DispatchUIEvent(enUIEventID.UI_Set_GameHitButtonInteractable, new stUIEventParams() {bool_param1 = false});
            if (selectedItem != null)
            {
                hasAwardHint = !doHint(selectedItem);
            }
            else
            {
                hasAwardHint = true;
            }

            if (hasAwardHint)
            {
                showHintTip();
            }
        }
    }

    /// <summary>
    /// Rebuilds through Load without isInit, which keeps TipItemIndex so hinted cells stay solved;
    /// ignored during the guide.
    /// </summary>
    private void onReset(HUIEvent ev)
    {
        if (!isGuideShowing)
        {
            Load();
        }
    }

    private void onSkipGuide(HUIEvent ev)
    {
        HideGuide();
    }

    /// <summary>
    /// Ends the guide and restores input. Math.Max keeps the list position at 0 when
    /// startGuideIndex was never set, as when the guide is skipped before its start cell is picked.
    /// </summary>
    private void HideGuide()
    {
        maskImage.gameObject.SetActive(false);
        GuideLayout.SetActive(false);
        isGuideShowing = false;
        isClickable = true;
        answerControlList[System.Math.Max(startGuideIndex - 1, 0)].showCycle(cycleImage, false);
        selectedItem = null;
        HideGuideHand();
    }

    /// <summary>
    /// Puts the text back at its recorded spot first, because FlyTo moves the text relative to
    /// wherever it currently is.
    /// </summary>
    private void showHintTip()
    {
        GuideLayout.SetActive(true);
        GudieText.text = string.Format(MultiUtils.GetString("str_thecorrect"));

        GudieText.transform.position = originGuideDescPosition;
        FlyTo(GudieText, 2);
    }

    /// <summary>
    /// Blocks clicks, shows the intro text, then slides the mask down over 2 s by the root height
    /// minus 578. It then picks the first tray cell as the start and the first unfixed cell with
    /// that target color as the end, and runs the guide hand between them. A skip during the waits
    /// clears isGuideShowing, so no hand is spawned.
    /// </summary>
    IEnumerator ShowLevelGuide()
    {
        isGuideShowing = true;
        isClickable = false;
        maskImage.gameObject.SetActive(true);

        GuideLayout.SetActive(true);
        GudieText.text = string.Format(MultiUtils.GetString("str_Condition:Fi"));
        Vector3 originPosition = GudieText.transform.position;

        FlyTo(GudieText, 4);

        yield return new WaitForSeconds(3f);
        
        float offsetY = root.GetComponent<RectTransform>().rect.height - 578;
        
        Vector3 position = maskImage.transform.localPosition;
        Vector3 endPosition = new Vector3(position.x, position.y - offsetY, position.z);

        maskImage.GetComponent<RectTransform>().DOLocalMove(endPosition, 2f);
        yield return new WaitForSeconds(2f);
        maskImage.gameObject.SetActive(false);

        GudieText.text = string.Format(MultiUtils.GetString("str_FilltheCOLOR"));
        GudieText.transform.position = originPosition;

        FlyTo(GudieText, 4);

        Color textColor = GudieText.color;
        GudieText.color = new Color(textColor.r, textColor.g, textColor.b, 1);
        Vector3[] path = new Vector3[2];

        string color = string.Empty;
        foreach (var item in answerControlList)
        {
            if (item.getType() == ItemType.SELECT)
            {
                item.showCycle(cycleImage, true);
                startGuideIndex = item.getId();
                color = item.getFilledColor();
                selectedItem = item;
                path[0] = item.gameObject.transform.position;
                break;
            }
        }

        foreach (var item in answerControlList)
        {
            if (item.getColor().Equals(color) && item.getId() != startGuideIndex && !item.isFixed())
            {
                endGuideIndex = item.getId();
                path[1] = item.gameObject.transform.position;
                break;
            }
        }

        isClickable = true;
        if (isGuideShowing)
        {
            // Spawned at half scale under contentLayout; path holds the two cells' world
            // positions.
            guideHand = Instantiate(GuideHandPrefab);
            guideHand.transform.localScale = guideHand.transform.localScale * 0.5f;
            guideHand.transform.parent = contentLayout.transform;
            guideController = guideHand.GetComponent<GuideHand>();
            guideController.StartMoveAnim(path, 0.5f);
        }
    }

    private GuideHand guideController;
    private GameObject guideHand;

    /// <summary>
    /// Also hides GuideLayout, so any visible guide or tip text goes with the hand.
    /// </summary>
    private void HideGuideHand()
    {
        if (guideHand != null)
        {
            guideController.StopGuideAnim();
            Destroy(guideHand);
            guideHand = null;
        }

        GuideLayout.SetActive(false);
    }

    /// <summary>
    /// Fades the graphic in while raising it 0.2 world units over 0.5 s, holds for interval
    /// seconds, then fades it out while moving it down. The end points are computed after the
    /// initial 0.2 drop: with y at 1.0, the graphic starts at 0.8, rises to 1.0, and sinks to 0.6.
    /// </summary>
    private void FlyTo(Graphic graphic, int interval = 4)
    {
        RectTransform rectTransform = graphic.rectTransform;
        rectTransform.position = new Vector3(rectTransform.position.x, rectTransform.position.y - 0.2f, rectTransform.position.z);

        Color textColor = graphic.color;
        textColor.a = 0;
        graphic.color = textColor;

        Sequence sequence = DOTween.Sequence();

        var flyUp = rectTransform.DOMoveY(rectTransform.position.y + 0.2f, 0.5f);
        var flyDown = rectTransform.DOMoveY(rectTransform.position.y - 0.2f, 0.5f);

        var panelTween = graphic.DOColor(new Color(textColor.r, textColor.g, textColor.b, 1), 0.5f);
        var panelTween2 = graphic.DOColor(new Color(textColor.r, textColor.g, textColor.b, 0), 0.5f);

        sequence.Append(flyUp);
        sequence.Join(panelTween);
        
        sequence.AppendInterval(interval);
        sequence.Append(flyDown);
        sequence.Join(panelTween2);
    }
}
