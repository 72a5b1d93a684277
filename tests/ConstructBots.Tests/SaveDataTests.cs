/*
 * Writes a user through UserData and DataManager, starts the DataManager again, and checks what
 * comes back from disk. The second start is the reload; it must restore coins, bots, spare parts
 * and battle wins, and must not bring back offline changes that ClearUserData dropped.
 */
using Xunit;

public class SaveDataTests
{
    [Fact]
    public void SavedUserWithCoinsBotSparePartAndBattleWinsLoadsOnNextStart()
    {
        TestGame.NewDataPath();
        TestGame.StartDataManager();
        UserData user = DataManager.User;
        Assert.Equal(DataManager.STARTING_COIN_VALUE, user.GetAvailableCoins());

        BotData bot = new BotData();
        bot.SetName("Swift Falcon");
        bot.AddPart(new PartData(DataManager.Instance.GetPartById("a_head")));
        PartData spare = new PartData(DataManager.Instance.GetPartById("b_head"));
        // A non-default health on the spare checks that part health survives the save.
        spare.Health = 0.5f;
        user.MarkPartAvailable(spare);
        user.AddCoins(25);
        // Battle wins live on the mission data, not on the user, and must be saved as well.
        DataManager.Instance.GetMissionData(0).GetBattle(1).Wins = 2;
        Assert.True(user.UpdateBotData(null, bot));

        TestGame.StartDataManager();
        UserData loaded = DataManager.User;
        // Coins reload as the starting value plus the 25 added.
        Assert.Equal(DataManager.STARTING_COIN_VALUE + 25, loaded.GetAvailableCoins());
        Assert.Equal(1, loaded.GetBotCount());
        Assert.Equal("Swift Falcon", loaded.GetBot(0).Name);
        Assert.Equal("a_head", loaded.GetBot(0).GetParts()[0].id);
        Assert.Equal(0.5f, loaded.GetUnusedParts()[0].Health);
        Assert.Equal(2, DataManager.Instance.GetMissionData(0).GetBattle(1).Wins);
    }

    [Fact]
    public void ClearingTheUserDropsQueuedOfflineChanges()
    {
        TestGame.NewDataPath();
        TestGame.StartDataManager();
        // The flag is set and saved first, so a false after ClearUserData and after the restart
        // shows both were cleared.
        DataManager.Instance.offlineDataExists = true;
        DataManager.Instance.SaveUserData();

        DataManager.Instance.ClearUserData();
        Assert.False(DataManager.Instance.offlineDataExists);
        TestGame.StartDataManager();
        Assert.False(DataManager.Instance.offlineDataExists);
    }
}
