using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tangram from Home: the guide, drops that snap, collide, leave the board or fall low, hint, reset and
    /// the win; played through the program's screen and pointer. Then the rules they rest on.</summary>
    public class TangramTests
    {
        const string Home = "HawkMain/CanvasRoot/HomeView/";
        const string Game = "HawkMain/CanvasRoot/GameView/";
        const string Next = "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext";

        /// <summary>The pieces of a built-in level, read as the game reads its section file.</summary>
        static List<TangramPieceData> Level(int section, int level)
        {
            string json = BlocksTests.SectionText("tangram_" + section + ".txt");
            return JsonUtility.FromJson<TangramChapterData>(json).getLevels()[level].getPieces();
        }

        static Vector2 At(string screen, string name)
        {
            Match m = Regex.Match(screen, Regex.Escape(name) + @" <\w+> @(-?\d+),(-?\d+)");
            Assert.True(m.Success, "no " + name + " on the screen");
            return new Vector2(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
        }

        /// <summary>The middle of a board cell on the screen: 10 cells of 100 px from (40, 740), row 0 at the bottom.</summary>
        static Vector2 Cell(int cell)
        {
            // Cell 23 is column 3, row 2: (40+350, 740+250) = (390, 990).
            return new Vector2(40 + (cell % 10 + 0.5f) * 100, 740 + (cell / 10 + 0.5f) * 100);
        }

        /// <summary>A point inside a piece that lies on the board: the middle of its first triangle.</summary>
        static Vector2 Inside(TangramPieceData piece, Vector2 at)
        {
            int[] t = piece.getTriangles();
            List<Vector3> v = piece.getVertexs();
            // Vertices are in cell units, so they are scaled by 100 to pixels; the average of
            // three vertices is the triangle's middle.
            return at + (Vector2)(v[t[0]] + v[t[1]] + v[t[2]]) / 3 * 100;
        }

        /// <summary>The drag from a point on the piece that leaves its centre cell on the given board cell. A pressed piece
        /// grows to board size with its middle over the finger and its snap shadow's lower edge a third of the select
        /// area (167 px) above it, kept 20 px inside the screen's sides, then follows the finger; dropped, it snaps to
        /// the cell under its centre cell.</summary>
        static string Drag(TangramPieceData piece, Vector2 from, int cell, string fromText = null)
        {
            TangramLevelGenerator.setPieceOutRectangle(piece);
            List<Vector3> v = piece.getVertexs(), box = piece.getOutRectangleVertexs();
            // The piece's x once lifted: the finger less the middle of its vertex span, in pixels.
            float lifted = from.x - (v.Min(p => p.x) + v.Max(p => p.x)) / 2 * 100;
            // The bounds keep the piece 20 px from either side of a 1080 px wide screen (1080 - 20
            // = 1060).
            lifted = Mathf.Clamp(lifted, 20 + Mathf.Abs(Mathf.Min(10, box.Min(p => p.x))) * 100, 1060 - Mathf.Max(0, box.Max(p => p.x)) * 100);
            // 500f/3 is the 167 px third of the select area.
            Vector2 to = from + Cell(cell) - new Vector2(lifted, from.y + Mathf.Abs(Mathf.Min(10, box.Min(p => p.y))) * 100 + 500f / 3);
            // Invariant culture keeps '.' as the decimal mark whatever the machine's culture.
            return string.Format(CultureInfo.InvariantCulture, "drag {0} {1},{2}", fromText ?? string.Format(CultureInfo.InvariantCulture, "{0},{1}", from.x, from.y), to.x, to.y);
        }

        static string Move(string screen, List<TangramPieceData> pieces, int index, int cell)
        {
            return Drag(pieces[index], At(screen, "Piece" + index), cell, "Tangram/PiecePanel/Piece" + index);
        }

        static string Place(string screen, List<TangramPieceData> pieces, int index)
        {
            return Move(screen, pieces, index, pieces[index].getCenterIndex());
        }

        /// <summary>The drag moved by (dx, dy) where it ends.</summary>
        static string Shift(string drag, float dx, float dy)
        {
            // The end point is the last space-separated token, written as "x,y".
            int at = drag.LastIndexOf(' ');
            string[] to = drag.Substring(at + 1).Split(',');
            return string.Format(CultureInfo.InvariantCulture, "{0} {1},{2}", drag.Substring(0, at), float.Parse(to[0], CultureInfo.InvariantCulture) + dx, float.Parse(to[1], CultureInfo.InvariantCulture) + dy);
        }

        static bool Placed(string screen, List<TangramPieceData> pieces, int index)
        {
            // A piece is placed when its screen position equals the middle of its centre cell.
            return At(screen, "Piece" + index) == Cell(pieces[index].getCenterIndex());
        }

        [Fact]
        public void ANewPlayerIsGuidedPieceByPieceToTheSettlement()
        {
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                string screen = s.Do("wait 6", "tap " + Home + "group/TANGRAM", "wait 3", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 1\"", screen);
                Assert.Contains("btnSkip [button]", screen);
                Assert.Contains("GuideHand [sprite finger", screen);
                List<TangramPieceData> pieces = Level(1, 0);
                Assert.Equal(Cell(pieces[0].getCenterIndex()), At(screen, "GuidePiecePanel"));

                // only the guided piece moves, and only to its place
                s.Do(Place(screen, pieces, 1));
                // +11 is one cell right and one row up, so it is not the piece's place.
                s.Do(Move(screen, pieces, 0, pieces[0].getCenterIndex() + 11));
                string after = s.Do("screen");
                Assert.Equal(At(screen, "Piece1"), At(after, "Piece1"));
                Assert.Equal(At(screen, "Piece0"), At(after, "Piece0"));

                for (int i = 0; i < pieces.Count; i++)
                {
                    // Positions come from the first screen, which holds while the piece has not
                    // been moved yet.
                    after = s.Do(Place(screen, pieces, i), "screen");
                    Assert.True(Placed(after, pieces, i));
                    if (i + 1 < pieces.Count) Assert.Equal(Cell(pieces[i + 1].getCenterIndex()), At(after, "GuidePiecePanel"));
                }
                screen = s.Do("wait 2", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);

                screen = s.Do(Next, "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 2\"", screen);
                Assert.DoesNotContain("btnSkip", screen);
                Assert.DoesNotContain("GuideHand [sprite", screen);
            }
        }

        [Fact]
        public void DropsSnapOrGoBackAndHintLocksAPieceThatResetKeeps()
        {
            using (var s = new HostSession(HostProcess.NewFolder()))
            {
                string screen = s.Do("wait 6", "tap " + Home + "group/TANGRAM", "wait 3", "screen");
                List<TangramPieceData> pieces = Level(1, 0);
                for (int i = 0; i < pieces.Count; i++) s.Do(Place(screen, pieces, i));
                screen = s.Do("wait 2", Next, "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 2\"", screen);
                pieces = Level(1, 1);

                // a drop snaps to the cell under the piece's centre cell
                s.Do(Shift(Move(screen, pieces, 1, pieces[1].getCenterIndex()), 30, -40));
                Assert.True(Placed(s.Do("screen"), pieces, 1));

                // a drop on another piece or off the board goes back where the piece was; a low one to the select area
                s.Do(Place(screen, pieces, 2));
                Vector2 inside = Inside(pieces[2], Cell(pieces[2].getCenterIndex()));
                // Piece 1 already sits at that cell, so the drop overlaps it.
                s.Do(Drag(pieces[2], inside, pieces[1].getCenterIndex()));
                Assert.True(Placed(s.Do("screen"), pieces, 2));
                s.Do(Drag(pieces[2], inside, pieces[2].getCenterIndex() - 2));
                Assert.True(Placed(s.Do("screen"), pieces, 2));
                // 540,250 lies low on the screen, below the board.
                s.Do(string.Format(CultureInfo.InvariantCulture, "drag {0},{1} 540,250", inside.x, inside.y));
                Assert.Equal(At(screen, "Piece2"), At(s.Do("screen"), "Piece2"));

                // the hint places the first piece not in its place, sends back a piece in its way and locks it
                s.Do(Move(screen, pieces, 2, pieces[2].getCenterIndex() - 10));
                Assert.NotEqual(At(screen, "Piece2"), At(s.Do("screen"), "Piece2"));
                string hinted = s.Do("tap " + Game + "buttons/btnHint", "wait 1", "screen");
                // The hint's price is taken from the gold.
                Assert.Contains("txtGold \"220\"", hinted);
                Assert.True(Placed(hinted, pieces, 0));
                Assert.True(Placed(hinted, pieces, 1));
                Assert.Equal(At(screen, "Piece2"), At(hinted, "Piece2"));
                Vector2 locked = Inside(pieces[0], Cell(pieces[0].getCenterIndex()));
                s.Do(string.Format(CultureInfo.InvariantCulture, "drag {0},{1} 540,250", locked.x, locked.y));
                Assert.True(Placed(s.Do("screen"), pieces, 0));

                // reset keeps the hinted piece
                string reset = s.Do("tap " + Game + "buttons/btnReset", "wait 1", "screen");
                Assert.True(Placed(reset, pieces, 0));
                Assert.Equal(At(screen, "Piece1"), At(reset, "Piece1"));

                s.Do(Place(screen, pieces, 1), Place(screen, pieces, 2));
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", s.Do("wait 2", "screen"));
            }
        }

        /// <summary>The pieces at their places lie on the board, cover it (their areas add up to it) and do not overlap.</summary>
        internal static void AssertCovers(List<TangramPieceData> pieces)
        {
            var triangles = new List<Vector3[]>[pieces.Count];
            for (int i = 0; i < pieces.Count; i++)
            {
                int center = pieces[i].getCenterIndex();
                // Vertices are relative to the centre cell's middle; adding it gives board units
                // from 0 to 10.
                List<Vector3> v = pieces[i].getVertexs().Select(p => p + new Vector3(center % 10 + 0.5f, center / 10 + 0.5f)).ToList();
                Assert.All(v, p => Assert.True(p.x >= 0 && p.x <= 10 && p.y >= 0 && p.y <= 10, p + " off the board"));
                int[] t = pieces[i].getTriangles();
                triangles[i] = Enumerable.Range(0, t.Length / 3).Select(k => new[] { v[t[3 * k]], v[t[3 * k + 1]], v[t[3 * k + 2]] }).ToList();
            }
            // A 10 by 10 board has area 100; areas are compared to 3 decimal places.
            Assert.Equal(100f, pieces.Sum(p => ShapAreaUtils.computArea(p.getVertexs())), 3);
            // Each pair of pieces is checked once (j > i).
            for (int i = 0; i < pieces.Count; i++)
                for (int j = i + 1; j < pieces.Count; j++)
                    Assert.DoesNotContain(triangles[i], a => triangles[j].Any(b => TangramChcekCollisionUtils.checkTrangleCollision(a, b)));
        }

        [Fact]
        public void EveryBuiltInLevelCoversTheBoard()
        {
            foreach (int section in new[] { 1, 2 })
                for (int level = 0; level < 5; level++) AssertCovers(Level(section, level));
        }

        static Vector3[] Triangle(float ax, float ay, float bx, float by, float cx, float cy)
        {
            return new[] { new Vector3(ax, ay), new Vector3(bx, by), new Vector3(cx, cy) };
        }

        [Fact]
        public void TrianglesThatShareAnEdgeOrACornerDoNotCollideOverlappingOnesDo()
        {
            Vector3[] a = Triangle(0, 0, 4, 0, 0, 4);
            Assert.False(TangramChcekCollisionUtils.checkTrangleCollision(a, Triangle(4, 0, 4, 4, 0, 4)));
            Assert.False(TangramChcekCollisionUtils.checkTrangleCollision(a, Triangle(4, 0, 8, 0, 4, 4)));
            // Its edge from (2,2) to (0,4) lies on a's long side, so they share part of an edge.
            Assert.False(TangramChcekCollisionUtils.checkTrangleCollision(a, Triangle(2, 2, 4, 4, 0, 4)));
            Assert.True(TangramChcekCollisionUtils.checkTrangleCollision(a, Triangle(1, 1, 5, 1, 1, 5)));
            Assert.True(TangramChcekCollisionUtils.checkTrangleCollision(a, Triangle(1, 1, 2, 1, 1, 2)));
            // The same triangle with its vertices in another order still collides.
            Assert.True(TangramChcekCollisionUtils.checkTrangleCollision(a, Triangle(0, 4, 4, 0, 0, 0)));
        }

        [Fact]
        public void APieceSnapsToTheMiddleOfTheCellUnderIt()
        {
            using (new HostRun(null))
            {
                var panel = new GameObject("GameArea").GetComponent<RectTransform>();
                panel.sizeDelta = new Vector2(1000, 1000);
                var utils = new GameObject("Tangram").AddComponent<TangramAreaUtils>();
                utils.gameAreaPanel = panel.gameObject;

                // the board from (-500, -500), 100 a cell; off the board, the cells go on
                Assert.Equal(new Vector3(-350, 250, 0), utils.adjustPosition(new Vector3(-320, 210, 0)));
                Assert.Equal(new Vector3(-550, -650, 0), utils.adjustPosition(new Vector3(-520, -610, 0)));
                var piece = new TangramPieceData();
                piece.setCenterIndex(71);
                // Index 71 is column 1, row 7, so it gives the same middle as above.
                Assert.Equal(new Vector3(-350, 250, 0), utils.getCorrectPosition(piece));
                Assert.True(utils.checkPositionCorrect(new Vector3(-350, 250, 0), 71));
                Assert.False(utils.checkPositionCorrect(new Vector3(-250, 250, 0), 71));
                // A position off the board is not correct, not even for cell 0.
                Assert.False(utils.checkPositionCorrect(new Vector3(-550, -650, 0), 0));
            }
        }
    }
}
