using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Fill level editor (FillGen) through the program, and the Escape (Unblock Me) solver.</summary>
    public class FillEscapeTests
    {
        /// <summary>
        /// Cell children are named by their index, row-major, so a cell's row is index / size and
        /// its column index % size.
        /// </summary>
        const string Grid = "Canvas/UIGroup/";

        /// <summary>The editor with a grid of the given size; each cell tapped as often as given (1 block, 2 cross,
        /// 3 wormhole, 4 start).</summary>
        static HostRun Editor(int size, params int[] cellThenTaps)
        {
            var run = new HostRun("FillGen");
            run.Do("type Canvas/setPanel/size " + size);
            run.Do("tap Canvas/setPanel/ok");
            // Arguments come in pairs (cell, taps). An odd count reads past the end at
            // cellThenTaps[i + 1].
            for (int i = 0; i < cellThenTaps.Length; i += 2)
                for (int k = 0; k < cellThenTaps[i + 1]; k++) run.Do("tap " + Grid + cellThenTaps[i]);
            return run;
        }

        static string Solve(HostRun run)
        {
            run.Do("tap Canvas/solve");
            // Gives the solver two seconds before the result panel is read.
            run.Do("wait 2");
            GameObject result = Host.Shell.Find("Canvas/result/txt");
            // Null means no message is showing. The tests read that as a solve without an error.
            return result == null ? null : result.GetComponent<Text>().text;
        }

        /// <summary>The path drawn: each line's points, as the cells they pass through.</summary>
        static List<List<int>> Lines(HostRun run, int size)
        {
            Transform grid = run.Find("Canvas/UIGroup").transform;
            var lines = new List<List<int>>();
            foreach (Transform line in run.Find("Canvas/lines").transform)
            {
                var renderer = line.GetComponent<UILineRenderer>();
                // Maps each line point to the one cell whose centre, taken into the line's local
                // space, lies within 1 unit of it. Single throws when no cell or two cells match,
                // so a point drawn off a cell centre fails the test.
                lines.Add(renderer.Points.Select(p => Enumerable.Range(0, size * size).Single(i =>
                    Vector2.Distance(renderer.rectTransform.InverseTransformPoint(grid.GetChild(i).position), p) < 1f)).ToList());
            }
            return lines;
        }

        /// <summary>True when the path starts at start, covers every cell but the blocks once (crosses twice) and each
        /// step goes to a neighbour or from a wormhole to its pair.</summary>
        static bool Covers(List<int> path, int size, int start, int[] blocks, int[] crosses, int[] holes)
        {
            for (int i = 1; i < path.Count; i++)
            {
                int a = path[i - 1], b = path[i];
                // Manhattan distance 1 between the cells. For size 3, cells 2 and 3 differ by one
                // index but sit in rows 0 and 1, columns 2 and 0: 1 + 2 = 3, so they are not
                // neighbours.
                bool near = System.Math.Abs(a / size - b / size) + System.Math.Abs(a % size - b % size) == 1;
                // Wormholes are listed in pairs. h ^ 1 flips 0↔1 and 2↔3, which gives the partner
                // of the hole at index h.
                int h = System.Array.IndexOf(holes, a);
                if (!near && !(h >= 0 && holes[h ^ 1] == b)) return false;
            }
            // Each cell must appear 0 times if blocked, 2 times if a cross, and once otherwise.
            return path[0] == start && Enumerable.Range(0, size * size).All(c =>
                path.Count(p => p == c) == (blocks.Contains(c) ? 0 : crosses.Contains(c) ? 2 : 1));
        }

        [Fact]
        public void EditorSolvesALevelDrawsThePathAndSavesIt()
        {
            // a 3x3 ring: the middle blocked, the start in a corner
            using (var run = Editor(3, 4, 1, 0, 4))
            {
                Assert.Equal("fill-block", run.Find(Grid + 4).GetComponent<Image>().overrideSprite.name);
                Assert.Equal("fill-start", run.Find(Grid + 0).GetComponent<Image>().overrideSprite.name);
                Assert.Null(Solve(run));
                List<List<int>> lines = Lines(run, 3);
                Assert.Single(lines);
                Assert.True(Covers(lines[0], 3, 0, new[] { 4 }, new int[0], new int[0]), string.Join(",", lines[0]));

                run.Do("tap Canvas/save");
                Assert.Equal("保存成功", run.Find("Canvas/result/txt").GetComponent<Text>().text);
                string[] saved = File.ReadAllLines(Path.Combine(run.Folder, "data.txt"));
                // The saved answer is the drawn line, in the order it was drawn.
                Assert.Equal("{\"length\":3,\"start\":0,\"unfill\":[4],\"cross\":[],\"hole\":[],\"answer\":[" + string.Join(",", lines[0]) + "]}", Assert.Single(saved));

                // a corner blocked too: no way left, and the board is not saved
                run.Do("tap " + Grid + 2);
                Assert.Equal("无解", Solve(run));
                run.Do("tap Canvas/save");
                Assert.Equal("求解后才能保存", run.Find("Canvas/result/txt").GetComponent<Text>().text);
                // The refused save leaves the file with the single earlier line.
                Assert.Single(File.ReadAllLines(Path.Combine(run.Folder, "data.txt")));
            }
        }

        [Fact]
        public void EditorSaysWhatIsMissingAndSolvesThroughCrossesAndWormholes()
        {
            using (var run = Editor(3))
            {
                Assert.Equal("没有起点", Solve(run));
                // Four taps make cell 1 the start.
                for (int k = 0; k < 4; k++) run.Do("tap " + Grid + "1");
                // from an edge cell no path covers a 3x3 board (5 corners and middle, 4 edge cells: the path alternates)
                Assert.Equal("无解", Solve(run));
                run.Do("tap Canvas/save");
                Assert.Equal("求解后才能保存", run.Find("Canvas/result/txt").GetComponent<Text>().text);
                run.Do("tap Canvas/result/close");
                // Three taps make cell 0 a wormhole, with no pair yet.
                for (int k = 0; k < 3; k++) run.Do("tap " + Grid + "0");
                Assert.Equal("虫洞没配对", Solve(run));
                for (int k = 0; k < 3; k++) run.Do("tap " + Grid + "8");
                Assert.Equal(new Color(1f, 0.5f, 0f), run.Find(Grid + "8").GetComponent<Image>().color);
                Assert.Null(Solve(run));
                // a new line after the wormhole
                List<List<int>> lines = Lines(run, 3);
                Assert.Equal(2, lines.Count);
                // The jump from wormhole 0 to 8 starts a new line. Joined, the two lines form one
                // path from start 1.
                Assert.True(Covers(lines[0].Concat(lines[1]).ToList(), 3, 1, new int[0], new int[0], new[] { 0, 8 }), string.Join(",", lines.SelectMany(l => l)));
            }
            // a cross cell is passed twice, straight through, once across and once down
            using (var run = Editor(4, 5, 2, 0, 4))
            {
                Assert.Null(Solve(run));
                List<int> path = Lines(run, 4).Single();
                Assert.True(Covers(path, 4, 0, new int[0], new[] { 5 }, new int[0]), string.Join(",", path));
                int first = path.IndexOf(5), second = path.LastIndexOf(5);
                // Straight through means the neighbours on either side sit opposite: 4 → 5 → 6
                // gives -1 = -1, and 1 → 5 → 9 gives -4 = -4.
                Assert.Equal(path[first - 1] - 5, 5 - path[first + 1]);
                Assert.Equal(path[second - 1] - 5, 5 - path[second + 1]);
            }
        }

        [Fact]
        public void EscapeSolverFindsTheShortestWayOut()
        {
            using (new HostRun(null))
            {
                var host = new GameObject("solver").AddComponent<Image>();
                // 6x6: the target at row 2, columns 0-1; a 3-long upright block at column 3, rows 1-3, can only leave
                // row 2 downwards, two cells, once the block along row 5 (columns 3-4) has moved aside: two moves
                Board start = Board.fromString("6,0|2|0|2,1|1|3|3,0|5|3|2");
                Board goal = null;
                bool done = false;
                new UmSolver().sovle(host, start, b => { goal = b; done = true; });
                // Runs the engine one frame at a time until the callback fires, for at most 600
                // frames.
                for (int i = 0; i < 600 && !done; i++) UnityEngine.StandIn.Engine.Step(1);
                Assert.True(goal != null && goal.isGoal());
                Assert.Equal(2, goal.getParentCount());
                // Two moves, so the goal's grandparent is the starting board itself.
                Assert.Equal(start, goal.parent.parent);
                // Before the last move, the row-5 block's first cell is no longer at (5,3).
                Assert.NotEqual(new Vector2(5, 3), goal.parent.blocks[2].allPosition[0]);
                // The upright block's first cell went from row 1 to row 3, which is two cells
                // down.
                Assert.Equal(new Vector2(3, 3), goal.blocks[1].allPosition[0]);

                // the upright block fills its column: no way out
                done = false;
                new UmSolver().sovle(host, Board.fromString("6,0|2|0|2,1|0|3|6"), b => { goal = b; done = true; });
                for (int i = 0; i < 600 && !done; i++) UnityEngine.StandIn.Engine.Step(1);
                // With no way out, the callback still fires, with null.
                Assert.True(done);
                Assert.Null(goal);
            }
        }
    }
}
