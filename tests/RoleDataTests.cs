/*
 * Integration tests that put a user in Main and then have the server push JSON messages by opcode
 * through Servers.Server.Command. Each test waits until the client's handlers have changed the
 * shared UserAsset, then checks role data. Asset, Data and Gold always read the live UserManager
 * singleton. The last test instead calls the helpers directly on a new UserAsset to check their
 * edge cases.
 */
using System.Collections.Generic;
using System.Linq;
using Protocol;
using Xunit;

public class RoleDataTests
{
    private static UserAsset Asset => UserManager.Instance.m_kUserAsset;
    private static DB_ROLE_DETAILED_DATA Data => Asset.m_kRoleDetailedData;
    private static int Gold => AssetItemsHelper.GetAssetItemCount(Asset, 1);

    /// <summary>
    /// The command's reply must start with "pushed"; a reply shorter than 6 characters makes
    /// Substring throw, which also fails the test.
    /// </summary>
    private static void Push(string kLine) => Assert.Equal("pushed", Servers.Server.Command(kLine).Substring(0, 6));

    [Fact]
    public void LotteryDrawAddsTheSkillsAndTakesTheCostOrTipsTheShortage()
    {
        Assert.True(Servers.InMain("lottery01"));
        Push("push 1215 {\"PoolID\":1,\"Count\":1,\"DiscountCount\":0}");
        Assert.True(Pump.Until(() => Data.SkillItemList.Count == 1));
        // One draw from pool 1 adds one skill and leaves 950 gold.
        Assert.Equal(950, Gold);
        Push("push 1215 {\"PoolID\":2,\"Count\":20,\"DiscountCount\":0}");
        // Twenty draws from pool 2 can't be afforded, so a shortage tip shows and no skill is
        // added.
        Assert.True(Servers.Tipped("钻石 不足"));
        Assert.Single(Data.SkillItemList);
    }

    [Fact]
    public void SkillItemMessagesChangeTheSkill()
    {
        Assert.True(Servers.InMain("skills01"));
        ST_ROLE_SKILL_ITEM kItem = SkillItemsHelper.ExcuteLotteryDrawSkillItem(Asset, 1001);
        // Drawing the same skill twice keeps one item; its LogicID addresses it in the pushes
        // below.
        SkillItemsHelper.ExcuteLotteryDrawSkillItem(Asset, 1001);
        var kLevelUps = new List<long>();
        Common.EventLib.AddListener<long>(SkillItemsHelper_Event.SkillLevelUp, kLevelUps.Add);
        string kID = "\"SkillLogicID\":\"" + kItem.LogicID + "\"";
        // Six messages are pushed in order. The last one changes a user setting, and the wait
        // below relies on it being handled after the skill messages.
        foreach (string kLine in new[] { "1212 {" + kID + ",\"Exp\":30}", "1223 {" + kID + "}", "1213 {" + kID + "}", "1239 {" + kID + ",\"IsLock\":true}", "1214 {" + kID + ",\"Count\":1}", "1217 {\"IsChoose\":true}" })
            Push("push " + kLine);
        Assert.True(Pump.Until(() => Data.UserSetting.IsAutoResolveLotterySkill));
        Common.EventLib.RemoveListener<long>(SkillItemsHelper_Event.SkillLevelUp, kLevelUps.Add);
        // The end state of the one item, and exactly one level-up event carrying its LogicID.
        Assert.Equal((30, 2, 2, true, 1), (kItem.Exp, kItem.Level, kItem.Stage, kItem.IsLock, kItem.Count));
        Assert.Equal(new[] { kItem.LogicID }, kLevelUps);
        Push("push 1225 {\"SkillLogicIDList\":[\"" + kItem.LogicID + "\"]}");
        // Resolving by a list of LogicIDs removes the item.
        Assert.True(Pump.Until(() => Data.SkillItemList.Count == 0));
    }

    [Fact]
    public void ProfileChangesAndTheFirstRenameCompletesItsGuide()
    {
        Assert.True(Servers.InMain("profile01"));
        foreach (string kLine in new[] { "1187 {\"RoleName\":\"新名字\"}", "1188 {\"CharacterID\":2}", "1193 {\"CharacterHeadIconID\":2}", "1194 {\"CharacterFrameID\":2}", "1237 {\"Index\":1,\"ConfigID\":5}" })
            Push("push " + kLine);
        // Waiting on the guide flag shows the rename was handled; it marks the first-rename guide
        // complete.
        Assert.True(Pump.Until(() => GuideHelper.CheckIsCompleteGuide(Asset, USER_GUIDE_TYPE.UgtFirstChangename)));
        Assert.Equal(("新名字", 2, 2, 2), (Asset.m_kRoleName, Data.CharacterID, Data.CharacterHeadIconID, Data.CharacterFrameID));
        // Setting index 1 also leaves index 0 in the list, holding 0.
        Assert.Equal(new[] { 0, 5 }, Data.ShowAchieveIDList);
    }

