/*
 * Drives the game through scripted player commands to check the options screen, its sub-pages and
 * the video gallery. Each test boots to the main menu with TestGame, sends taps and drags through
 * Player, and advances frames with EngineLoop. It then checks the returned screen text,
 * PlayerPrefs, component state or captured console output. The constructor gives every test a new
 * save folder before it sets the offline flag.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using ConstructBotsUI;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    public SettingsTests()
    {
        TestGame.NewDataPath();
        // NewDataPath clears CB_OFFLINE, so this line has to come after it.
        Environment.SetEnvironmentVariable("CB_OFFLINE", "1");
    }

    [Fact]
    public void DraggedVolumesAreStoredAppliedAndShownAfterARestart()
    {
        TestGame.BootToMenu();
        Player.Run("tap SettingsButton");
        // A drag of -50 leaves Music at 0.75 and one of -500 pulls Sound down to 0.00, as the
        // asserts below check.
        Player.Run("drag Options/Music -50 0");
        string screen = Player.Run("drag Options/Sound -500 0");
        Assert.Contains("slider   Options/Sound: 0.00", screen);
        Assert.Equal(0.75f, PlayerPrefs.GetFloat("BG_VOLUME"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("SFX_VOLUME"));
        // The AudioSources are taken in component order: the first carries the music volume, the
        // second the sound volume.
        AudioSource[] sources = ((AudioMananger)UnityEngine.Object.FindObjectOfType(typeof(AudioMananger))).gameObject.GetComponents<AudioSource>();
        Assert.Equal(0.75f, sources[0].volume);
        Assert.Equal(0f, sources[1].volume);
        Assert.DoesNotContain("Options/", Player.Run("tap Options/HomeButton"));

        // Booting again on the same save folder keeps PlayerPrefs, so the sliders must come back
        // with the stored values.
        TestGame.BootToMenu();
        screen = Player.Run("tap SettingsButton");
        Assert.Contains("slider   Options/Music: 0.75", screen);
        Assert.Contains("slider   Options/Sound: 0.00", screen);
    }

    [Fact]
    public void EachOptionsPageSlidesInAndItsBarSlidesItOutAndDestroysIt()
    {
        TestGame.BootToMenu();
        Player.Run("tap SettingsButton");
        // Each entry holds the button to tap, the page's name under Options, and the child that
        // closes it; the privacy and agreement pages close from TopBar.
        foreach (string[] page in new[] { new[] { "CreditsButton", "Credits", "Bar" }, new[] { "HelpButton", "Help", "Bar" },
            new[] { "PrivacyButton", "PrivacyPolicy", "TopBar" }, new[] { "UserAgreementButton", "UserAgreement", "TopBar" } })
        {
            Assert.Null(Player.Tap(page[0]));
            // One frame lets the page appear before its starting height is read, so the slide
            // shows up as a change in position.
            EngineLoop.Frame();
            GameObject panel = Player.Find("Options/" + page[1]);
            float start = panel.transform.position.y;
            EngineLoop.RunUntilIdle();
            Assert.NotEqual(start, panel.transform.position.y);
            Assert.Null(Player.Tap(page[1] + "/" + page[2]));
            // Three frames into the slide-out the page still exists; it is destroyed only once the
            // run goes idle.
            EngineLoop.RunFrames(3);
            Assert.NotNull(Player.Find(page[1]));
            EngineLoop.RunUntilIdle();
            Assert.Null(Player.Find(page[1]));
        }
        Player.Run("tap PrivacyButton");
        string output = TestGame.Output(() => Player.Run("tap PrivacyPolicy/Link"));
        Assert.Contains("OpenURL: " + Localization.Localize("PrivacyPolicy.link"), output);
    }

    [Fact]
    public void EachVideoTilePlaysItsOwnMovieAndBackClosesTheGallery()
    {
        TestGame.BootToMenu();
        Player.Run("tap VideoButton");
        string[] lines = PrefabList.instance.VideoData.text.Split('\n');
        Transform grid = Player.Find("VideoGallery/Grid").transform;
        Assert.Equal(lines.Length, grid.childCount);
        for (int i = 0; i < lines.Length; i++)
        {
            Hashtable video = (Hashtable)MiniJSON.JsonDecode(lines[i]);
            Transform tile = grid.GetChild(i);
            Assert.Equal(Localization.Localize("VideoGallery." + video["nameKey"]), tile.Find("Name").GetComponent<UILabel>().text);
            // PlayButton#n picks the nth match, which lines up with the i-th tile of the grid.
            string output = TestGame.Output(() => Assert.Null(Player.Tap("PlayButton#" + (i + 1))));
            Assert.Equal("PlayFullScreenMovie: " + video["video"] + ".mp4", output.Trim());
            EngineLoop.RunUntilIdle();
        }
        Assert.DoesNotContain("VideoGallery/", Player.Run("tap VideoGallery/BackButton"));
    }

    [Fact]
    public void ClosingASecondGalleryLeavesTheFirstOnePlaying()
    {
        TestGame.BootToMenu();
        Player.Run("tap VideoButton");
        // A second tap opens a second gallery, and #2 closes only that one.
        Player.Run("tap VideoButton");
        Player.Run("tap VideoGallery/BackButton#2");
        Assert.StartsWith("PlayFullScreenMovie: ", TestGame.Output(() => Assert.Null(Player.Tap("PlayButton#1"))));
    }

    [Fact]
    public void AVideoListEndingInANewlineStillFillsTheGallery()
    {
        string shipped = EngineLoop.ResourcesPath;
        // UseServerPort points at a temporary copy of Resources, so the newline below is appended
        // to the copy, not to the shipped files.
        TestGame.UseServerPort(TestGame.FreePort());
        File.AppendAllText(Path.Combine(EngineLoop.ResourcesPath, "en_US", "VideoData.txt"), "\n");
        // Clearing the static _data field makes the gallery read the edited file again.
        typeof(VideoGalleryController).GetField("_data", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        try
        {
            TestGame.BootToMenu();
            Player.Run("tap VideoButton");
            // Trim drops the trailing newline, so only lines holding data are counted.
            Assert.Equal(PrefabList.instance.VideoData.text.Trim().Split('\n').Length, Player.Find("VideoGallery/Grid").transform.childCount);
        }
        finally
        {
            // Later tests read Resources as shipped again.
            EngineLoop.ResourcesPath = shipped;
        }
    }
}
