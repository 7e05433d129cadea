/*
 * Drives the Blocks game end to end through a host session: each test sends text commands (wait,
 * tap, drag, screen, focus) and checks the screen text that comes back. The helpers work out the
 * expected board from the built-in section files. Solution decrypts a section with SectionText,
 * parses it and builds the pieces with their correct cells. Drag and Place turn a piece's correct
 * cell into a pointer drag, and At and Placed read piece positions back from the screen dump. Each
 * test starts from a fresh player folder, so progress, coins and unlocks come only from what the
 * test itself plays or writes into the game data.
 */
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
            // The section's JSON holds every level of the chapter; getLevels()[level] picks one by
            // zero-based index, and the generator gives each piece its index, size and correct row
            // and column.
            string json = SectionText("blocks_" + section + ".txt");
            return BlocksLevelGenerator.generatePieceData(JsonUtility.FromJson<BlocksChapterData>(json).getLevels()[level]);
        }

        /// <summary>A built-in section file, decrypted as the game reads it.</summary>
        public static string SectionText(string file)
        {
            // Section files sit in a Resources folder beside the test binaries, stored as Base64
            // text.
            string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", file));
            // Key and IV come from the host's scene table, so the tests decrypt with the same
            // Blowfish CBC settings as the game.
            var blowFish = new BlowFish(Encoding.ASCII.GetBytes(Host.SceneTable.SectionKey)) { IV = Encoding.ASCII.GetBytes(Host.SceneTable.SectionIv) };
            // Decryption leaves NUL padding at the end of the last block; stripping it lets the
            // JSON parse.
            return Encoding.UTF8.GetString(blowFish.Decrypt_CBC(Convert.FromBase64String(text))).Replace("\0", "");
        }

        static Vector2 At(string screen, string name)
        {
            // The name is escaped and followed by a space, so Piece1 cannot match Piece10.
            // Coordinates may be negative, and the first match wins.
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
            // A pressed piece is centred under the finger but kept inside the board's width. For a
            // 2-column piece (216 px) pressed at x 100, the range is 135 to 945, so its centre
            // becomes 135.
            float lifted = Mathf.Clamp(from.x, 27 + width / 2, 1053 - width / 2);
            // The finger has to end at the target centre plus the finger's offset from the lifted
            // centre. Continuing the example with column 3: 54 + 324 + 108 + (100 - 135) = 451.
            float x = 54 + column * 108 + width / 2 + from.x - lifted;
            // The piece sits 160 px from the finger, so the finger stops 160 short of the target
            // row's y. For row 2 that is 760 + 216 - 160 = 816.
            float y = 760 + row * 108 - 160;
            // Invariant culture keeps a decimal point in the coordinates whatever the machine's
            // locale.
            return string.Format(CultureInfo.InvariantCulture, "drag {0}Piece{1} {2},{3}", Pieces, piece.getPieceIndex(), x, y);
        }

        public static string Place(string screen, BlocksPieceData piece)
        {
            return Drag(screen, piece, piece.getCorrectRow(), piece.getCorrectColumn());
        }

        /// <summary>Places every piece of the level on the screen, in the order given.</summary>
        public static string Solve(HostSession s, int section, int level)
        {
            // All drags are worked out from this one screen, which assumes that placing a piece
            // leaves the others where they were laid out.
            string screen = s.Do("wait 1", "screen");
            // Pieces go in Solution's order, with no check between drags; the returned screen
            // after the wait is where a settlement would show.
            foreach (BlocksPieceData piece in Solution(section, level)) s.Do(Place(screen, piece));
            return s.Do("wait 2", "screen");
        }

        static bool Placed(string screen, BlocksPieceData piece)
        {
            Vector2 at = At(screen, "Piece" + piece.getPieceIndex());
            // A placed piece reports its centre column, so x adds half its width (columns × 54).
            // Its y is the row's line with no lift. The comparison is exact, so a piece one pixel
            // off counts as not placed.
            return at == new Vector2(54 + piece.getCorrectColumn() * 108 + piece.getColumnCount() * 54, 760 + piece.getCorrectRow() * 108);
        }

        [Fact]
        public void ANewPlayerIsGuidedThroughTheFirstLevelThenPlaysTheNext()
        {
            string folder = HostProcess.NewFolder();
            using (var s = new HostSession(folder))
            {
                // This screen is taken straight after the tap, while the loading view is still up;
                // the next screen, 2 seconds later, should no longer show it.
                string screen = s.Do("wait 6", "tap " + Home + "group/BLOCKS", "screen");
                Assert.Contains("SceneLoadingView", screen);
                screen = s.Do("wait 2", "screen");
                Assert.DoesNotContain("SceneLoadingView", screen);
                Assert.Contains("txtLevel \"Novice 1 - 1\"", screen);
                Assert.Contains("txtGold \"250\"", screen);
                Assert.Contains("btnSkip [button]", screen);
                Assert.Contains("GuideHand [sprite finger-click] <GuideHand>", screen);
                Assert.Contains("BlocksGuideCell(Clone)[0]", screen);

                // the guide takes the pieces in the order they are laid out: any other piece stays where it is
                string laidOut = screen;
                // Sorting by where each piece's name first appears in the screen text gives the
                // order the guide expects them in.
                List<BlocksPieceData> pieces = Solution(1, 0).OrderBy(p => laidOut.IndexOf("Piece" + p.getPieceIndex() + " <")).ToList();
                // The second piece is tried first. Its position must not change, because the guide
                // accepts only the next piece in order.
                s.Do(Place(screen, pieces[1]));
                Assert.Equal(At(screen, "Piece" + pieces[1].getPieceIndex()), At(s.Do("screen"), "Piece" + pieces[1].getPieceIndex()));
                foreach (BlocksPieceData piece in pieces) s.Do(Place(screen, piece));
                screen = s.Do("wait 2", "screen");
                Assert.Contains("LevelSettleMentView <LevelSettlementView>", screen);
                Assert.Contains("txtExp \"+10 xp\"", screen);

                screen = s.Do("tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext", "wait 2", "screen");
                Assert.Contains("txtLevel \"Novice 1 - 2\"", screen);
                Assert.Contains("txtHintCoint \"30\"", screen);
                Assert.DoesNotContain("btnSkip", screen);
                Assert.DoesNotContain("[sprite finger", screen);

                // a piece dropped off the board, or over another piece, goes back
                pieces = Solution(1, 1);
                // Row 10 lies past the 9 rows of the board, so this drop is off the board and the
                // piece should return to where it started.
                s.Do(Drag(screen, pieces[0], 10, 0));
                Assert.Equal(At(screen, "Piece" + pieces[0].getPieceIndex()), At(s.Do("screen"), "Piece" + pieces[0].getPieceIndex()));
                s.Do(Place(screen, pieces[0]));
                // The second piece is aimed at the first piece's cell, which is already filled.
                // The first must stay and the second must go back to its starting spot.
                s.Do(Drag(screen, pieces[1], pieces[0].getCorrectRow(), pieces[0].getCorrectColumn()));
                string after = s.Do("screen");
                Assert.True(Placed(after, pieces[0]));
                Assert.False(Placed(after, pieces[1]));
                Assert.Equal(At(screen, "Piece" + pieces[1].getPieceIndex()), At(after, "Piece" + pieces[1].getPieceIndex()));

                foreach (BlocksPieceData piece in pieces.Skip(1)) s.Do(Place(screen, piece));
                screen = s.Do("wait 2", "screen");
                Assert.Contains("LevelSettleMentView", screen);
                // leaving the app at the settlement and coming back completes the level no second time
                Assert.DoesNotContain("LevelComplete", s.Do("focus off", "focus on", "wait 1"));
                screen = s.Do("tap HawkMain/CanvasRoot/LevelSettleMentView/btnHome", "wait 2", "screen");
                Assert.Contains("txtLevelProgress \"2/10\"", screen.Substring(screen.IndexOf("BLOCKS [button]")));
            }
            // A new host process on the same folder checks that the 2/10 progress was saved, not
            // only held in memory.
            string again = HostProcess.Run(folder, "wait 6", "screen");
            Assert.Contains("txtLevelProgress \"2/10\"", again.Substring(again.IndexOf("BLOCKS [button]")));
        }

        /// <summary>A new player's run past the guide level, into the second level.</summary>
        internal static HostSession PastTheGuide(string folder)
        {
            var s = new HostSession(folder);
            string screen = s.Do("wait 6", "tap " + Home + "group/BLOCKS", "wait 2", "screen");
            // Same ordering as the guide test, because the guide rejects pieces out of order. The
            // screen used is the one taken after the level loaded.
            foreach (BlocksPieceData piece in Solution(1, 0).OrderBy(p => screen.IndexOf("Piece" + p.getPieceIndex() + " <"))) s.Do(Place(screen, piece));
            s.Do("wait 2", "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext", "wait 2");
            return s;
        }

        [Fact]
        public void HintPlacesAPieceForItsPriceResetKeepsItAndPauseLeadsOut()
        {
            const string Game = "HawkMain/CanvasRoot/GameView/";
            using (HostSession s = PastTheGuide(HostProcess.NewFolder()))
            {
                string screen = s.Do("screen");
                List<BlocksPieceData> pieces = Solution(1, 1);
                // The hint costs 30 coins (250 down to 220). Assert.Single then requires that
                // exactly one piece is in its correct place.
                string hinted = s.Do("tap " + Game + "buttons/btnHint", "wait 1", "screen");
                Assert.Contains("txtGold \"220\"", hinted);
                BlocksPieceData first = Assert.Single(pieces, p => Placed(hinted, p));

                BlocksPieceData second = pieces.First(p => p != first);
                s.Do(Place(screen, second));
                Assert.True(Placed(s.Do("screen"), second));
                // Reset must keep the hinted piece on the board and return only the piece placed
                // by hand.
                string reset = s.Do("tap " + Game + "buttons/btnReset", "wait 1", "screen");
                Assert.True(Placed(reset, first));
                Assert.False(Placed(reset, second));

                string pause = s.Do("tap " + Game + "buttons/btnPause", "wait 1", "screen");
                Assert.Contains("txtSound \"Sound On\"", pause);
                pause = s.Do("tap HawkMain/CanvasRoot/PauseView/soundToggle", "screen");
                Assert.Contains("txtSound \"Sound Off\"", pause);
                Assert.DoesNotContain("PauseView", s.Do("tap HawkMain/CanvasRoot/PauseView/btnResume", "wait 1", "screen"));

                string levels = s.Do("tap " + Game + "buttons/btnPause", "wait 1", "tap HawkMain/CanvasRoot/PauseView/btnLevelSelect", "wait 2", "screen");
                Assert.Contains("title \"Novice 1\"", levels);
                // The trailing newline makes sure level 2's button has no "disabled" mark, while
                // level 3 is still locked.
                Assert.Contains("2 [button]\n", levels);
                Assert.Contains("3 [button, disabled]", levels);
                Assert.Contains("txtLevel \"Novice 1 - 2\"", s.Do("tap HawkMain/CanvasRoot/LevelSelectView/group/2", "wait 2", "screen"));

                string sections = s.Do("tap " + Game + "buttons/btnPause", "wait 1", "tap HawkMain/CanvasRoot/PauseView/btnSectionSelect", "wait 2", "screen");
                Assert.Contains("progress \"1/5\"", sections);
                Assert.Contains("title \"Blocks\"", sections);
            }
        }

        [Fact]
        public void TheLastLevelOfASectionLeadsToTheNextAndExperienceRaisesThePlayerLevel()
        {
            const string Next = "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext";
            using (HostSession s = PastTheGuide(HostProcess.NewFolder()))
            {
                var settlements = new List<string>();
                // Level 0 was finished in PastTheGuide, so levels 1 to 4 complete section 1. The
                // Next after the last one should open Regular 1 - 1.
                for (int level = 1; level < 5; level++)
                {
                    settlements.Add(Solve(s, 1, level));
                    s.Do(Next, "wait 2");
                }
                string screen = s.Do("screen");
                Assert.Contains("txtLevel \"Regular 1 - 1\"", screen);
                // the third level done takes the player to level 1 (30 xp) with its reward; the others give experience only
                Assert.Contains("txtCoin \"+20\"", settlements[1]);
                Assert.Contains("txtCoin \"+0\"", settlements[2]);

                // Next is tapped only after the first level, so the settlement of level 2 - 2
                // stays open and its Home button can be tapped below.
                for (int level = 0; level < 2; level++)
                {
                    settlements.Add(Solve(s, 2, level));
                    if (level == 0) s.Do(Next, "wait 2");
                }
                // Index 5 is the second level of section 2: four levels of section 1 plus one of
                // section 2 came before it.
                Assert.Contains("txtExp \"+15 xp\"", settlements[5]);
                string home = s.Do("tap HawkMain/CanvasRoot/LevelSettleMentView/btnHome", "wait 3", "screen");
                Assert.Contains("txtLevel \"LV.2\"", home);
                Assert.Contains("UnLockNewGameView", home);
                Assert.Contains("txtGameName \"Number Link\"", home.Substring(home.IndexOf("UnLockNewGameView")));
            }
        }

        [Fact]
        public void ALockedSectionOpensWithCoinsOrForATrialAfterAVideo()
        {
            const string Sections = "HawkMain/CanvasRoot/SectionSelectView/group/";
            const string Unlock = "HawkMain/CanvasRoot/UnLockSectionView/";
            // Each pass uses its own new player folder, so the paid unlock cannot affect the trial
            // pass.
            foreach (bool pay in new[] { true, false })
                using (HostSession s = PastTheGuide(HostProcess.NewFolder()))
                {
                    string screen = s.Do("tap HawkMain/CanvasRoot/GameView/btnHome", "wait 2", "tap " + Home + "group/BLOCKS", "wait 2", "screen");
                    // The text after "Regular 1" must show its lock line, meaning section 2 starts
                    // locked.
                    Assert.Contains("lock\n", screen.Substring(screen.IndexOf("name \"Regular 1\"")));
                    screen = s.Do("tap " + Sections + "2", "wait 1", "screen");
                    Assert.Contains("txtUnlockCoin \"100\"", screen);
                    Assert.Contains("txtGameName \"Regular 1\"", screen);
                    if (pay)
                    {
                        // Paying closes the unlock dialog. The coin balance is then read on Home
                        // and the lock checked in the section list.
                        screen = s.Do("tap " + Unlock + "unlockObject", "wait 2", "screen");
                        Assert.DoesNotContain("UnLockSectionView", screen);
                        Assert.Contains("txtCoin \"150\"", s.Do("tap HawkMain/CanvasRoot/SectionSelectView/btnBack", "wait 2", "screen"));
                        // This checks the section list captured right after the purchase, before
                        // Back was tapped.
                        Assert.DoesNotContain("lock\n", screen.Substring(screen.IndexOf("name \"Regular 1\"")));
                        Assert.Contains("txtLevel \"Regular 1 - 1\"", s.Do("tap " + Home + "group/BLOCKS", "wait 2", "tap " + Sections + "2", "wait 2", "screen"));
                    }
                    else
                    {
                        screen = s.Do("tap " + Unlock + "btnVideo", "wait 2", "screen");
                        Assert.Contains("[ads] rewarded video TrySection watched to the end", screen);
                        Assert.Contains("title \"Regular 1\"", screen);
                        // a trial plays the first levels; from the fourth on the section has to be unlocked
                        Assert.Contains("3 [button, disabled]\n          Text \"3\"\n        4 [button]\n          Text \"4\"\n          lock", screen);
                        Assert.Contains("txtUnlockCoin \"100\"", s.Do("tap HawkMain/CanvasRoot/LevelSelectView/group/4", "wait 1", "screen"));
                    }
                }
        }

        [Fact]
        public void ALockedGameOpensWithCoinsOrForATrialAfterAVideo()
        {
            const string Unlock = "HawkMain/CanvasRoot/UnLockGameView/";
            const string Next = "tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext";
            // Cuts the Home text from the ONESTROKE button up to the UNROLLBALL button, so LOCKED,
            // Trial and progress checks apply to that game alone. This relies on that order in the
            // dump.
            string OneStroke(string screen) => screen.Substring(screen.IndexOf("ONESTROKE [button]"), screen.IndexOf("UNROLLBALL [button]") - screen.IndexOf("ONESTROKE [button]"));
            string folder = HostProcess.NewPlayer();
            using (var s = new HostSession(folder))
            {
                string screen = s.Do("wait 6", "tap " + Home + "group/ONESTROKE", "wait 1", "screen");
                Assert.Contains("txtUnlockLevel \"You need to reach level 3\"", screen);
                Assert.Contains("txtUnlockCoin \"300\"", screen);
                // 250 coins are too few: the game stays locked
                screen = s.Do("tap " + Unlock + "unlockObject", "wait 2", "screen");
                Assert.Contains("UnLockGameView", screen);
                Assert.Contains("txtCoin \"250\"", screen);
                screen = s.Do("tap " + Unlock + "btnClose", "wait 1", "screen");
                Assert.DoesNotContain("UnLockGameView", screen);
                Assert.Contains("LOCKED", OneStroke(screen));

                // the trial: the first three levels, then the dialog in the game says so; its close leads home
                screen = s.Do("tap " + Home + "group/ONESTROKE", "wait 1", "tap " + Unlock + "btnVideo", "wait 3", "screen");
                Assert.Contains("[ads] rewarded video TryGame watched to the end", screen);
                // Levels are played with the One Stroke test helpers. Before the third level a
                // guide dialog appears and is closed first, so the drawing can reach the board.
                for (int level = 0; level < 3; level++)
                {
                    Assert.Contains("txtLevel \"Novice 1 - " + (level + 1) + "\"", screen);
                    if (level == 2) s.Do("tap HawkMain/CanvasRoot/OnestrokeUserGuideView/btnClose", "wait 1");
                    s.Do(OneStrokeTests.Play(screen, OneStrokeTests.Level(1, level)), "wait 2");
                    screen = s.Do(Next, "wait 3", "screen");
                }
                // After the third free level the game shows its unlock dialog again, this time
                // with no enter button.
                Assert.Contains("txtUnlockLevel \"You can play 3 levels for free\"", screen);
                Assert.DoesNotContain("btnEnter", screen.Substring(screen.IndexOf("UnLockGameView")));
                screen = s.Do("tap " + Unlock + "btnClose", "wait 3", "screen");
                Assert.Contains("HomeView", screen);
                Assert.Contains("txtLevelProgress \"3/10\"", OneStroke(screen));
                Assert.Contains("Text \"Trial\"", OneStroke(screen));
                // a game tried once opens its sections from the dialog's enter
                screen = s.Do("tap " + Home + "group/ONESTROKE", "wait 1", "tap " + Unlock + "btnEnter", "wait 2", "screen");
                Assert.Contains("SectionSelectView", screen);
            }

            // With 320 coins written into the saved data, the 300-coin purchase can go through in
            // a new session.
            HostProcess.EditGameData(folder, data => data["player"]["coin"] = 320);
            using (var s = new HostSession(folder))
            {
                string screen = s.Do("wait 6", "tap " + Home + "group/ONESTROKE", "wait 1", "tap " + Unlock + "unlockObject", "wait 2", "screen");
                Assert.Contains("[analytics] unlock_game from=ONESTROKE method=buy", screen);
                // 320 - 300 leaves 20 coins. After the purchase a tap on the game opens its
                // sections with no unlock dialog.
                Assert.Contains("txtCoin \"20\"", screen);
                Assert.DoesNotContain("LOCKED", OneStroke(screen));
                screen = s.Do("tap " + Home + "group/ONESTROKE", "wait 2", "screen");
                Assert.DoesNotContain("UnLockGameView", screen);
                Assert.Contains("SectionSelectView", screen);
            }
        }

        [Fact]
        public void NextAfterTheGamesLastLevelLeadsHome()
        {
            string folder = HostProcess.NewPlayer();
            // The saved progress marks levels 0 to 4 of section 1 and 0 to 3 of section 2 as done.
            // Level 5 of Regular 1 is then the only one left in the listing.
            HostProcess.EditGameData(folder, data => data["level"]["progress"] = Newtonsoft.Json.Linq.JArray.Parse(
                "[{'type':6,'sections':[{'id':1,'levels':[0,1,2,3,4]},{'id':2,'levels':[0,1,2,3]}]}]"));
            using (var s = new HostSession(folder))
            {
                string screen = s.Do("wait 6", "tap " + Home + "group/BLOCKS", "wait 2", "tap HawkMain/CanvasRoot/SectionSelectView/group/2", "wait 2",
                    "tap HawkMain/CanvasRoot/LevelSelectView/group/5", "wait 2", "screen");
                Assert.Contains("txtLevel \"Regular 1 - 5\"", screen);
                // Finishing this level brings the progress to 10 of 10, so Next should go Home
                // instead of to another level.
                Solve(s, 2, 4);
                screen = s.Do("tap HawkMain/CanvasRoot/LevelSettleMentView/btnNext", "wait 3", "screen");
                Assert.Contains("HomeView", screen);
                Assert.Contains("txtLevelProgress \"10/10\"", screen.Substring(screen.IndexOf("BLOCKS [button]")));
            }
        }
    }
}
