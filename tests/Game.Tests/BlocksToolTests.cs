/*
 * Drives the Blocks level selector tool by typing into and tapping its UI paths through a HostRun,
 * then checks the tool's level list, its labels and the chapter file it writes. The first test
 * generates levels and saves them as chapter 7, which works only once 50 levels are selected. It
 * then clears the list, reloads it and reorders levels with exchange and insert. The second test
 * paints one cell of a level in the modify panel and shows the level's data changes only on save.
 * Going back shows the new colour in the list item.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Blocks level tool: generate, pick, save and load a chapter, reorder and paint levels.</summary>
    public class BlocksToolTests
    {
        const string List = "Canvas/panelSelector/";

        static string Cells(BlocksLevelData level)
        {
            // Rows are flattened in order, so two strings are equal only when the levels hold the
            // same cell statuses, which lets reloaded and reordered levels be compared by content.
            return string.Join(",", level.getCellsStatus().SelectMany(row => row));
        }

        [Fact]
        public void GeneratedLevelsAreSavedAsAChapterAndLoadedBack()
        {
            using (var run = new HostRun("BlocksLevelSelector"))
            {
                run.Do("type " + List + "pieceCount 4");
                run.Do("tap " + List + "generate");
                BlocksLevelSelector tool = BlocksLevelSelector.instance;
                Assert.Equal(50, tool.levels.Count);
                Assert.All(tool.levels, level => Assert.Equal(4, BlocksLevelGenerator.generatePieceData(level).Count));
                Assert.Equal("0", run.Find(List + "ScrollList/Content/BlocksLevelSelectorItem(Clone)/index").GetComponent<Text>().text);

                run.Do("type " + List + "chapterCount 7");
                run.Do("tap " + List + "save");
                // The first save is refused with this toast because no levels are selected yet;
                // select50 then brings the selected count to 50.
                Assert.Equal("请选择50个关卡", run.Find(List + "toast").GetComponent<Text>().text);
                run.Do("tap " + List + "select50");
                Assert.Equal("50", run.Find(List + "selectedCount").GetComponent<Text>().text);
                run.Do("tap " + List + "save");
                Assert.Equal("保存成功", run.Find(List + "toast").GetComponent<Text>().text);
                string saved = File.ReadAllText(Path.Combine(run.Folder, "Blocks", "BlocksChapterData_7.json"));
                // The order is captured before clear so the reload can be checked against it
                // position by position.
                string[] order = tool.levels.Select(Cells).ToArray();

                run.Do("tap " + List + "clear");
                Assert.Empty(tool.levels);
                run.Do("tap " + List + "load");
                Assert.Equal(order, tool.levels.Select(Cells).ToArray());
                Assert.Contains("\"chapterIndex\":7", saved);

                // exchange swaps two levels; insert moves one level to the place given
                run.Do("type " + List + "oriIndex 0");
                run.Do("type " + List + "newIndex 2");
                run.Do("tap " + List + "exchange");
                // Exchange swaps positions 0 and 2: [o0,o1,o2,o3] becomes [o2,o1,o0,o3].
                Assert.Equal(new[] { order[2], order[1], order[0], order[3] }, tool.levels.Take(4).Select(Cells).ToArray());
                run.Do("tap " + List + "insert");
                // Insert with the same indexes takes the item at 0 (o2) and puts it at 2:
                // [o2,o1,o0,o3] becomes [o1,o0,o2,o3].
                Assert.Equal(new[] { order[1], order[0], order[2], order[3] }, tool.levels.Take(4).Select(Cells).ToArray());
                run.Do("type " + List + "oriIndex 3");
                run.Do("type " + List + "newIndex 1");
                run.Do("tap " + List + "insert");
                // Taking o3 from 3 and inserting it at 1 turns [o1,o0,o2,o3] into [o1,o3,o0,o2].
                Assert.Equal(new[] { order[1], order[3], order[0], order[2] }, tool.levels.Take(4).Select(Cells).ToArray());
            }
        }

        [Fact]
        public void ALevelIsPaintedCellByCellAndSavedIntoTheList()
        {
            using (var run = new HostRun("BlocksLevelSelector"))
            {
                run.Do("type " + List + "pieceCount 3");
                run.Do("tap " + List + "generate");
                run.Do("tap " + List + "ScrollList/Content/BlocksLevelSelectorItem(Clone)[1]/modify");
                Assert.Null(Host.Shell.Find(List));
                Transform grid = run.Find("Canvas/panelModify/grid").transform;
                // 81 cells form a 9x9 grid, which is why a flat index maps to row cell / 9 and
                // column cell % 9 below.
                Assert.Equal(81, grid.childCount);
                // the palette: the level's pieces and the edge
                Transform colors = run.Find("Canvas/panelModify/pieceColors").transform;
                Assert.Equal(new[] { "1", "2", "3", "边缘" }, Enumerable.Range(0, colors.childCount).Select(i => colors.GetChild(i).GetComponentInChildren<Text>().text));

                // The first cell holding a piece (status above 0) is chosen so that painting it -1
                // is a real change.
                int cell = BlocksLevelSelector.instance.levels[1].getCellsStatus().SelectMany(row => row).ToList().FindIndex(status => status > 0);
                // Index 3 is the last palette entry, after the three piece numbers.
                run.Do("tap Canvas/panelModify/pieceColors/color(Clone)[3]");
                run.Do("tap Canvas/panelModify/grid/cell(Clone)[" + cell + "]");
                Assert.Equal(BlocksLevelSelectorItem.getColor(-1), grid.GetChild(cell).GetComponent<Image>().color);
                // Painting only recolours the grid; the level's data still holds the old status
                // until save.
                Assert.NotEqual(-1, BlocksLevelSelector.instance.levels[1].getCellsStatus()[cell / 9][cell % 9]);
                run.Do("tap Canvas/panelModify/save");
                Assert.Equal(-1, BlocksLevelSelector.instance.levels[1].getCellsStatus()[cell / 9][cell % 9]);

                run.Do("tap Canvas/panelModify/back");
                Assert.Null(Host.Shell.Find("Canvas/panelModify"));
                // After going back, the list item's cell shows the saved colour.
                Assert.Equal(BlocksLevelSelectorItem.getColor(-1), run.Find(List + "ScrollList/Content/BlocksLevelSelectorItem(Clone)[1]/cells/c" + cell).GetComponent<Image>().color);
            }
        }
    }
}
