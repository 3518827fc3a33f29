/*
 * Puts the client into fights by typing push commands into the in-process server: each command
 * names an opcode and a protobuf JSON body, and the test then pumps frames until the client's
 * fight state, role data or UI shows the effect. Each test logs in its own user and reaches the
 * main state before entering a fight through the opcode 1154 message that FightJson builds, so
 * accounts and roles from other tests do not mix in. Checks mostly read FightManager and
 * UserManager fields directly, and the UI only for gold, rewards and the confirm button.
 */
using System.Linq;
using Google.Protobuf;
using Protocol;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FightTests
{
    /// <summary>
    /// Read on each use, because each test logs in a different user and gets a different role id.
    /// </summary>
    private static long Me => UserManager.Instance.RoleLogicID;
    private static FightInstance Fight => FightManager.Instance.m_kFightInstance;
    /// <summary>
    /// Indexing the dictionary throws if the fight has no entry for the logged-in role, so any test
    /// that uses MyRole also checks that the client placed its own role.
    /// </summary>
    private static FightRoleItem MyRole => Fight.m_kRoleItemDict[Me];

    /// <summary>
    /// The first role entry uses Me, so the client finds its own role with 10 gold, level 1 and two
    /// shop items. The entry for 100001 carries only an id. Int64 ids such as FightLogicID and
    /// RoleID are quoted because protobuf JSON writes 64-bit integers as strings.
    /// </summary>
    private static string FightJson(int iSeed, string kType = "FIGHT_TYPE_SCORE_RACE") =>
        "{\"FightData\":{\"FightLogicID\":\"9001\",\"BattleID\":3,\"FightType\":\"" + kType + "\",\"RandomSeed\":" + iSeed + ",\"EloScore\":1000,\"CurrentState\":\"FIGHT_STATE_PREPARE\",\"NextState\":\"FIGHT_STATE_ACTION\",\"CuteDownTime\":30000," +
        "\"RoleItemList\":[{\"RoleID\":\"" + Me + "\",\"Gold\":10,\"Level\":1,\"ShopList\":[1001,1101]},{\"RoleID\":\"100001\"}]}}";

    /// <summary>
    /// A successful command returns a reply that starts with "pushed". A shorter reply makes
    /// Substring throw, and that also fails the test.
    /// </summary>
    private static void Push(string kLine) => Assert.Equal("pushed", Servers.Server.Command(kLine).Substring(0, 6));

    private static void InFight(string kUser, string kType = "FIGHT_TYPE_SCORE_RACE")
    {
        Assert.True(Servers.InMain(kUser));
        Push("push 1154 " + FightJson(42, kType));
        Assert.True(Pump.Until(() => GameManager.Instance.CurrentGameState == GAME_STATE.Fight));
    }

    [Fact]
    public void FightStartsAndRestartsFromTheServersData()
    {
        InFight("fighter01");
        // The quoted FightLogicID "9001" in FightJson arrives as the number 9001.
        Assert.Equal(9001, UserManager.Instance.m_kUserAsset.m_iFightLogicID);
        Assert.Equal(FIGHT_STATE.Prepare, Fight.m_kFightState.m_kCurrentState);
        Assert.True(Pump.Until(() => GameObject.Find("Text_Gold").GetComponent<Text>().text == "金币 10"));
        FightInstance kOld = Fight;
        // Opcode 1172 carries the same fight with seed 7. The reference comparison below passes
        // only if the client built a new FightInstance and did not update the old one.
        Push("push 1172 " + FightJson(7));
        Assert.True(Pump.Until(() => GameManager.Instance.CurrentGameState == GAME_STATE.Fight && Fight != kOld));
    }

    [Fact]
    public void StateNoticesFollowTheSeedAndAMismatchReconnectsTheFight()
    {
        InFight("fighter02");
        // Cleared so that the Contains check below only sees log lines written after this notice.
        Servers.Logs.Clear();
        Push("push 1156 {\"CurrentState\":\"FIGHT_STATE_ACTION\",\"NextState\":\"FIGHT_STATE_SETTLE\",\"CuteDownTime\":20000}");
        Assert.True(Pump.Until(() => Fight.m_kFightState.m_kCurrentState == FIGHT_STATE.Action));
        Assert.Contains(Servers.Logs, l => l.Contains("战斗动画开始"));
        // The notice set 20000 ms. The range allows up to 5000 ms to have counted down while
        // frames were pumped.
        Assert.InRange(Fight.m_kFightState.m_fCuteDownTime, 15000, 20000);

        // NextRandomSeed 1 does not match what the client expects for this fight, which makes it
        // show the mismatch tip and rebuild the fight in Prepare.
        Push("push 1156 {\"CurrentState\":\"FIGHT_STATE_SETTLE\",\"NextRandomSeed\":1}");
        Assert.True(Servers.Tipped("数据不匹配"));
        // Fight is checked for null first, because the instance may be absent during the rebuild
        // and reading its state would throw inside the predicate.
        Assert.True(Pump.Until(() => Fight != null && Fight.m_kFightState.m_kCurrentState == FIGHT_STATE.Prepare));
        Push("push 1156 {\"CurrentState\":\"FIGHT_STATE_ACTION\"}");
        Assert.True(Pump.Until(() => Fight.m_kFightState.m_kCurrentState == FIGHT_STATE.Action));
    }

    [Fact]
    public void NoticesChangeTheRoles()
    {
        InFight("fighter03");
        // Buys skill 5 from shop slot 0, leaving 7 gold. Then, in order: line the skill up at
        // position 2, level up with 6 gold, lock the shop, replace the shop list, pause, and mark
        // role 100001 as exited with rank 4.
        Push("push 1162 {\"RoleID\":\"" + Me + "\",\"ShopIndex\":0,\"SkillItem\":{\"LogicID\":\"5\",\"ConfigID\":1001},\"Gold\":7}");
        Push("push 1163 {\"RoleID\":\"" + Me + "\",\"SkillLogicID\":\"5\",\"Pos\":2,\"IsLineUp\":true}");
        Push("push 1149 {\"RoleID\":\"" + Me + "\",\"Exp\":3,\"Level\":2,\"Gold\":6}");
        Push("push 1153 {\"RoleID\":\"" + Me + "\",\"IsLock\":true}");
        Push("push 1161 {\"RoleID\":\"" + Me + "\",\"ShopList\":[1201]}");
        Push("push 1231 {\"IsPause\":true}");
        Push("push 1173 {\"RoleID\":\"100001\",\"Rank\":4}");
        // Only the last notice is awaited. The test relies on notices being applied in the order
        // they were pushed, so once it lands the earlier ones have landed too.
        Assert.True(Pump.Until(() => Fight.m_kRoleItemDict[100001].m_bExit));
        // Gold is 6 and not 7 because the level-up notice came after the purchase.
        Assert.Equal((6, 2, 3, true, true), (MyRole.m_iGold, MyRole.m_iLevel, MyRole.m_iExp, MyRole.m_bLockShop, Fight.m_bPause));
        Assert.Equal(new[] { 1201 }, MyRole.m_kShopList);
        Assert.Equal(2, MyRole.LineUpRoleSkillItemList.Single().m_iPos);
        Assert.Equal(4, Fight.m_kRoleItemDict[100001].m_iRank);
        // Selling skill 5 removes it from the skill list and sets gold to 9.
        Push("push 1164 {\"RoleID\":\"" + Me + "\",\"SkillLogicID\":\"5\",\"Gold\":9}");
        Assert.True(Pump.Until(() => MyRole.m_kSkillItemList.Count == 0 && MyRole.m_iGold == 9));
    }

    [Fact]
    public void ExitAppliesTheScoreRaceAndTheResultsLeadToMain()
    {
        InFight("fighter04");
        Push("push 1173 {\"RoleID\":\"" + Me + "\",\"Rank\":1}");
        // The notice is applied on the next frame, before the exit.
        Assert.True(Pump.Until(() => MyRole.m_bExit));
        Push("push 1171");
        Assert.True(Pump.Until(() => GameManager.Instance.CurrentGameState == GAME_STATE.FightAccount));
        DB_ROLE_DETAILED_DATA kData = UserManager.Instance.m_kUserAsset.m_kRoleDetailedData;
        Assert.Equal(9001, kData.ScoreRaceRecordItemList.Single().FightLogicID);
        // A rank-1 exit starting from Elo 1000 leaves Elo 1016, rank score 30, 1200 of asset 1,
        // level 2 and exp 0.
        Assert.Equal((1016, 30, 1200, 2, 0), (kData.ScoreRaceEloScroe, kData.ScoreRaceRankScore, AssetItemsHelper.GetAssetItemCount(UserManager.Instance.m_kUserAsset, 1), kData.Level, kData.Exp));
        // The stored fight id returns to 0 once the results are applied.
        Assert.Equal(0, UserManager.Instance.m_kUserAsset.m_iFightLogicID);
        Assert.True(Pump.Until(() => GameObject.Find("Button_Confirm") != null));
        Assert.Equal("经验+100 金币+200 钻石+10", GameObject.Find("Text_Reward").GetComponent<Text>().text);
        Servers.Click("Button_Confirm");
        Assert.True(Pump.Until(() => GameManager.Instance.CurrentGameState == GAME_STATE.Main));
        Assert.Null(Fight);
    }

    [Fact]
    public void PveExitGivesItsRewardsOnly()
    {
        // Same entry path, but with FIGHT_TYPE_PVE, so the exit below must leave the score race
        // fields untouched.
        InFight("fighter05", "FIGHT_TYPE_PVE");
        Push("push 1173 {\"RoleID\":\"" + Me + "\",\"Rank\":2}");
        Assert.True(Pump.Until(() => MyRole.m_iRank == 2));
        Push("push 1170");
        Assert.True(Pump.Until(() => GameManager.Instance.CurrentGameState == GAME_STATE.FightAccount));
        DB_ROLE_DETAILED_DATA kData = UserManager.Instance.m_kUserAsset.m_kRoleDetailedData;
        // Elo stays at its starting 1000 and rank score at 0. Only the asset 1 count and exp
        // change.
        Assert.Equal((1000, 0, 1080, 40), (kData.ScoreRaceEloScroe, kData.ScoreRaceRankScore, AssetItemsHelper.GetAssetItemCount(UserManager.Instance.m_kUserAsset, 1), kData.Exp));
        // Unlike in the score race, the fight instance still exists in FightAccount, with this
        // role marked as exited.
        Assert.True(Fight.m_kRoleItemDict[Me].m_bExit);
        Assert.Empty(kData.ScoreRaceRecordItemList);
    }

    [Fact]
    public void FightRecordsAreCachedAndPlayedBack()
    {
        Assert.True(Servers.InMain("recorder1"));
        var kRecord = new MG_CG_RLT_FIGHT_RECORD { FightRecordInfo = new ST_FIGHT_RECORD_INFO { FightLogicID = 77, DetailedData = new ST_FIGHT_RECORD_DETAILED_DATA { FightData = new ST_FIGHT_DATA { CuteDownTime = 500 } } } };
        byte[] kBytes = kRecord.ToByteArray();
        // Feeds the serialized reply straight into the generated handler with a null first
        // argument, so no server round trip is involved. The handler parses the whole buffer from
        // offset 0.
        new AutoGen.GameServer2Client_RltFightRecord().OnReceive(null, kBytes, 0, kBytes.Length);
        Assert.Equal(500, UserManager.Instance.m_kFightRecordCacheDic[77].FightData.CuteDownTime);
        // Text_CuteDown is looked up without pumping, so the playback UI must already exist when
        // ChangeGameState returns. The recorded countdown of 500 ms then runs out and the client
        // returns to Main.
        GameManager.Instance.ChangeGameState(GAME_STATE.FightPlayBack, true);
        Assert.NotNull(GameObject.Find("Text_CuteDown"));
        Assert.True(Pump.Until(() => GameManager.Instance.CurrentGameState == GAME_STATE.Main));
    }
}
