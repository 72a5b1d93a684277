/*
 * Calls ServerHandler directly once the game has booted to the menu, with a local game server on a
 * free port. The tests check that offline requests still reply and are queued for upload, that a
 * request after Cancel is answered, and that a second ServerHandler in a scene does not replace
 * ServerHandler.instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// ServerHandler as its callers meet it after booting to the menu: offline replies, Cancel, and the one stored
/// instance, with the game server stand-in on a free loopback port.
/// </summary>
public class ServerHandlerTests : IDisposable
{
    /// <summary>
    /// Readonly because no test here restarts the server; the state argument is null, so it starts
    /// with no saved accounts.
    /// </summary>
    private readonly GameServer _server;

    public ServerHandlerTests()
    {
        TestGame.NewDataPath();
        int port = TestGame.FreePort();
        TestGame.UseServerPort(port);
        _server = TestGame.StartServer(port, null);
    }

    public void Dispose()
    {
        _server.Stop();
    }

    [Fact]
    public void ARepairReportedOfflineIsQueuedForUpload()
    {
        Environment.SetEnvironmentVariable("CB_OFFLINE", "1");
        TestGame.BootToMenu();
        DataManager.Instance.StartNewMission();
        CurrentMission mission = DataManager.Instance.GetCurrentMission();
        // One empty bot gives the mission a bot to report.
        mission.bots = new List<BotData> { new BotData() };
        Hashtable reply = null;
        // The reply handler is attached before the request, so an answer is caught even when it
        // comes back at once.
        ServerHandler.instance.onSuccess += response => reply = response;
        ServerHandler.instance.BattleResultStep2(1, mission);
        EngineLoop.RunUntilIdle();
        Assert.NotNull(reply);
        // Offline, the result is queued and offlineDataExists is set.
        Assert.True(DataManager.Instance.offlineDataExists);
    }

    [Fact]
    public void AfterCancelTheNextRequestIsAnswered()
    {
        TestGame.BootToMenu();
        ServerHandler handler = ServerHandler.instance;
        ArrayList replies = new ArrayList();
        handler.GetUserNameLists();
        handler.Cancel();
        // The handler is attached only after the first request is cancelled, so a late answer to
        // that request would also show up in replies.
        handler.onSuccess += response => replies.Add(response);
        handler.GetUserNameLists();
        EngineLoop.RunUntilIdle();
        Assert.Single(replies);

        handler.Cancel();
        handler.GetUserNameLists();
        EngineLoop.RunUntilIdle();
        // Each Cancel followed by a new request gives exactly one more reply, two in all.
        Assert.Equal(2, replies.Count);
    }

    [Fact]
    public void ASceneHandlerLeavingWithItsSceneKeepsTheStoredOne()
    {
        TestGame.BootToMenu();
        ServerHandler stored = ServerHandler.instance;
        // A second ServerHandler on a new object; loading MainMenu_Page replaces the scene, and
        // the stored instance must stay and not be left busy.
        new GameObject("Sandbox").AddComponent<ServerHandler>();
        Application.LoadLevel("MainMenu_Page");
        EngineLoop.RunUntilIdle();
        Assert.Same(stored, ServerHandler.instance);
        Assert.False(ServerHandler.IsBusy);
    }
}
