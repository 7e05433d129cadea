/*
 * Drives the Tangram chapter tool scene and reads back what it writes. Chapter loads
 * Tangram/ChapterData_N.json from the run folder and checks its stored chapter index. Order turns
 * each level into its JSON text, so order checks compare whole levels without knowing their
 * fields. The first test generates, selects, saves, reloads, reorders and converts a chapter. The
 * second opens the node editor on list item 1, draws two pieces by clicking grid nodes, and checks
 * that the saved level replaced that item.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Tangram chapter tool: generate, choose, reorder, convert and save a chapter; draw one level by hand.</summary>
    public class TangramToolTests
    {
        /// <summary>
        /// Prefixes for the level list panel and the node editor panel.
        /// </summary>
        const string List = "Canvas/panelSelector/";
        const string Editor = "Canvas/panelModify/";

        static List<LevelData> Chapter(string folder, int chapter)
        {
            string json = File.ReadAllText(Path.Combine(folder, "Tangram", "ChapterData_" + chapter + ".json"));
            TangramChapterData data = JsonUtility.FromJson<TangramChapterData>(json);
            Assert.Equal(chapter, data.getChapterIndex());
            return data.getLevels();
        }

        static string[] Order(List<LevelData> levels)
        {
            return levels.Select(level => JsonUtility.ToJson(level)).ToArray();
        }

        [Fact]
        public void GeneratedLevelsAreChosenReorderedAndSavedAsAChapter()
        {
            string folder = HostProcess.NewFolder();
            using (var s = new HostSession(folder, "TangramLevelSelector"))
            {
                string screen = s.Do("type " + List + "pieceCount 4", "tap " + List + "generate", "screen");
                // Indentation ties index "1" and the off toggle to the second list item.
                Assert.Contains("TangramLevelSelectorItem(Clone)[1] <TangramLevelSelectorItem>\n          index \"1\"\n          toggle [off]", screen);
                Assert.Contains("outline(Clone)[3]", screen);
                // Save is refused with a toast here; the next lines show that save only succeeds
                // after select50.
                Assert.Contains("toast \"请选择50个关卡\"", s.Do("type " + List + "chapterCount 3", "tap " + List + "save", "screen"));
                screen = s.Do("tap " + List + "select50", "tap " + List + "save", "screen");
                Assert.Contains("selectedCount \"50\"", screen);
                Assert.Contains("toast \"保存成功\"", screen);
                List<LevelData> saved = Chapter(folder, 3);
                Assert.Equal(50, saved.Count);
                Assert.All(saved, level => Assert.Equal(4, level.getPieces().Count));
                string[] order = Order(saved);

                // loaded back, two levels exchanged and two moved to the place given, saved again
                Assert.Contains("selectedCount \"0\"", s.Do("tap " + List + "clear", "screen"));
                // Load brings back the selection of the 50 saved levels.
                Assert.Contains("selectedCount \"50\"", s.Do("tap " + List + "load", "screen"));
                s.Do("type " + List + "oriIndex 0", "type " + List + "newIndex 2", "tap " + List + "exchange");
                s.Do("type " + List + "oriIndex 3", "type " + List + "newIndex 1", "tap " + List + "insert");
                s.Do("type " + List + "oriIndex 0", "type " + List + "newIndex 2", "tap " + List + "insert", "tap " + List + "save");
                // Traced from levels 0 1 2 3 4: exchanging 0 and 2 gives 2 1 0 3 4. Moving index 3
                // to index 1 gives 2 3 1 0 4. Moving index 0 to index 2 gives 3 1 2 0 4.
                string[] reordered = { order[3], order[1], order[2], order[0], order[4] };
                Assert.Equal(reordered, Order(Chapter(folder, 3)).Take(5));

                // converting a chapter of converted levels keeps them as they are
                Assert.Contains("toast \"保存成功\"", s.Do("tap " + List + "convert", "screen"));
                // Convert also saves, and the converted levels keep their order and content.
                Assert.Equal(reordered, Order(Chapter(folder, 3)).Take(5));
                // There is no file for chapter 9, so load shows a toast instead.
                Assert.Contains("toast \"本地没有该章节数据\"", s.Do("type " + List + "chapterCount 9", "tap " + List + "load", "screen"));
            }
        }

        static void Click(HostRun run, int column, int row)
        {
            // Nodes run row by row with CELL_COUNT + 1 to a row, so (3, 7) is node 7 × (CELL_COUNT
            // + 1) + 3.
            run.Do("tap " + Editor + "cells/node(Clone)[" + (row * (TangramAreaUtils.CELL_COUNT + 1) + column) + "]");
        }

        static bool Selected(HostRun run, int column, int row)
        {
            // A node counts as chosen while its "selected" child's Image is enabled.
            return run.Find(Editor + "cells/node(Clone)[" + (row * (TangramAreaUtils.CELL_COUNT + 1) + column) + "]/selected").GetComponent<Image>().enabled;
        }

        [Fact]
        public void ALevelIsDrawnNodeByNodeAndReplacesTheOneInTheList()
        {
            using (var run = new HostRun("TangramLevelSelector"))
            {
                run.Do("type " + List + "pieceCount 3");
                run.Do("tap " + List + "generate");
                run.Do("tap " + List + "ScrollList/Content/TangramLevelSelectorItem(Clone)[1]/modify");
                run.Do("wait 1");
                // Opening the editor removes the list panel from the shell.
                Assert.Null(Host.Shell.Find(List));
                Assert.Equal("当前修改序号: 1", run.Find(Editor + "level").GetComponent<Text>().text);
                TangramLevelGenerator2 editor = TangramLevelGenerator2.instance;

                // the lower half: a wrong node is taken back by the right mouse button
                Click(run, 0, 0);
                Click(run, 10, 0);
                Click(run, 10, 5);
                Click(run, 3, 7);
                Assert.True(Selected(run, 3, 7));
                // Button 1 is the right mouse button; one press and release, each followed by an
                // engine step, takes back the last node.
                Pointer.Press(new Vector2(1060, 20), null, 1);
                Engine.Step(1);
                Pointer.Release(null, 1);
                Engine.Step(1);
                Assert.False(Selected(run, 3, 7));
                Assert.True(Selected(run, 10, 5));
                Click(run, 0, 5);
                Click(run, 0, 0);
                // Returning to (0, 0) closes the lower half as one piece.
                Assert.Single(editor.pieceDatas);

                // a piece cannot start inside another one; the upper half closes the level
                Click(run, 5, 2);
                // A start inside the closed piece is rejected, so the point list keeps its 5
                // entries.
                Assert.Equal(5, editor.selectPoints.Count);
                foreach (int[] node in new[] { new[] { 0, 5 }, new[] { 10, 5 }, new[] { 10, 10 }, new[] { 0, 10 }, new[] { 0, 5 } }) Click(run, node[0], node[1]);
                run.Do("tap " + Editor + "save");

                Assert.Null(Host.Shell.Find(Editor));
                List<TangramPieceData> pieces = TangramLevelSelector.instance.levels[1].getPieces();
                // With 10 cells to a row, centre 35 is row 3, column 5 and 85 is row 8, column 5,
                // the middles of the lower and upper halves.
                Assert.Equal(new[] { 35, 85 }, pieces.Select(p => p.getCenterIndex()));
                TangramTests.AssertCovers(pieces);
                Transform row = run.Find(List + "ScrollList/Content/TangramLevelSelectorItem(Clone)[1]").transform;
                // Two outlines on the row mean the list item now shows the two drawn pieces.
                Assert.Equal(2, Enumerable.Range(0, row.childCount).Count(i => row.GetChild(i).name == "outline(Clone)"));
            }
        }
    }
}
