using Hawk;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules the level flow rests on: where a dropped piece lands, progress and experience, section locks,
    /// level-up rewards.</summary>
    public class LevelRuleTests
    {
        /// <summary>A new player with the built-in games and settings, as the start leaves them.</summary>
        internal static void NewPlayer()
        {
            typeof(GameData).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Singleton<GlobalGameController>.Instance.Initialize(Resources.Load<GlobalGameConfig>("GlobalGameConfig"));
            Singleton<GameConfig>.Create();
            Singleton<GameConfig>.Instance.Initialize(ProtobufHelper.DeserializeObject<ResponseGames>(Resources.Load<TextAsset>("pb_game").bytes), null, Host.SceneTable.SectionIv, Host.SceneTable.SectionKey);
            ServerData settings = null;
            MonoSingleton<ServerConfig>.Instance.Initialize(false, s => settings = s);
            GameData.Instance.Initialize(settings);
            LevelManager.gameType = GameType.BLOCKS;
            LevelManager.currentSection = 1;
        }

        static void Complete(int level)
        {
            LevelManager.currentLevel = level;
            LevelManager.levelComplete();
        }

        [Fact]
        public void APiecePartlyOffTheBoardSnapsToTheNearestCell()
        {
            using (new HostRun(null))
            {
                var panel = new GameObject("GameArea").GetComponent<RectTransform>();
                panel.sizeDelta = new Vector2(972, 972);
                panel.localPosition = new Vector3(-486, -200, 0);
                var utils = new GameObject("Blocks").AddComponent<BlocksAreaUtils>();
                utils.gameAreaPanel = panel.gameObject;
                Vector2 Cell(float cellsRight, float cellsUp) => utils.getPositionCellIndex(new Vector3(-486 + cellsRight * 108, -200 + cellsUp * 108, 0));

                Assert.Equal(new Vector2(2, 3), Cell(3.4f, 1.6f));
                Assert.Equal(new Vector2(0, 0), Cell(-0.4f, -0.4f));
                Assert.Equal(new Vector2(-1, -1), Cell(-0.6f, -1.2f));
                Assert.Equal(new Vector2(-2, -2), Cell(-1.6f, -2.4f));
            }
        }

        [Fact]
        public void OnlyALevelNotDoneBeforeCountsAndGivesExperience()
        {
            using (new HostRun(null))
            {
                NewPlayer();
                Complete(0);
                Assert.Equal(1, LevelManager.getProgress(1));
                Assert.Equal(10, GameData.GetPlayerData().Exp);
                Complete(0);
                Assert.Equal(1, LevelManager.getProgress(1));
                Assert.Equal(10, GameData.GetPlayerData().Exp);
                Assert.Equal(1, GameData.GetLastPlayLevel(GameType.BLOCKS));

                // a later level counts too, and after the last one of the section no level is the next one
                Complete(4);
                Assert.Equal(2, LevelManager.getProgress(1));
                Assert.Equal(20, GameData.GetPlayerData().Exp);
                Assert.Equal(-1, GameData.GetLastPlayLevel(GameType.BLOCKS));
            }
        }

        [Fact]
        public void ALockedSectionOpensOnceTheSectionsBeforeItAreDone()
        {
            using (new HostRun(null))
            {
                NewPlayer();
                MonoSingleton<GameLockData>.Instance.updateLockState();
                for (int level = 0; level < 4; level++) Complete(level);
                Assert.True(MonoSingleton<GameLockData>.Instance.IsLock(GameType.BLOCKS, 2, true));
                Complete(4);
                Assert.False(MonoSingleton<GameLockData>.Instance.IsLock(GameType.BLOCKS, 2, true));
                Assert.False(MonoSingleton<GameLockData>.Instance.IsLock(GameType.BLOCKS, 2));
            }
        }

        [Fact]
        public void EachLevelReachedPaysItsRewardAndUnlocksItsGames()
        {
            using (new HostRun(null))
            {
                NewPlayer();
                PlayerData player = GameData.GetPlayerData();
                int coins = player.Coin;
                player.AddExp(25, enXpChangeType.level_complete);
                Assert.Equal(0, player.Level);
                Assert.Equal(coins, player.Coin);
                // 30 xp to level 1, 40 more to level 2, 50 more to level 3: one gain may pass several levels
                player.AddExp(95, enXpChangeType.level_complete);
                Assert.Equal(3, player.Level);
                Assert.Equal(0, player.Exp);
                Assert.Equal(coins + 60, player.Coin);
                Assert.True(GameData.GetGameUnLockData().IsUnlock("NUMBERLINK"));
                Assert.True(GameData.GetGameUnLockData().IsUnlock("ONESTROKE"));
                Assert.False(GameData.GetGameUnLockData().IsUnlock("UNROLLBALL"));
            }
        }
    }
}
