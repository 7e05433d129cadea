/*
 * Checks two startup rules inside a HostRun against the game's own singletons: the data a new
 * player starts with, and where a section's text is read from. GameData's private static _instance
 * is cleared by reflection so that the next Instance builds afresh, once as a new player and once
 * from what was saved. Encrypt writes section text as Blowfish in CBC mode under the scene table's
 * key and IV, with the input zero-padded to 8-byte blocks and the result in Base64. GameConfig is
 * given the same key and IV to read it. The section test points Resources.Root at the run's
 * folder, then restores it and deletes the cache file in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Hawk;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FrameworkRuleTests
    {
        [Fact]
        public void ANewPlayerStartsWithTheConfiguredCoinsAndTheGamesOfLevelZero()
        {
            using (new HostRun(null))
            {
                // With the singleton cleared, GameData.Instance builds a new object instead of
                // reusing one left by other code.
                typeof(GameData).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                ServerData settings = null;
                // The settings arrive through the callback; NotNull shows that it ran before
                // Initialize returned.
                MonoSingleton<ServerConfig>.Instance.Initialize(false, s => settings = s);
                Assert.NotNull(settings);

                GameData data = GameData.Instance;
                Assert.True(data.NewPlayer);
                data.Initialize(settings);
                Assert.Equal(settings.global.initialCoin, GameData.GetPlayerData().Coin);
                Assert.Equal(0, GameData.GetPlayerData().Level);
                Assert.True(GameData.GetGameUnLockData().IsUnlock("KAMI"));
                Assert.False(GameData.GetGameUnLockData().IsUnlock("NUMBERLINK"));

                // what was saved comes back as the same player
                typeof(GameData).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                Assert.False(GameData.Instance.NewPlayer);
                Assert.Equal(settings.global.initialCoin, GameData.GetPlayerData().Coin);
            }
        }

        static string Encrypt(string text)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            // Rounds up to whole 8-byte blocks: 21 bytes give (21 + 7) / 8 * 8 = 24, the last 3
            // zero.
            var padded = new byte[(plain.Length + 7) / 8 * 8];
            Array.Copy(plain, padded, plain.Length);
            var cipher = new CbcBlockCipher(new BlowfishEngine());
            // Key and IV are the ASCII bytes of the scene table's strings.
            cipher.Init(true, new ParametersWithIV(new KeyParameter(Encoding.ASCII.GetBytes(Host.SceneTable.SectionKey)), Encoding.ASCII.GetBytes(Host.SceneTable.SectionIv)));
            var output = new byte[padded.Length];
            // CBC chains each block to the one before, so the blocks are processed in order.
            for (int i = 0; i < padded.Length; i += 8) cipher.ProcessBlock(padded, i, output, i);
            return Convert.ToBase64String(output);
        }

        [Fact]
        public void ASectionComesFromTheCacheWhenThereIsOneElseFromTheBuiltInData()
        {
            using (var run = new HostRun(null))
            {
                Singleton<GlobalGameController>.Instance.Initialize(Resources.Load<GlobalGameConfig>("GlobalGameConfig"));
                // The file name in the Url matches the file written into Resources below.
                var section = new ResponseSection { Id = 1, Name = "Novice 1", Url = "http://www.puzzle-server.example/sections/rulecheck_1.txt", Count = 2 };
                var games = new ResponseGames { Version = 1 };
                games.games.Add(new ResponseGameInfo { GameType = "KAMI", Name = "Kami", Names = new Dictionary<string, string>(), Sections = { section } });

                string resources = Path.Combine(run.Folder, "Resources");
                Directory.CreateDirectory(resources);
                File.WriteAllText(Path.Combine(resources, "rulecheck_1.txt"), Encrypt("{\"list\":[\"built-in\"]}"));
                string oldRoot = Resources.Root;
                Resources.Root = resources;
                // The cache path is derived from the section's Url, so the cache write below is
                // found for this section.
                string cache = PathHelper.GetCacheFullNameFromUrl(section.Url);
                try
                {
                    // A new instance each time makes Initialize read the sections again.
                    Singleton<GameConfig>.Create();
                    Singleton<GameConfig>.Instance.Initialize(games, null, Host.SceneTable.SectionIv, Host.SceneTable.SectionKey);
                    Assert.Equal("{\"list\":[\"built-in\"]}", GameConfig.GetSectionStr(GameType.KAMI, 1));

                    // With a cached copy present, its text wins over the built-in file.
                    FileHelper.WriteAllText(cache, Encrypt("{\"list\":[\"downloaded\"]}"));
                    Singleton<GameConfig>.Create();
                    Singleton<GameConfig>.Instance.Initialize(games, null, Host.SceneTable.SectionIv, Host.SceneTable.SectionKey);
                    Assert.Equal("{\"list\":[\"downloaded\"]}", GameConfig.GetSectionStr(GameType.KAMI, 1));

                    // the newer of the built-in and the cached game configs names the games
                    var newer = new ResponseGames { Version = 2 };
                    newer.games.Add(new ResponseGameInfo { GameType = "FLOW", Name = "Connect", Names = new Dictionary<string, string>() });
                    Singleton<GameConfig>.Create();
                    // The second argument has Version 2 against 1, and its single game, FLOW, is
                    // the one listed.
                    Singleton<GameConfig>.Instance.Initialize(games, newer, Host.SceneTable.SectionIv, Host.SceneTable.SectionKey);
                    Assert.Equal("FLOW", Assert.Single(GameConfig.GetGames()).GameType);
                }
                finally
                {
                    Resources.Root = oldRoot;
                    File.Delete(cache);
                }
            }
        }
    }
}
