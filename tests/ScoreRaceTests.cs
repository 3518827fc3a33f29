/*
 * Checks how ScoreRaceHelper and PVEHelper apply a finished fight to a UserAsset: the Elo change,
 * the clamping of Elo and rank score at zero, the tier from CalScoreRaceRank, reward configs that
 * are odd or missing, and the record saved for the fight. Each test builds a fresh user through
 * User and a fight through Fight. Each test then reads the role data straight back.
 */
using System.Linq;
using Protocol;
using Xunit;

public class ScoreRaceTests
{
    /// <summary>
    /// Level is set to 1 along with the two scores, so the only inputs a test varies are Elo and
    /// rank score.
    /// </summary>
    private static UserAsset User(int iElo, int iRankScore) => new UserAsset { m_kRoleDetailedData = { ScoreRaceEloScroe = iElo, ScoreRaceRankScore = iRankScore, Level = 1 } };

    /// <summary>
    /// Only EloScore varies. FightLogicID 5 and BattleID 2 come back as the record's FightLogicID
    /// and FightConfigID.
    /// </summary>
    private static FightInstance Fight(int iElo) => new FightInstance(new ST_FIGHT_DATA { FightLogicID = 5, BattleID = 2, EloScore = iElo });

    [Theory]
    [InlineData(1399, 29)]
    [InlineData(1200, 24)]
    [InlineData(601, 2)]
    public void EloChangeFollowsTheExpectedScoreOfTheWholeGap(int iFightElo, int iChange)
    {
        // Each case starts at Elo 1000 with a rank-1 finish and reward 1. Opponent Elo 1399 (gap
        // +399) gives +29, 1200 (+200) gives +24, and 601 (−399) gives only +2.
        UserAsset kUser = User(1000, 0);
        Assert.True(ScoreRaceHelper.ExcuteExitScoreRace(kUser, Fight(iFightElo), new FightRoleItem { m_iRank = 1 }, 1));
        Assert.Equal(1000 + iChange, kUser.m_kRoleDetailedData.ScoreRaceEloScroe);
    }

    [Fact]
    public void ScoresClampAtZeroAndTheTierFollowsTheRankScore()
    {
        // Elo 10 and rank score 15 are below what a rank-4 finish against Elo 1000 takes. Both
        // land on 0 instead of going negative, and the tier stays at 1.
        UserAsset kUser = User(10, 15);
        kUser.ScoreRaceRank = 1;
        ScoreRaceHelper.ExcuteExitScoreRace(kUser, Fight(1000), new FightRoleItem { m_iRank = 4 }, 4);
        Assert.Equal((0, 0, 1), (kUser.m_kRoleDetailedData.ScoreRaceEloScroe, kUser.m_kRoleDetailedData.ScoreRaceRankScore, kUser.ScoreRaceRank));
        // Tier edges: 0 and 99 give tier 1, 100 gives 2, 599 gives 3 and 650 gives 4.
        Assert.Equal(new[] { 1, 1, 2, 3, 4 }, new[] { 0, 99, 100, 599, 650 }.Select(ScoreRaceHelper.CalScoreRaceRank));
    }

    [Fact]
    public void OddOrMissingRewardListsKeepTheScoresAndExperience()
    {
        // Reward 901 has an asset list with a single item, and 902 has no lists at all. Both calls
        // return false, but they still add rank score +10, experience 30 each (60 in total) and
        // one record. No asset is granted.
        Config_FightReward.Instance.m_kAllObject[901] = new Config_FightReward_Object { iID = 901, iExp = 30, iRankScore = 10, kAssetReward = new System.Collections.Generic.List<int> { 1 } };
        Config_FightReward.Instance.m_kAllObject[902] = new Config_FightReward_Object { iID = 902, iExp = 30 };
        UserAsset kUser = User(1000, 0);
        Assert.False(ScoreRaceHelper.ExcuteExitScoreRace(kUser, Fight(1000), new FightRoleItem(), 901));
        Assert.False(PVEHelper.ExcuteExitPVE(kUser, new FightRoleItem(), 902));
        Assert.Equal((10, 60, 1), (kUser.m_kRoleDetailedData.ScoreRaceRankScore, kUser.m_kRoleDetailedData.Exp, kUser.m_kRoleDetailedData.ScoreRaceRecordItemList.Count));
        Assert.Empty(kUser.m_kRoleDetailedData.AssetItemList);
    }

    [Fact]
    public void MissingRewardConfigChangesNothing()
    {
        UserAsset kUser = User(1000, 50);
        // With config 999 absent, both helpers return false before touching Elo, rank score,
        // experience or the record list.
        Assert.False(ScoreRaceHelper.ExcuteExitScoreRace(kUser, Fight(1000), new FightRoleItem(), 999));
        Assert.False(PVEHelper.ExcuteExitPVE(kUser, new FightRoleItem(), 999));
        Assert.Equal((1000, 50, 0, 0), (kUser.m_kRoleDetailedData.ScoreRaceEloScroe, kUser.m_kRoleDetailedData.ScoreRaceRankScore, kUser.m_kRoleDetailedData.Exp, kUser.m_kRoleDetailedData.ScoreRaceRecordItemList.Count));
    }

    [Fact]
    public void TheRecordKeepsTheLineUpWithItsBestOwnedLevels()
    {
        UserAsset kUser = User(1000, 0);
        // Only 1001 is in the line-up, so 1101 must not appear in the record. The star level comes
        // from the fight item, while level and stage come from m_kMaxPropSkillItemDict.
        var kRole = new FightRoleItem { m_iRank = 2, m_kSkillItemList = { new FightRoleSkillItem { m_iConfigID = 1001, m_iStarLevel = 2, m_bLineUp = true }, new FightRoleSkillItem { m_iConfigID = 1101 } } };
        kRole.m_kMaxPropSkillItemDict[1001] = new ST_ROLE_SKILL_ITEM { ConfigID = 1001, Level = 3, Stage = 2 };
        ScoreRaceHelper.ExcuteExitScoreRace(kUser, Fight(1000), kRole, 2);
        ST_ROLE_FIGHT_RECORD_ITEM kRecord = kUser.m_kRoleDetailedData.ScoreRaceRecordItemList[0];
        Assert.Equal((5L, 2, 2), (kRecord.FightLogicID, kRecord.FightConfigID, kRecord.Rank));
        Assert.Equal(new ST_SKILL_RECORD_ITEM { ConfigID = 1001, StarLevel = 2, Level = 3, Stage = 2 }, kRecord.SkillRecordList[0]);
        Assert.Single(kRecord.SkillRecordList);
    }
}
