using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game's managers the way SetupScript does, on the stand-in engine, with a fresh save folder.
/// </summary>
public static class TestGame
{
    public static string NewDataPath()
    {
        string path = Path.Combine(Path.GetTempPath(), "cb-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        Environment.SetEnvironmentVariable("CB_DATA_PATH", path);
        return path;
    }

    /// <summary>A new start of the data layer on the current save folder: AssetManager and DataManager.</summary>
    public static void StartDataManager()
    {
        EngineLoop.Reset();
        GameObject managers = new GameObject("GameManagers");
        managers.AddComponent<AssetManager>();
        managers.AddComponent<DataManager>();
        EngineLoop.RunUntilIdle();
        Assert.True(DataManager.GetIsReady());
    }
}
