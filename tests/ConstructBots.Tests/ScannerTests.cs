/*
 * Signs a user up, opens the scanner page from the menu, and drives the scan flow with the
 * player's "scan CODE" command against a local game server. A valid code leads through congrats,
 * pack choice, confirmation and parts added, ending on the main menu; an unknown code or a stopped
 * server shows an error window. The port and state file are kept so a test can stop the server and
 * start it again with the same accounts and codes.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// The code scanner jobs from the main menu: ScannerPageController, the camera scanner's stand-in (the player's
/// "scan CODE") and CheckCodeStep1/2 against the game server stand-in, whose codes are stubs/GameServer/codes.txt.
/// </summary>
public class ScannerTests : IDisposable
{
    /// <summary>
    /// Kept so the failure test can restart the server on the same port the game already uses.
    /// </summary>
    private readonly int _port;
    private readonly string _state = Path.Combine(Path.GetTempPath(), "cb-tests-server-" + Guid.NewGuid().ToString("N") + ".json");
    private GameServer _server;

    public ScannerTests()
    {
        TestGame.NewDataPath();
        _port = TestGame.FreePort();
        TestGame.UseServerPort(_port);
        _server = StartServer(_port, _state);
    }

    public void Dispose()
    {
        _server.Stop();
    }


    /// <summary>A scan needs a registered user: signs up with the suggested name, then opens the scanner page.</summary>
    private static string RegisterAndOpenScanner()
    {
        TestGame.BootToMenu();
        Play(SignUp + ";tap Start");
        return Play("tap ScanButton");
    }

    /// <summary>The tap on the tile that shows the given pack name.</summary>
    private static string TapPack(string screen, string name)
    {
        // Collects the pack-name lines in screen order; their position matches the "#n" suffix of
        // the Picture tiles.
        string[] names = screen.Split('\n').Where(line => line.Contains("PartPackItem/Name:")).ToArray();
        // FindIndex is zero-based and the tile suffix starts at 1; a name not on screen gives -1,
        // so the tap becomes "Picture#0".
        return "tap Picture#" + (Array.FindIndex(names, line => line.EndsWith("\"" + name + "\"")) + 1);
    }

    [Fact]
    public void ValidCodeUnlocksItsPacksAndThePickedPacksPartsReachTheInventoryMarkedNew()
    {
        RegisterAndOpenScanner();
        string screen = Play("tap Scan;scan basic-0001");
        // basic-0001 unlocks two of the four packs and allows one pick.
        Assert.Contains("PartPackCongrats/Subhead: \"You unlocked 2 of 4 packs.\"", screen);
        Assert.Contains("PartPackCongrats/Body: \"Choose 1 part pack.\"", screen);
        screen = Play("tap PartPackCongrats/OK;" + TapPack(screen, "Strike Pack"));
        // After tapping Strike Pack no NextButton is shown; tapping Core Pack then allows Next.
        Assert.DoesNotContain("NextButton", screen);
        screen = Play(TapPack(screen, "Core Pack") + ";tap NextButton");
        Assert.Contains("PartPackAreYouSure/Subhead: \"Core Pack\"", screen);
        Assert.Contains("PartPackPartsAdded", Play("tap Yes"));
        // The first screen line is the scene header "== MainMenu_Page ==", trimmed to the bare
        // name.
        Assert.Equal("MainMenu_Page", Play("tap PartPackPartsAdded/OK").Split('\n')[0].Trim('=', ' '));

        PartData[] parts = DataManager.User.GetUnusedParts();
        // Core Pack adds these three parts, in any order.
        Assert.Equal(new[] { "b_back", "b_chest", "b_head" }, parts.Select(part => part.id).OrderBy(id => id));
        Assert.All(parts, part => Assert.True(part.isNew));
        Assert.Contains("PartInfoView/New: \"NEW\"", Play("tap BuildButton;tap HeadSpot"));
    }

    [Fact]
    public void UnknownCodeShowsTheServersErrorAndAScanClosedWithoutACodeReturnsToTheIntro()
    {
        RegisterAndOpenScanner();
        string screen = Play("tap Scan;scan NOPE-0000");
        Assert.Contains("ErrorWindow/Message: \"Error 103: That code is not valid.\"", screen);
        Assert.Contains("button   ScannerIntro/Scan", screen);
        // A scan closed with no code returns to the intro without an error window.
        screen = Play("tap ErrorWindow/Button;tap Scan;scan");
        Assert.Contains("button   ScannerIntro/Scan", screen);
        Assert.DoesNotContain("ErrorWindow", screen);
        Play("tap Scan");
        ScanWrapper scanner = (ScanWrapper)UnityEngine.Object.FindObjectOfType(typeof(ScanWrapper));
        // After scanning again, exactly one scanner plugin on the object is running.
        Assert.Single(scanner.gameObject.GetComponents<EasyCodeScannerPlugin>(), plugin => !plugin.Paused);
    }

    [Fact]
    public void AFailedStoreShowsTheErrorAndLeavesTheConfirmationToTryAgain()
    {
        RegisterAndOpenScanner();
        string screen = Play("tap Scan;scan PLUS-0002;tap PartPackCongrats/OK");
        Play(TapPack(screen, "Runner Pack") + ";tap NextButton");
        _server.Stop();
        // With the server down, the Yes that stores the pack fails with code 501 and adds no
        // parts.
        screen = Play("tap Yes");
        Assert.Contains("ErrorWindow/Message: \"" + Errors.instance.GetErrorFromCode("501") + "\"", screen);
        Assert.Empty(DataManager.User.GetUnusedParts());

        _server = StartServer(_port, _state); // the same accounts and codes, as the state file keeps them
        // Closing the error leaves the confirmation, so Yes retries and the pack's three parts are
        // added.
        Assert.Contains("PartPackPartsAdded", Play("tap ErrorWindow/Button;tap Yes"));
        Assert.Equal(3, DataManager.User.GetUnusedParts().Length);
    }

    [Fact]
    public void WhatAreCodesOpensItsInfoPanelAndItsBarClosesIt()
    {
        string screen = RegisterAndOpenScanner();
        Assert.Contains("ScannerIntro/WhatAreCodes", screen);
        screen = Play("tap WhatAreCodes");
        Assert.Contains("CodesInfo/Body: \"" + Localization.Localize("Scanner.CodesBody") + "\"", screen);
        Assert.DoesNotContain("CodesInfo", Play("tap CodesInfo/Bar"));
    }
}
