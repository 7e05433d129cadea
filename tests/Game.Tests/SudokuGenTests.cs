/*
 * Checks a Sudoku generator tool through its scene and directly. Board reads the 81 cells under
 * Canvas/Grid row by row into a 9×9 array, with blank text as 0. Fits, AssertValid and Solutions
 * form a small checker and backtracking solver for judging what the tool produces. The tool test
 * depends on order: genEnd fills a board, genStart blanks cells of that same board, and save
 * writes both.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SudokuGenTests
    {
        static int[,] Board(HostRun run)
        {
            Transform grid = run.Find("Canvas/Grid").transform;
            Assert.Equal(81, grid.childCount);
            var b = new int[9, 9];
            for (int i = 0; i < 81; i++)
            {
                // Child i is row i / 9, column i % 9; for example, child 40 is the centre cell (4,
                // 4).
                string t = grid.GetChild(i).GetChild(0).GetComponent<Text>().text;
                b[i / 9, i % 9] = t == "" ? 0 : int.Parse(t);
            }
            return b;
        }

        static bool Fits(int[,] b, int r, int c, int n)
        {
            for (int i = 0; i < 9; i++)
                if (b[r, i] == n || b[i, c] == n || b[r / 3 * 3 + i / 3, c / 3 * 3 + i % 3] == n) return false;
            return true;
        }

        static void AssertValid(int[,] b)
        {
            for (int r = 0; r < 9; r++)
                for (int c = 0; c < 9; c++)
                {
                    int n = b[r, c];
                    Assert.InRange(n, 1, 9);
                    // The cell is cleared so its own digit does not count as a repeat, then
                    // restored.
                    b[r, c] = 0;
                    Assert.True(Fits(b, r, c, n), "digit " + n + " repeats at " + r + "," + c);
                    b[r, c] = n;
                }
        }

        // counts solutions, stopping at two; the first one found is left in 'found'
        static int Solutions(int[,] b, int[,] found)
        {
            for (int r = 0; r < 9; r++)
                for (int c = 0; c < 9; c++)
                {
                    if (b[r, c] != 0) continue;
                    int count = 0;
                    // The loop stops once two solutions are found, because the caller only needs
                    // to tell one from many.
                    for (int n = 1; n <= 9 && count < 2; n++)
                    {
                        if (!Fits(b, r, c, n)) continue;
                        b[r, c] = n;
                        count += Solutions(b, found);
                        b[r, c] = 0;
                    }
                    // Only the first empty cell branches here; the recursion fills the rest.
                    return count;
                }
            // A filled board never holds 0, so found[0, 0] == 0 means no solution has been copied
            // yet.
            if (found[0, 0] == 0) System.Array.Copy(b, found, 81);
            return 1;
        }

        [Fact]
        public void GeneratesBlanksAndSavesAPuzzleFromTheTool()
        {
            using (var run = new HostRun("SudokuGen"))
            {
                // the uniqueness check enumerates candidates and can take minutes on an unlucky board: a fixed seed keeps the test quick
                Random.InitState(7);
                run.Do("tap Canvas/genEnd");
                int[,] full = Board(run);
                AssertValid(full);

                run.Do("type Canvas/emptyCellCount 40");
                run.Do("tap Canvas/genStart");
                int[,] puzzle = Board(run);
                // Exactly the requested 40 cells must be blank.
                Assert.Equal(40, puzzle.Cast<int>().Count(n => n == 0));
                for (int i = 0; i < 81; i++)
                    if (puzzle[i / 9, i % 9] != 0) Assert.Equal(full[i / 9, i % 9], puzzle[i / 9, i % 9]);
                var solution = new int[9, 9];
                // Solutions fills and clears cells as it goes, so it is given a copy.
                Assert.Equal(1, Solutions((int[,])puzzle.Clone(), solution));
                Assert.Equal(full, solution);

                run.Do("tap Canvas/save");
                string[] lines = File.ReadAllLines(Path.Combine(run.Folder, "data.txt"));
                Assert.Single(lines);
                int[] values = lines[0].Split('|').Select(int.Parse).ToArray();
                Assert.Equal(81, values.Length);
                for (int i = 0; i < 81; i++)
                    Assert.Equal(full[i / 9, i % 9] + (puzzle[i / 9, i % 9] == 0 ? 10 : 0), values[i]);

                // Non-numeric input must leave the shown puzzle unchanged.
                run.Do("type Canvas/emptyCellCount forty");
                run.Do("tap Canvas/genStart");
                Assert.Equal(puzzle, Board(run));
            }
        }

        [Fact]
        public void EveryGeneratedBoardIsValid()
        {
            // Thirty boards straight from SudokuGenCore.gen, with no scene.
            for (int k = 0; k < 30; k++) AssertValid(new SudokuGenCore().gen());
        }
    }
}