    [Fact]
    public void SettingsReachTheLiveFightCopyOnlyInAFight()
    {
        Assert.True(Servers.InMain("settings01"));
        Push("push 1201 {\"IsChoose\":true}");
        Push("push 1202 {\"IsChoose\":true}");
        Assert.True(Pump.Until(() => Data.UserSetting.IsAutoLineUp && Data.UserSetting.IsAutoOpenReport));
        // A fight with this role is pushed so the game enters the Fight state and builds the
        // fight's role copy.
        Push("push 1154 {\"FightData\":{\"FightLogicID\":\"3\",\"RoleItemList\":[{\"RoleID\":\"" + Asset.m_iRoleID + "\"}]}}");
        Assert.True(Pump.Until(() => GameManager.Instance.CurrentGameState == GAME_STATE.Fight));
        FightRoleItem kRole = FightManager.Instance.m_kFightInstance.m_kRoleItemDict[Asset.m_iRoleID];
        Push("push 1201 {\"IsChoose\":true}");
        // In a fight, the setting change reaches the fight role's own copy.
        Assert.True(Pump.Until(() => kRole.m_bAutoLineUp));
        // CheckAutoLineUp with true returns false at this point.
        Assert.False(SettingHelper.CheckAutoLineUp(Asset, true));
    }

    [Fact]
    public void PurchasesAndAchievementRewardsAddAssets()
    {
        Assert.True(Servers.InMain("buyer01"));
        Push("push 1220 {\"ConfigID\":1,\"Count\":500,\"CostConfigID\":2,\"CostCount\":10}");
        Push("push 1221 {\"ConfigID\":2,\"Count\":60}");
        Push("push 1227 {\"AchieveID\":3,\"RewardList\":[{\"ConfigID\":1,\"Count\":7},{\"ConfigID\":3,\"Count\":2}]}");
        // The asset-3 reward comes last, so waiting for it covers the earlier pushes.
        Assert.True(Pump.Until(() => AssetItemsHelper.GetAssetItemCount(Asset, 3) == 2));
        // Gold gains 500 and 7 for 1507 in total. Asset 2 gains 60 and pays the cost of 10, ending
        // at 150.
        Assert.Equal((1507, 150), (Gold, AssetItemsHelper.GetAssetItemCount(Asset, 2)));
    }

    [Fact]
    public void HelpersErrorPaths()
    {
        var kUser = new UserAsset();
        var kHints = new List<int>();
        Common.EventLib.AddListener<int>(AssetItemsHelper_Event.AssetItemHint, kHints.Add);
        Assert.False(AssetItemsHelper.CheckAssetItemIsEnough(kUser, 1, 1, false));
        // Only a failed check with the flag set raises a hint, and it carries the asset ID, so one
        // hint with 2 is recorded.
        Assert.False(AssetItemsHelper.CheckAssetItemIsEnough(kUser, 2, 1, true));
        Common.EventLib.RemoveListener<int>(AssetItemsHelper_Event.AssetItemHint, kHints.Add);
        Assert.Equal(new[] { 2 }, kHints);
        AssetItemsHelper.ExcuteAddAssetItemCount(kUser, 1, 5);
        AssetItemsHelper.ExcuteReduceAssetItem(kUser, 1, 9);
        // Taking 9 from 5 leaves 0, not a negative count.
        Assert.Equal(0, AssetItemsHelper.GetAssetItemCount(kUser, 1));
        SkillItemsHelper.ExcuteUpdateSkillItemLevel(kUser, 404);
        // An ID that matches no skill must neither throw nor add anything.
        SkillItemsHelper.ExcuteResolveSkillItem(kUser, new long[] { 404 });
        UserHelper.ExcuteChangeShowAchieveID(kUser, -1, 3);
        // Index −1 is ignored and the list stays empty.
        Assert.Empty(kUser.m_kRoleDetailedData.ShowAchieveIDList);
        UserHelper.ExcuteUpdateRoleExp(kUser, 350);
        // 350 experience on a new user ends at level 3 with 50 left, so 300 went into the
        // level-ups.
        Assert.Equal((3, 50), (kUser.m_kRoleDetailedData.Level, kUser.m_kRoleDetailedData.Exp));
    }
}
