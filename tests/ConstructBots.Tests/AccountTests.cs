/*
 * Drives the account flows end to end. Each test instance gets a new save folder and a free
 * loopback port, which is shared by the game and by a server from StartServer. That server keeps
 * its state in a unique temp file, and Dispose stops it. Tests drive the game with Play command
 * strings made of tap, type and drag steps. They check the returned screen text, DataManager.User,
 * and files under CB_DATA_PATH or the server's state file. Register and NewDevice chain, so an
 * account made in one save folder can be reached from a fresh one.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The account jobs from the main menu, through MasterUIPanelController and ServerHandler, against the game server
/// stand-in on a free loopback port.
/// </summary>
public class AccountTests : IDisposable
{
    /// <summary>
    /// Command string that opens the name picker, sets its two lists and confirms. Tests use it
    /// wherever the registered name's words must be chosen, then type the digits 7525 as a separate
    /// step.
    /// </summary>
    private const string PickSteelRocket = "tap NameButton;drag Left 0 1390;drag Right 0 790;tap Done";
    private readonly GameServer _server;
    /// <summary>
    /// A GUID in the name gives each test instance its own server state file, so accounts made by
    /// one test are never seen by another. Tests also read this file directly to see what reached
    /// the server.
    /// </summary>
    private readonly string _state = Path.Combine(Path.GetTempPath(), "cb-tests-server-" + Guid.NewGuid().ToString("N") + ".json");

    public AccountTests()
    {
        TestGame.NewDataPath();
        // One port goes both to the game and to the server, so they meet on loopback without
        // relying on a fixed port that might already be taken.
        int port = TestGame.FreePort();
        TestGame.UseServerPort(port);
        _server = StartServer(port, _state);
    }

    public void Dispose()
    {
        _server.Stop();
    }


    /// <summary>Signs up with the suggested name and digits on a new device; returns the confirmation screen.</summary>
    private static string Register()
    {
        // BootToMenu starts from the current save folder, so on a new folder the sign-up runs as a
        // first registration from this device.
        TestGame.BootToMenu();
        return Play(SignUp);
    }

    /// <summary>Boots a second device (a new save folder) to the main menu.</summary>
    private static void NewDevice()
    {
        // The server keeps the account, but the new save folder has no local user, so the steps
        // that follow must get the account from the server.
        TestGame.NewDataPath();
        TestGame.BootToMenu();
    }

    [Fact]
    public void RegisterShowsTheAccountAndSavesItOnTheDevice()
    {
        string screen = Register();
        Assert.Contains("UsernameLabel: \"Steel Rocket 7525\"", screen);
        Assert.Contains("PasswordLabel: \"secret1\"", screen);
        // Saving the confirmation image and then starting leaves the confirmation screen and shows
        // the logged-in menu. The one file in Gallery is that saved image.
        screen = Play("tap SaveImage;tap Start");
        Assert.DoesNotContain("RegisterConfirmation", screen);
        Assert.Contains("button   LogoutButton", screen);
        Assert.Single(Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("CB_DATA_PATH"), "Gallery")));

        // Booting again on the same save folder proves the account was written to disk, not only
        // held in memory.
        TestGame.BootToMenu();
        Assert.Equal("Steel Rocket 7525", DataManager.User.UserName);
        Assert.True(DataManager.User.IsRegistered);
    }

    [Fact]
    public void RegisterFormsRejectMismatchedPasswordsAndAMissingAgreement()
    {
        TestGame.BootToMenu();
        // Password2 differs from Password, so Next stops on the mismatch error.
        string screen = Play("tap LoginButton;tap Register;tap NameButton;tap Done;type Age 12;type Password secret1;type Password2 secret2;tap NextButton");
        Assert.Contains(Localization.Localize("Error.PasswordMismatch"), screen);
        // This pass fixes the password and answers the question but never ticks the agreement.
        // Next therefore fails again, and the logged-out menu's login button stays listed.
        screen = Play("tap ErrorWindow/Button;type Password2 secret1;tap NextButton;tap QuestionButton;drag Questions 0 190;tap Done;type Answer Rex;tap NextButton");
        Assert.Contains(Localization.Localize("Error.UserAgreementNotChecked"), screen);
        Assert.Contains("button   LoginButton", screen);
    }

    [Fact]
    public void TakenNameOffersFreeNamesAndSubmitTakesTheChosenOne()
    {
        // The first device takes 7525 for the name. The second device asks for the same name, so
        // the server calls it taken and offers names with other digits, one of them 9747.
        Register();
        TestGame.NewDataPath();
        TestGame.BootToMenu();
        string screen = Play("tap LoginButton;tap Register;tap NameButton;tap Done;type Age 12;type Password secret1;type Password2 secret1;tap NextButton");
        Assert.Contains("Option2/Label: \"Steel Rocket 9747\"", screen);
        Assert.Contains("RegisterForm", Play("tap TryAgain"));
        // Submitting the chosen option carries its digits 9747 into the next form, RegisterForm2.
        screen = Play("tap NextButton;tap Option2;tap Submit");
        Assert.Contains("Digits: \"9747\"", screen);
        Assert.Contains("RegisterForm2", screen);
    }

    [Fact]
    public void LoginOnANewDeviceShowsTheUserAndAWrongPasswordShowsTheServerError()
    {
        Register();
        NewDevice();
        // The wrong password reaches the server, and its error code 100 and message are shown as
        // they come back.
        string screen = Play("tap LoginButton;" + PickSteelRocket + ";type Digits 7525;type Password wrong1;tap Login");
        Assert.Contains("Error 100: Wrong password.", screen);
        screen = Play("tap ErrorWindow/Button;type Password secret1;tap Login");
        // The menu label breaks the name after its first word, which appears here as an escaped
        // newline.
        Assert.Contains("LoginLabel: \"Steel\\nRocket 7525\"", screen);
        Assert.Contains("button   LogoutButton", screen);
        Assert.Equal("Steel Rocket 7525", DataManager.User.UserName);
    }

    [Fact]
    public void LoginFormRejectsAMissingNameAndDigitsThatAreNotFour()
    {
        TestGame.BootToMenu();
        Assert.Contains(Localization.Localize("Error.InvalidUsername"), Play("tap LoginButton;tap Login"));
        // 65a5 has four characters but only three digits, so it still fails the four-digit check.
        string screen = Play("tap ErrorWindow/Button;" + PickSteelRocket + ";type Digits 65a5;type Password secret1;tap Login");
        Assert.Contains(Localization.Localize("Error.Need4Digits"), screen);
    }

    [Fact]
    public void ForgotPasswordAsksTheQuestionAndShowsThePassword()
    {
        Register();
        NewDevice();
        // The name and digits pick the account, and Next asks the server for its security question
        // screen.
        string screen = Play("tap LoginButton;tap Forgot;" + PickSteelRocket + ";type Digits 7525;tap NextButton");
        Assert.Contains("ForgotPasswordSecurity", screen);
        // Back returns to the name form, whose Next asks the server again.
        Assert.DoesNotContain(Localization.Localize("Error.InvalidSecurityAnswer"), Play("tap BackButton;tap NextButton"));
        // A wrong answer shows the server's message. After the error is closed, the right answer
        // reveals the password secret1, and SignIn leads on to the login form.
        screen = Play("type Answer Blue;tap NextButton");
        Assert.Contains("That answer is not right.", screen);
        screen = Play("tap ErrorWindow/Button;type Answer rex;tap NextButton");
        Assert.Contains("\"secret1\"", screen);
        Assert.Contains("LoginForm", Play("tap SignIn"));
    }

    [Fact]
    public void LogoutAsksFirstThenClearsTheLocalUser()
    {
        Register();
        Play("tap Start");
        // Answering No to the logout question keeps the user signed in, so the logout button is
        // still there. Yes signs out, and the saved bots.json then holds an empty username.
        Assert.Contains("button   LogoutButton", Play("tap LogoutButton;tap No"));
        string screen = Play("tap LogoutButton;tap Yes");
        Assert.Contains("button   LoginButton", screen);
        Assert.False(DataManager.User.IsRegistered);
        Assert.Contains("\"username\":\"\"", File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("CB_DATA_PATH"), "bots.json")));
    }

    [Fact]
    public void SponsorBannerComesFromTheServerAndItsPictureOpensTheLink()
    {
        TestGame.BootToMenu();
        // The banner picture already has a texture after boot. Output captures console text, so
        // the link that is opened can be checked against the server's ads/link address.
        Assert.NotNull(GameObject.Find("AdSpaceButton/Picture").GetComponent<UITexture>().mainTexture);
        string output = TestGame.Output(() => Play("tap AdSpaceButton;tap Ad/Picture"));
        Assert.Contains("OpenURL: " + _server.BaseUrl + "ads/link", output);
    }

    [Fact]
    public void OfflineLoginEndsInTheOfflineError()
    {
        // With CB_OFFLINE set, the login ends in error -1, whose text comes from Errors.
        Environment.SetEnvironmentVariable("CB_OFFLINE", "1");
        TestGame.BootToMenu();
        string screen = Play("tap ScanButton;" + PickSteelRocket + ";type Digits 7525;type Password secret1;tap Login");
        Assert.Contains("Error -1: " + Errors.instance.GetErrorFromCode("-1"), screen);
    }

    [Fact]
    public void ChangesMadeOfflineUploadWhenTheMenuIsBackOnline()
    {
        Register();
        Play("tap Start");
        Environment.SetEnvironmentVariable("CB_OFFLINE", "1");
        TestGame.BootToMenu();
        // What the build scene does with a bought bot: the offline reply predicts the balance.
        BotData bot = new BotData();
        bot.SetName("Swift Falcon");
        Hashtable reply = null;
        // The handler records the reply. RunUntilIdle must run before the asserts so that the
        // purchase's reply has arrived.
        ServerHandler.instance.onSuccess += response => reply = response;
        ServerHandler.instance.PurchaseBot(DataManager.User.UserID, 500, bot);
        EngineLoop.RunUntilIdle();
        // Offline, the reply predicts the coins as the starting value less the 500 price, and it
        // flags offline data to upload later.
        Assert.Equal(DataManager.STARTING_COIN_VALUE - 500, reply["coins"]);
        Assert.True(DataManager.Instance.offlineDataExists);
        // These two calls apply the reply to the local user. The server file does not yet hold the
        // new balance, 199500.
        DataManager.User.SetCoins((int)reply["coins"]);
        DataManager.User.UpdateBotData(null, bot);
        Assert.DoesNotContain("199500", File.ReadAllText(_state));

        // Back online, booting to the menu uploads the offline changes. The flag clears, the
        // server file gains the balance and the bot, and offline.json records the flag as false.
        Environment.SetEnvironmentVariable("CB_OFFLINE", null);
        TestGame.BootToMenu();
        Assert.False(DataManager.Instance.offlineDataExists);
        Assert.Contains("199500", File.ReadAllText(_state));
        Assert.Contains("Swift Falcon", File.ReadAllText(_state));
        Assert.Contains("\"offlineDataExists\":\"false\"", File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("CB_DATA_PATH"), "offline.json")));
    }
}
