/*
 * Drives missions and battles. Before each boot, SaveBots writes bots and won battles into a new
 * save folder. The constructor seeds the server's state file with one account, user 1 with 0
 * coins, and starts the server on a free loopback port. Tests play command strings through the
 * battle screens and check the screen text, scene names, DataManager.User and the server's state
 * file. The device's bank starts at 200000, so a 300-coin win shows 200300.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Missions and battles from the menu's battle button, with bots written into the save first (through UserData), and
/// the game server stand-in on a free loopback port holding one account (user 1).
/// </summary>
public class BattleTests : IDisposable
{
    /// <summary>
    /// FirstBattle opens Mission1's first battle with the first bot. SecondBattleWithTwoBots opens
    /// the battle that needs two bots and fills both slots.
    /// </summary>
    private const string FirstBattle = "tap BattleButton;tap Mission1;tap Next;tap Fight;tap Selected;tap Fight";
    private const string SecondBattleWithTwoBots = "tap BattleButton;tap Mission1;tap Next;tap Fight#2;tap Selected#1;tap Selected#2;tap Fight";

    /// <summary>
    /// Part kinds and the sockets each one fills. Four kinds take two sockets and two take one, so
    /// a complete bot has 4 × 2 + 2 = 10 parts, the count the loss test checks.
    /// </summary>
    private static readonly Dictionary<string, string[]> Sockets = new Dictionary<string, string[]>
    {
        { "head", new[] { "head" } },
        { "chest", new[] { "chest" } },
        { "arm", new[] { "upperarm_L1", "upperarm_R1" } },
        { "forearm", new[] { "forearm_L1", "forearm_R1" } },
        { "leg", new[] { "upperleg_L1", "upperleg_R1" } },
        { "shin", new[] { "lowerleg_L1", "lowerleg_R1" } },
    };

    private readonly GameServer _server;
    private readonly string _state = Path.Combine(Path.GetTempPath(), "cb-tests-server-" + Guid.NewGuid().ToString("N") + ".json");

    public BattleTests()
    {
        TestGame.NewDataPath();
        int port = TestGame.FreePort();
        TestGame.UseServerPort(port);
        // User 1 starts with 0 coins on the server. After a win, a test finds the device's balance
        // of 200300 there, so the server's figure comes from the win report.
        File.WriteAllText(_state, "{\"next_user_id\":2,\"next_bot_id\":1,\"next_image_id\":1,\"used_codes\":{},\"images\":{},\"hall\":[],"
            + "\"accounts\":{\"1\":{\"user_id\":1,\"username\":\"Rex\",\"password\":\"secret1\",\"coins\":0}}}");
        _server = StartServer(port, _state);
    }

    public void Dispose()
    {
        _server.Stop();
    }

    /// <summary>
    /// Saves one bot per letter of kits ('a' weak, 'b' strong: the kit's head, chest, arms and legs) and one win of
    /// each named battle.
    /// </summary>
    private static void SaveBots(string kits, params string[] wonBattles)
    {
        // StartDataManager loads the save of the current data folder, which SaveBots then edits
        // and writes back.
        TestGame.StartDataManager();
        foreach (char kit in kits)
        {
            BotData bot = new BotData();
            // Names count up from the bots already saved, so kits "ab" give Bot A1 and Bot B2.
            bot.SetName("Bot " + char.ToUpper(kit) + (DataManager.User.GetBotCount() + 1));
            foreach (KeyValuePair<string, string[]> part in Sockets)
            {
                foreach (string socket in part.Value)
                {
                    // Part ids join the kit letter and the kind, so kit b puts b_arm into both arm
                    // sockets.
                    bot.AddPart(new PartData(DataManager.Instance.GetPartById(kit + "_" + part.Key), socket));
                }
            }
            // Each bot is stored through UpdateBotData with null as its first argument. The assert
            // stops the test at once if storing fails.
            Assert.True(DataManager.User.UpdateBotData(null, bot));
        }
        for (int m = 0; m < DataManager.Instance.GetMissionDataCount(); m++)
        {
            MissionData mission = DataManager.Instance.GetMissionData(m);
            for (int b = 0; b < mission.GetBattleCount(); b++)
            {
                // Only battles whose id is listed get one win. All others keep the counts that
                // were loaded.
                if (Array.IndexOf(wonBattles, mission.GetBattle(b).Id) >= 0)
                {
                    mission.GetBattle(b).Wins = 1;
                }
            }
        }
        // Written to disk so the next BootToMenu reads these bots and wins.
        DataManager.Instance.SaveUserData();
    }

    /// <summary>Starts the game on the save and runs the commands; returns the last screen.</summary>
    private static string BootAndPlay(string commands)
    {
        TestGame.BootToMenu();
        return Play(commands);
    }


    private static int Count(string screen, string text)
    {
        // Split gives one more piece than there are matches. For example, "MISSING PART" twice in
        // a screen yields three pieces, so the count is 2.
        return screen.Split(text).Length - 1;
    }

    [Fact]
    public void MissionLocationsUnlockByWinsAndShowTheirProgress()
    {
        // Both battles of Mission1 are won, so Mission1 shows cleared and Mission2 opens.
        // Mission2's progress has two dots, the first current and the second still locked.
        SaveBots("b", "m1_b1", "m1_b2");

        string screen = BootAndPlay("tap BattleButton");
        Assert.Contains("ChooseMission/Message: \"SELECT A MISSION\"", screen);
        Assert.Contains("Map/Mission1/Cleared: \"CLEARED\"", screen);
        Assert.Contains("Map/Mission2/Unlocked: \"OPEN\"", screen);

        screen = Play("tap Mission2");
        Assert.Contains("Map/Mission2/Picked", screen);
        Assert.Contains("MissionProgress/Title: \"Canyon Run\"", screen);
        Assert.Contains("MissionProgress/Description: \"Stronger squads wait in the canyon.\"", screen);
        Assert.Contains("Dots/Dot1/Current", screen);
        Assert.Contains("Dots/Dot2/Locked", screen);
        Assert.DoesNotContain("Dot3", screen);
    }

    [Fact]
    public void ABattleTakesExactlyItsBotsNeededAndBuildMoreOpensTheBuildScene()
    {
        // With only m1_b1 won, the second battle is open. It needs two bots, so there are two
        // empty slots, and Fight is absent while one slot is still empty.
        SaveBots("b", "m1_b1");

        string screen = BootAndPlay("tap BattleButton;tap Mission1;tap Next;tap Fight#2");
        Assert.Contains("BattleBotGallery/BotsNeeded: \"2\"", screen);
        Assert.Contains("Slots/Slot2: [ ]", screen);
        Assert.DoesNotContain("Slot3", screen);

        screen = Play("tap Selected");
        Assert.Contains("Slots/Slot1: [x]", screen);
        Assert.DoesNotContain("BattleBotGallery/Fight", screen);

        Play("tap BuildMore");
        Assert.Equal("Build_Page", Application.loadedLevelName);
    }

    [Fact]
    public void ASeededWinPaysTheBattleRewardAndReportsItToTheServer()
    {
        SaveBots("b");
        // User 1 is the seeded account, so the win report reaches an account the server knows.
        DataManager.User.UserID = 1;
        DataManager.Instance.SaveUserData();

        TestGame.BootToMenu();
        // Seed 7 fixes the random rolls, so this fight always ends in victory. A 300-coin reward
        // on the 200000 bank gives 200300.
        UnityEngine.Random.seed = 7;
        string screen = Play(FirstBattle);
        Assert.Equal("Battle_Page_2", Application.loadedLevelName);
        Assert.Contains("Win: \"VICTORY\"", screen);
        Assert.Contains("BattleEnd/Reward: \"You earned 300 coins!\"", screen);
        Assert.Contains("BattleEnd/Bank: \"200300\"", screen);

        // The server file now holds the reported balance and one win of m1_b1. MiniJSON decodes
        // numbers as double, hence 1.0.
        Hashtable account = (Hashtable)((Hashtable)((Hashtable)MiniJSON.JsonDecode(File.ReadAllText(_state)))["accounts"])["1"];
        Assert.Equal(200300, Convert.ToInt32(account["coins"]));
        Assert.Equal(1.0, ((Hashtable)((Hashtable)account["user"])["missions"])["m1_b1"]);

        // After the win, tapping Mission1 shows battle select rather than the bot gallery.
        screen = Play("tap Battle;tap Mission1");
        Assert.Contains("BattleSelect/Title", screen);
        Assert.DoesNotContain("BattleBotGallery", screen);
        // Reloading from disk shows that the coins and the bot's win were saved, not only kept in
        // memory.
        TestGame.StartDataManager();
        Assert.Equal(200300, DataManager.User.GetAvailableCoins());
        Assert.Equal(1, DataManager.User.GetBot(0).Wins);
    }

    [Fact]
    public void AnOfflineWinCountsItsRewardOnce()
    {
        SaveBots("b");
        // Offline, the win is counted on the device alone. The 300 reward appears once in both the
        // screen and the user's coins, and the mission's battle data marks the battle completed.
        Environment.SetEnvironmentVariable("CB_OFFLINE", "1");

        string screen = BootAndPlay(FirstBattle);
        Assert.Contains("Win: \"VICTORY\"", screen);
        Assert.Contains("BattleEnd/Bank: \"200300\"", screen);
        Assert.Equal(200300, DataManager.User.GetAvailableCoins());
        Assert.Contains("\"completed\":true", DataManager.Instance.GetCurrentMission().battleData.EncodeAsJson());
    }

    [Fact]
    public void TheWinThatCompletesAMissionPaysTheMissionRewardOnce()
    {
        SaveBots("bb", "m1_b1");

        // This win completes Mission1, so the reward screen adds the mission's 500 to the battle's
        // 400: 200000 + 400 + 500 = 200900.
        string screen = BootAndPlay(SecondBattleWithTwoBots);
        Assert.Contains("BattleReward/Money: \"500\"", screen);
        Assert.Equal(200000 + 400 + 500, DataManager.User.GetAvailableCoins());

        screen = Play("tap Next");
        Assert.Contains("BattleEnd/Bank: \"200900\"", screen);
        Assert.Contains("BattleEnd/NoDamage", screen);
        screen = Play("tap Battle");
        Assert.Contains("ChooseMission/Message", screen);
        Assert.Contains("Map/Mission1/Cleared", screen);

        // Dropping the first command replays from the mission map that Battle opened. Mission1 is
        // already cleared, so the repeat win pays 400 and no mission reward.
        screen = Play(SecondBattleWithTwoBots.Substring("tap BattleButton;".Length));
        Assert.Contains("Win: \"VICTORY\"", screen);
        Assert.DoesNotContain("BattleReward", screen);
        Assert.Equal(200900 + 400, DataManager.User.GetAvailableCoins());
    }

    [Fact]
    public void ALossDestroysWornOutPartsAndFreePartsRefillTheirSockets()
    {
        // A weak kit-a bot with every part worn to 0.3 health fights Mission2, which is open
        // because both Mission1 battles are won. It loses without changing the bank.
        SaveBots("a", "m1_b1", "m1_b2");
        foreach (PartData part in DataManager.User.GetBot(0).GetParts())
        {
            part.Health = 0.3f;
        }
        DataManager.Instance.SaveUserData();

        string screen = BootAndPlay("tap BattleButton;tap Mission2;tap Next;tap Fight;tap Selected;tap Fight");
        Assert.Contains("Lose: \"DEFEAT\"", screen);
        Assert.Contains("BattleEnd/Bank: \"200000\"", screen);
        // Each part destroyed by the loss leaves a MISSING PART line. With 10 parts to start, the
        // bot keeps 10 minus that number.
        int missing = Count(screen, "MISSING PART");
        Assert.InRange(missing, 1, 6);
        Assert.Equal(10 - missing, DataManager.User.GetBot(0).GetParts().Length);
        Assert.Equal(1, DataManager.User.GetBot(0).Losses);

        // FreeParts fills each empty socket with a junk_ part, one per missing part, bringing the
        // bot back to 10.
        screen = Play("tap FreeParts");
        Assert.Equal(0, Count(screen, "MISSING PART"));
        PartData[] parts = DataManager.User.GetBot(0).GetParts();
        Assert.Equal(10, parts.Length);
        Assert.Equal(missing, Array.FindAll(parts, p => p.id.StartsWith("junk_")).Length);

        // Edit opens the build scene on the same bot. Reloading from disk then shows that the junk
        // parts were saved.
        Play("tap Edit");
        Assert.Equal("Build_Page", Application.loadedLevelName);
        Assert.Equal("Bot A1", DataManager.User.GetCurrentBot().Name);
        TestGame.StartDataManager();
        Assert.Equal(missing, Array.FindAll(DataManager.User.GetBot(0).GetParts(), p => p.id.StartsWith("junk_")).Length);
    }

    [Fact]
    public void BattleWinsSurviveARestart()
    {
        SaveBots("b");
        // Wins Mission1's first battle and goes home, so the next boot reads the win from the
        // save.
        BootAndPlay(FirstBattle + ";tap Home");

        string screen = BootAndPlay("tap BattleButton");
        // With one of Mission1's battles won, Mission1 is open but not cleared and Mission2 stays
        // locked. The progress dots show the first battle won and the second current.
        Assert.Contains("Map/Mission1/Unlocked", screen);
        Assert.Contains("Map/Mission2/Locked", screen);
        screen = Play("tap Mission1");
        Assert.Contains("Dots/Dot1/Won", screen);
        Assert.Contains("Dots/Dot2/Current", screen);
    }
}
