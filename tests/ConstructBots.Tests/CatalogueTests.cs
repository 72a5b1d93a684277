/*
 * Checks the game's part and mission catalogue as loaded by a started DataManager, with no scene
 * booted. The Bot prefab's sockets are matched against the parts on offer for each, mission data
 * is counted, and part and battle numbers are read back under a culture that writes decimals with
 * a comma.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class CatalogueTests
{
    [Fact]
    public void EverySocketOfTheBotHasTwoPartsAndAJunkPartThatFit()
    {
        TestGame.NewDataPath();
        TestGame.StartDataManager();
        // The Bot prefab is instantiated only to read its Socket components; 25 are expected.
        GameObject bot = (GameObject)Object.Instantiate(Resources.Load("Bot"));
        Socket[] sockets = bot.GetComponentsInChildren<Socket>();
        Assert.Equal(25, sockets.Length);
        foreach (Socket socket in sockets)
        {
            XMLNodeList parts = DataManager.Instance.GetPartsForSocket(socket);
            // socket.id is the assert message, so a failure names the socket with too few parts.
            Assert.True(parts.Count >= 2, socket.id);
            Assert.True(DataManager.Instance.GetJunkPartsForSocket(socket).Count >= 1, socket.id);
            foreach (XMLNode part in parts)
            {
                // Junk parts come from GetJunkPartsForSocket, so the regular list must hold none;
                // ToLower makes the check case-insensitive.
                Assert.NotEqual("junk", part.GetValue("@set").ToLower());
                // Each part must mark the orientation for this socket's location name as "true".
                Assert.Equal("true", part.GetValue("orientation>0>@" + Socket.GetLocationName(socket.location)));
            }
        }
    }

    [Fact]
    public void MissionsHaveTwoBattlesAndABotsPartsListNamesTheProductOfEachPart()
    {
        TestGame.NewDataPath();
        TestGame.StartDataManager();
        Assert.Equal(2, DataManager.Instance.GetMissionDataCount());
        for (int i = 0; i < DataManager.Instance.GetMissionDataCount(); i++)
        {
            Assert.Equal(2, DataManager.Instance.GetMissionData(i).GetBattleCount());
        }
        BotData bot = new BotData();
        foreach (string id in new[] { "a_head", "b_chest", "c_blaster" })
        {
            bot.AddPart(new PartData(DataManager.Instance.GetPartById(id)));
        }
        // Sorting makes the check independent of the order in which the product list is built.
        Assert.Equal(new[] { "KITA01", "KITB01", "KITC01" }, bot.GetProductDataList().ConvertAll(p => p.ProductID).OrderBy(id => id));
    }

    [Fact]
    public void PartStatsAndBattlesReadTheSameWhereTheDeviceUsesACommaForDecimals()
    {
        TestGame.NewDataPath();
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German formats use a comma for decimals, so text like "0.06" read with the current
        // culture would give different numbers.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            TestGame.StartDataManager();
            PartData head = new PartData(DataManager.Instance.GetPartById("b_head"));
            Assert.Equal(new[] { 0.06f, 0.04f, 0.06f }, head.stats);
            BattleData battle = DataManager.Instance.GetMissionData(0).GetBattle(0);
            Assert.Equal(0.3f, battle.RequiredStatValue());
            Assert.Equal(0.2f, battle.GetOpponent(0).Armor);
        }
        finally
        {
            // Restoring the culture in finally keeps later tests unaffected even when an assert
            // fails.
            CultureInfo.CurrentCulture = culture;
        }
    }
}
