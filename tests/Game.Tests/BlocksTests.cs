using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Blocks from Home: sections, levels, the game, settlement; played through the program's screen and pointer.</summary>
    public class BlocksTests
    {
        const string Home = "HawkMain/CanvasRoot/HomeView/";
        const string Pieces = "Canvas/Blocks/PiecePanel/";

        /// <summary>The pieces of a built-in level and where each goes, read as the game reads its section file.</summary>
        public static List<BlocksPieceData> Solution(int section, int level)
        {
            string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "blocks_" + section + ".txt"));
            var blowFish = new BlowFish(Encoding.ASCII.GetBytes(Host.SceneTable.SectionKey)) { IV = Encoding.ASCII.GetBytes(Host.SceneTable.SectionIv) };
            string json = Encoding.UTF8.GetString(blowFish.Decrypt_CBC(Convert.FromBase64String(text))).Replace("\0", "");
            return BlocksLevelGenerator.generatePieceData(JsonUtility.FromJson<BlocksChapterData>(json).getLevels()[level]);
        }

        static Vector2 At(string screen, string name)
        {
            Match m = Regex.Match(screen, Regex.Escape(name) + @" <BlocksPieceController> @(-?\d+),(-?\d+)");
            Assert.True(m.Success, "no " + name + " on the screen");
            return new Vector2(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
        }

        /// <summary>The drag that puts the piece's lower left corner on the board cell (row, column). The board is 9 cells
        /// of 108 px from (54, 760) on the screen; a pressed piece grows to full size, keeps inside the board's width and
        /// rises 160 px (a third of the select area) above the finger, then follows it.</summary>
        public static string Drag(string screen, BlocksPieceData piece, int row, int column)
        {
            Vector2 from = At(screen, "Piece" + piece.getPieceIndex());
            float width = piece.getColumnCount() * 108f;
            float lifted = Mathf.Clamp(from.x, 27 + width / 2, 1053 - width / 2);
            float x = 54 + column * 108 + width / 2 + from.x - lifted;
            float y = 760 + row * 108 - 160;
            return string.Format(CultureInfo.InvariantCulture, "drag {0}Piece{1} {2},{3}", Pieces, piece.getPieceIndex(), x, y);
        }

        public static string Place(string screen, BlocksPieceData piece)
        {
            return Drag(screen, piece, piece.getCorrectRow(), piece.getCorrectColumn());
        }

        /// <summary>Places every piece of the level on the screen, in the order given.</summary>
        public static string Solve(HostSession s, int section, int level)
        {
            string screen = s.Do("wait 1", "screen");
            foreach (BlocksPieceData piece in Solution(section, level)) s.Do(Place(screen, piece));
            return s.Do("wait 2", "screen");
        }

        static bool Placed(string screen, BlocksPieceData piece)
        {
            Vector2 at = At(screen, "Piece" + piece.getPieceIndex());
            return at == new Vector2(54 + piece.getCorrectColumn() * 108 + piece.getColumnCount() * 54, 760 + piece.getCorrectRow() * 108);
        }

        [Fact]
        public void ANewPlayerIsGuidedThroughTheFirstLevelThenPlaysTheNext()
        {
            string folder = HostProcess.NewFolder();
            using (var s = new HostSession(folder))
            {
                string screen = s.Do("wait 6", "tap " + Home + "group/BLOCKS", "screen");
                Assert.Contains("SceneLoadingView", screen);
                screen = s.Do("wait 2", "screen");
                Assert.DoesNotContain("SceneLoadingView", screen);
                Assert.Contains("txtLevel \"Novice 1 - 1\"", screen);
                Assert.Contains("txtGold \"250\"", screen);
                Assert.Contains("txtHintCoint \"30\"", screen);
                Assert.Contains("btnSkip [button]", screen);
                Assert.Contains("GuideHand [sprite finger-click] <GuideHand>", screen);
                Assert.Contains("BlocksGuideCell(Clone)[0]", screen);

                // the guide takes the pieces in the order they are laid out: any other piece stays where it is
                string laidOut = screen;
                List<BlocksPieceData> pieces = Solution(1, 0).OrderBy(p => laidOut.IndexOf("Piece" + p.getPieceIndex() + " <")).ToList();
                s.Do(Place(screen, pieces[1]));
                Assert.Equal(At(screen, "Piece" + pieces[1].getPieceIndex()), At(s.Do("screen"), "Piece" + pieces[1].getPieceIndex()));
                foreach (BlocksPieceData piece in pieces) s.Do(Place(screen, piece));
                screen = s.Do("wait 2", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);
                Assert.Contains("txtExp \"+10 xp\"", screen);

                screen = s.Do("tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext", "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 2\"", screen);
                Assert.DoesNotContain("btnSkip", screen);
                Assert.DoesNotContain("[sprite finger", screen);

                // a piece dropped off the board, or over another piece, goes back
                pieces = Solution(1, 1);
                s.Do(Drag(screen, pieces[0], 10, 0));
                Assert.Equal(At(screen, "Piece" + pieces[0].getPieceIndex()), At(s.Do("screen"), "Piece" + pieces[0].getPieceIndex()));
                s.Do(Place(screen, pieces[0]));
                s.Do(Drag(screen, pieces[1], pieces[0].getCorrectRow(), pieces[0].getCorrectColumn()));
                string after = s.Do("screen");
                Assert.True(Placed(after, pieces[0]));
                Assert.False(Placed(after, pieces[1]));
                Assert.Equal(At(screen, "Piece" + pieces[1].getPieceIndex()), At(after, "Piece" + pieces[1].getPieceIndex()));

                foreach (BlocksPieceData piece in pieces.Skip(1)) s.Do(Place(screen, piece));
                screen = s.Do("wait 2", "screen");
                Assert.Contains("LevelSettleMentView", screen);
                screen = s.Do("tap HawkMain/CanvasRoot/LevelSettleMentView/btnHome", "wait 2", "screen");
                Assert.Contains("txtLevelProgress \"2/10\"", screen.Substring(screen.IndexOf("BLOCKS [button]")));
            }
            string again = HostProcess.Run(folder, "wait 6", "screen");
            Assert.Contains("txtLevelProgress \"2/10\"", again.Substring(again.IndexOf("BLOCKS [button]")));
        }
    }
}
