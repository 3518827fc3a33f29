/*
 * Unit tests for LotterySkillPool that replace the user's random source with ScriptedRandom, so
 * every draw's outcome is fixed by the values passed in. User loads the skill quality table,
 * attaches the script and grants the given amount of asset 1, which Gold reads back. The tests
 * cover stepped single-draw discounts and their expiry, the five-draw rebate and replace pool, the
 * order of special picks and quality ranges, reweighting for an owned group, and refusals that
 * must leave gold untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Protocol;
using Xunit;

public class LotteryTests
{
    /// <summary>
    /// Hands out the given draws in order.
    /// </summary>
    private class ScriptedRandom : Random
    {
        private readonly Queue<int> m_kDraws;
        public ScriptedRandom(params int[] kDraws) { m_kDraws = new Queue<int>(kDraws); }
        /// <summary>
        /// The bounds are ignored. A call past the end of the script makes Dequeue throw
        /// InvalidOperationException, so a draw that uses more values than given fails the test.
        /// </summary>
        public override int Next(int minValue, int maxValue) => m_kDraws.Dequeue();
    }

    private static UserAsset User(int iGold, params int[] kDraws)
    {
        // Called for every user, so the quality table is loaded whichever test runs first.
        LotterySkillPool.InitSkillQualityDict();
        var kUser = new UserAsset { m_kRandomSeed = new ScriptedRandom(kDraws) };
        AssetItemsHelper.ExcuteAddAssetItemCount(kUser, 1, iGold);
        return kUser;
    }

    private static int Gold(UserAsset kUser) => AssetItemsHelper.GetAssetItemCount(kUser, 1);

    [Fact]
    public void SingleDrawsStepThroughTheDiscountsUntilTheyExpire()
    {
        UserAsset kUser = User(1000, Enumerable.Repeat(9000, 10).ToArray());
        var kGold = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            Assert.True(LotterySkillPool.CheckLotteyDraw(kUser, 1, 1, i));
            LotterySkillPool.ExcuteLotteyDraw(kUser, 1, 1);
            kGold.Add(Gold(kUser));
        }
        // The passed discount index steps the cost: 1000 − 50 = 950, 950 − 80 = 870, 870 − 100 =
        // 770.
        Assert.Equal(new[] { 950, 870, 770 }, kGold);
        ST_LOTTERY_SKILL_ITEM kPool = kUser.m_kRoleDetailedData.LotterySkillItemList.Single();
        // The discount window is set about one hour after the current tick.
        Assert.InRange(kPool.LastUpdateDiscountTime - Common.TimerManager.Instance.Tick, 59 * 60000, 60 * 60000);
        kPool.LastUpdateDiscountTime = 1;
        // Moving the time into the past makes the check refuse discount index 2 and reset
        // DiscountCount to 0.
        Assert.False(LotterySkillPool.CheckLotteyDraw(kUser, 1, 1, 2));
        Assert.Equal(0, kPool.DiscountCount);
    }

    [Fact]
    public void FiveDrawsTakeTheRebateAndTheThirdComesFromTheReplacePool()
    {
        UserAsset kUser = User(1000, Enumerable.Repeat(9000, 14).ToArray());
        Assert.True(LotterySkillPool.CheckLotteyDraw(kUser, 1, 5, 0));
        var kDrawn = Enumerable.Range(0, 5).Select(i => LotterySkillPool.ExcuteLotteyDraw(kUser, 1, 5).ConfigID).ToList();
        // Five draws at 95 each cost 475, leaving 525.
        Assert.Equal(1000 - 5 * 95, Gold(kUser));
        // With every value at 9000, each draw yields 1001 except the third, which comes from the
        // replace pool. The pool's ReplaceCount ends at 2.
        Assert.Equal(new[] { 1001, 1001, 1501, 1001, 1001 }, kDrawn);
        Assert.Equal(2, kUser.m_kRoleDetailedData.LotterySkillItemList.Single().ReplaceCount);
    }

    [Theory]
    [InlineData(new[] { 50 }, 1501)]
    [InlineData(new[] { 150 }, 1502)]
    [InlineData(new[] { 250, 200, 0 }, 1501)]
    [InlineData(new[] { 250, 600, 1 }, 1402)]
    [InlineData(new[] { 250, 9500, 0 }, 1001)]
    public void SpecialPicksThenQualityRanges(int[] kDraws, int iSkill)
    {
        Assert.Equal(iSkill, LotterySkillPool.RealLotteyDraw(User(0, kDraws), 1).ConfigID);
    }

    [Fact]
    public void AnOwnedGroupReweightsANewSkillOfThatGroup()
    {
        // Two values are scripted, 2000 and 4001, for the single draw below.
        UserAsset kUser = User(0, 2000, 4001);
        SkillItemsHelper.ExcuteLotteryDrawSkillItem(kUser, 1002);
        ST_ROLE_SKILL_ITEM kItem = LotterySkillPool.RealLotteyDraw(kUser, 5);
        // Owning 1002 steers the pool-5 draw to it again. The drawn skill stacks onto the existing
        // item as count 2 instead of adding a second entry.
        Assert.Equal((1002, 2), (kItem.ConfigID, kItem.Count));
        Assert.Single(kUser.m_kRoleDetailedData.SkillItemList);
    }

    [Fact]
    public void OddConfigListsFullBagAndMissingPoolRefuse()
    {
        var kHints = new List<string>();
        Common.EventLib.AddListener<string>(UserAsset_Event.NormalHint, kHints.Add);
        UserAsset kUser = User(1000, 0, 0);
        // Pool 3 is refused. Pool 4 makes RealLotteyDraw return null, and the unknown pool 99 is
        // refused by both the check and the execute call.
        Assert.False(LotterySkillPool.CheckLotteyDraw(kUser, 3, 1, 0));
        Assert.Null(LotterySkillPool.RealLotteyDraw(kUser, 4));
        Assert.False(LotterySkillPool.CheckLotteyDraw(kUser, 99, 1, 0));
        Assert.Null(LotterySkillPool.ExcuteLotteyDraw(kUser, 99, 1));
        // Asking for one more than the maximum skill list is refused, and this is the only case
        // that raises a hint.
        Assert.False(LotterySkillPool.CheckLotteyDraw(kUser, 1, SkillItemsHelper.m_iMaxSkillList + 1, 0));
        // The listener is removed before asserting so it doesn't collect hints from other tests.
        Common.EventLib.RemoveListener<string>(UserAsset_Event.NormalHint, kHints.Add);
        Assert.Equal(new[] { "卡包已满" }, kHints);
        Assert.Equal(1000, Gold(kUser));
    }
}
