using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Blendoku level editor: select the runs, pick a type and clone pair, colour the run ends (the runs
    /// fill as gradients, through their crossings and clones), mark the shown cells, save the level line.</summary>
    public class BlendokuToolTests
    {
        const string Cells = "Canvas/cellArea/";

        static string Colour(HostRun run, int index)
        {
            // Six upper-case hex digits without '#', the form the level line stores.
            return ColorUtility.ToHtmlStringRGB(run.Find(Cells + "item" + (index + 1)).GetComponent<Image>().color);
        }

        static string Toast(HostRun run)
        {
            return run.Find("Toast(Clone)/messageText").GetComponent<Text>().text;
        }

        static void Pick(HostRun run, int index, string hex)
        {
            // index is zero-based, while item names start at item1.
            run.Do("tap " + Cells + "item" + (index + 1));
            run.Do("type Canvas/chooseColor/picker/hex " + hex);
            run.Do("tap Canvas/chooseColor/ok");
        }

        [Fact]
        public void ALevelIsBuiltStepByStepAndSavedAsTheGameReadsIt()
        {
            using (var run = new HostRun("BlendokuGeneratorController"))
            {
                run.Do("tap Canvas/cellSize");
                run.Do("tap Canvas/cellSize/Dropdown List/Item 1: 6 x 6");
                run.Do("tap Canvas/generate");
                Assert.Equal(36, run.Find("Canvas/cellArea").transform.childCount);

                // row 1 and column 0 meet at cell 6; a lone cell is no run of three
                foreach (int i in new[] { 6, 7, 8, 9, 10, 11, 12, 18, 24, 30, 35 }) run.Do("tap " + Cells + "item" + (i + 1));
                run.Do("tap Canvas/next");
                Assert.Equal("关卡图不正确", Toast(run));
                // Cell 35 is item36; this tap deselects the lone cell.
                run.Do("tap " + Cells + "item36");
                run.Do("tap Canvas/next");
                Assert.Equal("设置游戏类型", run.Find("Canvas/stepDesc").GetComponent<Text>().text);

                // clone: the run ends 11 and 30 paired (one end alone is refused)
                run.Do("tap Canvas/typeObject/type");
                run.Do("tap Canvas/typeObject/type/Dropdown List/Item 1: 克隆");
                run.Do("tap " + Cells + "item12");
                run.Do("tap Canvas/next");
                Assert.Equal("请选择正确的克隆点", Toast(run));
                run.Do("tap " + Cells + "item31");
                run.Do("tap Canvas/next");

                // red at the crossing, then blue at 11: the row fills, and through the clone at 30 the column too
                Pick(run, 6, "FF0000");
                run.Do("tap Canvas/next");
                Assert.Equal("请填充所有点的颜色", Toast(run));
                Pick(run, 11, "0000FF");
                // From FF0000 at 6 to 0000FF at 11 in five steps of 0x33 (51): cell 7 is CC0033.
                Assert.Equal(new[] { "CC0033", "990066", "660099", "3300CC", "0000FF" }, new[] { 7, 8, 9, 10, 11 }.Select(i => Colour(run, i)));
                // The column runs 6 to 30 in four steps of about 64: cell 12 is BF0040, and cell
                // 18 rounds 127.5 to 80.
                Assert.Equal(new[] { "BF0040", "800080", "4000BF", "0000FF" }, new[] { 12, 18, 24, 30 }.Select(i => Colour(run, i)));

                // the picked cells are shown by default; a tap hides one
                run.Do("tap Canvas/next");
                // Hides cell 30, so the picked cells 6 and 11 are the only ones saved as shown.
                run.Do("tap " + Cells + "item31");
                run.Do("tap Canvas/next");
                Assert.Equal("保存成功", Toast(run));
                // Each cell: index, column, row, clone partner or -1, colour, shown flag; cells 11
                // and 30 name each other as partners.
                Assert.Equal("1|6|6,0,1,-1,FF0000,1;7,1,1,-1,CC0033,0;8,2,1,-1,990066,0;9,3,1,-1,660099,0;10,4,1,-1,3300CC,0;"
                    + "11,5,1,30,0000FF,1;12,0,2,-1,BF0040,0;18,0,3,-1,800080,0;24,0,4,-1,4000BF,0;30,0,5,11,0000FF,0\n",
                    File.ReadAllText(Path.Combine(run.Folder, "leveldata.txt")).Replace("\r", ""));
            }
        }
    }
}
