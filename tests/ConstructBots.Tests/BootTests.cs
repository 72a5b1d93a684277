/*
 * Boots the game in-process and checks what the player meets first: the title page, the main
 * menu's buttons, the saved player, the language fallback, offline mode, error pop-ups and the
 * late-arriving ad. Most tests call TestGame.BootToMenu, which returns the menu screen as text,
 * and then drive it with Player.Run or Player.Tap. Screen text lists each widget as a kind,
 * padding and a path, so asserts search for strings like "button   LoginButton". Two tests step
 * EngineLoop by hand to catch the menu before its startup work finishes.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with its own empty data
    /// folder and its own free server port.
    /// </summary>
    public BootTests()
    {
        TestGame.NewDataPath();
        TestGame.UseServerPort(TestGame.FreePort());
    }

    [Fact]
    public void BootReachesTheMainMenuWithItsButtons()
    {
        string screen = null;
        // Output captures what the game logs during the boot, while the lambda keeps the menu text
        // that BootToMenu returns.
        string output = TestGame.Output(() => screen = TestGame.BootToMenu());
        Assert.Contains("PlayFullScreenMovie: intro.mp4", output);
        foreach (string button in new[] { "BuildButton", "GalleryButton", "BattleButton", "ScanButton", "SettingsButton", "VideoButton", "LoginButton" })
        {
            Assert.Contains("button   " + button, screen);
        }
    }

    [Fact]
    public void TitlePagePrivacyButtonOpensThePolicyLink()
    {
        EngineLoop.Reset();
        Application.LoadLevel(0);
        // Frames are stepped one at a time until the title page is loaded, so the privacy tap
        // happens there rather than after the game moves on.
        while (Application.loadedLevelName != "TitlePage")
        {
            EngineLoop.Frame();
        }
        EngineLoop.RunFrames(3);
        // The tap is expected to return null; the opened link is then looked for in the captured
        // output.
        string output = TestGame.Output(() => Assert.Null(Player.Tap("PrivacyButton")));
        Assert.Contains("OpenURL: " + Localization.Localize("PrivacyPolicy.link"), output);
        // Left to idle, the title page moves on to the main menu by itself.
        EngineLoop.RunUntilIdle();
        Assert.Equal("MainMenu_Page", Application.loadedLevelName);
    }

    [Fact]
    public void NewPlayerIsWrittenAndTheNextStartLoadsItsCoins()
    {
        string dataPath = Environment.GetEnvironmentVariable("CB_DATA_PATH");
        TestGame.BootToMenu();
        Assert.True(File.Exists(Path.Combine(dataPath, "bots.json")));
        Assert.True(File.Exists(Path.Combine(dataPath, "offline.json")));
        Assert.Equal(DataManager.STARTING_COIN_VALUE, DataManager.User.GetAvailableCoins());
        DataManager.User.DeductCoins(500);
        DataManager.Instance.SaveUserData();

        // The second boot reads the files written by SaveUserData, so it shows the coins after the
        // deduction: STARTING_COIN_VALUE - 500.
        TestGame.BootToMenu();
        Assert.Equal(DataManager.STARTING_COIN_VALUE - 500, DataManager.User.GetAvailableCoins());
    }

    [Fact]
    public void UnknownLanguageFallsBackToEnglish()
    {
        Environment.SetEnvironmentVariable("CB_LOCALE", "xx_XX");
        string screen = TestGame.BootToMenu();
        Assert.Equal("strings_en_US", Localization.instance.currentLanguage);
        Assert.Contains(Localization.Localize("MainMenu.Battle"), screen);
        // Checks that the key resolves to real text, not to the key itself, which a missing string
        // table would give.
        Assert.NotEqual("MainMenu.Battle", Localization.Localize("MainMenu.Battle"));
    }

    [Fact]
    public void BattleWithNoBotsShowsTheCannotBattleConfirmationUntilDismissed()
    {
        TestGame.BootToMenu();
        string message = Localization.Localize("MainMenu.CannotBattle");
        Assert.Contains(message, Player.Run("tap BattleButton"));
        Assert.Equal("MainMenu_Page", Application.loadedLevelName);
        // Tapping Yes closes the confirmation, so its message is gone from the returned screen.
        Assert.DoesNotContain(message, Player.Run("tap Yes"));
    }

    [Fact]
    public void OfflineMenuShowsTheConnectionCheckAndALocalAdAndATapRechecks()
    {
        Environment.SetEnvironmentVariable("CB_OFFLINE", "1");
        string screen = TestGame.BootToMenu();
        Assert.Contains("button   CheckConnectionButton", screen);
        Assert.DoesNotContain("button   LoginButton", screen);
        Assert.Contains("button   Ad/Picture", Player.Run("tap AdSpaceButton"));
        // Tapping the ad's bar closes the picture again.
        Assert.DoesNotContain("Ad/Picture", Player.Run("tap Ad/Bar"));

        // With the variable cleared the connection check passes, so the menu swaps the check
        // button for the login button.
        Environment.SetEnvironmentVariable("CB_OFFLINE", null);
        screen = Player.Run("tap CheckConnectionButton");
        Assert.DoesNotContain("button   CheckConnectionButton", screen);
        Assert.Contains("button   LoginButton", screen);
    }

    [Fact]
    public void ErrorPopUpShowsTheLocalizedMessageAndItsButtonClosesIt()
    {
        TestGame.BootToMenu();
        ConstructBotsUI.ErrorHandler.DisplayError("Error.Need4Digits");
        string screen = Player.Run("show");
        Assert.Contains("\"Please enter 4 digits.\"", screen);
        Assert.DoesNotContain("Please enter 4 digits.", Player.Run("tap ErrorWindow/Button"));
    }

    [Fact]
    public void SavedUserWithATwoWordNameShowsInTheLoginLabel()
    {
        TestGame.BootToMenu();
        DataManager.User.UserName = "RedBot 0042";
        DataManager.Instance.SaveUserData();
        // The space in the name becomes a line break in the label; the screen text shows it as an
        // escaped \n.
        Assert.Contains("LoginLabel: \"RedBot\\n0042\"", TestGame.BootToMenu());
    }

    [Fact]
    public void AdSpaceTappedBeforeTheAdArrivesOpensNothingUntilItHas()
    {
        EngineLoop.Reset();
        Application.LoadLevel(0);
        while (Application.loadedLevelName != "MainMenu_Page")
        {
            EngineLoop.Frame();
        }
        // One frame after the menu loads, the ad has not yet arrived, so the tap is expected to
        // open nothing.
        EngineLoop.Frame();
        Assert.Null(Player.Tap("AdSpaceButton"));
        Assert.DoesNotContain("Ad/Bar", Player.Show());
        // Running until idle lets the ad arrive; the same tap then shows the picture.
        EngineLoop.RunUntilIdle();
        Assert.Contains("button   Ad/Picture", Player.Run("tap AdSpaceButton"));
    }

    [Fact]
    public void QuestionsFileEndingInANewLineStillLoadsTheQuestionsAndTheErrors()
    {
        // An extra trailing newline must not become an empty question or break the error table
        // read after it.
        File.AppendAllText(Path.Combine(EngineLoop.ResourcesPath, "en_US", "Questions.txt"), "\n");
        TestGame.BootToMenu();
        Assert.Equal(5, ConstructBotsUI.Questions.instance.GetQuestions().Count);
        Assert.Equal("You are offline. Connect to the internet and try again.", Errors.instance.GetErrorFromCode("-1"));
    }
}
