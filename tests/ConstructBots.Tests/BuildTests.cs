/*
 * Drives a whole bot build in Build_Page by scripted taps and drags, against a local game server
 * on a free loopback port. Play runs a semicolon-separated script of player commands and returns
 * the screen after the last one. FillRequiredSockets and NameAndBuy are the shared steps: fill the
 * ten required sockets and confirm, then pick a side, a name, and buy the cart. Guest purchases
 * are checked in the saved bots.json; registered purchases also in the server's state file. The
 * server is restarted or stopped inside some tests to make a request fail.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Building a bot in Build_Page through BuildBotSceneScript and its panels, as the player taps it, with the game server
/// stand-in on a free loopback port for the registered user.
/// </summary>
public class BuildTests : IDisposable
{
    /// <summary>
    /// The ten sockets a bot needs before Next is offered; each has a hotspot named socket +
    /// "Spot".
    /// </summary>
    private static readonly string[] RequiredSockets =
    {
        "Head", "Chest", "UpperArm_L1", "UpperArm_R1", "Forearm_L1", "Forearm_R1", "UpperLeg_L1", "UpperLeg_R1", "LowerLeg_L1", "LowerLeg_R1",
    };

    private readonly int _port = TestGame.FreePort();
    /// <summary>
    /// A GUID in the name gives every test instance its own server state file.
    /// </summary>
    private readonly string _state = Path.Combine(Path.GetTempPath(), "cb-tests-server-" + Guid.NewGuid().ToString("N") + ".json");
    /// <summary>
    /// Not readonly because two tests stop the server and start a new one on the same port.
    /// </summary>
    private GameServer _server;

    public BuildTests()
    {
        TestGame.NewDataPath();
        TestGame.UseServerPort(_port);
        _server = StartServer(_port, _state);
    }

    /// <summary>
    /// Stops whichever server is current at the end of each test, including one restarted inside
    /// it.
    /// </summary>
    public void Dispose()
    {
        _server.Stop();
    }


    private static string DataFile(string name)
    {
        return File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("CB_DATA_PATH"), name));
    }

    /// <summary>From the menu: a new bot, its head bought (Kit B, the first row), the other required sockets with their last row.</summary>
    private static string FillRequiredSockets(string head = "tap BuildButton;tap HeadSpot;tap PartInfoView/Buy#1;tap BuildPartPanel/Close")
    {
        Play(head);
        foreach (string socket in RequiredSockets)
        {
            if (socket != "Head")
            {
                Play("tap " + socket + "Spot;tap Buy;tap BuildPartPanel/Close");
            }
        }
        return Play("tap Confirmation/Yes");
    }

    private static string NameAndBuy()
    {
        // Next, Autobot, Next, two drags and Done make the side and name picks; the tests then
        // expect the bot to be named "Iron Guard".
        return Play("tap MainPanel/Next;tap Autobot;tap MainPanel/Next;drag Left 0 190;drag Right 0 190;tap Done;tap BuildReadyToPurchase/Buy");
    }

    [Fact]
    public void GuestFillsTheSocketsPaysForTheCartAndTheBotIsSaved()
    {
        TestGame.BootToMenu();
        string screen = Play("tap BuildButton;tap HeadSpot;tap PartInfoView/Buy#1");
        // The head's buy shows 199,400 in the bank; the later asserts keep that figure after the
        // cart, so the remaining parts add nothing to it.
        Assert.Contains("MainPanel/Bank: \"199,400\"", screen);
        Assert.Contains("BuildPartPanel/Parts/List/PartInfoView/Remove", screen);
        // Next is not active until the required sockets are filled, so Player reports that no
        // active object has that name.
        Assert.Contains("nothing active is called MainPanel/Next", Player.Run("tap MainPanel/Next"));
        // The head is already fitted here, so the head script only colours it red and closes the
        // panel.
        FillRequiredSockets("tap BuildColorPanel/Red;tap BuildColorPanel/Done;tap BuildPartPanel/Close");
        Play("tap MainPanel/Next;tap Autobot;tap MainPanel/Next;drag Left 0 190;drag Right 0 190;tap Done");
        Player.Tap("BuildReadyToPurchase/Buy");
        // Thirty frames let the purchase finish and the notification appear before Show reads the
        // screen.
        EngineLoop.RunFrames(30);
        Assert.Contains("Notification/Message: \"" + Localization.Localize("Confirm.AddedBot") + "\"", Player.Show());
        screen = Play("show");
        Assert.Contains("button   ShareButton", screen);
        Assert.DoesNotContain("MainPanel/Next", screen);

        Assert.Contains("Iron Guard", DataFile("bots.json"));
        TestGame.BootToMenu();
        BotData bot = DataManager.User.GetBot(0);
        Assert.Equal(199400, DataManager.User.GetAvailableCoins());
        // Ten parts, one for each required socket.
        Assert.Equal(10, bot.GetParts().Length);
        Assert.Equal(BotData.Factions.Autobot, bot.Faction);
        PartData head = Array.Find(bot.GetParts(), part => part.socketId == "head");
        Assert.Equal("b_head", head.id);
        Assert.Equal(Colors.ColorNames.Red_3, Colors.GetColorName(head.GetColor()));
    }

    [Fact]
    public void BackFromTheNameStepBeforeANameIsPickedReturnsToTheFactionStep()
    {
        TestGame.BootToMenu();
        FillRequiredSockets();
        Play("tap MainPanel/Next;tap Autobot;tap MainPanel/Next");
        string screen = Play("tap MainPanel/Back");
        Assert.DoesNotContain("BuildNamePicker", screen);
        Assert.Contains("Autobot", screen);
    }

    [Fact]
    public void AFitPlaysAPoseNowAndThenAndTheHotspotsComeBackAfterIt()
    {
        TestGame.BootToMenu();
        Play("tap BuildButton");
        Animator animator = GameObject.Find("Robot/Bot").GetComponent<Animator>();
        bool posed = false;
        // Up to 30 fits, each watched for 100 frames, until the animator leaves Idle, which marks
        // a pose.
        for (int fit = 0; fit < 30 && !posed; fit++)
        {
            Play("tap ChestSpot;tap Buy");
            Player.Tap("BuildPartPanel/Close");
            for (int frame = 0; frame < 100 && !posed; frame++)
            {
                EngineLoop.Frame();
                posed = animator.GetCurrentAnimatorStateInfo(0).nameHash != Animator.StringToHash("Base Layer.Idle");
            }
            // After each fit, once Play has run the game on, the head hotspot is shown again and
            // the animator is back at Idle.
            Assert.Contains("spot     Robot/Bot/Body/HeadSpot", Play("show"));
            Assert.Equal(Animator.StringToHash("Base Layer.Idle"), animator.GetCurrentAnimatorStateInfo(0).nameHash);
        }
        Assert.True(posed);
    }

    [Fact]
    public void EditingASavedBotSkipsSideAndNameAndEquipsAnOwnedPart()
    {
        TestGame.BootToMenu();
        FillRequiredSockets();
        NameAndBuy();
        DataManager.User.SetCurrentBot(DataManager.User.GetBot(0));
        Application.LoadLevel("Build_Page");
        // Loading Build_Page with a saved bot as current goes straight to the sockets; reopening
        // the head after a buy shows Equip for the owned part.
        string screen = Play("show;tap HeadSpot;tap PartInfoView/Buy;tap BuildPartPanel/Close;tap HeadSpot");
        Assert.Contains("PartInfoView/Equip", screen);
        Play("tap PartInfoView/Equip;tap BuildPartPanel/Close");
        // For a saved bot, Next leads straight to the purchase step, without the side and name
        // steps.
        Assert.Contains("BuildReadyToPurchase/Buy", Play("tap MainPanel/Next"));
        Play("tap BuildReadyToPurchase/Buy");
        // Buying again updates the saved bot rather than adding a second one.
        Assert.Equal(1, DataManager.User.GetBotCount());
        Assert.Equal("b_head", Array.Find(DataManager.User.GetBot(0).GetParts(), part => part.socketId == "head").id);
        Assert.Equal(199400, DataManager.User.GetAvailableCoins());
    }

    [Fact]
    public void RegisteredUserBuysThroughTheServerAndTheServerErrorIsShown()
    {
        TestGame.BootToMenu();
        // SignUp is a shared script from TestGame; Start finishes it, so the purchase that follows
        // goes through the server.
        Play(SignUp + ";tap Start");
        FillRequiredSockets();
        NameAndBuy();
        Assert.Contains("Iron Guard", File.ReadAllText(_state));
        // The server's reply gives the bot its id, 1 for the first bot of a new account.
        Assert.Equal(1, DataManager.User.GetBot(0).BotId);
        Assert.Equal(199400, DataManager.User.GetAvailableCoins());

        // The server forgets its accounts (restarted without a state file): the purchase fails with its code.
        _server.Stop();
        _server = StartServer(_port, null);
        DataManager.User.SetCurrentBot(DataManager.User.GetBot(0));
        Application.LoadLevel("Build_Page");
        string screen = Play("show;tap MainPanel/Next;tap BuildReadyToPurchase/Buy");
        // The failure is shown as "Error " + code + ": " + the localized text for that code.
        Assert.Contains("Error 101: " + Errors.instance.GetErrorFromCode("101"), screen);
        Assert.DoesNotContain("BuildReadyToPurchase/Buy", screen);
    }

    [Fact]
    public void TooFewCoinsOpensNeedFundsAndItsButtonTheProductCodesList()
    {
        TestGame.BootToMenu();
        // One script fills all ten sockets, confirms, then tries the back part's first row.
        string screen = Play("tap BuildButton;" + string.Join(";", Array.ConvertAll(RequiredSockets, s => "tap " + s + "Spot;tap Buy;tap BuildPartPanel/Close"))
            + ";tap Confirmation/Yes;tap BackSpot;tap PartInfoView/Buy#1");
        Assert.Contains("NeedFunds/Title: \"NOT ENOUGH COINS\"", screen);
        Assert.Contains("MainPanel/Bank: \"200,000\"", screen);
        screen = Play("tap NeedFunds/Codes");
        // Splitting on "/Pack: " gives one more piece than there are matches, so subtracting 1
        // counts the rows.
        int rows = screen.Split("/Pack: ").Length - 1;
        // Trim drops any trailing newline, so the split counts only the code lines in the list.
        Assert.Equal(ConstructBotsUI.PrefabList.instance.ProductCodeValues.text.Trim().Split('\n').Length, rows);
        Assert.Contains("ProductCodes/Grid/ProductCodesItem/Pack: \"Part packs\"", screen);
    }

    [Fact]
    public void FinishedBotPosesTransformsErasesAndLeaves()
    {
        TestGame.BootToMenu();
        FillRequiredSockets();
        NameAndBuy();
        Animator animator = GameObject.Find("Robot/Bot").GetComponent<Animator>();
        Player.Tap("PoseButton");
        EngineLoop.RunFrames(3);
        // Three frames after the tap the animator is in a pose, not Idle.
        Assert.NotEqual(Animator.StringToHash("Base Layer.Idle"), animator.GetCurrentAnimatorStateInfo(0).nameHash);
        Play("show");
        // After Play runs the game on, the pose has ended and the animator is back at Idle.
        Assert.Equal(Animator.StringToHash("Base Layer.Idle"), animator.GetCurrentAnimatorStateInfo(0).nameHash);
        Player.Tap("TransformButton");
        EngineLoop.RunFrames(3);
        // Transforming turns the Animator off and plays the legacy Animation component instead.
        Assert.False(animator.enabled);
        Assert.True(GameObject.Find("Robot/Bot").GetComponent<Animation>().isPlaying);

        float before = GameObject.Find("Robot").transform.rotation.eulerAngles.y;
        // Dragging the Robot horizontally turns it about the y axis.
        Play("drag Robot 100 0");
        Assert.NotEqual(before, GameObject.Find("Robot").transform.rotation.eulerAngles.y);

        // A saved bot leaves for the menu without a confirmation.
        Assert.Contains("button   BuildButton", Play("tap HomeButton"));
        Play("tap BuildButton;tap HeadSpot;tap Buy;tap BuildPartPanel/Close");
        // A new bot with a head fitted is unsaved, so erasing it and then leaving both ask first.
        Assert.Contains("Confirmation/Message: \"Remove all parts from this bot?\"", Play("tap EraseButton"));
        string screen = Play("tap Confirmation/Yes");
        Assert.Contains("spot     Robot/Bot/Body/HeadSpot", screen);
        // With every part removed the armor stat reads 0.00 and the head hotspot is back.
        Assert.Contains("slider   MainPanel/Stats/Armor: 0.00", screen);
        Assert.Contains("Confirmation/Message: \"Leave without saving your bot?\"", Play("tap HomeButton"));
        Assert.Contains("== MainMenu_Page ==", Play("tap Confirmation/Yes"));
    }

    [Fact]
    public void SaveImageWritesAPngAndPostReachesTheHall()
    {
        TestGame.BootToMenu();
        Play(SignUp + ";tap Start");
        FillRequiredSockets();
        NameAndBuy();
        Assert.Contains("ShareBot/Save", Play("tap ShareButton"));
        string screen = Player.Run("tap ShareBot/Save");
        byte[] png = File.ReadAllBytes(Path.Combine(Environment.GetEnvironmentVariable("CB_DATA_PATH"), "Iron_Guard.png"));
        // 0x89 is the first byte of the PNG signature, so the file is checked to be a PNG.
        Assert.Equal(0x89, png[0]);
        // Saving also puts exactly one file in the Gallery folder.
        Assert.Single(Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("CB_DATA_PATH"), "Gallery")));
        Play("tap ShareBot/Post");
        string hall = File.ReadAllText(_state);
        // Posting sends the bot to the server, which records its name in its state file.
        Assert.Contains("\"bot_name\":\"Iron Guard\"", hall);
    }
}
