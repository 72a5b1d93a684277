/*
 * Saves two bots through UserData, boots, and opens the gallery from the menu to check each card
 * and where its buttons lead. Cards repeat the same paths, so a "#n" suffix in a tap or Find picks
 * the n-th card in order: #1 is Swift Falcon and #2 is Iron Viper. The empty-gallery test instead
 * starts from a bot set only as the current one and checks that build-more replaces it.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The bot gallery from the main menu: a card per saved bot, built on the Bot view, and the card, build-more and home
/// buttons.
/// </summary>
public class BotGalleryTests
{
    /// <summary>
    /// Each test gets a fresh data folder and a free port, since xUnit builds a new instance per
    /// test.
    /// </summary>
    public BotGalleryTests()
    {
        TestGame.NewDataPath();
        TestGame.UseServerPort(TestGame.FreePort());
    }

    /// <summary>Saves a bot through the game's own UserData; parts are "part_id@socket_id".</summary>
    private static void SaveBot(string name, BotData.Factions faction, params string[] parts)
    {
        BotData bot = new BotData();
        bot.SetName(name);
        bot.SetFaction(faction);
        foreach (string part in parts)
        {
            // A part string without '@' has no second element, so idAndSocket[1] would throw.
            string[] idAndSocket = part.Split('@');
            bot.AddPart(new PartData(DataManager.Instance.GetPartById(idAndSocket[0]), idAndSocket[1]));
        }
        // Null is passed as the first argument; the test requires UpdateBotData to report success.
        Assert.True(DataManager.User.UpdateBotData(null, bot));
    }

    /// <summary>An autobot with kit A parts, then a decepticon with kit B, kit C and salvage parts; boots and opens the gallery.</summary>
    private static string OpenGalleryWithTwoBots()
    {
        // The DataManager is started before booting so that DataManager.User exists to save the
        // bots into, and the boot then loads them.
        TestGame.StartDataManager();
        SaveBot("Swift Falcon", BotData.Factions.Autobot, "a_head@head", "a_chest@chest", "a_arm@upperarm_L1");
        SaveBot("Iron Viper", BotData.Factions.Decepticon, "b_head@head", "b_chest@chest", "c_blaster@hand_R", "junk_back@back");
        TestGame.BootToMenu();
        return Player.Run("tap GalleryButton");
    }

    [Fact]
    public void GalleryShowsACardPerSavedBotBuiltOnTheBotViewWithItsSnapshot()
    {
        string screen = OpenGalleryWithTwoBots();
        Assert.Equal("BotGallery_Page", Application.loadedLevelName);
        // WinLoss is empty for a bot that has never battled; the logo follows the faction given to
        // SaveBot.
        Assert.Contains("BotGalleryViewer/Name: \"Swift Falcon\"\nlabel    Bots/BotGalleryViewer/WinLoss: \"\"\nlabel    Bots/BotGalleryViewer/AutobotLogo", screen);
        Assert.Contains("BotGalleryViewer/Name: \"Iron Viper\"\nlabel    Bots/BotGalleryViewer/WinLoss: \"\"\nlabel    Bots/BotGalleryViewer/DecepticonLogo", screen);
        Assert.Contains("slider   Bots/BotGalleryViewer/Armor: 0.15", screen);
        foreach (string snapshot in new[] { "Snapshot#1", "Snapshot#2" })
        {
            // Each card's snapshot texture is expected to be 512 pixels wide.
            Assert.Equal(512, Player.Find(snapshot).GetComponent<UITexture>().mainTexture.width);
        }
        BotPartManager bot = GameObject.Find("Bot").GetComponent<BotPartManager>();
        // The counts match Iron Viper's four parts, with c_blaster the one child of its hand_R
        // socket.
        Assert.Equal(4, bot.GetAttachedParts().Count);
        Assert.Equal(1, bot.GetSocket("hand_R").transform.childCount);
    }

    [Fact]
    public void EditOpensTheBuildSceneOnThatBot()
    {
        OpenGalleryWithTwoBots();
        Player.Run("tap BuildButton#1");
        Assert.Equal("Build_Page", Application.loadedLevelName);
        Assert.Equal("Swift Falcon", DataManager.User.GetCurrentBot().Name);
    }

    [Fact]
    public void BattleOpensMissionSelect()
    {
        OpenGalleryWithTwoBots();
        Player.Run("tap BattleButton#2");
        Assert.Equal("MissonSelect_Page", Application.loadedLevelName);
    }

    [Fact]
    public void PartsListNamesTheBotsProductsAndItsBarClosesIt()
    {
        OpenGalleryWithTwoBots();
        string screen = Player.Run("tap PartsButton#2");
        Assert.Contains("ProductID: \"KITB01\"\nlabel    PartsList/Grid/PartsListItem/Name: \"Kit B\"\nlabel    PartsList/Grid/PartsListItem/ItemNumber: \"Item 1002\"", screen);
        Assert.Contains("Name: \"Kit C\"", screen);
        Assert.Contains("Name: \"Salvage Parts\"", screen);
        // The list comes from the second card's parts only, so Swift Falcon's Kit A is absent.
        Assert.DoesNotContain("Kit A", screen);
        Assert.DoesNotContain("PartsList", Player.Run("tap PartsList/Bar"));
    }

    [Fact]
    public void EmptyGalleryOffersBuildMoreWhichStartsANewBotAndHomeGoesBack()
    {
        TestGame.BootToMenu();
        BotData earlier = new BotData();
        earlier.SetName("Earlier Bot");
        DataManager.User.SetCurrentBot(earlier);
        string screen = Player.Run("tap GalleryButton");
        // No bot was saved, so there are no cards, only the build-more button.
        Assert.DoesNotContain("BotGalleryViewer", screen);
        Assert.Contains("button   Bots/BuildMoreBots/Button", screen);
        Player.Run("tap HomeButton");
        Assert.Equal("MainMenu_Page", Application.loadedLevelName);

        Player.Run("tap GalleryButton");
        Player.Run("tap BuildMoreBots/Button");
        Assert.Equal("Build_Page", Application.loadedLevelName);
        // Build-more replaces the earlier current bot with a new one whose name is empty.
        Assert.NotSame(earlier, DataManager.User.GetCurrentBot());
        Assert.Equal(string.Empty, DataManager.User.GetCurrentBot().Name);
    }
}
